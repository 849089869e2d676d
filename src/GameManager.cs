/*
 * Holds app-wide flags and the number of the mall being played, which is stored in PlayerPrefs
 * under CurrentMall: Awake reads it back after base.Awake, and SetMall writes it. GetMallString
 * gives the key suffix for that mall, and GetFloorCount totals the floors of malls 1 to 3 from
 * live or saved data. The two premium flags are saved as 0 or 1 and are read back only when
 * LoadPremium is called.
 */
using UnityEngine;

public class GameManager : SingletonPermanent<GameManager>
{
    public int currentMall = 1;
    public string buildID = "1.0";
    public int buildNumber = 1;
    public string userID = string.Empty;
    public int userSegment;
    public int sessionNumber;

    public bool switchMalls;
    public bool appStartUp = true;
    public bool mainAppStartFired;
    public bool prestigeEnabled = true;
    public bool swapEnabled;
    public bool superCashEnabled;
    public bool premiumIdle;
    public bool premiumLive;
    public bool revisited;

    public override void Awake()
    {
        base.Awake();
        // When no value is stored, the field's default of 1 is kept.
        currentMall = PlayerPrefs.GetInt("CurrentMall", currentMall);
    }

    public string GetMallString()
    {
        // Mall 1 has no suffix and mall 2 gives "_2", which matches the save key "Mall_2" built in
        // GetFloorCount.
        return currentMall == 1 ? string.Empty : "_" + currentMall;
    }

    public int GetFloorCount()
    {
        int rCount = 0;
        for (int i = 1; i <= 3; i++)
        {
            string _key = "Mall" + (i == 1 ? string.Empty : "_" + i);
            // The current mall is counted from the live FloorManager when there is one, not from
            // its saved JSON; a mall with neither a live manager nor a save key adds 0.
            if (i == currentMall && FloorManager.Instance != null)
            {
                rCount += FloorManager.Instance.allFloors.Count;
            }
            else if (PlayerPrefs.HasKey(_key))
            {
                rCount += JsonUtility.FromJson<SaveGameManager.Mall>(PlayerPrefs.GetString(_key)).allFloors.Count;
            }
        }
        return rCount;
    }

    public void SetMall(int pMall)
    {
        currentMall = pMall;
        PlayerPrefs.SetInt("CurrentMall", pMall);
    }

    public void LoadPremium()
    {
        premiumIdle = PlayerPrefs.GetInt("PremiumIdle", 0) == 1;
        premiumLive = PlayerPrefs.GetInt("PremiumLive", 0) == 1;
    }

    public void SetPremiumIdle()
    {
        premiumIdle = true;
        PlayerPrefs.SetInt("PremiumIdle", 1);
    }

    public void SetPremiumLive()
    {
        premiumLive = true;
        PlayerPrefs.SetInt("PremiumLive", 1);
    }

    public void Rate()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
