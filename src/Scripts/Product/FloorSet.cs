/*
 * Holds a floor's number labels, image and highlight color; Awake saves the big label's starting
 * color as textColor.
 */
using UnityEngine;
using TMPro;

public class FloorSet : MonoBehaviour
{
    [HideInInspector]
    public Color textColor;
    public Color textColorHighlight;
    public TextMeshPro floorNumberBig;
    public TextMeshPro floorNumberSmall;
    public SpriteRenderer floorImage;




	// Use this for initialization
	void Awake()
	{
		textColor = floorNumberBig.color;
	}
}
