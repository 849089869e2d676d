/*
 * Controls the customer button. A click opens the customer pop-up through GuiManager. SetUpgrade
 * toggles an upgrade hint made of a pulsing outline and the update elements. The outline's alpha
 * ping-pongs between 0 and 1 each second with sine easing, until SetUpgrade(false) cancels it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonCustomer : MonoBehaviour
{
    public GameObject buttonBGOutline;
    public Transform updateElements;
    public RectTransform arrowPulse;
    public RectTransform arrowScale;

    public void CustomerPopUp()
    {
        GuiManager.Instance.CustomerPopUp();
    }

    public void SetUpgrade(bool pUpgrade)
    {
        if (pUpgrade)
        {
            // Skips the restart when the outline is already showing, so repeated true calls keep
            // the running tween instead of resetting its phase.
            if (!buttonBGOutline.activeSelf)
            {
                LeanTween.cancel(gameObject);
                LeanTween.value(gameObject, SetAlphaOutline, 0, 1, 1).setLoopPingPong().setEase(LeanTweenType.easeInOutSine);
                buttonBGOutline.SetActive(true);

                updateElements.gameObject.SetActive(true);
            }
        }
        else
        {
            // Cancelling before hiding stops the looping alpha tween.
            LeanTween.cancel(gameObject);
            buttonBGOutline.SetActive(false);
            updateElements.gameObject.SetActive(false);
        }
    }

    void SetAlphaOutline(float pValue)
    {
        buttonBGOutline.GetComponent<Image>().color = new Color(1, 1, 1, pValue);
    }

    void ActivateAnimation()
    {
        LeanTween.cancel(gameObject);
        updateElements.gameObject.SetActive(true);
        arrowPulse.gameObject.SetActive(true);
        arrowScale.gameObject.SetActive(true);
        LeanTween.value(gameObject, SetPulse, 0.6f, 1f, 1f).setLoopPingPong();
        // The burst grows to 5x and fades out over 0.5 s, then the delayed call hides it.
        LeanTween.value(gameObject, SetScale, 1f, 5f, 0.5f);
        LeanTween.value(gameObject, SetAlpha, 1f, 0f, 0.5f);
        LeanTween.delayedCall(gameObject, 0.5f, () =>
        {
            arrowScale.gameObject.SetActive(false);
        });
    }

    void SetPulse(float pValue)
    {
        arrowPulse.localScale = new Vector3(pValue, pValue);
    }

    void SetScale(float pValue)
    {
        arrowScale.localScale = new Vector3(pValue, pValue);
    }

    void SetAlpha(float pValue)
    {
        arrowScale.GetComponent<Image>().color = new Color(1, 1, 1, pValue);
    }
}
