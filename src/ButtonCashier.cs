/*
 * Drives the cashier upgrade button. On every FloorManager.MoneyUpdated it compares current money
 * with the floor's cashierLevelCost and swaps between the enabled and disabled backgrounds. When
 * the cost first becomes affordable, it shows the upgrade elements and plays a one-off burst: a
 * ping-pong pulse on one arrow, plus a growing, fading copy that is hidden after one second.
 * InitButton must run before money updates arrive, so that _floor is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ButtonCashier : MonoBehaviour
{
    public TextMeshProUGUI levelText;

    public Transform updateElements;
    public RectTransform arrowPulse;
    public RectTransform arrowScale;

    public GameObject buttonBG;
    public GameObject buttonBGDisabled;

    FloorBase _floor;
    /// <summary>
    /// Holds affordability from the previous update, so the burst plays only on the change from
    /// unaffordable to affordable.
    /// </summary>
    bool buttonActive;

    private void OnEnable()
    {
        FloorManager.MoneyUpdated += OnMoneyUpdate;
    }
    private void OnDisable()
    {
        FloorManager.MoneyUpdated -= OnMoneyUpdate;

    }

    public void InitButton(UnityEngine.Events.UnityAction pAction, FloorBase pFloor)
    {
        _floor = pFloor;
        gameObject.GetComponent<Button>().onClick.AddListener(pAction);
    }

    public void SetState(bool pActive)
    {
        gameObject.GetComponent<Button>().interactable = pActive;
    }

    public void SetLevel(int pNumber)
    {
        levelText.text = pNumber.ToString();
    }

    void ActivateAnimation()
    {
        // Cancelling earlier tweens on this object keeps repeated activations from stacking pulse
        // loops.
        LeanTween.cancel(gameObject);
        arrowScale.gameObject.SetActive(true);
        // The pulse loops from 0.8 to 1 until the next cancel. The scale (1 to 10) and alpha (1 to
        // 0) tweens finish in 0.5 s, before the 1 s hide.
        LeanTween.value(gameObject, SetPulse, 0.8f, 1f, 1f).setLoopPingPong();
        LeanTween.value(gameObject, SetScale, 1f, 10f, 0.5f);
        LeanTween.value(gameObject, SetAlpha, 1f, 0f, 0.5f);
        LeanTween.delayedCall(gameObject, 1f, () =>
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

    public void OnMoneyUpdate()
    {
        if (FloorManager.Instance.currentMoney.IsGreaterOrEqual(_floor.cashierLevelCost))
        {
            if (!buttonActive)
            {
                updateElements.gameObject.SetActive(true);
                ActivateAnimation();
            }
            buttonActive = true;
            buttonBG.SetActive(true);
            buttonBGDisabled.SetActive(false);
        }
        else
        {
            updateElements.gameObject.SetActive(false);
            buttonActive = false;
            buttonBG.SetActive(false);
            buttonBGDisabled.SetActive(true);
        }
    }
}
