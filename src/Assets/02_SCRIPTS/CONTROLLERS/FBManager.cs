using UnityEngine;
using Facebook.Unity;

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
