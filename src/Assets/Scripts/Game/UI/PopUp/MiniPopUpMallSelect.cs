/*
 * Mall selection panel that follows an anchor object. ExecuteInEditMode makes Update run in the
 * editor too, so the panel tracks its anchor there as well. Each frame it moves to the anchor's
 * position and then clamps itself inside refRect.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class MiniPopUpMallSelect : MonoBehaviour
{
	public GameObject anchor;
	public TextMeshProUGUI headline;
	public TextMeshProUGUI numbers;
	public TextMeshProUGUI lockedButtonText;
	public TextMeshProUGUI buyButtonText;
	public TextMeshProUGUI lockedText;
	public GameObject buttonSelect;
	public GameObject topLeft;
	public GameObject bottomRight;
	Vector3 offset;

	public RectTransform refRect;

	public GameObject lockedContainer;
	public GameObject unlockedContainer;
	public GameObject buyContainer;
	public GameObject comingSoon;
	public bool available = true;

	public void Update()
	{
		if (anchor != null)
		{
			transform.position = anchor.transform.position;

			ClampToWindow();
		}
	}

	// Clamp panel to area of parent
	void ClampToWindow()
	{
		Vector3 pos = GetComponent<RectTransform>().localPosition;
        // Offsets keep the panel's rect inside refRect. Example: if refRect spans -500..500 in x
        // and the panel spans -100..100, local x is held within -400..400.
        Vector3 minPosition = refRect.rect.min - GetComponent<RectTransform>().rect.min;
		Vector3 maxPosition = refRect.rect.max - GetComponent<RectTransform>().rect.max;

		pos.x = Mathf.Clamp(GetComponent<RectTransform>().localPosition.x, minPosition.x, maxPosition.x);
		pos.y = Mathf.Clamp(GetComponent<RectTransform>().localPosition.y, minPosition.y, maxPosition.y);

		// The position is only written when the clamp moved it.
		if (GetComponent<RectTransform>().localPosition != pos)
			GetComponent<RectTransform>().localPosition = pos;
	}
}
