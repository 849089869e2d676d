/*
 * Highlights a floor's shelf-upgrade button when current money covers the floor's shelf level
 * cost. Entering that state plays a one-shot arrow burst, and the global pulse event scales the
 * arrow continuously. Init must supply the floor before money updates arrive. In mall 1 the button
 * does nothing until cashier and elevator man exist, a floor exists and the tutorial counter
 * reaches 1. At step 1 on floor 0 it spawns a guide arrow whose click advances the tutorial.
 */
using UnityEngine.UI;
using UnityEngine;

public class ButtonShelf : MonoBehaviour
{
    public Button button;
    public UIElementAnchor elementAnchor;
    public GameObject highlight;
    public Transform updateElements;
    public RectTransform arrowPulse;
    public RectTransform arrowScale;
    private FloorBase _floor;

    /// <summary>
    /// Set while affordable so the burst and arrow handling run only on the transition into that
    /// state.
    /// </summary>
    private bool buttonActive;

    public Transform arrow;
    public Transform arrowTransform;

    void OnEnable()
    {
        FloorManager.MoneyUpdated += OnMoneyUpdate;
        FloorManager.GlobalPulse += SetPulse;
    }

    void OnDisable()
    {
        FloorManager.MoneyUpdated -= OnMoneyUpdate;
        FloorManager.GlobalPulse -= SetPulse;
    }

    public void Init(FloorBase pFloor)
    {
        _floor = pFloor;
    }

    void ActivateAnimation()
    {
        LeanTween.cancel(gameObject);
        arrowPulse.gameObject.SetActive(true);
        arrowScale.gameObject.SetActive(true);
        // The arrow grows from 1x to 5x and fades out over 0.5 s, then is hidden.
        LeanTween.value(gameObject, SetScale, 1.0f, 5.0f, 0.5f);
        LeanTween.value(gameObject, SetAlpha, 1.0f, 0.0f, 0.5f);
        LeanTween.delayedCall(gameObject, 0.5f, () => { arrowScale.gameObject.SetActive(false); });
    }

    void SetPulse(float pValue)
    {
        // Scale is 1 + 0.4p; a pulse value of 1 gives 1.4.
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

    public void OnElevatorUpdate(bool pActive)
    {
        if (Singleton<FloorManager>.Instance.hasElevatorMan == false)
        {
            // Applies only while no elevator man exists: pActive true hides the highlight and
            // update elements, false shows them, and both arrows are switched off either way.
            highlight.SetActive(!pActive);
            updateElements.gameObject.SetActive(!pActive);
            arrowScale.gameObject.SetActive(false);
            arrowPulse.gameObject.SetActive(false);
        }
    }

    public void OnMoneyUpdate()
    {
        // If this gate fails, nothing changes, so highlights set earlier stay as they are.
        if (SingletonPermanent<GameManager>.Instance.currentMall > 1 || (Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.hasElevatorMan && Singleton<FloorManager>.Instance.allFloors.Count >= 1 && Singleton<FloorManager>.Instance.tutorialCounter >= 1))
        {
            if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual((_floor.shelfLevelCost)) == true)
            {
                if (buttonActive == false)
                {
                    updateElements.gameObject.SetActive(true);
                    ActivateAnimation();

                    // The arrow spawns only at tutorial step 1 on floor 0 of mall 1 with no
                    // prestige; an existing arrow is reactivated instead.
                    if (arrow == null && Singleton<FloorManager>.Instance.tutorialCounter == 1
                         && _floor.floorNumber == 0 && SingletonPermanent<GameManager>.Instance.currentMall == 1 && Singleton<SaveGameManager>.Instance.GetPrestige() == 0)
                    {
                        arrow = GameObject.Instantiate(Singleton<GuiManager>.Instance.arrowPreFab);
                        arrow.GetComponent<ArrowButton>().Init(GetComponent<Button>(), TutorialCallBack);
                        arrow.parent = Singleton<GuiManager>.Instance.arrowContainer;
                        arrow.GetComponent<ArrowButton>().anchor.GameAnchorObject = GetComponent<UIElementAnchor>().GameAnchorObject;
                        arrow.localScale = Vector3.one;
                        arrow.localPosition = Vector3.zero;
                    }
                    else
                    if (arrow != null)
                    {
                        arrow.GetComponent<ArrowButton>().SetArrowActive(true);
                    }
                }
                buttonActive = true;
                highlight.SetActive(true);
            }
            else
            {
                // Hides the arrow rather than destroying it, so it can be shown again when money
                // returns.
                if (arrow != null)
                {
                    arrow.GetComponent<ArrowButton>().SetArrowActive(false);
                }

                updateElements.gameObject.SetActive(false);
                buttonActive = false;
                highlight.SetActive(false);
            }
        }
    }

    public void TutorialCallBack()
    {
        Singleton<TutorialManager>.Instance.MakeTutorial(new string[] { "Upsize your shelf\nto sell even more!" }, null);
        // Advancing past step 1 stops the shelf arrow from spawning again.
        Singleton<FloorManager>.Instance.tutorialCounter += 1;
    }
}
