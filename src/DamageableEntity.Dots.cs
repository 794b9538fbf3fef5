/*
 * Tracks damage-over-time entries on an entity and the icons, looping effects, tints and cough
 * flag that go with them. StartDOT adds an entry to DOTs with both start times set to now and a
 * buff icon, then counts entries of the same damage type to decide whether to start that type's
 * effect. StopDOT counts before removing the entry, so a type's effect stops only when its last
 * entry goes. ExtendDOTFullTime, HasDOT and HasBuff read or adjust the shared DOTs and Buffs
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class DamageableEntity : Entity
{
	/// <summary>
	/// Expects a valid index into DOTs. The icon is taken out of BuffDOTIcons and its GameObject is
	/// destroyed, with a null check on the renderer.
	/// </summary>
	private void StopDOT(int idx) {
		DOTProperty dotProp = DOTs[idx];
		BuffDOTIcons.Remove(dotProp.IconRenderer);
		if(dotProp.IconRenderer != null)
			Destroy(dotProp.IconRenderer.gameObject);

		// Each case counts entries of this type while the stopped entry is still in DOTs, so count
		// == 1 means it is the last one. For example, with two fire entries the first stop counts
		// 2 and keeps dot_fire; the second counts 1 and stops it.
		switch (dotProp.damageProperty.DamageType) {
		case eDamageType.bleed:
			break;
		case eDamageType.fire:	{
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1)
					StopEffect("dot_fire");
				break; }
		case eDamageType.dark_fire:	{
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1)
					StopEffect("dot_dark_fire");
				break;
			}
		case eDamageType.oil: {
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1)
					StopEffect("dot_oil");
				break;
			}
		case eDamageType.water: {
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1)
					StopEffect("dot_water");
				break;
			}
		case eDamageType.ice: {
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1) {
					StopEffect("dot_ice");
					// Sets the tint back to white, undoing the ice colour applied in StartDOT.
					Coloring(0.25f, Color.white);
				}
				break;
			}
		case eDamageType.acid: {
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1) {
					// Acid has no looping effect, so ending the last acid entry only clears the
					// cough flag.
					DOT_NeedCough = false;
				}
				break; }
		case eDamageType.poison: { // loop
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1) {
					StopEffect("dot_poison_loop");
				}
				break; }
		case eDamageType.smoke: {
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1) {
					StopEffect("dot_smoke");
					DOT_NeedCough = false;
				}
				break; }
		case eDamageType.electricity: {
				int count = 0;
				foreach(DOTProperty dot in DOTs)
					if(dot.damageProperty.DamageType == dotProp.damageProperty.DamageType)
						count++;
				if(count == 1) {
					StopEffect("dot_electricity");
					Coloring(0.25f, Color.white);
				}
				break; }
		}

		// Removal comes last so the counts above include this entry; removing it first would make
		// the last entry count 0 and its effect would never stop.
		DOTs.RemoveAt(idx);
	}
	private void StartDOT(DamageProperty damageProperty, bool successfulBlock, DamageableEntity entityWhoAttack) {
		DOTProperty dotProp = new DOTProperty ();
		dotProp.damageProperty = damageProperty;
		dotProp.successfulBlock = successfulBlock;
		dotProp.entityWhoAttack = entityWhoAttack;
		dotProp.startTimeFull = Time.time;
		dotProp.startTimePeriod = Time.time;
		// The icon is created at the entity's position under MapData and is tracked in
		// BuffDOTIcons, which is created on first use.
		GameObject obj = GameManager._Instance.CreateGameObject (GameManager._Instance.BuffIconUIPrefab, transform.position, Quaternion.Euler (Constants.AnimRotationX, 0, 0), GameManager.eParentType.mapdata, MapData);
		dotProp.IconRenderer = obj.GetComponent<SpriteRenderer>();

		dotProp.IconRenderer.sprite = GameManager._Instance.GetDOTIcon (damageProperty.DamageType);
		if(BuffDOTIcons == null)
			BuffDOTIcons = new List<SpriteRenderer> ();
		BuffDOTIcons.Add (dotProp.IconRenderer);

		// For ice on a player, the duration is capped at 0.5 seconds and Damage is scaled by the
		// ratio of old to new duration. For example, DOTFullSec 2 with Damage 4 becomes 0.5 with
		// Damage 16, while a duration of 0.5 or less keeps a factor of 1.
		if (damageProperty.DamageType == eDamageType.ice && this is PlayerEntity) {
			float orgtime = dotProp.damageProperty.DOTFullSec;
			dotProp.damageProperty.DOTFullSec = Mathf.Min (0.5f, orgtime);
			dotProp.damageProperty.Damage = (orgtime / dotProp.damageProperty.DOTFullSec) * dotProp.damageProperty.Damage;
		}

		DOTs.Add (dotProp);

		// Counting happens after the Add, so count == 1 means this is the first active entry of
		// its type and its effect should start.
		int count = 0;
		foreach(DOTProperty dot in DOTs)
			if(dot.damageProperty.DamageType == damageProperty.DamageType)
				count++;

		switch (damageProperty.DamageType) {
		case eDamageType.bleed:
			break;
		case eDamageType.fire: {
				if(count == 1) {
					PlayEffect("dot_fire", GetFacingRight());
				}
			break; }
		case eDamageType.dark_fire: {
				if(count == 1) {
					PlayEffect("dot_dark_fire", GetFacingRight());
				}
				break;
			}
		case eDamageType.oil: {
				if(count == 1) {
					PlayEffect("dot_oil", GetFacingRight());
				}
				break;
			}
		case eDamageType.water: {
				if(count == 1) {
					PlayEffect("dot_water", GetFacingRight());
				}
				break;
			}
		case eDamageType.ice: {
				if(count == 1) {
					PlayEffect("dot_ice", GetFacingRight());
					Coloring(0.25f, Constants.Color_dot_ice);
				}
				break;
			}
		case eDamageType.acid: {
				// The cough flag is raised on the 1st, 3rd, 5th and 7th concurrent acid entries,
				// but only if a base of 100 still exceeds 10 after acid resistance.
				if(count == 1 || count == 3 || count == 5 || count == 7) {
					if(GetDamageModifiedByResistance(eResistance.acid, 100) > 10)
						DOT_NeedCough = true;
				}
				break; }
		case eDamageType.poison: {
				if(count == 1) {
					PlayEffect("dot_poison_loop", GetFacingRight());
				}
				break; }
		case eDamageType.smoke: {
			if(count == 1) {
				PlayEffect("dot_smoke", GetFacingRight());
			}
			// Smoke both starts its effect on the first entry and can raise the cough flag, using
			// the same odd-count rule against smoke resistance.
			if(count == 1 || count == 3 || count == 5 || count == 7) {
				if(GetDamageModifiedByResistance(eResistance.smoke, 100) > 10)
					DOT_NeedCough = true;
			}
			break; }
		case eDamageType.electricity: {
			if(count == 1) {
				PlayEffect("dot_electricity", GetFacingRight());
				Coloring(0.25f, Constants.Color_dot_electricity);
			}
			break; }
		}
	}

	/// <summary>
	/// Adds time to the full duration of every entry of the given type; start times are left
	/// unchanged.
	/// </summary>
	public void ExtendDOTFullTime(eDamageType type, float time) {
		for (int i = DOTs.Count - 1; i >= 0; --i) {
			DOTProperty dotProp = DOTs [i];
			if(type == dotProp.damageProperty.DamageType) {
				dotProp.damageProperty.DOTFullSec += time;
				DOTs [i] = dotProp;
			}
		}
	}
	/// <summary>
	/// True as soon as any active entry has the given damage type.
	/// </summary>
	public bool HasDOT(eDamageType dotType) {
		for (int i = DOTs.Count - 1; i >= 0; --i) {
			DOTProperty dotProp = DOTs [i];
			if(dotType == dotProp.damageProperty.DamageType)
				return true;
		}

		return false;
	}
	/// <summary>
	/// True if any entry in Buffs has the given buff type.
	/// </summary>
	public bool HasBuff(eBuffType buffType) {
		foreach(var buffProp in Buffs) {
			if(buffType == buffProp.BuffType)
				return true;
		}

		return false;
	}
}
