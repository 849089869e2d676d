/*
 * Holds the text field that shows a category label in a popup.
 */
using UnityEngine;
using TMPro;

public class CategoryItem : MonoBehaviour
{

	public TextMeshProUGUI categoryText;
}
