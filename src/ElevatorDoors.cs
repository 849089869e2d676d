/*
 * Slides the two elevator doors apart or together with an easeOutSine stepper. Awake must run
 * first, since it records the closed positions and derives open positions that lie distance units
 * outward.
 */
using UnityEngine;

public class ElevatorDoors : MonoBehaviour {

	public Transform leftDoor;
	public Transform rightDoor;
	Stepper _stepper;
	System.Action _callBack;
	bool _close;
	Vector3 startLeft;
	Vector3 startRight;
	Vector3 endLeft;
	Vector3 endRight;
	public float distance = 6.5f;

	public GameObject doorOutline;
	
	void Awake () 
	{
		startLeft = leftDoor.localPosition;
		startRight = rightDoor.localPosition;
		endLeft = startLeft + Vector3.left * distance;
		// Subtracting Vector3.left moves right, so with distance 6.5 the left door opens 6.5 units
		// left and the right door 6.5 units right.
		endRight = startRight - Vector3.left * distance;
	}

	public void Init (int pSteps, bool pClose = true, int pDelay = 0, System.Action pCallback = null)
	{
		_stepper = new Stepper(pSteps, false, Deactivate, Step, pDelay);
		_callBack = pCallback;
		_close = pClose;
	}

	public void OpenDirect ()
	{
		leftDoor.localPosition = startLeft + Vector3.left * distance;
		rightDoor.localPosition = startRight - Vector3.left * distance;
	}

	/// <summary>
	/// Opening moves from start toward end by the eased percent, and closing moves from end back
	/// toward start. At an eased 0.5 each door sits 3.25 units from either end.
	/// </summary>
	public void Step()
	{
		if (!_close)
		{
			leftDoor.localPosition = startLeft + Vector3.left * distance * _stepper.GetPercentComplete(LeanTweenType.easeOutSine);
			rightDoor.localPosition = startRight - Vector3.left * distance * _stepper.GetPercentComplete(LeanTweenType.easeOutSine);
		}else{
			leftDoor.localPosition = endLeft - Vector3.left * distance * _stepper.GetPercentComplete(LeanTweenType.easeOutSine);
			rightDoor.localPosition = endRight + Vector3.left * distance * _stepper.GetPercentComplete(LeanTweenType.easeOutSine);
		}
	}

	public void Deactivate()
	{
		// One more Step applies the final position before the callback runs.
		Step();

		if (_callBack != null)
		{
			_callBack();
		}
	}
}
