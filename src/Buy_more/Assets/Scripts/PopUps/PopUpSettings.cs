/*
 * Backs the settings popup buttons: music and sound toggles, leaderboards, a page link, sharing
 * and a feedback email. Init fills the build label and brings both toggles in line with the saved
 * flags. Each toggle flips its flag in SaveGameManager, applies it to MasterAudio and the on/off
 * icons, then saves the settings. Share records a share_link event in Unity Analytics, and also in
 * PlayFab when that logging is on, then opens Android's share chooser with fixed text.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

public class PopUpSettings : Singleton<PopUpSettings>
{
    #region Buttons

    public TMPro.TextMeshProUGUI buildText;

    public GameObject musicOn;
    public GameObject musicOff;

    public GameObject soundOn;
    public GameObject soundOff;

    public void Facebook()
    {
        Application.OpenURL("fb://page/000000000000000");
    }

    public void ShowLeaderboards()
    {
        GooglePlayManager.Instance.ShowLeaderboardGeneral();
    }

    public void Share()
    {
        // PlayFab logging is optional; the Analytics event below is sent either way with the same
        // fields.
        if (PlayFabManager.Instance.logEventToPlayFab)
        {
            var request = new PlayFab.ClientModels.WriteClientPlayerEventRequest()
            {
                Body = new Dictionary<string, object>()
                {
                    {"userSegment", GameManager.Instance.userSegment},
                    {"floorNumber", FloorManager.Instance.allFloors.Count},
                    {"sessionCount", GameManager.Instance.sessionNumber},
                    {"mallNumber", GameManager.Instance.currentMall},
                    {"currentMoney", FloorManager.Instance.currentMoney.GetNumberString()},
                },
                EventName = "share_link"
            };

            // Results only go to the log, and the share goes ahead without waiting for them.
            PlayFabClientAPI.WritePlayerEvent(request, result =>
            {
                Debug.Log("Success");
            }, error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            });
        }
        Analytics.CustomEvent("share_link", new Dictionary<string, object>
        {
            {"userSegment", GameManager.Instance.userSegment},
            {"floorNumber", FloorManager.Instance.allFloors.Count},
            {"sessionCount", GameManager.Instance.sessionNumber},
            {"mallNumber", GameManager.Instance.currentMall},
            {"currentMoney", FloorManager.Instance.currentMoney.GetNumberString()},
        });
        string emailSubject = "Idle Shop Empire";
        string emailBody = "Check out Idle Shop Empire for Android: https://play.google.com/store/apps/details?id=de.cynera.buymore";
        // Builds an ACTION_SEND intent of type text/plain through Unity's Java bridge, so this
        // part needs an Android player; putExtra sets the subject and text.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), emailSubject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), emailBody);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The chooser lets the user pick the app to share with, and it starts from Unity's current
        // activity.
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", jChooser);
    }

    public void FeedBackButton()
    {
        SendEmail();
    }
    #endregion

    /// <summary>
    /// Opens the mail client through a mailto link with the build and user IDs in the body.
    /// </summary>
    private void SendEmail()
    {
        string email = "feedback@studio.example";
        string subject = MyEscapeURL("Buy More! Contact");
        string body = MyEscapeURL(GameManager.Instance.buildID + " ID: " + GameManager.Instance.userID + "-" +
        GameManager.Instance.userSegment);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }
    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void ToggleMusic()
    {
        // Flips and applies the flag first, then saves, so the stored value matches what is heard.
        SaveGameManager.Instance.musicEnabled = !SaveGameManager.Instance.musicEnabled;
        UpdateMusicButton();
        SaveGameManager.Instance.SaveSettings();
    }

    /// <summary>
    /// Also run by Init, so the playlist mute state follows the saved flag and not only the icons.
    /// </summary>
    public void UpdateMusicButton()
    {
        if (SaveGameManager.Instance.musicEnabled)
        {
            MasterAudio.UnmutePlaylist();
            musicOn.SetActive(true);
            musicOff.SetActive(false);
        }
        else
        {
            MasterAudio.MutePlaylist();
            musicOn.SetActive(false);
            musicOff.SetActive(true);
        }
    }

    public void ToggleSound()
    {
        SaveGameManager.Instance.soundEnabled = !SaveGameManager.Instance.soundEnabled;
        UpdateSoundButton();
        SaveGameManager.Instance.SaveSettings();
    }

    /// <summary>
    /// Mutes or unmutes only the SFX bus, leaving music to the playlist.
    /// </summary>
    public void UpdateSoundButton()
    {
        if (SaveGameManager.Instance.soundEnabled)
        {
            MasterAudio.UnmuteBus("SFX", true);
            soundOn.SetActive(true);
            soundOff.SetActive(false);
        }
        else
        {
            MasterAudio.MuteBus("SFX");
            soundOn.SetActive(false);
            soundOff.SetActive(true);
        }
    }

    /// <summary>
    /// Run when the popup opens; the label shows the same build and user ID string the feedback
    /// email carries.
    /// </summary>
    public void Init()
    {
        buildText.text = GameManager.Instance.buildID + " ID: " + GameManager.Instance.userID + "-" + GameManager.Instance.userSegment;
        UpdateMusicButton();
        UpdateSoundButton();
    }
}
