/*
 * Singleton exposing an outline object and level text; nothing else.
 */
using UnityEngine;
using TMPro;

public class ElevatorButtonHelper : Singleton<ElevatorButtonHelper> {

	public GameObject outline;
	public TextMeshPro levelText;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
