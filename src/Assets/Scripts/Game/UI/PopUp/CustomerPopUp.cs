/*
 * Customer unlock popup. CreatePopUp must run first: it adds one row per ContentManager customer
 * with its price, keeping rows in the same order as the customer indices. UnlockCustomers pays for
 * a customer through FloorManager, and UpdatePopUp shows buy buttons only for customers that are
 * still locked.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomerPopUp : Singleton<CustomerPopUp>
{
	public RectTransform container;
	public UnityEngine.UI.ScrollRect scrollRect;

	public Transform customerPreFab;
	public Transform spacerSmallPreFab;

	/// <summary>
	/// The list position equals the customer index, which both SetUpgrade and UpdatePopUp depend
	/// on.
	/// </summary>
	private List<CustomerItem> customers;

	private bool firstOpen = true;

	public void SetUpgrade(int pSegment, bool pUpgrade)
	{
		customers[pSegment].SetUpgrade(pUpgrade);
	}

	public void ResetScrollPosition()
	{
		scrollRect.normalizedPosition = new Vector2(0, 1);
	}

	/// <summary>
	/// Does nothing when current money is below the customer's cost. Otherwise it records the
	/// unlock once, takes the money, and refreshes the cash display, the price tags and this popup
	/// in that order. It then adds a key-value entry for the customer with -1, unless it is already
	/// there, before the customer pool is rebuilt.
	/// </summary>
	public void UnlockCustomers(int pCustomer)
	{
        // Enough Mony
        if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(Singleton<ValueLibrary>.Instance.mallLibrary.allCustomerValues[pCustomer].customerBuyCostBig))
		{
			// Customer Unlock
			if (!Singleton<FloorManager>.Instance.customersUnlocked.Contains(pCustomer))
				Singleton<FloorManager>.Instance.customersUnlocked.Add(pCustomer);

			// Remove Cash
			Singleton<FloorManager>.Instance.currentMoney.Sub(Singleton<ValueLibrary>.Instance.mallLibrary.allCustomerValues[pCustomer].customerBuyCostBig);

			// Update GUI -> Cash
			Singleton<GuiManager>.Instance.UpdateCash();

			// Update Price Tags
			Singleton<FloorManager>.Instance.UpdateMoney();

			// Update Buttons in Customers Menu
			UpdatePopUp();

			// Update Customer Selection
			if (!ToolCollection.ContainsKeyValue(Singleton<FloorManager>.Instance.productsUnlocked, pCustomer, -1))
				ToolCollection.Add(Singleton<FloorManager>.Instance.productsUnlocked, pCustomer, -1);
			Singleton<FloorManager>.Instance.UpdateCustomerPool();
		}
	}

	public void CreatePopUp()
	{
		customers = new List<CustomerItem>();

		for (int i = 0; i < Singleton<ContentManager>.Instance.customers.Count; i++)
		{
			Transform go = Instantiate<Transform>(customerPreFab, container.transform);
			go.GetComponent<CustomerItem>().customer.text = Singleton<ContentManager>.Instance.customers[i].name;
			// The label is rich text for TextMeshPro: the price, then a line break, then UNLOCK at
			// size 40.
			go.GetComponent<CustomerItem>().buyButtonText.text = "$" + Singleton<ValueLibrary>.Instance.mallLibrary.allCustomerValues[i].customerBuyCostBig.GetNumberString(false) + "<br><size=40>UNLOCK";
			go.GetComponent<CustomerItem>().Init(i);
			customers.Add(go.GetComponent<CustomerItem>());

			// A small spacer follows every customer row, including the last.
			Instantiate<Transform>(spacerSmallPreFab, container.transform);
		}
	}

	public void UpdatePopUp()
	{
		for (int i = 0; i < customers.Count; i++)
		{
			// The loop runs over the rows built by CreatePopUp, and each row checks its own index
			// against the unlocked list.
			if (Singleton<FloorManager>.Instance.customersUnlocked.Contains(i))
			{
				// Hide -> Buy Button
				customers[i].buyButton.gameObject.SetActive(false);
			}
			else
			{
				customers[i].buyButton.gameObject.SetActive(true);
			}
		}
	}

	private void OnEnable()
	{
		// Only the first time the popup is enabled, the scroll view jumps to the top; (0, 1) is
		// the top-left position. Later openings keep where the user left it.
		if (firstOpen)
		{
			ResetScrollPosition();
			firstOpen = false;
		}
	}
}
