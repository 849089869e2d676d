/*
 * Shows a product slot as unlocked or locked by looking up the segment/product pair in
 * productsUnlocked, and outlines the currently chosen product.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductSlot : MonoBehaviour
{
	public Image productImage;
	public Image lockImage;
	public GameObject outline;

	private int productID;

	public void Init (int pSegment, int pProduct, int pCurrentProduct)
	{
		productID = pProduct;
		if (ToolCollection.ContainsKeyValue (FloorManager.Instance.productsUnlocked, pSegment, pProduct)) {
			lockImage.gameObject.SetActive (false);
			productImage.gameObject.SetActive (true);
		} else {
			lockImage.gameObject.SetActive (true);
			productImage.gameObject.SetActive (false);
		}

		// Only the slot whose product equals pCurrentProduct shows the outline.
		if (pProduct == pCurrentProduct) {
			outline.SetActive (true);
		} else {
			outline.SetActive (false);
		}
	}

	public void SetProduct ()
	{
	}
}
