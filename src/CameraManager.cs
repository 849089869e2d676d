using UnityEngine;

[ExecuteInEditMode]
public class CameraManager : Singleton<CameraManager> {

	public float targetY;
	public float worldHeight;
	public float maxY = 1000;
	
	void Awake () 
	{
		
	}
	
	// Use this for initialization
	void Start () 
	{
		worldHeight = Camera.main.orthographicSize * 2;
		// The camera centre sits half the view height above targetY, so the bottom edge lands on
		// targetY.
		Camera.main.transform.position = new Vector3(0.0f, targetY + (worldHeight / 2), -10f);	
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
