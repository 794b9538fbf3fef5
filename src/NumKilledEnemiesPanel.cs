/*
 * Shows a score line in the child Text named "text", which Awake finds; SetText must not be called
 * before Awake.
 */
using UnityEngine;
using UnityEngine.UI;


public class NumKilledEnemiesPanel : MonoBehaviour
{
	protected Text _Text;

	private void Awake()
	{
		Transform[] children = transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children)
		{
			if (child.gameObject.name == "text")
			{
				_Text = child.gameObject.GetComponent<Text>();
			}
		}
	}

	// Use this for initialization
	private void Start()
	{
	}

	public void SetText(int numKilledEnemies, int numMaxEnemies)
	{
		// Kills are capped at the maximum, so 12 kills with a maximum of 10 show "Score: 10/10".
		_Text.text = "Score: " + Mathf.Min(numKilledEnemies, numMaxEnemies).ToString() + "/" + numMaxEnemies.ToString();
	}
}
