/*
 * Moves the flare from startY to endY over moveTime. It then calls itself again by name after
 * delayTime, which loops forever.
 */
using UnityEngine;

public class FlareAnimation : MonoBehaviour {

	public RectTransform flare;
	public float startY;
	public float endY;
	public float moveTime = 1.0f;
	public float delayTime = 1.0f;

	// Use this for initialization
	public void Start () 
	{
		MakeAnimation();
	}

	public void MakeAnimation()
	{
		flare.anchoredPosition = new Vector2(0, startY);
		LeanTween.moveY(flare, endY, moveTime).setOnComplete(() => 
		{
			Invoke("MakeAnimation", delayTime);
		});
	}
}
