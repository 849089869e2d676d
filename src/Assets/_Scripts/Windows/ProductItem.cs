/*
 * Represents one product row in the product popup. Init fills the name, sell text and unlock text
 * for a segment/product pair. Buy charges the unlock cost and selects the product through the
 * owning PopUpProduct. SetUpgrade toggles a highlight and may spawn a pooled tutorial arrow, which
 * Buy later despawns. Costs come from allFloorValues, indexed by segment*4 + product - 1.
 */
using System;
using DarkTonic.MasterAudio;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ProductItem : MonoBehaviour
{
	public Image productImage;
	public TextMeshProUGUI productName;
	public TextMeshProUGUI sellText;
	public TextMeshProUGUI costText;

	public GameObject buyButton;
	public GameObject selectButton;
	public GameObject selectedButton;
	public GameObject lockedButton;

	public Transform updateElements;
	public RectTransform arrowPulse;
	public RectTransform arrowScale;

	public GameObject buttonBGOutline;
	public GameObject flare;

	[HideInInspector]
	public Transform arrow;
	public Transform arrowTransform;

	public int productID;
	public int segmentID;

	private PopUpProduct _popUpProduct;

	private bool unlocked = true;

	/// <summary>
	/// The activation work runs only when the outline goes from hidden to shown, so repeated true
	/// calls do not re-check or re-spawn the arrow.
	/// </summary>
	public void SetUpgrade (bool pUpgrade)
	{
		if (pUpgrade) {
			if (!buttonBGOutline.activeSelf) {
				SetArrow ();
				buttonBGOutline.SetActive (true);
				flare.SetActive (true);
			}
		} else {
			buttonBGOutline.SetActive (false);
			flare.SetActive (false);
		}
	}

	/// <summary>
	/// Fades the outline from opaque to clear while growing it from 1x to 1.5x over 2 s. It then
	/// reschedules itself after 3 s, which leaves a 1 s gap per cycle, and keeps going until the
	/// tweens on this object are cancelled.
	/// </summary>
	void MakeScaleAnimation ()
	{
		LeanTween.value (gameObject, SetAlphaOutline, 1.0f, 0.0f, 2.0f).setEase (LeanTweenType.easeOutSine);
		LeanTween.value (gameObject, SetScaleOutline, 1.0f, 1.5f, 2.0f).setEase (LeanTweenType.easeOutSine);
		LeanTween.delayedCall (gameObject, 3.0f, MakeScaleAnimation);
	}

	void SetAlphaOutline (float pValue)
	{
		buttonBGOutline.GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, pValue);
	}

	void SetScaleOutline (float pValue)
	{
		buttonBGOutline.transform.localScale = Vector3.one * pValue;
	}

	/// <summary>
	/// Cancelling every tween on this object first also stops a running outline loop. The pulse
	/// ping-pongs between 0.6 and 1 without end, while the scale arrow bursts from 1 to 5 and fades
	/// out in 0.5 s before it is hidden.
	/// </summary>
	void ActivateAnimation ()
	{
		LeanTween.cancel (gameObject);
		updateElements.gameObject.SetActive (true);
		arrowPulse.gameObject.SetActive (true);
		arrowScale.gameObject.SetActive (true);
		LeanTween.value (gameObject, SetPulse, 0.6f, 1.0f, 1.0f).setLoopPingPong ();
		LeanTween.value (gameObject, SetScale, 1.0f, 5.0f, 0.5f);
		LeanTween.value (gameObject, SetAlpha, 1.0f, 0.0f, 0.5f);
		LeanTween.delayedCall (gameObject, 0.5f, () => {
			arrowScale.gameObject.SetActive (false);
		});
	}

	void SetPulse (float pValue)
	{
		arrowPulse.localScale = new Vector3 (pValue, pValue);
	}

	void SetScale (float pValue)
	{
		arrowScale.localScale = new Vector3 (pValue, pValue);
	}

	void SetAlpha (float pValue)
	{
		arrowScale.GetComponent<Image> ().color = new Color (1.0f, 1.0f, 1.0f, pValue);
	}

	public void Select ()
	{
		MasterAudio.PlaySound ("TickCowbell");
		_popUpProduct.Select (segmentID, productID);
		_popUpProduct.UpdatePopUp ();
	}

	public void Buy ()
	{
		// Cost index example: segment 1, product 2 reads allFloorValues[1*4 + 2 - 1], which is
		// allFloorValues[5].
		if (FloorManager.Instance.currentMoney.IsGreaterOrEqual (ValueLibrary.Instance.mallLibrary.allFloorValues [(segmentID * 4) + productID - 1].productBuyCostBig)) {
			int index = ToolCollection.GetProductIDbyIndex (segmentID, productID);
			// Unlocking, storing the choice on the floor and selecting happen only when the
			// product is not yet recorded in productsUnlocked.
			if (!ToolCollection.ContainsKeyValue (FloorManager.Instance.productsUnlocked, segmentID, index)) {
				ToolCollection.Add (FloorManager.Instance.productsUnlocked, segmentID, index);
				_popUpProduct._floor.productID = productID;
				_popUpProduct._floor.segmentID = segmentID;
				Select ();
			}

			// The tutorial arrow goes back to the "Assets" pool and the reference is cleared, so
			// SetArrow may spawn one again.
			if (arrow != null) {
				PoolManager.Pools ["Assets"].Despawn (arrow);
				arrow = null;
			}

			FloorManager.Instance.currentMoney.Sub (ValueLibrary.Instance.mallLibrary.allFloorValues [(segmentID * 4) + productID - 1].productBuyCostBig);
			GuiManager.Instance.UpdateCash ();
			FloorManager.Instance.UpdateMoney ();
			MasterAudio.PlaySound ("CelestaUp");
		}
	}

	public void Init (int pSegment, int pProduct, PopUpProduct pPopUpProduct)
	{
		_popUpProduct = pPopUpProduct;
		productID = pProduct;
		segmentID = pSegment;
		productName.text = ContentManager.Instance.productSegments [pSegment].myProducts [pProduct].productName;
		sellText.text = "Sell for <size=40><b>$" + ValueLibrary.Instance.mallLibrary.productSellCost [segmentID].GetBigMoneyValue (pProduct).GetNumberString (false);
		// Segment 0, product 0 has no preceding cost entry (its index would be -1), so its cost
		// text is left as it is.
		if(segmentID * 4 + pProduct > 0)
		costText.text = "$" + ValueLibrary.Instance.mallLibrary.allFloorValues [(segmentID * 4) + pProduct - 1].productBuyCostBig.GetNumberString (false) + "<br><size=40>UNLOCK";
	}

	void SetArrow ()
	{
		// The tutorial arrow appears only for segment 0, product 1 on mall 1, and only while all
		// of these hold: that product is still locked, the buy button is showing, there are at
		// least two floors, and the first floor's stock level is above 1.
		int index = ToolCollection.GetProductIDbyIndex (0, 1);
		if (productID == 1 && segmentID == 0 && arrow == null && !ToolCollection.ContainsKeyValue (FloorManager.Instance.productsUnlocked, 0, index) && FloorManager.Instance.allFloors [0].stockLevel > 1 && buyButton.activeSelf && FloorManager.Instance.allFloors.Count > 1 && GameManager.Instance.currentMall == 1) {
			// Spawned from the pool and reset to the anchor's local origin at unit scale.
			arrow = PoolManager.Pools ["Assets"].Spawn ("ArrowButton");
			arrow.parent = arrowTransform;
			arrow.localScale = Vector3.one;
			arrow.localPosition = Vector3.zero;
		}
	}
}
