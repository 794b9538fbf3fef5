/*
 * Gives grounded characters standing in a pool of blood bloody footsteps in the pool's color. From
 * 0.5 to 7 seconds after Start, it scans at most every 0.3 seconds for characters inside the
 * pool's X/Z footprint and within half a unit of height.
 */
using Rewired;
using UnityEngine;

public class BloodyFootSteps : MonoBehaviour
{
	private void Start()
	{
		this.PoolOfBloodEntity = base.GetComponent<Entity>();
		foreach (Renderer renderer in this.PoolOfBloodEntity._Renders)
		{
			// Only the first renderer's color is used, with alpha forced to 1.
			this.ColorBlood = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 1f);
			break;
		}
		this.StartTime = Time.time;
	}

	private void Update()
	{
		if (this.StartTime + 0.5f < Time.time && this.StartTime + 7f > Time.time && this.LastFindTime + 0.3f < Time.time)
		{
			this.LastFindTime = Time.time;
			this.FindCharactersNearby();
		}
	}

	private void FindCharactersNearby()
	{
		Vector3 position = base.transform.position;
		float maxHeightDiff = 0.5f;
		for (int i = 0; i < this.PoolOfBloodEntity.GetMapData().GetDamageableEntities().Count; i++)
		{
			DamageableEntity damageableEntity = this.PoolOfBloodEntity.GetMapData().GetDamageableEntities()[i];
			if (!damageableEntity.IsMidAir())
			{
				if (damageableEntity is CharacterEntity)
				{
					// The footprint is centered on the pool, so with SizeZ 1 a character 0.4 away
					// on z passes and one 0.6 away does not.
					if (Mathf.Abs(damageableEntity.transform.position.z - position.z) < 0.5f * this.SizeZ)
					{
						if (Mathf.Abs(damageableEntity.transform.position.x - position.x) < 0.5f * this.SizeX)
						{
							if (Mathf.Abs(damageableEntity.transform.position.y - position.y) < maxHeightDiff)
							{
								(damageableEntity as CharacterEntity).StartBloodyFootsteps(this.ColorBlood);
							}
						}
					}
				}
			}
		}
	}

	private float StartTime;

	private Color ColorBlood;

	/// <summary>
	/// Starts at -99 so the 0.3-second throttle never delays the first scan.
	/// </summary>
	private float LastFindTime = -99f;

	public float SizeX = 1f;

	public float SizeZ = 1f;

	private Entity PoolOfBloodEntity;
}
