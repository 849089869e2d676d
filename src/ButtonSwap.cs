/*
 * Records the segment, product number and floor of a swap button and registers the given action as
 * its click listener.
 */
using UnityEngine.UI;
using UnityEngine;

public class ButtonSwap : MonoBehaviour
{
    private int _productNumber;
    private int _segmentNumber;
    private FloorBase _floor;

    public void InitButton(UnityEngine.Events.UnityAction pAction, int pSegmentNumber, int pProductNumber, FloorBase pFloor)
    {
        _productNumber = pProductNumber;
        _segmentNumber = pSegmentNumber;
        _floor = pFloor;
        gameObject.GetComponent<Button>().onClick.AddListener(pAction);
    }
}
