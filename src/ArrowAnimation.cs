/*
 * Bobs a UI arrow up and down in step with FloorManager.GlobalPulse; each pulse offset drives both
 * an eased vertical move and a squash-and-stretch scale.
 */
using UnityEngine;

public class ArrowAnimation : MonoBehaviour
{
    Vector2 startPos;

    RectTransform rect;

    private void OnEnable()
    {
        FloorManager.GlobalPulse += SetArrow;
    }

    private void OnDisable()
    {
        FloorManager.GlobalPulse -= SetArrow;
    }

    void SetArrow(float pOffset)
    {
       

        // An offset of 0.5 gives 37.5 units up.
        float moveValue = LeanTween.easeInOutSine(0, 75, pOffset);
        rect.anchoredPosition = Vector2.zero + Vector2.up * moveValue;

        float scaleValue = LeanTween.easeInBounce(1, 0, pOffset);
        rect.localScale = Vector3.one * 1.1f + scaleValue * new Vector3(0.1f, -0.1f, 1);
    }

    void Awake()
    {
        rect = GetComponent<RectTransform>();
    }
}
