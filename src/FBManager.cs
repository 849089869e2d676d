/*
 * Persistent singleton component whose own three methods all have empty bodies.
 */
using UnityEngine;

public class FBManager : SingletonPermanent<FBManager>
{   
    void Awake()
    {
            
    }

    void InitCallback()
    {
    }


    private void OnHideUnity(bool isGameShown)
    {
    }
}
