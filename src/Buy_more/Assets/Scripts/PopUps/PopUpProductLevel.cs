/*
 * Shows and carries out product upgrades for one floor in a popup. InitPopUp stores the floor and
 * fills the labels that stay fixed. After that, every refresh goes through UpdateButtons, which
 * rebuilds the level, price and button texts and ends in SetBar. SetBar chooses between the cash
 * level-up view and the mega-coin upgrade view, which appears at each multiple of the stretch
 * factor and is filled by SetMegaUpgradeImages. LevelUpCash buys one level with money, while
 * LevelUpCoins buys one level with mega cash and recomputes the tier. While enabled the popup
 * refreshes on every FloorManager.MoneyUpdated, so _floor must be set by InitPopUp before any
 * money update reaches it.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class PopUpProductLevel : Singleton<PopUpProductLevel>, IMultiLevel
{
	/// <summary>
	/// The floor whose product is shown; every refresh reads it.
	/// </summary>
	public FloorBase _floor;
	UnityEngine.Events.UnityAction _selectAction;

	public TMPro.TextMeshProUGUI productText;
	public TMPro.TextMeshProUGUI levelText;
	public TMPro.TextMeshProUGUI costText;
	public TMPro.TextMeshProUGUI segmentText;
	public TMPro.TextMeshProUGUI levelUpAddText;

	public TMPro.TextMeshProUGUI floorText;
	public TMPro.TextMeshProUGUI nextUpgradeText;
	public TMPro.TextMeshProUGUI nextUpgradeTextInfo;

	public GameObject buttonActive;
	public GameObject buttonDisabled;

	public TMPro.TextMeshProUGUI buttonActiveText;
	public TMPro.TextMeshProUGUI buttonDisabledText;
	public TMPro.TextMeshProUGUI buttonActiveTextCoins;

	public Image productImage;
	public Image productImageOld;
	public Image productImageNew;
	public Image productImageMask;

	public GameObject barContainer;

	public Image frontBar;
	public Image backBar;

	public TMPro.TextMeshProUGUI oldUpgrade;
	public TMPro.TextMeshProUGUI newUpgrade;
	public TMPro.TextMeshProUGUI oldPrice;
	public TMPro.TextMeshProUGUI newPrice;

	public GameObject coinContainer;
	public GameObject cashContainer;

	#region Init Methods

	/// <summary>
	/// Ignores pLevel: this popup offers no multi-level choice, so a switch only refreshes the
	/// display.
	/// </summary>
	public void SetMultiLevel(int pLevel)
	{
		OnMoneyUpdate();
	}

	public void InitPopUp (FloorBase pFloor, UnityEngine.Events.UnityAction pAction)
	{
		// set localvars
		_selectAction = pAction;
		_floor = pFloor;

		// floorNumber is zero-based, so floor 0 is shown as FLOOR 1.
		floorText.text = "FLOOR " + (_floor.floorNumber + 1);
		segmentText.text = ContentManager.Instance.productSegments [_floor.segmentID].name;

		// bigSprites is indexed by tier, and each tier's list holds four products per segment, so
		// segment 2, product 1 maps to index 2*4+1 = 9.
		productImage.sprite = ContentManager.Instance.bigSprites [_floor.megaUpgrade].sprites [_floor.segmentID * 4 + _floor.productID];

		OnMoneyUpdate();
	}

	public void LevelUpCoins()
	{
		// The cost is taken at the current level, before the increment; without enough mega cash
		// the shop popup opens instead.
		if (SaveGameManager.Instance.generalSettings.megaCash >= ValueLibrary.Instance.GetProductMegaUpgrade(_floor.productLevel, _floor.productNumber))
		{
			// Kept for the spend log, because productLevel changes below.
			int spentMegaCoins = ValueLibrary.Instance.GetProductMegaUpgrade(_floor.productLevel, _floor.productNumber);
			SaveGameManager.Instance.generalSettings.megaCash -= ValueLibrary.Instance.GetProductMegaUpgrade(_floor.productLevel, _floor.productNumber);
			// Saved at once so the deducted mega cash is persisted.
			SaveGameManager.Instance.SaveGeneralSettings();


			_floor.productLevel++;

			// Keeps the level at or below maxProductLevels.
			_floor.productLevel = Mathf.Min(_floor.productLevel, FloorManager.Instance.maxProductLevels);

			// Tier = floor((level - 1) / stretch factor). With a factor of 25, levels 1 to 25 give
			// tier 0 and level 26 gives tier 1; level 0 gives -1, which the next check raises to
			// 0.
			_floor.megaUpgrade = Mathf.FloorToInt((float)(_floor.productLevel-1)/ (float) ValueLibrary.Instance.mallLibrary.productLevelStetchFactor);

			if (_floor.megaUpgrade < 0)
			{
				_floor.megaUpgrade = 0;
			}

			// Cashier, shelf and product values depend on productLevel, so they are recalculated
			// before any display refresh.
			_floor.CalculateCashierLevel();
			_floor.CalculateShelfLevel();
			_floor.CalculateProductLevel();
	
			GuiManager.Instance.UpdateCash();
			FloorManager.Instance.UpdateMoney();
			FloorManager.Instance.UpdateMegaCoins();
			FloorManager.Instance.CalculateIdleMoney();
	
			MasterAudio.PlaySound("CelestaUp", 1);
	
			FloorManager.Instance.LogSpendMegaCoins(spentMegaCoins, "PRODUCTUPGRADE");
			// The floor's product button, this popup's image and the shelf sprites all switch to
			// the new tier.
			_floor.productButton.SetProductPicture(_floor.segmentID, _floor.productID, _floor.megaUpgrade);

			productImage.sprite = ContentManager.Instance.bigSprites [_floor.megaUpgrade].sprites [_floor.segmentID * 4 + _floor.productID];

			_floor.UpdateShelfProductSprites();
			UpdateButtons();
		}
		else
		{
			GuiManager.Instance.ShopPopUp();
		}
	}

	public void LevelUpCash()
	{
		// Needs money covering productLevelCost and a level below the maximum, otherwise nothing
		// happens. megaUpgrade is left unchanged here; only LevelUpCoins recomputes it.
		if (FloorManager.Instance.currentMoney.IsGreaterOrEqual(_floor.productLevelCost) && _floor.productLevel < FloorManager.Instance.maxProductLevels)
		{
			FloorManager.Instance.currentMoney.Sub(_floor.productLevelCost);

			_floor.productLevel++;
			_floor.productLevel = Mathf.Min(_floor.productLevel, FloorManager.Instance.maxProductLevels);
			_floor.CalculateCashierLevel();
			_floor.CalculateShelfLevel();
			_floor.CalculateProductLevel();
	
			GuiManager.Instance.UpdateCash();
			FloorManager.Instance.UpdateMoney();
			FloorManager.Instance.UpdateMegaCoins();
			FloorManager.Instance.CalculateIdleMoney();

			MasterAudio.PlaySound("CelestaUp", 1);

			UpdateButtons();
		}
	}
	#endregion
	/// <summary>
	/// MoneyUpdated is static, so the handler is removed on disable to keep a hidden popup from
	/// refreshing.
	/// </summary>
	void OnEnable()
	{
		FloorManager.MoneyUpdated += OnMoneyUpdate;
	}

	void OnDisable()
	{
		FloorManager.MoneyUpdated -= OnMoneyUpdate;
	}

	/// <summary>
	/// Fills the before/after view of a tier upgrade with old and new sprites, prices and tier
	/// names. The next tier is capped at 4, the highest name in the switches.
	/// </summary>
	void SetMegaUpgradeImages(int pMegaUpgrade)
	{
		int newMegaUpgrade = pMegaUpgrade + 1;

		if (newMegaUpgrade > 4)
		{
			newMegaUpgrade = 4;
		}
		productImageNew.sprite = ContentManager.Instance.bigSprites [newMegaUpgrade].sprites [_floor.segmentID * 4 + _floor.productID];
		productImageOld.sprite = ContentManager.Instance.bigSprites [pMegaUpgrade].sprites [_floor.segmentID * 4 + _floor.productID];
		productImageMask.sprite = ContentManager.Instance.bigSprites [newMegaUpgrade].sprites [_floor.segmentID * 4 + _floor.productID];

		// The old price is for the top level of the current tier and the new price for one level
		// above it in the next tier; with a factor of 25 at tier 0 these are level 25 at tier 0
		// and level 26 at tier 1.
		oldPrice.text = "SELLS FOR\n$" + ValueLibrary.Instance.GetProductCost((_floor.megaUpgrade + 1) * (ValueLibrary.Instance.mallLibrary.productLevelStetchFactor), _floor.productNumber, _floor.megaUpgrade).GetNumberString();
		newPrice.text = "SELLS FOR\n$" + ValueLibrary.Instance.GetProductCost((_floor.megaUpgrade + 1) * (ValueLibrary.Instance.mallLibrary.productLevelStetchFactor) + 1, _floor.productNumber, _floor.megaUpgrade + 1).GetNumberString();

		switch(pMegaUpgrade)
		{
			case 0: oldUpgrade.text = "BASIC";
				break;
			case 1: oldUpgrade.text = "BRONZE";
				break;
			case 2: oldUpgrade.text = "SILVER";
				break;
			case 3: oldUpgrade.text = "GOLD";
				break;
			case 4: oldUpgrade.text = "DIAMOND";
				break;
		}

		switch(newMegaUpgrade)
		{
			case 0: newUpgrade.text = "BASIC";
				break;
			case 1: newUpgrade.text = "BRONZE";
				break;
			case 2: newUpgrade.text = "SILVER";
				break;
			case 3: newUpgrade.text = "GOLD";
				break;
			case 4: newUpgrade.text = "DIAMOND";
				break;
		}
	}

	/// <summary>
	/// exponent counts the completed stretches and rest is the level within the current one. With a
	/// factor of 25 and level 30, exponent is 1 and rest is 5, so the front bar fills 5/25 = 0.2
	/// and the label reads LEVEL 50.
	/// </summary>
	void SetBar(int pFront, int pBack)
	{
		int levels = pFront;
		int base1 = ValueLibrary.Instance.mallLibrary.productLevelStetchFactor;
		int exponent = Mathf.FloorToInt((float)levels/base1);

		int rest = levels - (base1 * exponent);


		float segmentFloorStets = 1f/base1;

		if (rest != 0)
		{
			frontBar.fillAmount = segmentFloorStets * rest;
		}
		else
		{
			frontBar.fillAmount = segmentFloorStets * exponent;
		}

		backBar.fillAmount = segmentFloorStets * (rest + 1 + pBack);

		backBar.fillAmount = 0;
		nextUpgradeText.text = "LEVEL " + ((exponent + 1) * ValueLibrary.Instance.mallLibrary.productLevelStetchFactor);



		// A rest of 0 means the level sits exactly on a tier boundary, such as 25 or 50. There,
		// except at level 0 or the maximum, the bar is hidden and the mega-coin upgrade replaces
		// the cash one.
		if (rest == 0 && _floor.productLevel > 0 && _floor.productLevel < FloorManager.Instance.maxProductLevels)
		{
			SetMegaUpgradeImages(_floor.megaUpgrade);
			coinContainer.gameObject.SetActive(true);
			cashContainer.gameObject.SetActive(false);

			FloorManager.Instance.UpdateMegaCoins();

			barContainer.SetActive(false);
			// Turns super cash on if it is still off when a tier upgrade is offered.
			if (!GameManager.Instance.superCashEnabled)
				GuiManager.Instance.EnableSuperCash();
		}
		else
		{
			barContainer.SetActive(true);
			coinContainer.gameObject.SetActive(false);
			cashContainer.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Rebuilds every text and button state from _floor; SetBar runs last and decides which
	/// container is visible.
	/// </summary>
	public void UpdateButtons()
	{
		if (_floor.productLevel >= FloorManager.Instance.maxProductLevels)
		{
			barContainer.SetActive(true);
			coinContainer.gameObject.SetActive (false);
			cashContainer.gameObject.SetActive (true);
		}
		// Mega-coin price at the current level, shown on the upgrade button.
		int megaCoinActiveTextValue = ValueLibrary.Instance.GetProductMegaUpgrade (_floor.productLevel, _floor.productNumber );

		if (_floor.productLevel >= FloorManager.Instance.maxProductLevels)
		{
			levelText.text = "LEVEL MAX";
			nextUpgradeText.gameObject.SetActive(false);
			nextUpgradeTextInfo.gameObject.SetActive(false);
		}
		else
		{
			levelText.text = "LEVEL " + _floor.productLevel;
			switch (_floor.megaUpgrade)
			{
				case 0:
					levelText.text += " (BASIC)";
					break;
				case 1:
					levelText.text += " (BRONZE)";
					break;
				case 2:
					levelText.text += " (SILVER)";
					break;
				case 3:
					levelText.text += " (GOLD)";
					break;
				case 4:
					levelText.text += " (DIAMOND)";
					break;
			}

		}

		costText.text = "<sprite=0>" + _floor.currentPrice.GetNumberString();


		if (_floor.productLevel < FloorManager.Instance.maxProductLevels)
		{
			BigMoney moneyAdd = new BigMoney();
			// The gain shown is the next level's price minus the current price.
			moneyAdd = ValueLibrary.Instance.GetProductCost(_floor.productLevel + 1, _floor.productNumber, _floor.megaUpgrade);
			moneyAdd.Sub(_floor.currentPrice);
			levelUpAddText.text = "+<sprite=0>" + moneyAdd.GetNumberString();
		}
		else
		{
			levelUpAddText.text = "MAX";
		}
		if (FloorManager.Instance.currentMoney.IsGreaterOrEqual(_floor.productLevelCost))
		{
			buttonActive.SetActive(true);
			buttonDisabled.SetActive(false);
		}
		else
		{
			buttonActive.SetActive(false);
			buttonDisabled.SetActive(true);
		}

		// At the maximum both buttons are hidden, overriding the money check above.
		if (_floor.productLevel >= FloorManager.Instance.maxProductLevels)
		{
			buttonActive.SetActive(false);
			buttonDisabled.SetActive(false);
		}

		buttonActiveText.text = "<size=35><sprite=0>" + _floor.productLevelCost.GetNumberString() + "<size=45><br>LEVEL UP";
		buttonDisabledText.text = buttonActiveText.text;

		buttonActiveTextCoins.text = "<size=35><sprite=1>" + megaCoinActiveTextValue + "<size=45><br>UPGRADE";

		SetBar(_floor.productLevel, 1);

		productText.text = ContentManager.Instance.productSegments[_floor.segmentID].myProducts[_floor.productID].productName;
	}

	public void OnMoneyUpdate()
	{
		UpdateButtons();
	}
}
