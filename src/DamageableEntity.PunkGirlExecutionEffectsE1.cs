/*
 * Plays the blood, weapon and camera effects for two punk_girl execution variants, e1 and e2,
 * chosen by the item type of the weapon used. Each public PlayExecuteEffects method switches on
 * that item type and plays an immediate set of effects. That set is body effects through
 * PlayEffect, ground blood through GameManager._Instance.PlayEffectInAreaRandomIdx, and usually a
 * camera effect. For many types it also uses Invoke to schedule a private follow-up method by
 * name, after a delay in seconds. The follow-ups read the transform and GetFacingRight() again
 * when they run, so their placement tracks the entity at that later moment, not at the moment of
 * scheduling.
 */
using UnityEngine;

public partial class DamageableEntity : Entity
{
	/// <summary>
	/// Delayed second stage for e1 throwable_light, throwable_heavy and melee_1handed, invoked 0.67
	/// s after the first stage. It replays the head-up blood burst and places ground blood slightly
	/// to one side of the body.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_melee1h_e1()
	{
		PlayEffect("execute_head_up_bloodspread", GetFacingRight());
		// The sign term is -1 or 1, and multiplying by -0.5 turns it into +0.5 when
		// GetFacingRight() is true and -0.5 when false. For example, x = 10 and GetFacingRight()
		// true gives a center x of 10.5. The first stage of the same execution shifts by the
		// opposite sign, to 9.5.
		Vector3 center = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * (-0.5f), base.transform.position.y, base.transform.position.z);
		// Passes 0f explicitly after the center, while the frag, acid, rpg and other follow-ups
		// omit that argument. Keep the argument as written when copying these calls between
		// methods.
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, center, 0f);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center, 1.5f, 2);
		// The camera effect stays anchored at the unshifted transform position, even though the
		// ground blood uses the shifted center.
		GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
	}

	/// <summary>
	/// Identical to the melee1h follow-up plus an execute_fire effect. It is invoked 0.67 s after
	/// e1's molotov first stage, so the two should be kept in step if either changes.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_molotov_e1()
	{
		PlayEffect("execute_head_up_bloodspread", GetFacingRight());
		PlayEffect("execute_fire", GetFacingRight());
		Vector3 center = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * (-0.5f), base.transform.position.y, base.transform.position.z);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, center, 0f);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center, 1.5f, 2);
		GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
	}

	/// <summary>
	/// Invoked 0.76 s (38/50) after e1's frag_grenade first stage. All ground blood here uses the
	/// unshifted position, with no explicit sixth argument.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_frag_grenade_e1()
	{
		PlayEffect("execute_explosion", GetFacingRight());
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
		GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
	}

	/// <summary>
	/// Only ground blood, with no body or camera effect. It is scheduled 1.8 s after e1's
	/// acid_bottle stage, the longest delay in e1. It uses the unshifted position, so this blood
	/// lands 1.5 units away from the first stage's offset center.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_acid_bottle_e1()
	{
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
	}

	/// <summary>
	/// Invoked 0.6 s after e1's melee_2handed stage. It adds only ground blood at the current
	/// position.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_melee2h_e1()
	{
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
	}

	/// <summary>
	/// The offset here is a full unit with no multiplier: GetFacingRight() true gives x - 1, so x =
	/// 10 becomes 9. The first call uses that shifted center with the pair 1, 1. The second uses
	/// the unshifted position with 2, 2, so the two big-blood calls land at different x. Invoked
	/// 1.1 s after e1's chainsaw stage.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_chainsaw_e1()
	{
		Vector3 center = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f), base.transform.position.y, base.transform.position.z);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 1, center, 0f);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 2, 2, base.transform.position);
	}

	/// <summary>
	/// Invoked 1.73 s after e1's rpg stage. It adds ground blood only, at the entity position read
	/// when it runs.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_rpg_e1()
	{
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
	}

	/// <summary>
	/// Invoked 1.33 s after e1's pistol stage. Unlike that stage, it uses the unshifted position
	/// rather than the one-unit offset center.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_pistol_e1()
	{
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
	}

	/// <summary>
	/// Shared by e1's shotgun and flamethrower branches, both of which schedule it at 0.76 s. It
	/// replays the head-up burst and the up-blood camera effect.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_shotgun_e1()
	{
		PlayEffect("execute_head_up_bloodspread", GetFacingRight());
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
		GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
	}

	/// <summary>
	/// Invoked 1 s after e1's assault_rifle stage. The ground blood center is offset one unit (x -
	/// 1 when GetFacingRight() is true), while the body and camera effects stay on the entity.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_assault_rifle_e1()
	{
		PlayEffect("execute_head_up_bloodspread", GetFacingRight());
		Vector3 center = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f), base.transform.position.y, base.transform.position.z);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, center);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center, 1.5f, 2);
		GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
	}

	/// <summary>
	/// Same layout and 1 s delay as the assault_rifle follow-up, but it plays the neck-up burst
	/// instead of the head-up one.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_crossbow_e1()
	{
		PlayEffect("execute_neck_up_bloodspread", GetFacingRight());
		Vector3 center = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f), base.transform.position.y, base.transform.position.z);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, center);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center, 1.5f, 2);
		GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
	}

	/// <summary>
	/// Invoked 0.93 s after e1's unarmed stage. It adds ground blood at the unshifted position,
	/// while the first stage used a half-unit offset.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_unarmed_e1()
	{
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
	}

	/// <summary>
	/// First stage of the e1 execution. Any item type without a case plays nothing and schedules
	/// nothing. Every Invoke below only adds a pending call, so calling this twice before a delay
	/// expires runs the follow-up twice.
	/// </summary>
	public void PlayExecuteEffects_punk_girl_e1(ItemEntity.eItemType itemType)
	{
		switch (itemType)
		{
		// Three item types share one branch and the same melee1h follow-up.
		case ItemEntity.eItemType.throwable_light:
		case ItemEntity.eItemType.throwable_heavy:
		case ItemEntity.eItemType.melee_1handed:
		{
			PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
			PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());
			// Without the extra minus sign, GetFacingRight() true gives x - 0.5. For example, x =
			// 10 gives 9.5 here, while the follow-up scheduled below centers on 10.5, so the two
			// stages straddle the body.
			Vector3 center7 = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * 0.5f, base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, center7);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center7, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			// Invoke resolves the method by its string name on this object when the 0.67 s delay
			// expires. Renaming a follow-up method without updating this string stops it from
			// running, and the compiler does not catch it.
			Invoke("StartEnemyExecutionEffect_punk_girl_melee1h_e1", 0.67f);
			break;
		}
		case ItemEntity.eItemType.molotov:
		{
			PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
			PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());
			Vector3 center8 = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * 0.5f, base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, center8);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center8, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			// Same 0.67 s delay as the melee branch, but it targets the molotov follow-up, which
			// adds fire.
			Invoke("StartEnemyExecutionEffect_punk_girl_molotov_e1", 0.67f);
			break;
		}
		case ItemEntity.eItemType.frag_grenade:
			PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
			PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			// 38f / 50f is 0.76 s, the same delay the shotgun and flamethrower branch uses.
			Invoke("StartEnemyExecutionEffect_punk_girl_frag_grenade_e1", 38f / 50f);
			break;
		// The neck-up burst plays immediately, unlike the knee bursts of the other melee branch.
		// The follow-up comes after 0.6 s.
		case ItemEntity.eItemType.melee_2handed:
			PlayEffect("execute_neck_up_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_melee2h_e1", 0.6f);
			break;
		// Uses chainsaw-specific body and camera effects, and schedules its follow-up 1.1 s later.
		case ItemEntity.eItemType.chainsaw:
			PlayEffect("execute_chainsaw_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_chainsaw_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_chainsaw_e1", 1.1f);
			break;
		// Sword has no follow-up in e1. Everything plays at once, using the big ground prefix
		// where most first stages use medium.
		case ItemEntity.eItemType.sword:
			PlayEffect("execute_chainsaw_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", base.transform.position);
			break;
		// 1.73 s is the second longest e1 delay, after acid_bottle's 1.8 s.
		case ItemEntity.eItemType.rpg:
			PlayEffect("execute_back_bloodspread", GetFacingRight());
			PlayEffect("execute_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_rpg_e1", 1.73f);
			break;
		case ItemEntity.eItemType.pistol:
		{
			PlayEffect("execute_head_back_bloodspread", GetFacingRight());
			PlayEffect("execute_head_fore_bloodspread", GetFacingRight());
			// The offset is a full unit, so GetFacingRight() true gives x - 1. The follow-up
			// ignores this and uses the plain position.
			Vector3 center9 = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f), base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, center9);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center9, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_pistol_e1", 1.33f);
			break;
		}
		// No follow-up. The fire effect plays together with the head bursts.
		case ItemEntity.eItemType.flare_gun:
			PlayEffect("execute_head_back_bloodspread", GetFacingRight());
			PlayEffect("execute_head_fore_bloodspread", GetFacingRight());
			PlayEffect("execute_fire", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", base.transform.position);
			break;
		// The sparsest branch. It plays only the electricity effect and small ground blood, with
		// no camera effect and no follow-up.
		case ItemEntity.eItemType.shock_gun:
			PlayEffect("execute_electricity", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			break;
		// Shotgun and flamethrower share one branch and the shotgun follow-up, 0.76 s later.
		case ItemEntity.eItemType.shotgun:
		case ItemEntity.eItemType.flamethrower:
			PlayEffect("execute_head_back_bloodspread", GetFacingRight());
			PlayEffect("execute_head_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_shotgun_e1", 38f / 50f);
			break;
		// Knee bursts now, with the head-up burst coming from the follow-up 1 s later.
		case ItemEntity.eItemType.assault_rifle:
			PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
			PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_assault_rifle_e1", 1f);
			break;
		// Like assault_rifle, but fire plays immediately and the follow-up uses the neck-up burst.
		case ItemEntity.eItemType.crossbow:
			PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
			PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());
			PlayEffect("execute_fire", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_crossbow_e1", 1f);
			break;
		// Half-unit offset as in the melee branch (x - 0.5 when GetFacingRight() is true), with
		// the chainsaw camera effect. The follow-up comes after 0.93 s.
		case ItemEntity.eItemType.unarmed:
		{
			PlayEffect("execute_long_back_bloodspread", GetFacingRight());
			PlayEffect("execute_long_fore_bloodspread", GetFacingRight());
			Vector3 center10 = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * 0.5f, base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, center10);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center10, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_chainsaw_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_unarmed_e1", 0.93f);
			break;
		}
		// A 1.5 multiplier moves the center further out: x = 10 with GetFacingRight() true gives
		// 8.5. Two medium calls pass 1, 1 and 2, 2 separately. There is no follow-up.
		case ItemEntity.eItemType.gas_grenade:
		{
			PlayEffect("head_back_bloodspread", GetFacingRight());
			PlayEffect("execute_gas", GetFacingRight());
			Vector3 center6 = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * 1.5f, base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 1, center6, 0.3f);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 2, 2, center6, 0.3f);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center6, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			break;
		}
		// Same 1.5-unit center as gas_grenade, but with a single medium call passing 1, 3 and a
		// 1.8 s follow-up.
		case ItemEntity.eItemType.acid_bottle:
		{
			PlayEffect("head_back_bloodspread", GetFacingRight());
			PlayEffect("execute_acid", GetFacingRight());
			Vector3 center = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * 1.5f, base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, center, 0.3f);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_acid_bottle_e1", 1.8f);
			break;
		}
		}
	}

	/// <summary>
	/// Invoked 1.25 s after e2's chainsaw stage. It makes a single big-blood call with the pair 1,
	/// 1 at the current position.
	/// </summary>
	private void StartEnemyExecutionEffect_punk_girl_chainsaw_e2()
	{
		GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 1, base.transform.position);
	}

	/// <summary>
	/// First stage of the e2 execution, with the same unmatched-type and repeated-Invoke behaviour
	/// as the e1 method. Each Invoke string below is looked up by name on this object only when its
	/// delay expires.
	/// </summary>
	public void PlayExecuteEffects_punk_girl_e2(ItemEntity.eItemType itemType)
	{
		switch (itemType)
		{
		// Unlike e1, melee_2handed shares this branch with melee_1handed and both throwables. It
		// plays immediately the same effects that e1's melee1h follow-up plays 0.67 s late, with
		// nothing scheduled.
		case ItemEntity.eItemType.throwable_light:
		case ItemEntity.eItemType.throwable_heavy:
		case ItemEntity.eItemType.melee_2handed:
		case ItemEntity.eItemType.melee_1handed:
		{
			PlayEffect("execute_head_up_bloodspread", GetFacingRight());
			// Multiplying by -0.5 gives +0.5 when GetFacingRight() is true. For example, x = 10
			// gives 10.5.
			Vector3 center7 = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * (-0.5f), base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, center7);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center7, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
			break;
		}
		// Immediate copy of e1's molotov follow-up, including the fire effect and the shifted
		// center.
		case ItemEntity.eItemType.molotov:
		{
			PlayEffect("execute_head_up_bloodspread", GetFacingRight());
			PlayEffect("execute_fire", GetFacingRight());
			Vector3 center8 = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * (-0.5f), base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, center8);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center8, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
			break;
		}
		// Neck burst and explosion play together with no follow-up, while e1 delays the explosion
		// by 0.76 s.
		case ItemEntity.eItemType.frag_grenade:
			PlayEffect("execute_neck_up_bloodspread", GetFacingRight());
			PlayEffect("execute_explosion", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
			break;
		// Arm and shoulder bursts now. The single big-blood follow-up comes 1.25 s later.
		case ItemEntity.eItemType.chainsaw:
			PlayEffect("execute_arm_bloodspread", GetFacingRight());
			PlayEffect("execute_shoulder_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_chainsaw_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_chainsaw_e2", 1.25f);
			break;
		// Uses the head bursts without the execute_ prefix, with the follow-up after 0.73 s.
		case ItemEntity.eItemType.rpg:
			PlayEffect("head_back_bloodspread", GetFacingRight());
			PlayEffect("head_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_rpg_e2", 0.73f);
			break;
		// The pistol, flare_gun and shock_gun branches play identical immediate effects and share
		// the 0.81 s delay. They differ only in the follow-up name passed to Invoke.
		case ItemEntity.eItemType.pistol:
			PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
			PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_pistol_e2", 0.81f);
			break;
		case ItemEntity.eItemType.flare_gun:
			PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
			PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_flare_gun_e2", 0.81f);
			break;
		case ItemEntity.eItemType.shock_gun:
			PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
			PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_shock_gun_e2", 0.81f);
			break;
		// The same un-prefixed head bursts as rpg, but the follow-up comes later, at 1.33 s.
		case ItemEntity.eItemType.shotgun:
			PlayEffect("head_back_bloodspread", GetFacingRight());
			PlayEffect("head_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_shotgun_e2", 1.33f);
			break;
		// No follow-up. Fire plays alongside the plain back and fore bursts.
		case ItemEntity.eItemType.flamethrower:
			PlayEffect("back_bloodspread", GetFacingRight());
			PlayEffect("fore_bloodspread", GetFacingRight());
			PlayEffect("execute_fire", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			break;
		// The assault_rifle and crossbow branches both wait 0.84 s. Crossbow differs only by the
		// added fire effect and its own follow-up name.
		case ItemEntity.eItemType.assault_rifle:
			PlayEffect("back_bloodspread", GetFacingRight());
			PlayEffect("fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_assault_rifle_e2", 0.84f);
			break;
		case ItemEntity.eItemType.crossbow:
			PlayEffect("back_bloodspread", GetFacingRight());
			PlayEffect("fore_bloodspread", GetFacingRight());
			PlayEffect("execute_fire", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_crossbow_e2", 0.84f);
			break;
		// Unlike e1's unarmed branch, the ground blood is not offset. The follow-up comes after
		// 1.2 s.
		case ItemEntity.eItemType.unarmed:
			PlayEffect("execute_long_back_bloodspread", GetFacingRight());
			PlayEffect("execute_long_fore_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_chainsaw_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_unarmed_e2", 1.2f);
			break;
		// Same 1.5-unit center as e1's gas_grenade, but the two medium calls pass 2, 2 and 3, 3
		// instead of 1, 1 and 2, 2.
		case ItemEntity.eItemType.gas_grenade:
		{
			PlayEffect("head_back_bloodspread", GetFacingRight());
			PlayEffect("execute_gas", GetFacingRight());
			Vector3 center6 = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * 1.5f, base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 2, 2, center6, 0.3f);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 3, 3, center6, 0.3f);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center6, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			break;
		}
		// Mirrors e1's acid_bottle branch, including the 1.8 s delay, but targets the e2 follow-up
		// name.
		case ItemEntity.eItemType.acid_bottle:
		{
			PlayEffect("head_back_bloodspread", GetFacingRight());
			PlayEffect("execute_acid", GetFacingRight());
			Vector3 center = new Vector3(base.transform.position.x + (GetFacingRight() ? (-1f) : 1f) * 1.5f, base.transform.position.y, base.transform.position.z);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, center, 0.3f);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, center, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_acid_bottle_e2", 1.8f);
			break;
		}
		// Sword has a follow-up in e2, at 2.06 s, the longest delay in this file, though e1's
		// sword branch schedules none.
		case ItemEntity.eItemType.sword:
			PlayEffect("execute_belly_up_bloodspread", GetFacingRight());
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, base.transform.position);
			GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, base.transform.position, 1.5f, 2);
			GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", base.transform.position);
			Invoke("StartEnemyExecutionEffect_punk_girl_sword_e2", 2.06f);
			break;
		}
	}
}
