/*
 * Switches between a spinning loading view and a login-failure view; PlayFabManager calls Unable
 * when login fails, and Retry shows the loading view again and repeats the login.
 */
using UnityEngine;

public class LoginManager : Singleton<LoginManager>
{
    public GameObject unableContainer;
    public GameObject loadingContainer;
    public GameObject loadingThing;
    
    void Awake()
    {
        loadingContainer.SetActive(true);
        unableContainer.SetActive(false);
    }

    void Update()
    {
        // Scaling by deltaTime keeps the spin speed independent of frame rate.
        loadingThing.transform.RotateAround(Vector3.forward, -Time.deltaTime * 3);
    }

    public void Unable()
    {
        loadingContainer.SetActive(false);
        unableContainer.SetActive(true);
    }

    public void Retry()
    {
        Debug.Log("KAJLKDJSLKDJLK");
        loadingContainer.SetActive(true);
        unableContainer.SetActive(false);

        SingletonPermanent<PlayFabManager>.Instance.Login();
    }
}
