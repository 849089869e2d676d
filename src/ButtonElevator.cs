/*
 * Runs the elevator upgrade button as a scene singleton. It listens to FloorManager.MoneyUpdated
 * to toggle the upgrade highlights, and to GlobalPulse to scale the pulsing arrow. The highlights
 * change only once the player is past the first mall, or has a cashier, hasElevatorMan set, at
 * least one floor and tutorialCounter of at least 2. On an affordable update at tutorial step two,
 * in mall one with zero prestige, it spawns an ArrowButton pointer. Clicking that pointer shows a
 * tutorial message and advances the tutorial counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonElevator : Singleton<ButtonElevator>
{

    public Transform updateElements;
    public RectTransform arrowPulse;
    public RectTransform arrowScale;
    public Transform arrow;
    public Transform arrowTransform;

    bool buttonActive;

    private void OnEnable()
    {
        FloorManager.MoneyUpdated += OnMoneyUpdate;
        FloorManager.GlobalPulse += SetPulse;
    }
    private void OnDisable()
    {
        FloorManager.MoneyUpdated -= OnMoneyUpdate;
        FloorManager.GlobalPulse -= SetPulse;
    }

    public void InitButton(UnityEngine.Events.UnityAction pAction)
    {
        gameObject.GetComponent<Button>().onClick.AddListener(pAction);
    }

    void ActivateAnimation()
    {
        LeanTween.cancel(gameObject);
        arrowPulse.gameObject.SetActive(true);
        arrowScale.gameObject.SetActive(true);
        LeanTween.value(gameObject, SetScale, 1f, 5f, 0.5f);
        LeanTween.value(gameObject, SetAlpha, 1f, 0f, 0.5f);
        LeanTween.delayedCall(gameObject, 0.5f, () =>
        {
            arrowScale.gameObject.SetActive(false);
        });
    }

    void SetPulse(float pValue)
    {
        // Maps the pulse offset to a scale: an offset of 0.5 gives 1.2, and an offset of 1 gives
        // 1.4.
        pValue *= 0.4f;
        pValue++;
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
        // When this gate is false nothing changes, so the outline and arrow keep whatever state
        // they had.
        if (SingletonPermanent<GameManager>.Instance.currentMall > 1 || (Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.hasElevatorMan && Singleton<FloorManager>.Instance.allFloors.Count >= 1 && Singleton<FloorManager>.Instance.tutorialCounter >= 2))
        {
            // Counts as affordable only while elevatorLevel is below maxElevatorLevels, so a fully
            // upgraded elevator never highlights, however much money there is.
            if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(Singleton<FloorManager>.Instance.currentElevatorCost) && Singleton<FloorManager>.Instance.elevatorLevel < Singleton<FloorManager>.Instance.maxElevatorLevels)
            {
                if (!buttonActive)
                {
                    updateElements.gameObject.SetActive(true);
                    ActivateAnimation();
                }
                buttonActive = true;
                Singleton<ElevatorButtonHelper>.Instance.outline.SetActive(true);
                // After the pointer's button is clicked, Remove destroys the arrow and the
                // callback raises tutorialCounter to 3. Unity's null check then succeeds, but the
                // step-two test blocks a second spawn.
                if (arrow == null && Singleton<FloorManager>.Instance.tutorialCounter == 2 && SingletonPermanent<GameManager>.Instance.currentMall == 1 && Singleton<SaveGameManager>.Instance.GetPrestige() == 0)
                {
                    arrow = Instantiate(GuiManager.Instance.arrowPreFab);
                    arrow.GetComponent<ArrowButton>().Init(GetComponent<Button>(), TutorialCallBack);
                    arrow.parent = GuiManager.Instance.arrowContainer;
                    // The pointer tracks the same game anchor object as this button, with its
                    // local position zeroed inside arrowContainer.
                    arrow.GetComponent<ArrowButton>().anchor.GameAnchorObject = GetComponent<UIElementAnchor>().GameAnchorObject;
                    arrow.localScale = Vector3.one;
                    arrow.localPosition = Vector3.zero;
                }
                else if (arrow != null)
                {
                    arrow.GetComponent<ArrowButton>().SetArrowActive(true);
                }

            }
            else
            {
                if(arrow != null)
                {
                    arrow.GetComponent<ArrowButton>().SetArrowActive(false);
                }
                updateElements.gameObject.SetActive(false);
                buttonActive = false;
                Singleton<ElevatorButtonHelper>.Instance.outline.SetActive(false);

            }
        }
    }

    public void TutorialCallBack()
    {
        Singleton<TutorialManager>.Instance.MakeTutorial(new string[]{
                        "Your shelf is a little empty...",
                        "Try upgrading capacity\nand speed of your elevator!"},
                        null);
        Singleton<FloorManager>.Instance.tutorialCounter++;
    }
}
