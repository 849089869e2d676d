/*
 * Singleton component whose Start and Update are empty, so it adds no behaviour of its own.
 */
using UnityEngine;

public class ButtonOpenMall : Singleton<ButtonOpenMall>
{
    void Start()
    {

    }

    void Update()
    {

    }
}
