/*
 * Mirrors the new-floor button for the mega-coin price. Each mega-coins event compares saved mega
 * cash with the floor's mega-coin cost and toggles the outline, update elements and a one-shot
 * burst on entering the affordable state. This button's glow gives way to the regular new-floor
 * button's glow. It is never switched on while that glow is active, and Update switches it off
 * whenever that glow is on or this button sits below zero y.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class ButtonNewFloorMegaCoins : Singleton<ButtonNewFloorMegaCoins>
{
    public Transform updateElements;
    public RectTransform arrowPulse;
    public RectTransform arrowScale;
    public GameObject outline;
    public GameObject newFloorGlow;
    public UIElementAnchor anchor;

    /// <summary>
    /// Set on entering the affordable state so the sound and burst play once until mega cash falls
    /// below the cost again.
    /// </summary>
    private bool buttonActive;

    private void OnEnable()
    {
        FloorManager.MegaCoinsUpdated += OnMoneyUpdate;
        FloorManager.GlobalPulse += SetPulse;
    }

    private void OnDisable()
    {
        FloorManager.MegaCoinsUpdated -= OnMoneyUpdate;
        FloorManager.GlobalPulse -= SetPulse;
    }

    void ActivateAnimation()
    {
        LeanTween.cancel(gameObject);
        arrowScale.gameObject.SetActive(true);
        // The burst grows from 1x to 10x and fades out over 0.5 s, then is hidden at 1 s.
        LeanTween.value(gameObject, SetScale, 1.0f, 10.0f, 0.5f);
        LeanTween.value(gameObject, SetAlpha, 1.0f, 0.0f, 0.5f);
        LeanTween.delayedCall(gameObject, 1.0f, () => { arrowScale.gameObject.SetActive(false); });
    }

    void SetPulse(float pValue)
    {
        // Scale is 1 + 0.4p, so a pulse value of 1 gives 1.4.
        pValue *= 0.4f;
        pValue += 1;
        arrowPulse.localScale = new Vector3(pValue, pValue);
    }

    void SetScale(float pValue)
    {
        arrowScale.localScale = new Vector3(pValue, pValue);
    }

    void SetAlpha(float pValue)
    {
        arrowScale.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, pValue);
    }

    void Update()
    {
        if ((gameObject.GetComponent<RectTransform>().anchoredPosition.y < 0 && newFloorGlow.activeSelf)
           || Singleton<ButtonNewFloor>.Instance.newFloorGlow.activeSelf)
        {
            newFloorGlow.SetActive(false);
        }
    }

    public void OnMoneyUpdate()
    {
        // No tutorial gate here; affordability alone decides the state.
        if (Singleton<SaveGameManager>.Instance.generalSettings.megaCash >= Singleton<FloorManager>.Instance.newFloorCostMegaCoins)
        {
            if (!buttonActive)
            {
                MasterAudio.PlaySound("BoxComplete");
                updateElements.gameObject.SetActive(true);
                outline.SetActive(true);
                ActivateAnimation();
            }
            // The glow needs the button above zero y and the regular new-floor glow off, so the
            // two glows never show together.
            if (gameObject.GetComponent<RectTransform>().anchoredPosition.y > 0
               && !Singleton<ButtonNewFloor>.Instance.newFloorGlow.activeSelf)
            {
                newFloorGlow.SetActive(true);
            }
            buttonActive = true;
        }
        else
        {
            updateElements.gameObject.SetActive(false);
            outline.SetActive(false);
            newFloorGlow.SetActive(false);
            buttonActive = false;
        }
    }
}
