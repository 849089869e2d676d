/*
 * Cashier upgrade popup for one floor. InitPopUp stores the floor and the action to run on
 * level-up. Every refresh goes through UpdateButtons, which reads the step choice from
 * multiLevelContainer and recomputes price, level label, time gain and button state. It refreshes
 * on each FloorManager.MoneyUpdated event while enabled, after LevelUp runs the stored action, and
 * when the step changes.
 */
using UnityEngine;
using TMPro;

public class PopUpCashier : Singleton<PopUpCashier>, IMultiLevel
{
	public MultiLevelContainer multiLevelContainer;

	public TextMeshProUGUI timeNumber;
	public TextMeshProUGUI levelText;
	public TextMeshProUGUI floorText;
	public TextMeshProUGUI optimalText;
	public TextMeshProUGUI levelUpAddText;
	

	public FloorBase _floor;
	UnityEngine.Events.UnityAction _selectAction;

	public UnityEngine.UI.Image progressBar;
	public UnityEngine.UI.Image progressBarTotal;

	public UnityEngine.UI.Button levelButton;
	public GameObject buttonActive;
	public GameObject buttonDisabled;

	public TextMeshProUGUI buttonActiveText;
	public TextMeshProUGUI buttonDisabledText;

	public BigMoney price;

	public int multiAdd = 0;

	/// <summary>
	/// The level argument is not used; UpdateButtons reads the step directly from
	/// multiLevelContainer.currentLevel.
	/// </summary>
	public void SetMultiLevel(int pLevel)
	{
		OnMoneyUpdate();
	}

	public void InitPopUp(FloorBase pFloor, UnityEngine.Events.UnityAction pAction)
	{
		_selectAction = pAction;
		_floor = pFloor;

		// floorNumber counts from zero, so it is shown plus one.
		floorText.text = "FLOOR " + (_floor.floorNumber + 1);

		price = new BigMoney();

		// _floor must already be set here, because UpdateButtons reads it.
		OnMoneyUpdate();

		multiLevelContainer.SetVisible(false);
	}

	public void LevelUp()
	{
		if (_selectAction != null)
		{
			_selectAction();
		}

		OnMoneyUpdate();
	}

	public void UpdateButtons()
	{
		// Step 0 keeps 0, which later counts as one level through Mathf.Max. Step 1 means 5
		// levels, and step 2 starts at 25 but is replaced by the count the max-cost query returns.
		multiAdd = 0;
		if (multiLevelContainer.currentLevel == 1)
			multiAdd = 5;
		if (multiLevelContainer.currentLevel == 2)
			multiAdd = 25;

		// Cashier speed is treated as maxed once its duration reaches minCashierTime, whatever the
		// level number.
		if (_floor.cashierDuration <= Singleton<FloorManager>.Instance.minCashierTime)
		{
			levelText.text = "LEVEL MAX";
		}
		else
		{
			levelText.text = "LEVEL " + (_floor.cashierLevel);
		}

		timeNumber.text = ToolCollection.StepsToTime(_floor.cashierDuration, true);

		progressBar.fillAmount = _floor.cashierSign._cashierPercent;
		// The two bars fill in opposite amounts, so together they always add up to full.
		progressBarTotal.fillAmount = 1- _floor.cashierSign._cashierPercent;

		if (multiLevelContainer.currentLevel == 2)
		{
			int levelCount = 0;
			// The max option returns the total price and, through levelCount, how many levels that
			// price buys.
			price = Singleton<ValueLibrary>.Instance.GetCashierLevelCostMax(_floor.cashierLevel, _floor.productNumber, ref levelCount);
			multiAdd = levelCount;
		} else
			price = Singleton<ValueLibrary>.Instance.GetCashierLevelCostMulti(_floor.cashierLevel, _floor.productNumber, Mathf.Max(multiAdd, 1));


		if (_floor.cashierDuration > Singleton<FloorManager>.Instance.minCashierTime)
		{
			// Example: level 10 with a step of 5 gives 15, lowered to maxCashierLevels if that is
			// higher than the cap.
			int newLevel = _floor.cashierLevel + Mathf.Max(multiAdd, 1);

			if (newLevel > Singleton<FloorManager>.Instance.maxCashierLevels)
				newLevel = Singleton<FloorManager>.Instance.maxCashierLevels;

			int optimalTime = Singleton<ValueLibrary>.Instance.GetCashierTime(newLevel, _floor.productNumber);
			// The gain is the current duration minus the duration at the target level. When it is
			// not positive, a fixed "-0.5ms" label is shown.
			int changeBy = _floor.cashierDuration - optimalTime;

			if (changeBy <= 0)
			{
				levelUpAddText.text = "-0.5ms";
			} else
			{
				levelUpAddText.text = "-" + changeBy + "ms";
			}

		} else
		{
			levelUpAddText.text = "MAX";
		}

		// The active button shows only when the player can pay and the cashier is not maxed;
		// otherwise the disabled one shows.
		if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(price) && _floor.cashierDuration > Singleton<FloorManager>.Instance.minCashierTime)
		{
			buttonActive.SetActive(true);
			buttonDisabled.SetActive(false);
		}
		else
		{
			buttonActive.SetActive(false);
			buttonDisabled.SetActive(true);
		}

		// At max, both buttons are hidden, overriding the choice above.
		if (_floor.cashierDuration <= Singleton<FloorManager>.Instance.minCashierTime)
		{
			buttonActive.SetActive(false);
			buttonDisabled.SetActive(false);
		}

		// The disabled button copies this label, so both show the same price.
		buttonActiveText.text = "<size=35><sprite=0>" + price.GetNumberString(false) + "<size=45><br>SPEED UP";
		buttonDisabledText.text = buttonActiveText.text;
	}

	private void OnEnable()
	{
		// The handler is added on enable and removed on disable, so a hidden popup does not
		// refresh on money changes.
		FloorManager.MoneyUpdated += OnMoneyUpdate;
	}

	private void OnDisable()
	{
		FloorManager.MoneyUpdated -= OnMoneyUpdate;
	}

	public void OnMoneyUpdate()
	{
		UpdateButtons();
	}
}
