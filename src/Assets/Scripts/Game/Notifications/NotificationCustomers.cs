/*
 * Fills a notification with the customer sprites and name for the segment picked by the current
 * floor count; NotificationManager calls Init when it shows this notification.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NotificationCustomers : MonoBehaviour, INotifications
{

	public Image[] customers;
	public TextMeshProUGUI customerName;



	public void Init(string[] pParameters = null)
	{
		// The segment comes from how many floors exist, so the notification shows the customer
		// group that matches the latest floor.
		int segmentID = ToolCollection.GetProductSegmentByID(Singleton<FloorManager>.Instance.allFloors.Count);

		for (int i = 0; i < customers.Length; i++)
		{
			customers[i].sprite = Singleton<ContentManager>.Instance.customers[segmentID].customerSprite[i];
		}

		customerName.text = Singleton<ContentManager>.Instance.customers[segmentID].name;
	}
}
