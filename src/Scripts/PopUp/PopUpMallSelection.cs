/*
 * Drives the mall selection popup. Init hides every card container, reads each mall's save from
 * PlayerPrefs, unlocks a mall once the mall before it has enough saved floors, and then calls
 * UpdateMalls. UpdateMalls fills the cards with floors and cash and shows each card's locked,
 * unlocked or coming soon container. For the mall being played, live values from FloorManager
 * replace the saved ones. SelectMall saves, switches GameManager to another mall and reloads scene
 * index 1 through LoadMallScene, while UnlockMall keeps SaveGameManager's unlocked list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;
using DarkTonic.MasterAudio;

public class PopUpMallSelection : Singleton<PopUpMallSelection>
{
    public GameObject loadingContainer;

    /// <summary>
    /// Floor icons for each mall. Each loop below hides the indices below 20 minus the floor count
    /// and shows the indices from there up to 18.
    /// </summary>
    public Transform[] mall1Floors;
    public Transform[] mall2Floors;
    public Transform[] mall3Floors;

    public RectTransform content;

    SaveGameManager.Mall mall1;
    SaveGameManager.Mall mall2;
    SaveGameManager.Mall mall3;

    /// <summary>
    /// Floor counts shown on the cards. They start at 1 and keep their old value when Init finds no
    /// save.
    /// </summary>
    int floorsMall1 = 1;
    int floorsMall2 = 1;
    int floorsMall3 = 1;

    public MiniPopUpMallSelect[] miniPopUps;

    public void Init(bool pFirstLoad = true)
    {
        //INIT POPUP - HIDE AND READ SAVEGAMES
        miniPopUps[0].buyContainer.SetActive(false);
        miniPopUps[0].lockedContainer.SetActive(false);
        miniPopUps[0].unlockedContainer.SetActive(false);
        miniPopUps[0].comingSoon.SetActive(false);

        miniPopUps[1].buyContainer.SetActive(false);
        miniPopUps[1].lockedContainer.SetActive(false);
        miniPopUps[1].unlockedContainer.SetActive(false);
        miniPopUps[1].comingSoon.SetActive(false);

        miniPopUps[2].buyContainer.SetActive(false);
        miniPopUps[2].lockedContainer.SetActive(false);
        miniPopUps[2].unlockedContainer.SetActive(false);
        miniPopUps[2].comingSoon.SetActive(false);

        loadingContainer.SetActive(false);

        // Only a first load scrolls back and rereads the saves. With pFirstLoad false the mall
        // data from the last call is reused, so Init(true) must have run before.
        if(pFirstLoad)
        {
            content.anchoredPosition = Vector2.zero;
            if(PlayerPrefs.HasKey("Mall"))
            {
                mall1 = JsonUtility.FromJson<SaveGameManager.Mall>(PlayerPrefs.GetString("Mall"));
                floorsMall1 = mall1.allFloors.Count;
            }
            else
            {
                // Without a save the mall is an empty floor list with "0" cash, so the unlock
                // checks and BigMoney parsing below still work.
                mall1 = new SaveGameManager.Mall();
                mall1.allFloors = new List<SaveGameManager.Mall.Floor>();
                mall1.currentMoney = "0";
            }
            if (PlayerPrefs.HasKey("Mall_2"))
            {
                mall2 = JsonUtility.FromJson<SaveGameManager.Mall>(PlayerPrefs.GetString("Mall_2"));
                floorsMall2 = mall2.allFloors.Count;
            }
            else
            {
                mall2 = new SaveGameManager.Mall();
                mall2.allFloors = new List<SaveGameManager.Mall.Floor>();
                mall2.currentMoney = "0";
            }
            if (PlayerPrefs.HasKey("Mall_3"))
            {
                mall3 = JsonUtility.FromJson<SaveGameManager.Mall>(PlayerPrefs.GetString("Mall_3"));
                floorsMall3 = mall3.allFloors.Count;
            }
            else
            {
                mall3 = new SaveGameManager.Mall();
                mall3.allFloors = new List<SaveGameManager.Mall.Floor>();
                mall3.currentMoney = "0";
            }
        }

        // Unlocking uses the saved floor count, not the live one, and runs before UpdateMalls so
        // the card already shows as unlocked. Example: with mallAvailableAfterFloor 5 and five
        // saved floors in mall 1, mall 2 unlocks here.
        if (mall1.allFloors.Count >= Singleton<SaveGameManager>.Instance.mallAvailableAfterFloor)
        {
            UnlockMall(2);
        }
        if (mall2.allFloors.Count >= Singleton<SaveGameManager>.Instance.mallAvailableAfterFloor)
        {
            UnlockMall(3);
        }

        UpdateMalls();

        miniPopUps[1].headline.text = "MALL 2";

        // Runs after UpdateMalls because that call may replace floorsMall2 with the live count.
        // Example: 3 floors gives 20 - 3 = 17, so indices 17 and 18 are shown and 0 to 16 are
        // hidden.
        for (int i = 18; i >= 0; i--)
        {
            if (i < 20 - floorsMall2)
            {
                mall2Floors[i].gameObject.SetActive(false);
            }
            else
            {
                mall2Floors[i].gameObject.SetActive(true);
            }
        }

        miniPopUps[2].headline.text = "MALL 3";

        for (int i = 18; i >= 0; i--)
        {
            if (i < 20 - floorsMall3)
            {
                mall3Floors[i].gameObject.SetActive(false);
            }
            else
            {
                mall3Floors[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Mall 1 is always shown unlocked. Malls 2 and 3 depend on the card's available flag and on
    /// SaveGameManager's unlocked list.
    /// </summary>
    void UpdateMalls()
    {

        //UNLOCKED ITEM
        miniPopUps[0].unlockedContainer.SetActive(true);

        BigMoney tempBig = new BigMoney();
        // For the mall being played, the saved values are overwritten with FloorManager's live
        // cash and floor count. Its select button is hidden, and the numbers text moves to y 10
        // instead of 37.
        if(SingletonPermanent<GameManager>.Instance.currentMall == 1)
        {
            mall1.currentMoney = Singleton<FloorManager>.Instance.currentMoney.GetString();
            floorsMall1 = Singleton<FloorManager>.Instance.allFloors.Count;
            miniPopUps[0].buttonSelect.gameObject.SetActive(false);
            miniPopUps[0].numbers.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 10f);
            tempBig.CreateFromString(Singleton<FloorManager>.Instance.currentMoney.GetString());
        }
        else
        {
            tempBig.CreateFromString(mall1.currentMoney);
            miniPopUps[0].numbers.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 37f);
        }

        miniPopUps[0].headline.text = "MALL 1";
        // TextMeshPro rich text: floors out of 20, a small gap, then the cash formatted by
        // BigMoney.
        miniPopUps[0].numbers.text = "FLOORS\n" + floorsMall1 + "/20<size=10>\n\n<size=25>CASH\n$" + tempBig.GetNumberString(false);

        for (int i = 18; i >= 0; i--)
        {
            if (i < 20 - floorsMall1)
            {
                mall1Floors[i].gameObject.SetActive(false);
            }
            else
            {
                mall1Floors[i].gameObject.SetActive(true);
            }
        }

        // A card that is not available shows coming soon, whatever the unlock list holds.
        if (miniPopUps[1].available)
        {
            //LOGIC FOR MALL 2

            if (Singleton<SaveGameManager>.Instance.unlockedMalls.malls.Contains(2))
            {
                miniPopUps[1].unlockedContainer.SetActive(true);

                BigMoney tempBig2 = new BigMoney();
                if (SingletonPermanent<GameManager>.Instance.currentMall == 2)
                {
                    mall2.currentMoney = Singleton<FloorManager>.Instance.currentMoney.GetString();
                    floorsMall2 = Singleton<FloorManager>.Instance.allFloors.Count;
                    miniPopUps[1].buttonSelect.gameObject.SetActive(false);
                    miniPopUps[1].numbers.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 10f);
                    tempBig2.CreateFromString(Singleton<FloorManager>.Instance.currentMoney.GetString());
                }
                else
                {
                    tempBig2.CreateFromString(mall2.currentMoney);
                    miniPopUps[1].numbers.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 37f);
                }

                miniPopUps[1].numbers.text = "FLOORS\n" + floorsMall2 + "/20<size=10>\n\n<size=25>CASH\n$" + tempBig2.GetNumberString(false);


            }
            else
            {
                miniPopUps[1].lockedContainer.SetActive(true);

                miniPopUps[1].lockedText.text = "REACH\n<b>FLOOR " + Singleton<SaveGameManager>.Instance.mallAvailableAfterFloor + "</b>\nIN <b>MALL 1</b>\nTO UNLOCK";
            }
        }
        else
        {
            miniPopUps[1].comingSoon.SetActive(true);
        }


        if (miniPopUps[2].available)
        {
            //LOGIC FOR MALL 3

            if (Singleton<SaveGameManager>.Instance.unlockedMalls.malls.Contains(3))
            {
                miniPopUps[2].unlockedContainer.SetActive(true);

                if (SingletonPermanent<GameManager>.Instance.currentMall == 3)
                {
                    mall3.currentMoney = Singleton<FloorManager>.Instance.currentMoney.GetString();
                    floorsMall3 = Singleton<FloorManager>.Instance.allFloors.Count;
                    miniPopUps[2].buttonSelect.gameObject.SetActive(false);
                    miniPopUps[2].numbers.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 10f);
                }
                else
                {
                    miniPopUps[2].numbers.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 37f);
                }

                // Cash is read from mall3 after the branch above, which already copied the live
                // cash into it when mall 3 is current.
                BigMoney tempBig3 = new BigMoney();
                tempBig3.CreateFromString(mall3.currentMoney);

                miniPopUps[2].numbers.text = "FLOORS\n" + floorsMall3 + "/20<size=10>\n\n<size=25>CASH\n$" + tempBig3.GetNumberString(false);

            }
            else
            {
                miniPopUps[2].lockedContainer.SetActive(true);

                miniPopUps[2].lockedText.text = "REACH\n<b>FLOOR " + Singleton<SaveGameManager>.Instance.mallAvailableAfterFloor + "</b>\nIN <b>MALL 2</b>\nTO UNLOCK";
            }
        }
        else
        {
            miniPopUps[2].comingSoon.SetActive(true);
        }
    }

    public void SelectMall(int pMall)
    {
        // Choosing the mall already being played does nothing.
        if(pMall != SingletonPermanent<GameManager>.Instance.currentMall)
        {
            loadingContainer.SetActive(true);
            SingletonPermanent<GameManager>.Instance.switchMalls = true;
            // The save runs before SetMall, while GameManager's current mall is still the old one.
            Singleton<SaveGameManager>.Instance.SaveGame();
            SingletonPermanent<GameManager>.Instance.SetMall(pMall);
            LeanTween.cancelAll(); //just to make sure everything is clear
            StartCoroutine(LoadMallScene());
        }
    }

    IEnumerator LoadMallScene()
    {
        // Loads the scene at build index 1. The loop only yields frame by frame until the load is
        // done, and nothing follows it.
        var asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
        
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    public void UnlockMall(int pMall)
    {
        // Adds the mall at most once and calls SaveUnlockedMalls only when the list changed.
        if (!Singleton<SaveGameManager>.Instance.unlockedMalls.malls.Contains(pMall))
        {
            Singleton<SaveGameManager>.Instance.unlockedMalls.malls.Add(pMall);
            Singleton<SaveGameManager>.Instance.SaveUnlockedMalls();
        }
    }
}
