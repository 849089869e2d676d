/*
 * Flies a pooled coin along a path. A 30-step looping move stepper positions it, while a separate
 * lifetime stepper of pSteps decides when Deactivate cancels both, fires the callback and returns
 * the coin to the "Assets" pool.
 */
using UnityEngine;
using PathologicalGames;

public class DollarSmall : MonoBehaviour {

	Stepper _stepper;
	Stepper _moveStepper;
	public PolyLine _polyLine;
	System.Action _callback;

	public void Init(int pSteps, PolyLine pPolyLine, System.Action pCallback, int pForward)
	{
		_stepper = new Stepper(pSteps, false, Deactivate, null , 0, pForward);
		_moveStepper = new Stepper(30, true, null, Step, 0, 0);
		_callback = pCallback;
		_polyLine = pPolyLine;
	}

	/// <summary>
	/// Changes only the lifetime stepper's length; the flight speed stays at 30 steps.
	/// </summary>
	public void UpdateStepper(int pSteps)
	{
		if (_stepper != null)
		{
			_stepper.UpdateSteps(pSteps);
		}
	}

	public void Step(){
		transform.position = _polyLine.GetPointOnPathPercent(_moveStepper.GetPercentComplete(LeanTweenType.linear));
	}
	
	public void Deactivate(){
		_moveStepper.CancelStepper();
		_stepper.CancelStepper();

		if (_callback != null)
		{
			_callback();
		}

		PoolManager.Pools["Assets"].Despawn(transform);

	}

	void OnSpawned(){

	}
	void OnDespawned(){

	}
}
