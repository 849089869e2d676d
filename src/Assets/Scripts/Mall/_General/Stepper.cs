/*
 * Counts global steps from StepManager toward a goal, calling a per-step action along the way and
 * a callback on completion. Step counts are scaled by StepManager.stepFactor. The stepper
 * subscribes itself when created and unsubscribes on non-looping completion or through
 * CancelStepper.
 */
using UnityEngine;
using System;

public class Stepper
{
    private int _stepCount;
    private int _stepGoal;
    private int _delay;
    private bool _loop;
    public bool running;
    float factor = 0.5f;

    private Action _callBack;
    private Action _step;

    public Stepper(int pSteps, bool pLoop = false, Action pCallBack = null, Action pStepAction = null, int pDelay = 0, int pForwardSteps = 0)
    {
        factor = Singleton<StepManager>.Instance.stepFactor;
        // With the minimum of 2 and a factor of 0.5, the goal is at least 1; 10 steps give a goal
        // of 5.
        if (pSteps < 2)
        {
            pSteps = 2;
        }
        _stepCount = Mathf.RoundToInt(pForwardSteps * factor);
        _stepGoal = Mathf.RoundToInt(pSteps * factor);
        _loop = pLoop;
        _callBack = pCallBack;
        _step = pStepAction;
        _delay = Mathf.RoundToInt(pDelay * factor);
        running = true;
        Singleton<StepManager>.Instance.stepper.AddListener(MakeStep);
    }

    public void UpdateSteps(int pSteps)
    {
        // Keeps the completed fraction while changing the goal. With 2 of 4 steps done, 20 new
        // steps at a factor of 0.5 give a goal of 10 and a count of 5.
        float _percent = GetPercentComplete(LeanTweenType.linear);
        _stepGoal = Mathf.RoundToInt(pSteps * factor);
        _stepCount = Mathf.RoundToInt(_percent * _stepGoal);
    }

    public virtual void MakeStep()
    {
        // The delay counts down by the current step length before any counting starts.
        if (_delay > 0)
        {
            _delay -= Singleton<StepManager>.Instance.stepLength;
            return;
        }

        // Completion fires only once the count passes the goal. With goal 5 and step length 1, the
        // step action runs for counts 0 to 5 and the callback on the seventh call.
        if (_stepCount > _stepGoal)
        {
            _stepCount = _stepGoal;
            if (_callBack != null)
            {
                _callBack();
            }
            if (_loop)
            {
                _stepCount = 0;
            }
            else
            {
                running = false;
                Singleton<StepManager>.Instance.stepper.RemoveListener(MakeStep);
            }
        }
        else if (_step != null)
        {
            _step();
        }
        // This runs on every path after the delay, so a looping stepper restarts at stepLength
        // rather than 0.
        _stepCount += Singleton<StepManager>.Instance.stepLength;
    }

    public void CancelStepper()
    {
        Singleton<StepManager>.Instance.stepper.RemoveListener(MakeStep);
    }

    public int GetCurrentStep()
    {
        return _stepCount;
    }

    public float GetPercentComplete(LeanTweenType pTweenType = LeanTweenType.linear)
    {
        // Count divided by goal, optionally reshaped by one of LeanTween's sine easing curves.
        float _percent = (float)_stepCount / (float)_stepGoal;
        switch (pTweenType)
        {
            case LeanTweenType.easeInSine:
                return LeanTween.easeInSine(0, 1, _percent);
            case LeanTweenType.easeOutSine:
                return LeanTween.easeOutSine(0, 1, _percent);
            case LeanTweenType.easeInOutSine:
                return LeanTween.easeInOutSine(0, 1, _percent);
            default:
                return _percent;
        }
    }

    public int GetStepsLeft()
    {
        return _stepGoal - _stepCount;
    }
}
