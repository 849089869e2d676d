/*
 * Shows a delivery box sprite with a capacity label and switches both between the truck and
 * elevator sorting layers. Every frame it rewrites the label from the elevator capacity, so a
 * capacity of 5 reads "5x".
 */
using UnityEngine;
using TMPro;

public class DeliveryBox : MonoBehaviour {

	public SpriteRenderer boxImage;
	public TextMeshPro boxNumber;
	
	public void SetLayer(bool pTruck)
	{	
		if (pTruck)
		{
			boxNumber.GetComponent<MeshRenderer>().sortingLayerName = "DeliveryTruck";
			// The number is always sorted one above the box image so the text draws over it.
			boxNumber.sortingOrder = 4;
			boxImage.sortingLayerName = "DeliveryTruck";
			boxImage.sortingOrder = 3;
		}else{
			boxNumber.GetComponent<MeshRenderer>().sortingLayerName = "Elevator";
			boxNumber.sortingOrder = 3;
			boxImage.sortingLayerName = "Elevator";
			boxImage.sortingOrder = 2;
		}
	}

	public void SetCapacity(int pCapacity)
	{
		boxNumber.text = pCapacity.ToString() + "x";
	}

	void Update()
	{
		SetCapacity(Singleton<FloorManager>.Instance.elevatorCapacity);
	}
}
