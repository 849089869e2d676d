/*
 * Runs the intro screen: it shows build and user details, swaps from cyneRaCanvas to logoCanvas
 * after two seconds and starts the PlayFab login. When login succeeds, PlayFabManager calls
 * Continue. Continue refreshes the text with the now-known user ID, applies the ad provider from
 * title data and loads scene 1 four seconds later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class IntroManager : Singleton<IntroManager>
{
    public Canvas logoCanvas;
    public Canvas cyneRaCanvas;
    public TextMeshProUGUI buildText;

    // Start is called before the first frame update
    void Start()
    {
        buildText.text = SingletonPermanent<GameManager>.Instance.buildID;

        if (SingletonPermanent<GameManager>.Instance.userID != string.Empty)
        {
            buildText.text += " ID: " + SingletonPermanent<GameManager>.Instance.userID;
            buildText.text += "-" + SingletonPermanent<GameManager>.Instance.userSegment;
        }
        cyneRaCanvas.gameObject.SetActive(true);
        logoCanvas.gameObject.SetActive(false);

        LeanTween.delayedCall(2, () => {
            cyneRaCanvas.gameObject.SetActive(false);
            logoCanvas.gameObject.SetActive(true);
            SingletonPermanent<PlayFabManager>.Instance.Login();
        });

        // Counts launches: the stored value is read, incremented in place and saved back, so a
        // first launch stores 1.
        SingletonPermanent<GameManager>.Instance.sessionNumber = PlayerPrefs.GetInt("SessionCount", 0);
        PlayerPrefs.SetInt("SessionCount", ++SingletonPermanent<GameManager>.Instance.sessionNumber);

    }

    public void Continue()
    {
        buildText.text = SingletonPermanent<GameManager>.Instance.buildID;

        if (SingletonPermanent<GameManager>.Instance.userID != string.Empty)
        {
            buildText.text += " ID: " + SingletonPermanent<GameManager>.Instance.userID;
            buildText.text += "-" + SingletonPermanent<GameManager>.Instance.userSegment;
        }

        // Relies on OnLoginSuccess having run GenerateTitleData before it calls Continue.
        SingletonPermanent<AdsManager>.Instance.SetProvider(SingletonPermanent<PlayFabManager>.Instance.buyMoreTitleData.adProvider);

        LeanTween.delayedCall(4, () => {
            SceneManager.LoadScene(1);
        });
    }
}
