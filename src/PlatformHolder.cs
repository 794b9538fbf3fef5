/*
 * Reparents any Entity entering the trigger under this object's parent so it moves with it, and
 * unparents a collider on exit if it is still under that parent.
 */
using UnityEngine;

public class PlatformHolder : MonoBehaviour
{
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.GetComponent<Entity>() != null)
		{
			col.transform.parent = gameObject.transform.parent.transform;
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		if (col.transform.parent == gameObject.transform.parent.transform)
		{
			col.transform.parent = null;
		}
	}
}
