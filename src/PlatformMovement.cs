/*
 * Moves a platform back and forth between two transforms with stepped acceleration. SetSpeed
 * raises or lowers a gear every ReachMaxSpeedInSec / SpeedGearMax seconds through Invoke, and
 * Update moves the platform at the resulting speed. Update starts braking once the remaining
 * distance falls below the distance braking needs. After stopping, the platform waits PauseInSecs
 * before ChangeDestination sends it back.
 */
using UnityEngine;

public class PlatformMovement : MonoBehaviour
{
	[SerializeField]
	private Transform	Platform = null;
	[SerializeField]
	private Transform	StartTransform = null;
	[SerializeField]
	private Transform 	EndTransform = null;
	[SerializeField]
	private float		SpeedMax = 1.0f;
	[SerializeField]
	private float		ReachMaxSpeedInSec = 2.0f;
	[SerializeField]
	private float		PauseInSecs = 3.0f;


	private float		CurrentSpeed = 0.0f;
	private float		SpeedGear = 0.0f;
	private bool 		Accelerate = false;
	private bool 		Decelerate = false;
	private bool		MovementEnabled = true;
	private float		SpeedGearMax = 10.0f;
	private Vector3		Direction;
	private Transform	Destination;

	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireMesh( Platform.GetComponentInChildren<MeshFilter>().sharedMesh, StartTransform.position, Platform.rotation, Platform.localScale );
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireMesh( Platform.GetComponentInChildren<MeshFilter>().sharedMesh, EndTransform.position, Platform.rotation, Platform.localScale );
	}

	void Start()
	{
		SetDestination( EndTransform );
	}
	
	void Update()
	{
		if (MovementEnabled == false)
			return;
		
		Platform.transform.position = Platform.position + Direction * CurrentSpeed * Time.deltaTime;
		
		// Braking distance is the sum of the speeds over the remaining gear steps times the step
		// length; with the defaults at gear 10: (0.1 + 0.9) * 9 / 2 * 0.2 = 0.9 units.
		if ((Decelerate == false) &&
		    (Vector3.Distance(Platform.position, Destination.position) < (SpeedMax / SpeedGearMax + (SpeedGear-1) / SpeedGearMax * SpeedMax) * (SpeedGear-1) / 2.0f * (ReachMaxSpeedInSec / SpeedGearMax)))
		{
			Accelerate = false;
			Decelerate = true;
			// Cancelled first so only one SetSpeed chain runs; the direct call then starts
			// stepping down.
			CancelInvoke( "SetSpeed" );
			SetSpeed();
		}
		if (Decelerate == true)
		{
            // Stops when speed is zero or the next frame's step would reach the target; movement
            // is disabled so this Invoke is scheduled only once.
            if ((CurrentSpeed == 0.0f) ||
			    (Vector3.Distance(Platform.position, Destination.position) < CurrentSpeed * Time.deltaTime))
            {
				MovementEnabled = false;
				Invoke("ChangeDestination", PauseInSecs);
            }
        }
	}

	private void SetDestination(Transform dest)
	{
		Destination = dest;
		Direction = (Destination.position - Platform.position).normalized;
		
		SpeedGear = 0;
		Accelerate = true;
		Decelerate = false;
		SetSpeed();
	}
    
	private void SetSpeed()
	{
		if (Accelerate == true)
		{
			if (SpeedGear < SpeedGearMax)
			{
				SpeedGear++;
				
				float delta = 1.0f / SpeedGearMax * ReachMaxSpeedInSec;
				Invoke( "SetSpeed", delta );
			}
		}
		else if (Decelerate == true)
		{
			if (SpeedGear > 0.0f)
			{
				SpeedGear--;
				
				float delta = 1.0f / SpeedGearMax * ReachMaxSpeedInSec;
				Invoke( "SetSpeed", delta );
			}
		}
		
		// e.g. gear 3 of 10 with SpeedMax 1 gives a speed of 0.3.
		CurrentSpeed = (SpeedGear / SpeedGearMax) * SpeedMax;
	}
    
	private void ChangeDestination()
	{
		SetDestination( (Destination == StartTransform ? EndTransform : StartTransform) );
		MovementEnabled = true;
	}
}
