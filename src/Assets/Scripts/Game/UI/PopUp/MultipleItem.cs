/*
 * Holds the text that shows a count such as "2x" on a combo row; Start and Update do nothing.
 */
using UnityEngine;
using TMPro;

public class MultipleItem : MonoBehaviour
{

	public TextMeshProUGUI multipleText;

	void Start()
	{
	}

	void Update()
	{

	}
}
