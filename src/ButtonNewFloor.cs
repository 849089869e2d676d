/*
 * Shows when the player can afford a new floor. Each money-updated event compares current money
 * with the new-floor cost. Once the tutorial counter is at least 4, an affordable cost lights the
 * outline and update elements, plays a sound and a one-shot arrow burst. A global pulse event
 * scales the idle arrow continuously. In mall 1 with fewer than two floors, the first affordable
 * moment also shows a tutorial message and may spawn a guide arrow whose click advances the
 * tutorial counter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class ButtonNewFloor : Singleton<ButtonNewFloor>
{
    public Transform updateElements;
    public RectTransform arrowPulse;
    public RectTransform arrowScale;
    public GameObject outline;
    public GameObject newFloorGlow;
    public UIElementAnchor anchor;

    /// <summary>
    /// Remembers that the affordable state was already entered, so the sound, tutorial check and
    /// burst run once per transition rather than on every money update.
    /// </summary>
    private bool buttonActive;
    /// <summary>
    /// Guide arrow instance; null until spawned by the tutorial branch, and told to remove itself
    /// when money falls below the cost.
    /// </summary>
    public Transform arrow;

    private void OnEnable()
    {
        // Subscribed in OnEnable and unsubscribed in OnDisable so the static events stop calling
        // this button while it is disabled.
        FloorManager.MoneyUpdated += OnMoneyUpdate;
        FloorManager.GlobalPulse += SetPulse;
    }

    private void OnDisable()
    {
        FloorManager.MoneyUpdated -= OnMoneyUpdate;
        FloorManager.GlobalPulse -= SetPulse;
    }

    void ActivateAnimation()
    {
        // Cancelling first stops an earlier burst's tweens and delayed hide from overlapping the
        // new one.
        LeanTween.cancel(gameObject);
        arrowScale.gameObject.SetActive(true);
        // Over 0.5 s the burst arrow grows from 1x to 10x while its alpha drops from 1 to 0; the
        // delayed call hides it at 1 s, after both tweens have ended.
        LeanTween.value(gameObject, SetScale, 1.0f, 10.0f, 0.5f);
        LeanTween.value(gameObject, SetAlpha, 1.0f, 0.0f, 0.5f);
        LeanTween.delayedCall(gameObject, 1.0f, () => { arrowScale.gameObject.SetActive(false); });
    }

    void SetPulse(float pValue)
    {
        // Maps pulse value p to scale 1 + 0.4p; for example, p = 0.5 gives 1.2 and p = 1 gives
        // 1.4.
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
        // Turns the glow off once the button's anchored y drops below zero; OnMoneyUpdate only
        // turns it back on while y is above zero.
        if (gameObject.GetComponent<RectTransform>().anchoredPosition.y < 0 && newFloorGlow.activeSelf) {
            newFloorGlow.SetActive(false);
        }
    }

    public void OnMoneyUpdate()
    {
        if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(Singleton<FloorManager>.Instance.newFloorCost) && Singleton<FloorManager>.Instance.tutorialCounter >= 4)
        {
            if (!buttonActive)
            {
                MasterAudio.PlaySound("BoxComplete");
                updateElements.gameObject.SetActive(true);
                outline.SetActive(true);

                if (Singleton<FloorManager>.Instance.allFloors.Count < 2 && SingletonPermanent<GameManager>.Instance.currentMall == 1)
                {
                    Singleton<TutorialManager>.Instance.MakeTutorial(new string[] { "Awesome!\nNow you can build a new floor!" }, null);
                    // The arrow is spawned once (only while null) and only at tutorial step 4;
                    // TutorialCallBack then moves the counter past 4.
                    if (arrow == null && Singleton<FloorManager>.Instance.tutorialCounter == 4)
                    {
                        arrow = GameObject.Instantiate(Singleton<GuiManager>.Instance.arrowPreFab);
                        arrow.GetComponent<ArrowButton>().Init(GetComponent<Button>(), TutorialCallBack);
                        arrow.parent = Singleton<GuiManager>.Instance.arrowContainer;
                        // Copies this button's anchor target so the arrow tracks the same object
                        // as the button.
                        arrow.GetComponent<ArrowButton>().anchor.GameAnchorObject = GetComponent<UIElementAnchor>().GameAnchorObject;
                        arrow.localScale = Vector3.one;
                        arrow.localPosition = Vector3.zero;
                    }
                }
                ActivateAnimation();
            }
            // Checked on every affordable update, not only the first, so the glow can return after
            // the button moves back above zero.
            if (gameObject.GetComponent<RectTransform>().anchoredPosition.y > 0)
            {
                newFloorGlow.SetActive(true);
            }
            buttonActive = true;
        }
        else
        {
            // Dropping below the cost removes the guide arrow and resets every highlight, so the
            // next affordable update replays the sound and burst.
            if (arrow != null)
            {
                arrow.GetComponent<ArrowButton>().Remove();
            }
            updateElements.gameObject.SetActive(false);
            outline.SetActive(false);
            newFloorGlow.SetActive(false);
            buttonActive = false;
        }
    }

    public void TutorialCallBack()
    {
        Singleton<FloorManager>.Instance.tutorialCounter += 1;
    }
}
