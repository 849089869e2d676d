/*
 * Holds the multiplier and combo text fields of a combo headline row.
 */
using UnityEngine;
using TMPro;

public class ComboHeadLineItem : MonoBehaviour
{

	public TextMeshProUGUI multiplierText;
	public TextMeshProUGUI comboText;
}
