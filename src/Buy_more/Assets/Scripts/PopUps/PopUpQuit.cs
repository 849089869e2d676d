/*
 * Saves the game and then quits the application; Start and Update do nothing.
 */
using UnityEngine;

public class PopUpQuit : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    public void QuitGame()
    {
        SaveGameManager.Instance.SaveGame();
        Application.Quit();
    }
}
