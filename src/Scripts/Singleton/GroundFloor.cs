/*
 * Holds the ground floor's four customer paths and two door references. Awake calls SetPoints on
 * each path, and OnDrawGizmos draws every assigned path with at least two points as an editor
 * helper line.
 */
using UnityEngine;

public class GroundFloor : MonoBehaviour
{
	[Header("WayPoints")]
	public PolyLine customerEntryPath;
	public PolyLine customerExitPath;

	public PolyLine walkingPath01;
	public PolyLine walkingPath02;



	//Elevator
	public ElevatorDoors entranceDoor;
	public ElevatorDoors elevatorDoors;
	
	void Awake()
	{
		
		// Awake runs before any Start in the scene, so the paths are prepared before other
		// components use them.
		customerEntryPath.SetPoints();
		customerExitPath.SetPoints();	
		walkingPath01.SetPoints();	
		walkingPath02.SetPoints();	
	}
	
	void Start ()
	{

	}
	
	void Update ()
	{
		
	}

    public void OnDrawGizmos()
    {
		if (customerEntryPath != null && customerEntryPath._points.Length > 1)
			customerEntryPath.DrawHelperLine();


		if (customerExitPath != null && customerExitPath._points.Length > 1)
			customerExitPath.DrawHelperLine();


		if (walkingPath01 != null && walkingPath01._points.Length > 1)
			walkingPath01.DrawHelperLine();

		
		if (walkingPath02 != null && walkingPath02._points.Length > 1)
			walkingPath02.DrawHelperLine();
	}
}
