/*
 * Drives a floor's cashier sign button. It subscribes to FloorManager money and pulse events only
 * while enabled. A stepper fills the progress bar, and the upgrade arrow elements appear when the
 * upgrade is unlocked and affordable. InitButton must run before SetLevel or OnMoneyUpdate, since
 * both read _floor.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SignCashier : MonoBehaviour
{
	public TextMeshProUGUI timeNumber;
	public TextMeshProUGUI timeFadeNumber;
	public TextMeshProUGUI levelText;
	public Image progressBar;
	public Image progressBarTotal;
	Stepper _stepper;
	public Transform updateElements;
	public RectTransform arrowPulse;
	public RectTransform arrowScale;
	FloorBase _floor;
	public GameObject buttonBGOutline;
	bool buttonActive;
	public float _cashierPercent;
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

	/// <summary>
	/// Cancelling first restarts the effect on repeated calls. The copy scales from 1 to 5 and
	/// fades from 1 to 0 over 0.5 seconds, then hides.
	/// </summary>
	public void MakeTimeEffect (string pString)
	{
		LeanTween.cancel(timeFadeNumber.gameObject);
		timeFadeNumber.text = pString;
		timeFadeNumber.gameObject.SetActive(true);
		LeanTween.value(timeFadeNumber.gameObject, SetTimeScale, 1, 5, 0.5f);
		LeanTween.value(timeFadeNumber.gameObject, SetTimeAlpha, 1, 0, 0.5f).setOnComplete(() => 
		{
			timeFadeNumber.gameObject.SetActive(false);
		});
	}

	void SetTimeAlpha(float pValue)
	{
		// Copies timeNumber's colour so the fading copy matches it, varying only the alpha.
		timeFadeNumber.color = new Color (timeNumber.color.r, timeNumber.color.g,timeNumber.color.b,pValue);
	}

	void SetTimeScale (float pValue)
	{
		timeFadeNumber.gameObject.transform.localScale = new Vector3 (pValue, pValue);
	}

	public void InitButton(UnityEngine.Events.UnityAction pAction, FloorBase pFloor)
	{
		_floor = pFloor;
		// Each call adds another listener, so calling this twice would run pAction twice per
		// click.
		gameObject.GetComponent<Button>().onClick.AddListener(pAction);
		timeFadeNumber.gameObject.SetActive(false);

		if (!Singleton<FloorManager>.Instance.hasCashier)
		{
			updateElements.gameObject.SetActive(false);
		}
	}

	public void SetState(bool pActive)
	{
		gameObject.GetComponent<Button>().interactable = pActive;
	}

	public void SetLevel(int pNumber)
	{
		// Shows MAX once cashierDuration has fallen to minCashierTime or below, which is also the
		// point where OnMoneyUpdate stops offering upgrades.
		if (_floor.cashierDuration > Singleton<FloorManager>.Instance.minCashierTime)
		{
			levelText.text = "Level " + pNumber.ToString();
		}else
		{
			levelText.text = "Level MAX";
		}
	}

	/// <summary>
	/// Cancels earlier tweens on this object, then grows arrowScale from 1 to 5 while fading it,
	/// and hides it after 0.5 seconds. arrowPulse stays visible.
	/// </summary>
	void ActivateAnimation()
	{
		LeanTween.cancel(gameObject);
		arrowPulse.gameObject.SetActive(true);
		arrowScale.gameObject.SetActive(true);
		LeanTween.value(this.gameObject, SetScale, 1, 5, 0.5f);
		LeanTween.value(this.gameObject, SetAlpha, 1, 0, 0.5f);
		LeanTween.delayedCall(gameObject, 0.5f , () => { arrowScale.gameObject.SetActive(false); });
	}

	void SetPulse (float pValue)
	{
		// Maps a pulse value to a scale of 1 + 0.4 * value, so 0.5 gives 1.2.
		pValue *= 0.4f;
		pValue ++;
		arrowPulse.localScale = new Vector3 (pValue, pValue);
	}

	void SetScale(float pValue)
	{
		arrowScale.localScale = new Vector3 (pValue , pValue);
	}

	void SetAlpha (float pValue)
	{
		arrowScale.GetComponent<Image>().color = new Color (1, 1, 1, pValue);
	}

	public void OnCashierUpdate(bool pActive)
	{
		// Acts only while no cashier is hired, hiding all upgrade visuals while pActive is true.
		if (!Singleton<FloorManager>.Instance.hasCashier)
		{
			buttonBGOutline.SetActive(!pActive);
			updateElements.gameObject.SetActive(!pActive);
			arrowScale.gameObject.SetActive(false);
			arrowPulse.gameObject.SetActive(false);
		}
	}

	public void OnMoneyUpdate() 
	{
		//only activate upgrade button if elevatormanager is hired and the player did enough taps
		if (SingletonPermanent<GameManager>.Instance.currentMall > 1 || (Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.hasElevatorMan && Singleton<FloorManager>.Instance.allFloors.Count >= 1 && Singleton<FloorManager>.Instance.tutorialCounter >= 3))
		{
			//only when enough money
			if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(_floor.cashierLevelCost) && _floor.cashierDuration > Singleton<FloorManager>.Instance.minCashierTime)
			{
				// buttonActive makes the reveal animation play only when the upgrade turns
				// affordable, not on every money update.
				if (!buttonActive)
				{
					updateElements.gameObject.SetActive(true);
					ActivateAnimation();
				}

				buttonActive = true;
				buttonBGOutline.SetActive(true);

				// The tutorial arrow is created at most once, only on floor 0 of mall 1 with no
				// prestige and the tutorial counter at exactly 3. After that, later updates only
				// show or hide it.
				if(arrow == null && Singleton<FloorManager>.Instance.tutorialCounter == 3 && _floor.floorNumber == 0 && SingletonPermanent<GameManager>.Instance.currentMall == 1 && Singleton<SaveGameManager>.Instance.GetPrestige() == 0)
				{
					arrow = Instantiate(Singleton<GuiManager>.Instance.arrowPreFab) as Transform;
					arrow.GetComponent<ArrowButton>().Init(GetComponent<Button>(), TutorialCallBack);
					arrow.parent = Singleton<GuiManager>.Instance.arrowContainer;
					// Copies this button's anchor target, then resets scale and position after
					// parenting so the arrow sits on the container's origin.
					arrow.GetComponent<ArrowButton>().anchor.GameAnchorObject = GetComponent<UIElementAnchor>().GameAnchorObject;
					arrow.localScale = Vector3.one;
					arrow.localPosition = Vector3.zero;
				}else if(arrow != null)
				{
					arrow.GetComponent<ArrowButton>().SetArrowActive(true);
				}
			}else
			{
				if(arrow != null)
				{
					arrow.GetComponent<ArrowButton>().SetArrowActive(false);
				}

				updateElements.gameObject.SetActive(false);
				buttonActive = false;
				buttonBGOutline.SetActive(false);
			}
		}
	}

	public void TutorialCallBack()
	{
		Singleton<TutorialManager>.Instance.MakeTutorial(new string[]{"Speed up your cashier\nto sell more products."}, null);
		// Moves the counter past 3, so OnMoneyUpdate never builds the tutorial arrow again.
		Singleton<FloorManager>.Instance.tutorialCounter ++;
	}

	public void UpdateStepper(int pSteps)
	{
		// Ignored unless a progress run is active, so a finished or unstarted bar is never
		// extended.
		if (_stepper != null && _stepper.running)
		{
			_stepper.UpdateSteps(pSteps);
		}
	}

	public void SetTime(int pTime)
	{
		timeNumber.text = ToolCollection.StepsToTime(pTime,false);
	}

	public void SetCashierPercent(float pPercent)
	{
		_cashierPercent = pPercent;
	}

	public void SetPercent(float pPercent)
	{
		// The bar fills cashierPercent * (1 - p), and the total bar fills 1 - cashierPercent. With
		// 0.6 and p = 0.25, that gives 0.45 and 0.4.
		progressBar.fillAmount = 1 * _cashierPercent - (pPercent * _cashierPercent);
		progressBarTotal.fillAmount = 1 - _cashierPercent;
	}

	public void StartProgress(int pSteps, bool pAngry, int pForward, float pPercent)
	{
		// The percent is set before the stepper starts, so the first Step already scales by the
		// new value.
		_cashierPercent = pPercent;
		_stepper = new Stepper(pSteps, false, Deactivate, Step, 0 , pForward);
	}

	public void Step()
	{
		SetPercent(_stepper.GetPercentComplete(LeanTweenType.linear));
	}

	public void Cancel()
	{
		if (_stepper != null)
		{
			_stepper.CancelStepper();
		}
	}

	public void Deactivate()
	{
		Cancel();
	}
}
