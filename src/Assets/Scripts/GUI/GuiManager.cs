/*
 * Runs the main HUD. It shows or hides feature buttons by mall number and floor count, opens any
 * of many pop-ups over a shared background, and closes them all at once. Every opener activates
 * its panel, calls that panel's init method and sets showingPopUp and closeEnabled. RemovePopUps
 * clears both flags and runs any one-shot close handler. Vertical drags on this object scroll the
 * main camera. Update keeps the scroll going as decaying momentum after release, and CheckBorders
 * clamps the camera after each move.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class GuiManager : Singleton<GuiManager>, IBeginDragHandler, IEndDragHandler, IDragHandler {
	public Canvas canvas;

	/// <summary>
	/// True between OnBeginDrag and OnEndDrag; while false, Update applies the leftover
	/// deltaPosition as momentum.
	/// </summary>
	private bool isDragging;
	/// <summary>
	/// Pointer screen y at the previous drag event, so each OnDrag measures only the movement since
	/// then.
	/// </summary>
	public float lastPosition;
	/// <summary>
	/// Pixels moved since the last drag event, computed as last minus current, so dragging upward
	/// gives a negative value; Update reuses it as the momentum speed.
	/// </summary>
	public float deltaPosition;
	/// <summary>
	/// Screen pixels per world unit; Awake overwrites the Inspector value.
	/// </summary>
	public float scrollFactor = 2f;
	/// <summary>
	/// While dragging, deltas whose absolute value is at or below this many pixels do not move the
	/// camera.
	/// </summary>
	public float scrollBuffer = 2f;

	public Transform buttonContainer, arrowContainer;

	public Transform arrowPreFab;

	[Header("GUI")]
	public TextMeshProUGUI idleMoney;
	public TextMeshProUGUI currentCash;
	public TextMeshProUGUI megaCoinsText;
	public TextMeshProUGUI newFloorCost;
	public TextMeshProUGUI newFloorCostMegaCoins;
	public TextMeshProUGUI timeWarpLeftText;
	public TextMeshProUGUI timeWarpFactorText;

	public RectTransform speedButtonText;

	public GameObject newFloorButton;
	public GameObject newFloorButtonMegaCoins;
	public GameObject prestigeButton;
	public GameObject elevatorButton;
	public GameObject timeWarpButton;
	public GameObject shopButton; 
	public GameObject megaCoinsButton; 
	public GameObject fastForeWard;
	public GameObject fastForeWardContainer;
	public GameObject ffOutline;
	public GameObject premiumLive, premiumIdle;
	public GameObject mallButtonHighlight, mallButtonNormal;
	public GameObject mallButtonContainer;
	public GameObject megaCoinsDisplay;
	public GameObject shopOutline; 
	public GameObject shopFlare;
	public GameObject shopWaitTimeContainer;
	public GameObject loadingContainer;
	public TextMeshProUGUI shopWaitTime;
	public GameObject spinnerContainer;
	public TextMeshProUGUI spinnerTime;

	[Header("PopUps")]
	public RectTransform backgroundImage;
	public RectTransform idlePopUp;
	public RectTransform productPopUp;
	public RectTransform customerPopUp;
	public RectTransform settingsPopUp;
	public RectTransform cashierPopUp;
	public RectTransform shelfPopUp;
	public RectTransform doublePopUp;
	public RectTransform mallSelectionPopUp;
	public RectTransform productLevelPopUp;
	public RectTransform shopPopUp;
	public RectTransform elevatorPopUp;
	public RectTransform ratePopUp;
	public RectTransform prestigePopUp;
	public RectTransform quitPopUp;
	public RectTransform idleTrendUp;
	public Color upColor;
	public Color neutralColor;
	public Color downColor;

	public GameObject mallTutorialArrow, speedTutorialArrow, megaCoinsTutorialArrow;

	public int updateProductID = -1;

	/// <summary>
	/// Set by every pop-up opener and cleared by RemovePopUps; the drag handlers do nothing while
	/// it is true.
	/// </summary>
	public bool showingPopUp;

	/// <summary>
	/// Only IdlePopUp sets this false, so a background tap cannot dismiss that pop-up.
	/// </summary>
	private bool closeEnabled = true;
	/// <summary>
	/// One-shot handler: the next RemovePopUps call invokes it and then clears it.
	/// </summary>
	public System.Action onPopUpClose;

	public void RateButton () {
		Instance.RemovePopUps();
		GameManager.Instance.Rate();
	}

	/// <summary>
	/// The mega-coin display is always toggled, but the buy button changes only while the floor
	/// count is below maxFloors, so at the cap it keeps its current state.
	/// </summary>
	public void SetNewFloorMegaCoins (bool pActive) {
		megaCoinsDisplay.SetActive(pActive);
		if (FloorManager.Instance.allFloors.Count < FloorManager.Instance.maxFloors) {
			newFloorButtonMegaCoins.SetActive(pActive);
		}
	}

	/// <summary>
	/// From mall 2 on, every feature is unlocked. In mall 1, features unlock by floor count: more
	/// than 1 floor shows time warp, more than 2 enables mega coins, and more than 3 shows the mall
	/// button. With 3 floors, time warp and mega coins show and the mall button stays hidden. The
	/// elevator button is set only in the mall 1 branch, from the TutorialFinished key.
	/// </summary>
	public void UpdateGuiButtons () {
		if (GameManager.Instance.currentMall > 1 ) {
			timeWarpButton.SetActive(true);
			shopButton.SetActive(true);
			megaCoinsButton.SetActive(true);
			mallButtonContainer.SetActive(true);
			SetNewFloorMegaCoins(true);
			GameManager.Instance.superCashEnabled = true;
			GameManager.Instance.swapEnabled = false;	
		} else {
			GameManager.Instance.swapEnabled = false;	
			if (FloorManager.Instance.allFloors.Count > 1) {
				timeWarpButton.SetActive(true);
			} else {
				timeWarpButton.SetActive(false);
			}

			if (FloorManager.Instance.allFloors.Count > 2) {
				megaCoinsButton.SetActive(true);
				SetNewFloorMegaCoins(true);
				GameManager.Instance.superCashEnabled = true;
			} else {
				megaCoinsButton.SetActive(false);
				SetNewFloorMegaCoins(false);
				GameManager.Instance.superCashEnabled = false;
			}

			if (FloorManager.Instance.allFloors.Count > 3) {
				mallButtonContainer.SetActive(true);
			} else {
				mallButtonContainer.SetActive(false);
			}

			if (PlayerPrefs.HasKey("TutorialFinished")) {
				GuiManager.Instance.elevatorButton.SetActive(true);
			} else {
				GuiManager.Instance.elevatorButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Turns mega coins on whatever the floor count is, then has FloorManager refresh the mega-coin
	/// values.
	/// </summary>
	public void EnableSuperCash () {
		megaCoinsButton.SetActive(true);
		SetNewFloorMegaCoins(true);
		GameManager.Instance.superCashEnabled = true;
		FloorManager.Instance.UpdateMegaCoins();
	}

	public void SetPremiumIdle (bool pActive) {
		premiumIdle.SetActive(pActive);
	}

	public void SetPremiumLive (bool pActive) {
		premiumLive.SetActive(pActive);
	}

	/// <summary>
	/// Tween callback for the trend arrow's pulse; the two-argument Vector3 sets only x and y from
	/// the value and z to 0.
	/// </summary>
	private void SetScaleUp (float pValue) {
		idleTrendUp.localScale = new Vector3(pValue, pValue);
	}

	/// <summary>
	/// Color is a struct, so the alpha is changed on a copy and written back to the Image.
	/// </summary>
	private void SetAlphaUp (float pValue) {
		Color color = idleTrendUp.GetComponent<Image>().color;
		color.a = pValue;
		idleTrendUp.GetComponent<Image>().color = color;
	}

	/// <summary>
	/// The trend arrow starts hidden and only appears when UpdateIdleCash plays its animation.
	/// </summary>
	private void OnEnable () {
		FloorManager.MoneyUpdated += OnMoneyUpdate;
		idleTrendUp.gameObject.SetActive(false);
	}

	/// <summary>
	/// Unsubscribes so the static MoneyUpdated event stops calling this object while it is
	/// disabled.
	/// </summary>
	private void OnDisable () {
		FloorManager.MoneyUpdated -= OnMoneyUpdate;
	}

	/// <summary>
	/// Shows the highlighted mall button while mall 2 is still locked and the floor count has
	/// reached mallAvailableAfterFloor; otherwise shows the normal button.
	/// </summary>
	public void OnMoneyUpdate () {
		if (!SaveGameManager.Instance.unlockedMalls.malls.Contains(2) && FloorManager.Instance.allFloors.Count >= SaveGameManager.Instance.mallAvailableAfterFloor) {
			mallButtonNormal.SetActive(false);
			mallButtonHighlight.SetActive(true);
		} else {
			mallButtonNormal.SetActive(true);
			mallButtonHighlight.SetActive(false);
		}
	}

	/// <summary>
	/// Same as ShopPopUpCash except that it opens the coins page; Init runs before the page is
	/// chosen.
	/// </summary>
	public void ShopPopUp () {
		megaCoinsTutorialArrow.gameObject.SetActive(false);
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		shopPopUp.gameObject.SetActive(true);
		shopPopUp.gameObject.GetComponent<PopUpShop>().Init();
		shopPopUp.gameObject.GetComponent<PopUpShop>().SetCoinsShop();
		closeEnabled = true;
		showingPopUp = true;
	}

	public void ShopPopUpCash () {
		megaCoinsTutorialArrow.gameObject.SetActive(false);
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		shopPopUp.gameObject.SetActive(true);
		shopPopUp.gameObject.GetComponent<PopUpShop>().Init();
		shopPopUp.gameObject.GetComponent<PopUpShop>().SetCashShop();
		closeEnabled = true;
		showingPopUp = true;
	}

	public void RatePopUp () {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		ratePopUp.gameObject.SetActive(true);
		closeEnabled = true;
		showingPopUp = true;
	}

	public void QuitPopUp () {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		quitPopUp.gameObject.SetActive(true);
		closeEnabled = true;
		showingPopUp = true;
	}

	public void PrestigePopUp () {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		prestigePopUp.gameObject.SetActive(true);
		closeEnabled = true;
		showingPopUp = true;
	}

	/// <summary>
	/// Unlike the other openers, this one does not activate backgroundImage.
	/// </summary>
	public void MallSelectPopUp () {
		mallTutorialArrow.SetActive(false);
		MasterAudio.PlaySound("TickCowbell");
		mallSelectionPopUp.gameObject.SetActive(true);
		mallSelectionPopUp.gameObject.GetComponent<PopUpMallSelection>().Init(true);
		closeEnabled = true;
		showingPopUp = true;
	}

	public void DoublePopUp () {
		speedTutorialArrow.SetActive(false);
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		doublePopUp.gameObject.SetActive(true);
		doublePopUp.gameObject.GetComponent<PopUpDoubleSpeed>().Init();
		closeEnabled = true;
		showingPopUp = true;
	}

	public void ShelfPopUp (FloorBase pFloor, UnityAction pAction) {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		shelfPopUp.gameObject.SetActive(true);
		shelfPopUp.gameObject.GetComponent<PopUpShelf>().InitPopUp(pFloor, pAction);
		closeEnabled = true;
		showingPopUp = true;
	}

	public void ProductLevelPopUp (FloorBase pFloor, UnityAction pAction) {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		productLevelPopUp.gameObject.SetActive(true);
		productLevelPopUp.gameObject.GetComponent<PopUpProductLevel>().InitPopUp(pFloor, pAction);
		closeEnabled = true;
		showingPopUp = true;
	}

	public void ElevatorPopUp (UnityAction pAction) {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		elevatorPopUp.gameObject.SetActive(true);
		elevatorPopUp.gameObject.GetComponent<PopUpElevator>().InitPopUp(pAction);
		closeEnabled = true;
		showingPopUp = true;
	}

	public void CashierPopUp (FloorBase pFloor, UnityAction pAction) {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		cashierPopUp.gameObject.SetActive(true);
		cashierPopUp.gameObject.GetComponent<PopUpCashier>().InitPopUp(pFloor, pAction);
		closeEnabled = true;
		showingPopUp = true;
	}

	public void ProductPopUp (FloorBase pFloor, UnityAction<int, int> pAction) {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		productPopUp.gameObject.SetActive(true);
		productPopUp.gameObject.GetComponent<PopUpProduct>().InitPopUp(pFloor, pAction);
		closeEnabled = true;
		showingPopUp = true;
	}

	/// <summary>
	/// Closes any open pop-up first, which also fires and clears onPopUpClose; the panel is
	/// initialised after the flags are set.
	/// </summary>
	public void SettingsPopUp () {
		MasterAudio.PlaySound("TickCowbell");
		RemovePopUps();
		backgroundImage.gameObject.SetActive(true);
		settingsPopUp.gameObject.SetActive(true);
		closeEnabled = true;
		showingPopUp = true;
		settingsPopUp.gameObject.GetComponent<PopUpSettings>().Init();
	}

	public void CustomerPopUp () {
		MasterAudio.PlaySound("TickCowbell");
		backgroundImage.gameObject.SetActive(true);
		customerPopUp.gameObject.SetActive(true);
		closeEnabled = true;
		showingPopUp = true;
	}

	/// <summary>
	/// The only opener that disables closing by background tap, so this pop-up stays up until
	/// RemovePopUps is called directly.
	/// </summary>
	public void IdlePopUp (string pTime, string pIdle, string pBonus, string pTotal, string pDouble, BigMoney pIdleBigMoney, BigMoney pDoubleBigMoney) {
		backgroundImage.gameObject.SetActive(true);
		idlePopUp.gameObject.SetActive(true);
		idlePopUp.gameObject.GetComponent<PopUpIdle>().InitPopUp(pTime, pIdle, pBonus, pTotal, pDouble, pIdleBigMoney, pDoubleBigMoney);
		closeEnabled = false;
		showingPopUp = true;
	}

	/// <summary>
	/// Hides the background and every pop-up panel and resets both flags. It schedules pCallBack
	/// through LeanTween after pDelay seconds, then runs onPopUpClose once if one is set.
	/// </summary>
	public void RemovePopUps (System.Action pCallBack = null, float pDelay = 0f) {
		backgroundImage.gameObject.SetActive(false);
		customerPopUp.gameObject.SetActive(false);
		idlePopUp.gameObject.SetActive(false);
		productPopUp.gameObject.SetActive(false);
		settingsPopUp.gameObject.SetActive(false);
		cashierPopUp.gameObject.SetActive(false);
		shelfPopUp.gameObject.SetActive(false);
		doublePopUp.gameObject.SetActive(false);
		mallSelectionPopUp.gameObject.SetActive(false);
		productLevelPopUp.gameObject.SetActive(false);
		shopPopUp.gameObject.SetActive(false);
		elevatorPopUp.gameObject.SetActive(false);
		ratePopUp.gameObject.SetActive(false);
		prestigePopUp.gameObject.SetActive(false);
		quitPopUp.gameObject.SetActive(false);
		closeEnabled = true;
		showingPopUp = false;

		LeanTween.delayedCall(
			pDelay, 
			pCallBack
		);

		if (onPopUpClose != null) {
			onPopUpClose();
			onPopUpClose = null;
		}
	}

	public void BuyFloor () {
		FloorManager.Instance.BuyFloorMoney();
	}

	public void BuyFloorCoins () {
		FloorManager.Instance.BuyFloorCoins();
	}

	public void BackgroundButton () {
		if (closeEnabled) {
			RemovePopUps();
		}
	}

	/// <summary>
	/// Zero-argument overload; a plain RemovePopUps() call resolves here rather than to the version
	/// with optional parameters.
	/// </summary>
	public void RemovePopUps () {
		RemovePopUps(null);
	}

	/// <summary>
	/// The speed setters set stepLength to normalStepLength times 1, 2, 3, 10 and 100 in turn.
	/// </summary>
	public void SetSpeed1 () {
		FloorManager.Instance.stepLength = StepManager.Instance.normalStepLength;
	}

	public void SetSpeed2 () {
		FloorManager.Instance.stepLength = StepManager.Instance.normalStepLength * 2;
	}

	public void SetSpeed5 () {
		FloorManager.Instance.stepLength = StepManager.Instance.normalStepLength * 3;
	}

	public void SetSpeed10 () {
		FloorManager.Instance.stepLength = StepManager.Instance.normalStepLength * 10;
	}

	public void SetSpeed25 () {
		FloorManager.Instance.stepLength = StepManager.Instance.normalStepLength * 100;
	}

	public void UpdateCash () {
		// The sprite tags are TextMeshPro inline sprites: index 0 goes before cash and index 1
		// before mega coins.
		currentCash.text = "<sprite=0>" + FloorManager.Instance.currentMoney.GetNumberString();
		megaCoinsText.text = "<sprite=1>" + SaveGameManager.Instance.generalSettings.megaCash;
	}

	/// <summary>
	/// Arrow rotation encodes the trend: HIGHER keeps 0°, SAME turns it -90°, LOWER turns it -180°.
	/// </summary>
	public void UpdateIdleCash (IDLETREND pTrend) {
		idleMoney.text = "<sprite=0>" + FloorManager.Instance.idleMoney.GetNumberString();
		switch (pTrend) {
			case IDLETREND.SAME:
				idleTrendUp.GetComponent < Image > ().color = neutralColor;
				idleTrendUp.localEulerAngles = new Vector3(0f, 0f, -90f);
				break;

			case IDLETREND.HIGHER:
				idleTrendUp.GetComponent < Image > ().color = upColor;
				idleTrendUp.localEulerAngles = new Vector3(0f, 0f, 0f);
				break;

			case IDLETREND.LOWER:
				idleTrendUp.GetComponent < Image > ().color = downColor;
				idleTrendUp.localEulerAngles = new Vector3(0f, 0f, -180f);
				break;
		}
		idleTrendUp.gameObject.SetActive(true);

		// Cancels the tweens still running from an earlier update so a quick second update
		// restarts the pulse instead of stacking it.
		LeanTween.cancel(gameObject);
		// Over 0.5 s the arrow grows from 1x to 5x while fading from opaque to clear, and the
		// delayed call hides it when both end.
		LeanTween.value(gameObject, SetScaleUp, 1, 5, 0.5f);
		LeanTween.value(gameObject, SetAlphaUp, 1, 0, 0.5f);

		LeanTween.delayedCall(gameObject, 0.5f, () =>{
			idleTrendUp.gameObject.SetActive(false);
		});	
	}

	private void Awake () {
		// An orthographic size is half the visible height, so this gives pixels per world unit:
		// 1920 px / (5 * 2) = 192, so a 192 px drag moves the camera 1 unit.
		scrollFactor = Screen.height / (Camera.main.orthographicSize * 2);
		// Starts with every pop-up hidden and the flags reset.
		RemovePopUps();
	}

    public void OnDrag(PointerEventData pEvent) {
		if (showingPopUp) {
			return;
		}
		
		// Dragging the finger up 20 px gives -20, so the camera moves down 20 / scrollFactor
		// units. lastPosition is updated even when the move falls inside scrollBuffer.
		deltaPosition = lastPosition - pEvent.position.y;
        lastPosition = pEvent.position.y;

		if (Mathf.Abs(deltaPosition) > scrollBuffer) {
			Camera.main.transform.localPosition += new Vector3(0, deltaPosition/scrollFactor, 0f);
		}

		CheckBorders();
    }

    public void OnBeginDrag(PointerEventData pEvent) {
		if (showingPopUp) {
			return;
		}

		isDragging = true;
		// Stops any tween moving the camera so the drag takes over; lastPosition is reset so the
		// first delta is not measured from an old position.
		LeanTween.cancel (Camera.main.gameObject);	
		
		lastPosition = pEvent.position.y;
    }

    public void OnEndDrag(PointerEventData pEvent) {		
		isDragging = false;
    }

    /// <summary>
    /// Momentum: the last delta keeps moving the camera each frame and decays by a Lerp factor of
    /// deltaTime * 10. At 60 fps the factor is about 0.17, so 12 px becomes about 10 px. Once it is
    /// close enough to zero it snaps to exactly 0.
    /// </summary>
    private void Update() {
        if (!isDragging) {
			Camera.main.transform.localPosition += new Vector3(0, deltaPosition/scrollFactor, 0f);
			if (!Mathf.Approximately(deltaPosition, 0f)) {			
				deltaPosition = Mathf.Lerp(deltaPosition, 0f, Time.deltaTime * 10);
				CheckBorders();
			} else {
				deltaPosition = 0f;
			}
		}
    }

	private void CheckBorders () {
		// minY is negative when the camera sits below targetY + worldHeight / 2. With y 3, targetY
		// 0 and worldHeight 10, minY = -2 and the camera is pushed up to y 5.
		float minY = Camera.main.transform.localPosition.y - CameraManager.Instance.targetY - CameraManager.Instance.worldHeight / 2;
		// maxY is positive when the camera is above CameraManager.maxY; the camera is pulled back
		// down by that much.
		float maxY = Camera.main.transform.localPosition.y - CameraManager.Instance.maxY;
		
		if (minY < 0) {
			Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y - minY, Camera.main.transform.localPosition.z);
			// Zeroing the delta stops the momentum so Update does not keep pushing against the
			// edge.
			deltaPosition = 0f;
		}

		if (maxY > 0) {
			Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y - maxY, Camera.main.transform.localPosition.z);
			deltaPosition = 0f;
		}
	}
}
