/*
 * Fills a notification with the sprite and name of the product that the current floor count points
 * to, through a segment and an index within it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NotificationProduct : MonoBehaviour, INotifications
{

	public Image product;
	public TextMeshProUGUI productName;



	public void Init(string[] pParameters = null)
	{
		int segmentID = ToolCollection.GetProductSegmentByID(Singleton<FloorManager>.Instance.allFloors.Count);
		int IndexID = ToolCollection.GetProductIndexByID(segmentID, Singleton<FloorManager>.Instance.allFloors.Count);

		// The flat sprite list is read at segmentID * 4 + IndexID; for example segment 2 with
		// index 1 reads sprite 9.
		product.sprite = Singleton<ContentManager>.Instance.bigSprites[0].sprites[segmentID * 4 + IndexID];
		productName.text = Singleton<ContentManager>.Instance.productSegments[segmentID].myProducts[IndexID].productName;
	}
}
