/*
 * Mega-coin notification. Init writes the count from the first parameter with an "X" suffix and
 * shows only the coin image named by the second parameter. The parameter array must hold at least
 * two entries.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NotificationMegaCoins : Singleton<NotificationMegaCoins>, INotifications
{
	public TextMeshProUGUI countText;
	public Image coin1;
	public Image coin2;
	public Image coin3;
	public Image coin4;
	public Image coin5;
	public Image coin6;

    public void Init(string[] pParameters = null)
    {
        countText.text = pParameters[0] + "X";

		// All six coins are hidden first, so only the selected coin stays visible after the
		// switch.
		coin1.gameObject.SetActive(false);
		coin2.gameObject.SetActive(false);
		coin3.gameObject.SetActive(false);
		coin4.gameObject.SetActive(false);
		coin5.gameObject.SetActive(false);
		coin6.gameObject.SetActive(false);

		switch (pParameters[1])
		{
			case "coin1":
				coin1.gameObject.SetActive(true);
				break;
			case "coin2":
				coin2.gameObject.SetActive(true);
				break;
			case "coin3":
				coin3.gameObject.SetActive(true);
				break;
			case "coin4":
				coin4.gameObject.SetActive(true);
				break;
			case "coin5":
				coin5.gameObject.SetActive(true);
				break;
			case "coin6":
				coin6.gameObject.SetActive(true);
				break;
			// A name that matches no case leaves every coin hidden.
			default:
				break;
		}

	}
}
