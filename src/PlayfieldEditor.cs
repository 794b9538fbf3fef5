/*
 * Ties every child renderer's sorting order to this object's depth as z times -100, truncated, so
 * z 0.5 gives -50 and z -2 gives 200. It recomputes this each frame in edit mode. Awake also trims
 * a name like "Tree (1)" to "Tree". In play mode the order is set once and the component disables
 * itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayfieldEditor : MonoBehaviour 
{
	Renderer[] Renders;
	
	void Awake()
	{
		Renders = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer R in Renders)
		{
			R.sortingOrder = (int)(transform.position.z * (-100));
		}
		int y = this.gameObject.name.IndexOf('(');
		if (y > 0)
		{
			this.gameObject.name = this.gameObject.name.Substring (0, y);
		}
		if (this.gameObject.name.LastIndexOf(" ") == this.gameObject.name.Length-1)
		{
			this.gameObject.name = this.gameObject.name.Substring(0, this.gameObject.name.Length-1);
		}
		
		if (Application.isPlaying)
		{
			enabled = false;
		}
	}
	
	void Update()
	{
		if (Application.isPlaying)
		{
			return;
		}
		
		foreach (Renderer R in Renders)
		{
			R.sortingOrder = (int)(transform.position.z * (-100));
		}
	}
	
	protected void ModifyAnimNodeRotationXInEditor()
	{
		// Only the first transform named "_anim" is rotated, and the search includes this object
		// itself.
		Transform[] Arr = GetComponentsInChildren<Transform>(true);
		foreach (Transform T in Arr)
		{
			if (T.gameObject.name == "_anim")
			{
				T.localRotation = Quaternion.Euler(Constants.AnimRotationX, 0, 0);
				break;
			}
		}
	}
}
