/*
 * Tints every child named player_pointer_sprite or player_pointer_number, inactive ones included,
 * by setting its SpriteRenderer colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPointer : MonoBehaviour 
{
	public void SetColor(Color color)
	{
		Transform[] transforms = gameObject.transform.GetComponentsInChildren<Transform> (true);
		foreach(Transform aTransform in transforms)
		{
			if(aTransform.gameObject.name == "player_pointer_sprite")
			{
				aTransform.gameObject.GetComponent<SpriteRenderer>().color = color;
			}
			
			if(aTransform.gameObject.name == "player_pointer_number")
			{
				aTransform.gameObject.GetComponent<SpriteRenderer>().color = color;
			}
		}
	}
}
