using UnityEngine;

public class Elevator : Singleton<Elevator>{

	/// <summary>
	/// Moves the elevator along a PolyLine with an eased stepper. Init must run before Step, which
	/// reads the stepper, tween type and path. When the move ends, the stored callback runs, and
	/// the elevator stays where it stopped. The other methods toggle the delivery guy objects and
	/// snap the elevator to a start position.
	/// </summary>
	Stepper _stepper;
	public PolyLine _polyLine;
	System.Action _callBack;
	public Transform elevatorPoint;
	public Transform productPoint;
	public Transform boxPosition;
	public Transform deliveryBox;
	LeanTweenType _tweenType;
	public GameObject deliveryGuy;
	public GameObject deliveryGuyOutline;
	public GameObject deliveryBoxOutline;

	public void SetOnStart(Transform pPositon)
	{
		transform.position = pPositon.position;
	}

    /// <summary>
    /// easeInOutSine by default, so the elevator speeds up and slows down at both ends of the path.
    /// </summary>
    public void Init(int pSteps, PolyLine pPolyLine, System.Action pCallback, LeanTweenType _ptweenType = LeanTweenType.easeInOutSine)
    {
        _stepper = new Stepper(pSteps, false, Deactivate, Step);
        _callBack = pCallback;
        _tweenType = _ptweenType;
        _polyLine = pPolyLine;
    }

    public void Step(){
		transform.position = _polyLine.GetPointOnPathPercent(_stepper.GetPercentComplete(_tweenType));
	}

	public void Deactivate()
	{
		if (_callBack != null)
		{
			_callBack();
		}
	}

	public void SetDeliveryGuy(bool pActive)
	{
		deliveryGuy.SetActive(pActive);
	}

	public void SetDeliveryGuyOutline(bool pActive)
	{
		deliveryGuyOutline.SetActive(pActive);
	}
}
