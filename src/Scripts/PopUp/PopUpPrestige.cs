/*
 * Resets the current mall. It deletes the PlayerPrefs save under "Mall" plus GameManager's mall
 * string, sets switchMalls, stops all tweens, shows the loading overlay and reloads scene index 1
 * asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpPrestige : MonoBehaviour
{
    public void PrestigeReset(){
        PlayerPrefs.DeleteKey("Mall" + SingletonPermanent<GameManager>.Instance.GetMallString());

        SingletonPermanent<GameManager>.Instance.switchMalls = true;
        LeanTween.cancelAll(); //just to make sure everything is clear
        Singleton<GuiManager>.Instance.loadingContainer.SetActive(true);
        StartCoroutine(LoadMallScene());
    }

    IEnumerator LoadMallScene(){
        var asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
        
        while (!asyncLoad.isDone){
            yield return null;
        }
    }
}
