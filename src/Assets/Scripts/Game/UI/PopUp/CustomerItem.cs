/*
 * One row in the customer popup. It keeps its customer index for the buy button and shows or hides
 * an animated upgrade hint.
 */
using UnityEngine;
using TMPro;

public class CustomerItem : MonoBehaviour
{

	public TextMeshProUGUI customer;

	public Transform buyButton;
	public TextMeshProUGUI buyButtonText;

	/// <summary>
	/// Index into the customer lists; Init sets it, and BuyButton passes it on to CustomerPopUp.
	/// </summary>
	private int _customerID;
	public GameObject buttonBGOutline;
	public Transform updateElements;

	public RectTransform arrowPulse;
	public RectTransform arrowScale;

	public void Init(int pCustomerID)
	{

		_customerID = pCustomerID;
	}

	/// <summary>
	/// The popup checks the money and does the unlock; the refresh afterwards hides this row's buy
	/// button once the customer is unlocked.
	/// </summary>
	public void BuyButton()
	{
        // Buy Customers
        Singleton<CustomerPopUp>.Instance.UnlockCustomers(_customerID);
		Singleton<CustomerPopUp>.Instance.UpdatePopUp();
	}


	public void SetUpgrade(bool pUpgrade)
	{

		if (pUpgrade)
		{
			// If the hint is already visible, the method returns so a running animation does not
			// restart on each refresh.
			if (updateElements.gameObject.activeSelf)
				return;

			ActivateAnimation();
			buttonBGOutline.SetActive(true);
		}
		else
		{
			updateElements.gameObject.SetActive(false);
			buttonBGOutline.SetActive(false);
		}
	}

	private void ActivateAnimation()
	{
		// Cancels this object's earlier tweens first, so the endless pulse loop does not pile up
		// on repeated calls.
		LeanTween.cancel(this.gameObject);

		updateElements.gameObject.SetActive(true);

		arrowPulse.gameObject.SetActive(true);
		arrowScale.gameObject.SetActive(true);

		// The pulse moves between 0.6 and 1 over one second without end. Over half a second the
		// second arrow grows from 1 to 5 and fades to clear, then is hidden.
		LeanTween.value(this.gameObject, SetPulse, 0.6f, 1, 1).setLoopPingPong();
		LeanTween.value(this.gameObject, SetScale, 1, 5, 0.5f);
		LeanTween.value(this.gameObject, SetAlpha, 1, 0, 0.5f);

		LeanTween.delayedCall(this.gameObject, 0.5f, () => { arrowScale.gameObject.SetActive(false); });
	}

	private void SetPulse(float pValue)
	{
		arrowPulse.localScale = new Vector3(pValue, pValue);
	}

	private void SetScale(float pValue)
	{
		arrowScale.localScale = new Vector3(pValue, pValue);
	}

	private void SetAlpha(float pValue)
	{
		arrowScale.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, pValue);
	}
}
