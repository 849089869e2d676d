/*
 * Popup behaviour whose Start and Update are empty and which holds no other logic.
 */
using UnityEngine;

public class PopUpRate : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
