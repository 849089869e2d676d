/*
 * Animates one pooled customer along PolyLine paths. Walk, AscentCustomer, DescentCustomer and
 * MoveCustomer each cancel the running customerStepper, snap the customer to the path's first
 * point and start a new Stepper whose ticks call Step. Step places the transform by path percent,
 * bobs the feet and head and flips the image to face the way of travel. A second Stepper grows the
 * angry face as a patience bar. Pay spawns a DollarSmall coin that flies from moneyPosition.
 */
using UnityEngine;
using PathologicalGames;

public class CustomerBase
: MonoBehaviour
{
    public Stepper customerStepper;
    public Stepper angryFaceStepper;
	[HideInInspector]
	public PolyLine polyLine;
	public SpriteRenderer happyFace;
	public SpriteRenderer angryFace;
	public SpriteRenderer bodySprite;
	public SpriteRenderer leftFoot;
	public SpriteRenderer rightFoot;
	public Transform imageContainer;
	public Transform bodyContainer;
	public Transform headContainer;
	public Transform footContainer;
	public Transform moneyPosition;
	public Transform productPosition;
	private float lastPositionX;
	private bool walkDirection = true;
	[HideInInspector]
	public DollarSmall dollarSmall;
	[HideInInspector]
	public bool customerReady = true;
	/// <summary>
	/// Full angry-face size captured in Awake; StepFace and SetAngryFace scale its height from
	/// this.
	/// </summary>
	Vector2 angryFaceHeightStart;
	int _customerNumber = -1;
	int stepAnimationCounter;

	void Awake ()
	{
		angryFaceHeightStart = angryFace.size;
	}

	void OnSpawned(){
		happyFace.gameObject.SetActive(true);
	}

	void OnDespawned()
	{

	}

    /// <summary>
    /// The counter rises once per tick, so the walk cycle speed follows the stepper's tick rate,
    /// not the distance covered.
    /// </summary>
    void Step()
    {
		stepAnimationCounter ++;
        SetAnimation();
		transform.position = polyLine.GetPointOnPathPercent(customerStepper.GetPercentComplete(LeanTweenType.linear));

		// Flipping and lastPositionX tracking only happen for the three path walks; MoveCustomer
		// clears walkDirection, so that move keeps the current facing.
		if (walkDirection)
		{
			if (transform.position.x < lastPositionX)
			{
				SetWalkDirection(true);
			}else{
				SetWalkDirection(false);
				imageContainer.localScale = new Vector3(1, 1, 1);
			}

			lastPositionX = transform.position.x;
		}
    }

	public void SetWalkDirection(bool pLeft)
	{
		if (pLeft)
		{
			imageContainer.localScale = new Vector3(-1, 1, 1);
		}else{
			imageContainer.localScale = new Vector3(1, 1, 1);
		}
	}

	/// <summary>
	/// Feet use |sin| and |cos| of counter/3 scaled by 0.4, so each stays within 0 to 0.4 and they
	/// peak a quarter cycle apart. The head uses -cos(counter) and moves three times faster,
	/// between -0.4 and 0.4. At counter 0 the left foot is at 0, the right at 0.4 and the head at
	/// -0.4.
	/// </summary>
	void SetAnimation()
	{
		Vector3 v = leftFoot.transform.localPosition;
		v.y = Mathf.Abs(Mathf.Sin(stepAnimationCounter / 3.0f) * 0.4f);
		leftFoot.transform.localPosition = v;

		v = rightFoot.transform.localPosition;
		v.y = Mathf.Abs(Mathf.Cos(stepAnimationCounter / 3.0f) * 0.4f);
		rightFoot.transform.localPosition = v;

		v = headContainer.transform.localPosition;
		v.y = -Mathf.Cos(stepAnimationCounter / 1.0f) * 0.4f;
		headContainer.transform.localPosition = v;
	}

	void ResetAnimation()
	{
		stepAnimationCounter = 0;
		SetAnimation();
	}

	/// <summary>
	/// Height is the start height times the stepper's percent, so with a start height of 2 at 50%
	/// the face is 1 tall.
	/// </summary>
	void StepFace()
	{
		angryFace.size = new Vector2(angryFaceHeightStart.x, angryFaceHeightStart.y * angryFaceStepper.GetPercentComplete(LeanTweenType.linear));
	}

	public void SetAngryFace()
	{
		angryFace.size = new Vector2(angryFaceHeightStart.x, angryFaceHeightStart.y);
	}

	/// <summary>
	/// The old stepper is cancelled first so that two steppers never drive the same transform.
	/// SetPoints runs before _points[0] is read, and lastPositionX is seeded from that point so the
	/// first Step compares against the start.
	/// </summary>
	public void Walk(int pSteps, PolyLine pPolyLine, System.Action pCallBack, int pForward = 0)
	{
		if (customerStepper != null)
		{
			customerStepper.CancelStepper();
		}
		walkDirection = true;
		customerStepper = new Stepper(pSteps, false, pCallBack, Step, 0, pForward);
		polyLine = pPolyLine;
		polyLine.SetPoints();
		transform.position = polyLine._points[0];
		lastPositionX = transform.position.x;
	}

	/// <summary>
	/// Sorting orders step by 10 per floor, and the parts of a customer use offsets +0 to +2, so
	/// customers on different floors never interleave. When the path ends, the pose is reset and
	/// the customer joins the target floor's queue.
	/// </summary>
	public void AscentCustomer (int pSteps, PolyLine pPolyLine, FloorBase pTargetFloor, int pForward = 0)
	{
		if (customerStepper != null)
		{
			customerStepper.CancelStepper();
		}
		SetSortingLayer("Customer");
		walkDirection = true;
		customerStepper = new Stepper(pSteps, false, () => 
		{
			ResetAnimation();
			pTargetFloor.EnqueueCustomer(this);
		}, Step, 0, pForward);
		polyLine = pPolyLine;
		polyLine.SetPoints();
		transform.position = polyLine._points[0];
		lastPositionX = transform.position.x;
		customerReady = true;
		SetSortingOrder(pTargetFloor.floorNumber * 10);
	}

	/// <summary>
	/// Order allFloors.Count*10+1 is above every floor's base order, so a leaving customer draws
	/// over all queues until it returns to the pool.
	/// </summary>
	public void DescentCustomer (int pSteps, PolyLine pPolyLine,int pForward = 0)
	{
		if (customerStepper != null)
		{
			customerStepper.CancelStepper();
		}
		SetSortingLayer("AngryCustomer");
		walkDirection = true;
		customerStepper = new Stepper(pSteps, false, DespawnCustomer, Step, 0 , pForward);
		polyLine = pPolyLine;
		polyLine.SetPoints();
		transform.position = polyLine._points[0];
		lastPositionX = transform.position.x;
		SetSortingOrder(Singleton<FloorManager>.Instance.allFloors.Count * 10 + 1);
	}

	public void DespawnCustomer ()
	{
		PoolManager.Pools["Assets"].Despawn(transform);
	}

	public void MoveCustomer (int pSteps, PolyLine pPolyLine)
	{
		if (customerStepper != null)
		{
			customerStepper.CancelStepper();
		}
		walkDirection = false;
		// The customer becomes ready only when this move ends.
		customerStepper = new Stepper(pSteps, false, () => 
		{
			customerReady = true;
			ResetAnimation();
		}, Step);
		polyLine = pPolyLine;
		polyLine.SetPoints();
		transform.position = polyLine._points[0];
		lastPositionX = transform.position.x;
	}

	/// <summary>
	/// When the stepper ends, the happy face is hidden and StepFace runs once more to apply the
	/// final height.
	/// </summary>
	public void SetProgressBar (int pSteps)
	{
		angryFaceStepper = new Stepper(pSteps, false, () => 
		{
			happyFace.gameObject.SetActive(false);
			StepFace();
		}, StepFace);
	}

	public void CancelProgressBar()
	{
		if (angryFaceStepper != null)
		{
			angryFaceStepper.CancelStepper();
		}
		happyFace.gameObject.SetActive(true);
	}

	public void Pay(Transform pPosition, int pSteps, System.Action pCallBack, int pForward)
	{
		// The coin path runs from this customer's moneyPosition to pPosition. The coin fires
		// pCallBack itself when it finishes.
		Transform t = PoolManager.Pools["Assets"].Spawn("DollarSmall");
		t.position = moneyPosition.transform.position;
		dollarSmall = t.gameObject.GetComponent<DollarSmall>();
		dollarSmall.Init(pSteps, new PolyLine(new Transform[]{moneyPosition, pPosition}), pCallBack, pForward);
	}

	public void UpdatePayStepper(int pSteps)
	{
		if (dollarSmall != null)
		{
			dollarSmall.UpdateStepper(pSteps);
		}
	}

	public void CancelPay ()
	{
		dollarSmall.Deactivate();
	}

	/// <summary>
	/// Body is at the base order, the happy face and right foot at +1, and the angry face and left
	/// foot at +2.
	/// </summary>
	public void SetSortingOrder(int pOrderInLayer)
	{
		bodySprite.sortingOrder = pOrderInLayer;
		happyFace.sortingOrder = pOrderInLayer + 1;
		angryFace.sortingOrder = pOrderInLayer + 2;
		rightFoot.sortingOrder = pOrderInLayer + 1;
		leftFoot.sortingOrder = pOrderInLayer + 2;
	}

	public void SetSortingLayer(string pSortingLayer)
	{
		bodySprite.sortingLayerName = pSortingLayer;
		happyFace.sortingLayerName = pSortingLayer;
		angryFace.sortingLayerName = pSortingLayer;
		rightFoot.sortingLayerName = pSortingLayer;
		leftFoot.sortingLayerName = pSortingLayer;
	}

	public void SetMood(CUSTOMERMOOD pMood)
	{
		if (pMood == CUSTOMERMOOD.ANGRY)
		{
			angryFace.gameObject.SetActive(true);
			// The angry face starts at zero height, ready for the progress bar to grow it.
			angryFace.size = new Vector2 (angryFaceHeightStart.x, 0);
		}else{
			angryFace.gameObject.SetActive(false);
		}
	}
}
