/*
 * On Awake, picks one variation at random and activates only its objects, deactivating every
 * object of the others. With three variations, index 0, 1 or 2 is chosen, because the upper bound
 * of the integer Range is exclusive.
 */
using System;
using UnityEngine;

public class MapRandomizer : MonoBehaviour
{
	private void Awake()
	{
		int activeVariation = UnityEngine.Random.Range(0, this.Variations.Length);
		for (int i = 0; i < this.Variations.Length; i++)
		{
			for (int j = 0; j < this.Variations[i].Objects.Length; j++)
			{
				this.Variations[i].Objects[j].SetActive(activeVariation == i);
			}
		}
	}

	public MapRandomizer.VariationObjects[] Variations;

	[Serializable]
	public class VariationObjects
	{
		public GameObject[] Objects;
	}
}
