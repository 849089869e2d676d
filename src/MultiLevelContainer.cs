/*
 * Lets the player pick one of three levels by index, 0 to 2. Picking a level highlights its
 * button, dims the others, and sends the index to the IMultiLevel component on the receiver
 * object. Click listeners are added on enable and removed on disable, and enabling reapplies the
 * stored selection to the visuals.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MultiLevelContainer : MonoBehaviour
{
	public GameObject multiLevelReceiver;

	public TextMeshProUGUI maxLevel;

	/// <summary>
	/// OnEnable and OnDisable index entries 0 to 2, so the array needs at least three buttons;
	/// SetButton and SetVisible cover every entry.
	/// </summary>
	public MultiButton[] levelButtons;

	/// <summary>
	/// Holds the selected button index, not a level amount.
	/// </summary>
	public int currentLevel;

	[System.Serializable]
	public struct MultiButton
	{
		public Button button;
		public Image buttonBackground;
		public TextMeshProUGUI buttonText;
	}

	public void UpdateMaxLevel(int pMax)
	{
		maxLevel.text = "MAX\n" + pMax;
	}

	public void SetVisible(bool pVisible)
	{
		for (int i = 0; i < levelButtons.Length; i++)
		{
			levelButtons[i].button.gameObject.SetActive(pVisible);
		}
	}

	private void OnEnable()
	{
		levelButtons[0].button.onClick.AddListener(ButtonClickLevel1);
		levelButtons[1].button.onClick.AddListener(ButtonClickLevel5);
		levelButtons[2].button.onClick.AddListener(ButtonClickLevel25);
		// Reapplying the stored selection keeps the visuals in sync with currentLevel after the
		// object is re-enabled.
		SetButton(currentLevel);
	}

	private void OnDisable()
	{
		levelButtons[0].button.onClick.RemoveListener(ButtonClickLevel1);
		levelButtons[1].button.onClick.RemoveListener(ButtonClickLevel5);
		levelButtons[2].button.onClick.RemoveListener(ButtonClickLevel25);
	}

	public void SetButton(int pIndex)
	{
		currentLevel = pIndex;

		for (int i = 0; i < levelButtons.Length; i++)
		{
			// An index outside the array leaves every button dimmed.
			if (i == pIndex)
			{
				// The selected button has full alpha and the others have alpha 0.5; the text keeps
				// the same tint either way.
				levelButtons[i].buttonBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				levelButtons[i].buttonText.color = new Color(101.0f / 255.0f, 111.0f / 255.0f, 0.0f, 1.0f);
			}
			else
			{
				levelButtons[i].buttonBackground.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
				levelButtons[i].buttonText.color = new Color(101.0f / 255.0f, 111.0f / 255.0f, 0.0f, 0.5f);
			}
		}
	}

	public void ButtonClickLevel1()
	{
		// Clicking the already selected button does nothing, so the receiver is notified only when
		// the level changes.
		if (currentLevel != 0)
		{
			currentLevel = 0;
			SetButton(currentLevel);

			// The receiver is optional; when set, its object must carry an IMultiLevel component.
			if (multiLevelReceiver != null)
			{
				multiLevelReceiver.GetComponent<IMultiLevel>().SetMultiLevel(currentLevel);
			}
		}
	}

	public void ButtonClickLevel5()
	{
		if (currentLevel != 1)
		{
			currentLevel = 1;
			SetButton(currentLevel);

			if (multiLevelReceiver != null)
			{
				multiLevelReceiver.GetComponent<IMultiLevel>().SetMultiLevel(currentLevel);
			}
		}
	}

	public void ButtonClickLevel25()
	{
		if (currentLevel != 2)
		{
			currentLevel = 2;
			SetButton(currentLevel);

			if (multiLevelReceiver != null)
			{
				multiLevelReceiver.GetComponent<IMultiLevel>().SetMultiLevel(currentLevel);
			}
		}
	}
}
