/*
 * Moves every child renderer, inactive ones too, to sorting layer Default, order 0, on Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSortingLayerDefault : MonoBehaviour {
	
	Renderer[] Renders;
	
	void Awake()
	{
		Renders = GetComponentsInChildren<Renderer>(true);
	}
	
	void Start()
	{
		foreach (Renderer R in Renders)
		{
			R.sortingLayerName = "Default";
			R.sortingOrder = 0;
		}
	}
}
