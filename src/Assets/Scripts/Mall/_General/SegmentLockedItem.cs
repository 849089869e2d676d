/*
 * Drives one customer entry in a product pop-up. It shows that customer's sprites, switches
 * between a buy view and a locked view, and plays an attention animation while an upgrade is
 * available. Its unlock button passes the stored customer ID to PopUpProduct and then refreshes
 * the pop-up. Every tween is attached to this gameObject, so a single LeanTween.cancel stops them
 * all together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class SegmentLockedItem : MonoBehaviour
{

    public TextMeshProUGUI infoText;
    public TextMeshProUGUI reachText;
    private int _customerID;
    public GameObject buttonBGOutline;
    public GameObject flare;

    public Transform updateElements;
    public RectTransform arrowPulse;
    public RectTransform arrowScale;
    public GameObject buyObjects;
    public GameObject lockedObjects;

    public Image[] buySprites;
    public Image[] lockedSprites;

    /// <summary>
    /// Exactly one of the two groups is active at a time.
    /// </summary>
    public void SetUnlocked(bool pUnlocked)
    {
        if (pUnlocked)
        {
            buyObjects.SetActive(true);
            lockedObjects.SetActive(false);
        }
        else
        {
            buyObjects.SetActive(false);
            lockedObjects.SetActive(true);
        }
    }

    public void Init(int pCustomerID)
    {
        _customerID = pCustomerID;
        // Both loops run up to lockedSprites.Length, and image i takes sprite i of the customer's
        // customerSprite array.
        for (int i = 0; i < lockedSprites.Length; i++)
        {
            lockedSprites[i].sprite = Singleton<ContentManager>.Instance.customers[pCustomerID].customerSprite[i];
        }
        for (int i = 0; i < lockedSprites.Length; i++)
        {
            buySprites[i].sprite = Singleton<ContentManager>.Instance.customers[pCustomerID].customerSprite[i];
        }
    }

    public void SetUpgrade(bool pUpgrade)
    {
        if (pUpgrade)
        {
            // The animation starts only while the update elements are hidden, so repeated calls do
            // not restart an animation already running.
            if (!updateElements.gameObject.activeSelf)
            {
                ActivateAnimation();
                flare.SetActive(true);
                buttonBGOutline.SetActive(true);
            }
        }
        else
        {
            // Cancelling is needed because the pulse tween loops forever.
            LeanTween.cancel(gameObject);
            updateElements.gameObject.SetActive(false);
            buttonBGOutline.SetActive(false);
            flare.SetActive(false);
        }
    }

    private void ActivateAnimation()
    {
        // Old tweens are cleared first so a restart never stacks a second pulse.
        LeanTween.cancel(gameObject);
        updateElements.gameObject.SetActive(true);
        arrowPulse.gameObject.SetActive(true);
        arrowScale.gameObject.SetActive(true);
        // The pulse swings between 0.6 and 1 endlessly. The second arrow grows to five times its
        // size and fades over half a second, and is then hidden.
        LeanTween.value(gameObject, SetPulse, 0.6f, 1f, 1).setLoopPingPong();
        LeanTween.value(gameObject, SetScale, 1f, 5f, 0.5f);
        LeanTween.value(gameObject, SetAlpha, 1f, 0f, 0.5f);
        LeanTween.delayedCall(gameObject, 0.5f, () =>
        {
            arrowScale.gameObject.SetActive(false);
        });
    }

    private void SetPulse(float pValue)
    {
        arrowPulse.localScale = new Vector3(pValue, pValue);
    }

    private void SetScale(float pValue)
    {
        arrowScale.localScale = new Vector3(pValue, pValue);
    }

    private void SetAlpha(float pValue)
    {
        arrowScale.GetComponent<Image>().color = new Color(1f, 1f, 1f, pValue);
    }

    private void SetAlphaOutline(float pValue)
    {
        buttonBGOutline.GetComponent<Image>().color = new Color(1f, 1f, 1f, pValue);
    }

    public void UnlockButton()
    {
        // The unlock happens first, so the refresh shows the new state.
        Singleton<PopUpProduct>.Instance.UnlockCustomers(_customerID);
        Singleton<PopUpProduct>.Instance.UpdatePopUp();
    }
}
