/*
 * Popup for raising one floor's stock level. InitPopUp stores the floor and the level-up callback.
 * Every refresh (on init, MoneyUpdated, a multi-level change or after a level-up) runs
 * UpdateButtons, which prices the step picked in the multi-level selector and enables the buy
 * button when current money covers it. The level-up itself is done by the callback passed in, not
 * by this class.
 */
using UnityEngine;

public class PopUpShelf : Singleton<PopUpShelf>, IMultiLevel
{
	public MultiLevelContainer multiLevelContainer;

	public TMPro.TextMeshProUGUI timeNumber;
	public TMPro.TextMeshProUGUI levelText;
	public TMPro.TextMeshProUGUI floorText;

	public TMPro.TextMeshProUGUI shelfSpaceText;
	public TMPro.TextMeshProUGUI optimalText;

	public TMPro.TextMeshProUGUI levelUpAddText;

	public FloorBase _floor;
	UnityEngine.Events.UnityAction _selectAction;

	public UnityEngine.UI.Button levelButton;

	public GameObject buttonActive;
	public GameObject buttonDisabled;

	public TMPro.TextMeshProUGUI buttonActiveText;
	public TMPro.TextMeshProUGUI buttonDisabledText;

	public Transform arrowTransform;

	private Transform arrow;

	public BigMoney price;

	/// <summary>
	/// Levels bought per press; 0 is shown and priced as 1.
	/// </summary>
	public int multiAdd;

	#region Init Methods

	public void SetMultiLevel(int pLevel)
	{
		OnMoneyUpdate();
	}

	public void InitPopUp (FloorBase pFloor, UnityEngine.Events.UnityAction pAction)
	{
		// set localvars
		_selectAction = pAction;
		_floor = pFloor;
		floorText.text = "FLOOR " + (_floor.floorNumber + 1);

		price = new BigMoney();

		OnMoneyUpdate();

		// The multi-level selector starts hidden.
		multiLevelContainer.SetVisible(false);
	}

	/// <summary>
	/// The callback from InitPopUp performs the level-up; with a null callback this only refreshes.
	/// </summary>
	public void LevelUp()
	{
		// perfom levelup
		if (_selectAction != null)
			_selectAction();

		OnMoneyUpdate();
	}

	public void ResetShelfs()
	{

	}

	#endregion

	public void UpdateButtons()
	{
		// Selector 0 buys one level and 1 buys two. Selector 2 buys as many levels as
		// GetStockLevelCostMax reports through levelCount.
		multiAdd = 0;
		if (multiLevelContainer.currentLevel == 1)
			multiAdd = 2;
		if (multiLevelContainer.currentLevel == 2)
			multiAdd = 5;

		levelText.text = "Stock Level " + _floor.stockLevel;
		shelfSpaceText.text = "STOCK SIZE " + _floor.stockLevel;
		if (multiLevelContainer.currentLevel == 2)
		{
			int levelCount = 0;
			price = ValueLibrary.Instance.GetStockLevelCostMax(_floor.stockLevel - 1,
				_floor.productNumber,
				ref levelCount);
			
			multiAdd = levelCount;
		}
		else
		{
			price = ValueLibrary.Instance.GetStockLevelCostMulti(_floor.stockLevel - 1,
				_floor.productNumber, Mathf.Max(multiAdd, 1));
		}
			
		if (_floor.stockLevel < FloorManager.Instance.maxShelfLevels)
			levelUpAddText.text = "+" + Mathf.Max(multiAdd, 1);
		else
		{
			levelUpAddText.text = "MAX";
		}
			
		// The button state depends on money alone; price is also reused for the button label.
		if (FloorManager.Instance.currentMoney.IsGreaterOrEqual(price))
		{
			buttonActive.SetActive(true);
			buttonDisabled.SetActive(false);
		}
		else
		{
			buttonActive.SetActive(false);
			buttonDisabled.SetActive(true);
		}

		buttonActiveText.text = "<size=35><sprite=0>" + price.GetNumberString() + "<size=45><br>STOCK UP";
		buttonDisabledText.text = buttonActiveText.text;

	}
	void OnEnable()
	{
		FloorManager.MoneyUpdated += OnMoneyUpdate;
	}

	void OnDisable()
	{
		FloorManager.MoneyUpdated -= OnMoneyUpdate;
	}

	public void OnMoneyUpdate()
	{
		UpdateButtons();
	}
}
