/*
 * Repeats a two-second sign animation forever: one full spin over a second, a 2-unit slide left,
 * then a slide back to the start position recorded in Start.
 */
using UnityEngine;


public class SignSpinner : Singleton<SignSpinner>
{
    public GameObject sign;
    private Vector3 startPosition;

    private void Start()
    {
        startPosition = sign.transform.localPosition;
        ActivateSignSpinner();
    }

    private void Update()
    {

    }

    public void ActivateSignSpinner()
    {
        Loop();
    }

    public void Loop()
    {
        LeanTween.rotateAroundLocal(sign, Vector3.forward, 360f, 1).setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveLocalX(sign, startPosition.x - 2f, 0.5f).setDelay(1f);
        LeanTween.moveLocalX(sign, startPosition.x, 0.5f).setDelay(1.5f);
        // Rescheduling after 2 seconds matches the end of the last move (1.5 + 0.5), so cycles do
        // not overlap.
        LeanTween.delayedCall(gameObject, 2, Loop);
    }
}
