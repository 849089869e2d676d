/*
 * Builds one combo row inside a container from prefabs. Init stores the segment and product, then
 * walks a list of product IDs: IDs that are equal form one group, each group gets an optional "Nx"
 * count item and a product item, and a plus item separates groups. A negative ID shows the product
 * with its forbidden image on.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class ComboItem : MonoBehaviour
{
	public Transform productComboItemPreFab;
	public Transform plusComboItemPreFab;
	public Transform spacerComboItemPreFab;
	public Transform equalsComboItemPreFab;
	public Transform multipleComboItemPreFab;
	public RectTransform container;
	public UnityEngine.UI.ContentSizeFitter contentSizeFitter;

	public int segmentID;
	public int productID;


	/// <summary>
	/// Returns how often pNumber appears in pList; it is 0 when the list is empty or has no match.
	/// </summary>
	private int CountList(List<int> pList, int pNumber)
	{
		int count = 0;

		for (int i = 0; i < pList.Count; i++)
		{
			if (pList[i] == pNumber)
				count += 1;
		}
		return count;
	}

	public void Init(int pSegment, int pProduct, int pCombo)
	{
		productID = pProduct;
		segmentID = pSegment;

		List<int> hasCombo = new List<int>();
		List<int> noCombo = new List<int>();
		// Has
		if (hasCombo.Count > 0)
		{

			Instantiate<Transform>(spacerComboItemPreFab, container.transform);

			// Each pass handles every copy of the first ID and removes them. The loop stops once
			// the list is empty, so no plus item follows the last group.
			while (true)
			{
				// Example: for [3, 3, -5] the first pass finds two 3s and adds "2x". The second
				// pass handles -5 alone, with no count item.
				List<int> result = hasCombo.FindAll(x => x == hasCombo[0]);

				// Create Multiple Items
				int multiCount = result.Count;
				if (multiCount > 1)
				{
					Transform multiItem = Instantiate<Transform>(multipleComboItemPreFab, container.transform);
					multiItem.GetComponent<MultipleItem>().multipleText.text = multiCount.ToString() + "x";
				}

				//Create Product Item
				Transform productItem = Instantiate<Transform>(productComboItemPreFab, container.transform);

				// The sign only marks the item as forbidden, so the absolute value is used to find
				// the segment and index.
				var segID = ToolCollection.GetProductSegmentByID(Mathf.Abs(hasCombo[0]));
				var proID = ToolCollection.GetProductIndexByID(segID, Mathf.Abs(hasCombo[0]));

				if (hasCombo[0] < 0)
				{
					productItem.GetComponent<ProductComboItem>().forbiddenImage.gameObject.SetActive(true);
				}
				else
				{
					productItem.GetComponent<ProductComboItem>().forbiddenImage.gameObject.SetActive(false);
				}

				productItem.GetComponent<ProductComboItem>().multiplier.gameObject.SetActive(false);
				productItem.GetComponent<ProductComboItem>().multiplierImage.gameObject.SetActive(false);

				// The ID is copied before RemoveAll, because removing the entries changes
				// hasCombo[0].
				int id = hasCombo[0];

				// Remove Products with same ID
				hasCombo.RemoveAll(a => a == id);

				if (hasCombo.Count == 0)
					break;

				// Create Plus Item
				Instantiate<Transform>(plusComboItemPreFab, container.transform);
			}
		}
	}
}
