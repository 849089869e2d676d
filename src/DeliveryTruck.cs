/*
 * Slides the truck in from enterDistance to the right of its parked local position, and shows the
 * delivery box's layer for one animationTime.
 */
using UnityEngine;

public class DeliveryTruck : MonoBehaviour {

	public DeliveryBox deliveryBox;
	public float enterDistance = 60f;
	public float animationTime = 0.5f;

	Vector3 _parkPosition;

	void Awake ()
	{
		// Captured once, so every entry ends at the starting local position.
		_parkPosition = transform.localPosition;
	}

	public void EnterAnimation ()
	{
		// Stops an unfinished slide from fighting the new one.
		LeanTween.cancel(gameObject);
		transform.localPosition = _parkPosition + Vector3.right * enterDistance;
		LeanTween.moveLocalX(gameObject, _parkPosition.x, animationTime).setEase(LeanTweenType.easeOutSine);
		deliveryBox.SetLayer(true);
	}

	public void MakeBoxAnimation ()
	{
		deliveryBox.SetLayer(true);
		LeanTween.delayedCall(gameObject, animationTime, () => { deliveryBox.SetLayer(false); });
	}
}
