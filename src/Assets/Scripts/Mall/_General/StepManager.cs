/*
 * Broadcasts global steps: MakeStep records the step length and then invokes every Stepper
 * subscribed to the stepper event.
 */
using UnityEngine.Events;

public class StepManager : Singleton<StepManager>
{

    public float stepFactor = 0.5f;
    public int stepLength = 1;
    public int normalStepLength = 1;
    [UnityEngine.HideInInspector]
    public UnityEvent stepper;

    public override void Awake()
    {
        base.Awake();
        stepper = new UnityEvent();
    }

    public void MakeStep(int pSteps = 2)
    {
        // stepLength stays set until the next call, because listeners read it while they handle
        // the event.
        stepLength = pSteps;
        stepper.Invoke();
    }
}
