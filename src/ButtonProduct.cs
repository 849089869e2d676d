/*
 * Controls one product button on a floor, which can show either a money upgrade or a mega-coin
 * upgrade. OnMoneyUpdate highlights the money upgrade when current money covers the product level
 * cost and the level is not a stretch-factor multiple. OnCoinsUpdate handles those multiples: it
 * clears the money highlight, shows the shine, and shows the mega-coin highlight when saved mega
 * cash covers the mega upgrade price. InitButton must run before either event arrives, since both
 * read the floor it stores.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

public class ButtonProduct : MonoBehaviour {

	public Image productPicture;
	/// <summary>
	/// Product index within its segment; selects the sprite and limits the SetUpgrade sound to
	/// product 0.
	/// </summary>
	private int _productNumber;
	private int _segmentNumber;
	private FloorBase _floor;

	public Image selectBox;

	public TextMeshProUGUI moneyText;
	public TextMeshProUGUI moneyFadeText;

	public GameObject buttonBGOutline;
	public GameObject buttonBGOutlineCoins;

	public Transform updateElements;
	public RectTransform arrowPulse;
	public RectTransform arrowScale;
	public Transform updateElementsCoins;
	public RectTransform arrowPulseCoins;
	public RectTransform arrowScaleCoins;
	public Transform arrow;
	public Transform arrowTransform;

	public GameObject megaUpgradeShine;

	/// <summary>
	/// Separate flags for the money and mega-coin states so each state's burst plays once per
	/// entry.
	/// </summary>
	private bool buttonActive;
	private bool buttonActiveCoins;

	void OnEnable()
    {
		FloorManager.MoneyUpdated += OnMoneyUpdate;
		FloorManager.MegaCoinsUpdated += OnCoinsUpdate;
		FloorManager.GlobalPulse += SetPulse;
		FloorManager.GlobalPulse += SetPulseCoins;
	}

	void OnDisable()
    {
		FloorManager.MoneyUpdated -= OnMoneyUpdate;
		FloorManager.MegaCoinsUpdated -= OnCoinsUpdate;
		FloorManager.GlobalPulse -= SetPulse;
		FloorManager.GlobalPulse -= SetPulseCoins;
	}

	public void SetUpgrade(bool pUpgrade)
    {
		if(pUpgrade == true)
        {
			if(buttonBGOutline.activeSelf == false)
            {
				// Only product 0 plays the sound when its outline turns on; the other buttons
				// light silently.
				if(_productNumber == 0)
                {
					MasterAudio.PlaySound("BoxComplete");
				}

				buttonBGOutline.SetActive(true);
            }
        }
        else
        {
			buttonBGOutline.SetActive(false);
		}
	}

	void ActivateAnimation()
    {
		// Both bursts tween on this same game object, so starting either cancels any running
		// tweens of the other.
		LeanTween.cancel(gameObject);
		updateElements.gameObject.SetActive(true);
		arrowPulse.gameObject.SetActive(true);
		arrowScale.gameObject.SetActive(true);
		// The arrow grows from 1x to 5x while fading out over 0.5 s, and is hidden when both
		// tweens end.
		LeanTween.value(gameObject, SetScale, 1.0f, 5.0f, 0.5f);
		LeanTween.value(gameObject, SetAlpha, 1.0f, 0.0f, 0.5f);
		LeanTween.delayedCall(gameObject, 0.5f, () => {arrowScale.gameObject.SetActive(false);});
	}

	void ActivateAnimationCoins()
	{
		LeanTween.cancel(gameObject);
		updateElementsCoins.gameObject.SetActive(true);
		arrowPulseCoins.gameObject.SetActive(true);
		arrowScaleCoins.gameObject.SetActive(true);
		LeanTween.value(gameObject, SetScaleCoins, 1.0f, 5.0f, 0.5f);
		LeanTween.value(gameObject, SetAlphaCoins, 1.0f, 0.0f, 0.5f);
		LeanTween.delayedCall(gameObject, 0.5f, () => { arrowScaleCoins.gameObject.SetActive(false); });
		
	}

	void SetPulse(float pValue)
    {
		// Scale is 1 + 0.4p; a pulse value of 0.5 gives 1.2.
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

	void SetPulseCoins(float pValue)
	{
		pValue *= 0.4f;
		pValue += 1;

		arrowPulseCoins.localScale = new Vector3(pValue, pValue);
	}

	void SetScaleCoins(float pValue)
	{
		arrowScaleCoins.localScale = new Vector3(pValue, pValue);
	}

	void SetAlphaCoins(float pValue)
	{
		arrowScaleCoins.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, pValue);
	}

	public void MakeMoneyEffect()
    {
		// Cancelling restarts a repeated effect from scale 1 and alpha 1 instead of stacking
		// tweens.
		LeanTween.cancel(moneyFadeText.gameObject);
        moneyFadeText.gameObject.SetActive(true);

        LeanTween.value(moneyFadeText.gameObject, SetMakeMoneyScale, 1.0f, 5.0f, 0.5f);
        // The fade text grows from 1x to 5x and fades out over 0.5 s, then is hidden on
        // completion.
        LeanTween.value(moneyFadeText.gameObject, SetMakeMoneyAlpha, 1.0f, 0.0f, 0.5f).setOnComplete(() => {moneyFadeText.gameObject.SetActive(false);});
	}

    void SetMakeMoneyAlpha(float pValue)
    {
        // Only alpha changes; the text keeps its own tint.
        Color materialColor = moneyFadeText.color;
        materialColor.a = pValue;
        moneyFadeText.color = materialColor;
    }

    void SetMakeMoneyScale(float pValue)
    {
        moneyFadeText.gameObject.transform.localScale = new Vector3(pValue, pValue);
    }

	public void SetMoney(string pMoney)
	{
		// The sprite tag puts sprite 0 of the text's sprite asset before the amount; both texts
		// get it so the fade shows the same label.
		moneyText.text = "<sprite=0>" + pMoney;
		moneyFadeText.text = "<sprite=0>" + pMoney;
	}

	public void InitButton(UnityEngine.Events.UnityAction pAction, int pSegmentNumber, int pProductNumber, FloorBase pFloor)
    {
		_productNumber = pProductNumber;
		_segmentNumber = pSegmentNumber;
		_floor = pFloor;

		// The picture depends on the floor's megaUpgrade, which picks the sprite set.
		SetProductPicture(_segmentNumber, _productNumber, _floor.megaUpgrade);
        gameObject.GetComponent<Button>().onClick.AddListener(pAction);
        moneyFadeText.gameObject.SetActive(false);
	}

	public void SetProductPicture(int pSegmentNumber, int pProductNumber, int pMegaUpgrade)
    {
        // Sprites come in groups of four per segment: segment 2, product 3 gives index 2 * 4 + 3 =
        // 11 in the set chosen by pMegaUpgrade.
        productPicture.sprite = Singleton<ContentManager>.Instance.bigSprites[pMegaUpgrade].sprites[pSegmentNumber * 4 + pProductNumber];
	}

	public void OnCoinsUpdate()
    {
        // Boundary levels are multiples of the stretch factor above 0 and below the max; with a
        // factor of 10, level 20 qualifies but level 0 does not.
        if(_floor.productLevel % Singleton<ValueLibrary>.Instance.mallLibrary.productLevelStetchFactor == 0
            && _floor.productLevel > 0
            && _floor.productLevel < Singleton<FloorManager>.Instance.maxProductLevels)
        {
			// At a boundary level the money upgrade is switched off, since only the mega-coin
			// upgrade applies there.
			updateElements.gameObject.SetActive(false);
			buttonActive = false;
            buttonBGOutline.SetActive(false);

            if(Singleton<SaveGameManager>.Instance.generalSettings.megaCash >= Singleton<ValueLibrary>.Instance.GetProductMegaUpgrade(_floor.productLevel, _floor.productNumber))
            {
                if (buttonActiveCoins == false)
                {
					updateElementsCoins.gameObject.SetActive(true);
					ActivateAnimationCoins();
				}
				buttonActiveCoins = true;
				buttonBGOutlineCoins.SetActive(true);
			}
            else
            {
				updateElementsCoins.gameObject.SetActive(false);
				buttonActiveCoins = false;
				buttonBGOutlineCoins.SetActive(false);
			}

			// The shine shows at every boundary level, whether or not the mega upgrade is
			// affordable.
			megaUpgradeShine.SetActive(true);
		}
        else
        {
			megaUpgradeShine.SetActive(false);
			updateElementsCoins.gameObject.SetActive(false);
			buttonActiveCoins = false;
			buttonBGOutlineCoins.SetActive(false);
		}
	}

	public void OnMoneyUpdate()
    {
		// Gate: any mall after the first, or mall 1 once both cashier and elevator man exist; if
		// the gate fails, the button's state is left unchanged.
		if (SingletonPermanent<GameManager>.Instance.currentMall > 1 || (Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.hasElevatorMan))
        {
			if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(_floor.productLevelCost) && _floor.productLevel < Singleton<FloorManager>.Instance.maxProductLevels)
            {
				// Only level 0 or non-boundary levels take the money path; boundary levels are
				// left to OnCoinsUpdate.
				if (_floor.productLevel % Singleton<ValueLibrary>.Instance.mallLibrary.productLevelStetchFactor != 0 || _floor.productLevel == 0)
                {
					if (Singleton<FloorManager>.Instance.tutorialCounter >= 0)
					{
						if (buttonActive == false)
						{
							updateElements.gameObject.SetActive(true);
							ActivateAnimation();
						}

						buttonActive = true;
						buttonBGOutline.SetActive(true);

						// Clearing the mega-coin state keeps the two highlights from showing at
						// once.
						updateElementsCoins.gameObject.SetActive(false);
						buttonActiveCoins = false;
						buttonBGOutlineCoins.SetActive(false);

						// The guide arrow spawns only at tutorial step 0 on floor 0 of mall 1 with
						// no prestige; later calls reactivate the existing arrow.
						if (arrow == null && Singleton<FloorManager>.Instance.tutorialCounter == 0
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
						// Returning skips the reset below; every failed inner condition falls
						// through to it.
						return;
					}
                }
            }

			if (arrow != null)
			{
				arrow.GetComponent<ArrowButton>().SetArrowActive(false);
			}

			updateElements.gameObject.SetActive(false);
			buttonActive = false;
			buttonBGOutline.SetActive(false);
		}
    }

	public void TutorialCallBack()
    {
    	Singleton<TutorialManager>.Instance.MakeTutorial(new string[] { "Make your products\nmore expensive!" }, null);
        // Advancing past step 0 stops further arrows from spawning and shows the next tutorial
        // message.
        Singleton<FloorManager>.Instance.tutorialCounter += 1;
    }
}
