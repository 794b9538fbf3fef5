/*
 * Resolves the player's animation-timed actions: unarmed hits, thrown-item impacts, weapon muzzle
 * effects, and the test for which enemy can be executed. Every On… handler first returns if the
 * animator hash is invalid or the state is changing or has changed since LateUpdate, so a frame
 * from an outgoing animation changes no state. The damage handlers share one _DoDamageParameters
 * field. Each clears it, fills in attacker, damage scaled from _UnarmedBaseDamage through
 * GetModifiedPrimaryStatistic, reaction and item type, then passes it to DamageEnemies with a
 * move-specific range. Both heavy ground hits schedule a weaker follow-up hit 0.2 s later through
 * Invoke, and FindExecutableEnemyInRange returns the first executable enemy that passes
 * CanExecuteEnemy.
 */
using UnityEngine;
using System.Collections;

public partial class PlayerEntity : CharacterEntity
{
	/// <summary>
	/// First light combo hit at 0.4 × base unarmed damage with a plain hit reaction. Brave sets a
	/// 50 critical addition, shy halves the damage, and the spiky ring sets the critical addition
	/// to 999, replacing the brave value because it is assigned later.
	/// </summary>
	private void OnAttackDamage_attack_c1 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		// Both are reset before the hit is resolved, so a counter window or target left from the
		// wind-up does not outlive this damage step.
		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		// _DoDamageParameters is one shared object reused by every handler here, including the
		// delayed follow-ups. Clear must run first, or values such as CriticalAdditionPercent from
		// an earlier move would leak into this one.
		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		// Shy is applied after the stat modifier. If the modifier returned its input unchanged and
		// _UnarmedBaseDamage were 10, the base would be 4, and a shy player would deal 2.
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, 0.4f * _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.brave))
			_DoDamageParameters.damage1.CriticalAdditionPercent = 50.0f;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 0.5f;
		if (HasPassiveItem (ItemEntity.ePassiveType.spiky_ring))
			_DoDamageParameters.damage1.CriticalAdditionPercent = 999.0f;

		AddUnarmedExtraDamage ();

		// DamageEnemies returns true when at least one enemy was hit. Only then is AttackStartTime
		// reset to 0 and the collision effect played on the facing side.
		bool enemy_is_damaged = DamageEnemies (_LightAttackDamageRangeC1, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// Second light combo hit at 0.8 × base damage, with the same brave and shy modifiers as the
	/// first hit but no spiky-ring bonus.
	/// </summary>
	private void OnAttackDamage_attack_c2 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, 0.8f * _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.brave))
			_DoDamageParameters.damage1.CriticalAdditionPercent = 50.0f;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 0.5f;

		AddUnarmedExtraDamage ();

		bool enemy_is_damaged = DamageEnemies (_LightAttackDamageRangeC2, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// Third light combo hit at full base damage. Unlike the first two hits, brave adds nothing
	/// here and shy doubles the damage instead of halving it.
	/// </summary>
	private void OnAttackDamage_attack_c3 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 2.0f;

		AddUnarmedExtraDamage ();

		bool enemy_is_damaged = DamageEnemies (_LightAttackDamageRangeC3, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// Final light combo hit at 2 × base damage with a knock reaction. Shy doubles the result, so a
	/// modified value of 20 becomes 40.
	/// </summary>
	private void OnAttackDamage_attack_c4 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, 2.0f * _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 2.0f;

		AddUnarmedExtraDamage ();

		bool enemy_is_damaged = DamageEnemies (_LightAttackDamageRangeC4, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// First heavy hit at 2 × base damage, with the same brave, shy and spiky-ring rules as the
	/// first light hit, followed by a scheduled follow-up hit.
	/// </summary>
	private void OnAttackDamage_h_attack_c1 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, 2.0f * _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.brave))
			_DoDamageParameters.damage1.CriticalAdditionPercent = 50.0f;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 0.5f;
		if (HasPassiveItem (ItemEntity.ePassiveType.spiky_ring))
			_DoDamageParameters.damage1.CriticalAdditionPercent = 999.0f;

		AddUnarmedExtraDamage ();

		bool enemy_is_damaged = DamageEnemies (_HeavyAttackDamageRangeC1, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
		// Invoke looks the method up by its name string, so renaming AttackDamage_h_attack_c1
		// breaks the follow-up without a compile error. It runs 0.2 s later whether or not the
		// animation is still playing.
		Invoke ("AttackDamage_h_attack_c1", 0.2f);
	}
	/// <summary>
	/// Delayed follow-up hit in the same range for a flat 2 damage, without stat modifiers, traits
	/// or extra damage, and without a damage animation on the target. It does not touch
	/// AttackStartTime or the counter-attack flags.
	/// </summary>
	private void AttackDamage_h_attack_c1 ()
	{
		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = 2.0f;
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.no_damageanim;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;

		// The extra fourth argument (true) is what sets this call apart from the main hit's call.
		bool enemy_is_damaged = DamageEnemies (_HeavyAttackDamageRangeC1, 0.0f, true, true);
		if (enemy_is_damaged == true) {
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// Second heavy hit at 2 × base damage with a knock reaction. Shy doubles the damage, and a 0.2
	/// s follow-up is scheduled the same way as the first heavy hit.
	/// </summary>
	private void OnAttackDamage_h_attack_c2 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, 2.0f * _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 2.0f;

		AddUnarmedExtraDamage ();

		bool enemy_is_damaged = DamageEnemies (_HeavyAttackDamageRangeC2, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
		// Invoked by name, like the first heavy hit's follow-up, so this string must match the
		// method below.
		Invoke ("AttackDamage_h_attack_c2", 0.2f);
	}
	private void AttackDamage_h_attack_c2 ()
	{
		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = 2.0f;
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.no_damageanim;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;

		bool enemy_is_damaged = DamageEnemies (_HeavyAttackDamageRangeC2, 0.0f, true, true);
		if (enemy_is_damaged == true) {
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// First air hit at 0.8 × base damage, with the brave, shy and spiky-ring rules of the first
	/// light ground hit.
	/// </summary>
	private void OnAirAttackDamage_attack_c1 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, 0.8f * _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.brave))
			_DoDamageParameters.damage1.CriticalAdditionPercent = 50.0f;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 0.5f;
		if (HasPassiveItem (ItemEntity.ePassiveType.spiky_ring))
			_DoDamageParameters.damage1.CriticalAdditionPercent = 999.0f;

		AddUnarmedExtraDamage ();

		// The air range is enlarged by half, so a range of 2 reaches 3.
		bool enemy_is_damaged = DamageEnemies (1.5f*_LightAirAttackDamageRangeC1, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// Second air hit at full base damage. Brave and shy apply here, but the spiky ring does not.
	/// </summary>
	private void OnAirAttackDamage_attack_c2 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.brave))
			_DoDamageParameters.damage1.CriticalAdditionPercent = 50.0f;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 0.5f;

		AddUnarmedExtraDamage ();

		bool enemy_is_damaged = DamageEnemies (_LightAirAttackDamageRangeC2, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	private void OnAirAttackDamage_attack_c3 ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		// The wing extra statistic triples the base before the modifier: a base of 10 becomes 30,
		// otherwise it stays 10. A shy player then doubles the result.
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, GetExtraStatistic (Entity.eExtraStatistic.wing) ? 3.0f*_UnarmedBaseDamage : _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
		if (GetTrait (Entity.eTrait.shy))
			_DoDamageParameters.damage1.Damage *= 2.0f;

		AddUnarmedExtraDamage ();

		bool enemy_is_damaged = DamageEnemies (_LightAirAttackDamageRangeC3, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// Heavy air hit at 3 × base damage with a hit reaction. No trait or passive-item modifier
	/// applies.
	/// </summary>
	private void OnAirAttackDamage_h_attack ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, 3.0f * _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;

		AddUnarmedExtraDamage ();

		bool enemy_is_damaged = DamageEnemies (_HeavyAirAttackDamageRange, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// Running attack at 3 × base damage with a knock reaction. Sounds and the random trait effect
	/// fire before the hit is resolved, so they play even when nothing is struck.
	/// </summary>
	private void OnAttackDamage_run ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		// special
		if (GetTrait (Entity.eTrait.irritable_bowel_syndrome) && Random.value < Constants.eTrait_irritable_bowel_syndrome_randomvalue) {
			// Random.value lies in [0, 1], so with the trait set this triggers with a probability
			// equal to the constant.
			DoPooSmall ();
		}
		// Requests the long voice and forces the male variant for the wheelchaired character.
		PlaySfxUnarmed (true, true, true);

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, 3.0f * _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;

		AddUnarmedExtraDamage ();

		// The only damage call here with extra trailing arguments (false, 0.4f, 0.25f).
		bool enemy_is_damaged = DamageEnemies (_RunAttackDamageRange, 0.0f, true, false, 0.4f, 0.25f);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}

	/// <summary>
	/// Push attack at full base damage with a push reaction. It skips traits and
	/// AddUnarmedExtraDamage, and plays only the generic swing sound, with no voice.
	/// </summary>
	private void OnAttackDamage_push ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		// Random.Range with integers excludes the upper bound, so the suffix is 1 to 6.
		SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_"+Random.Range(1,7));

		AttackPhase_CounterAttackPossible = false;
		EnemyWillBeDamaged = null;

		_DoDamageParameters.Clear ();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic (Entity.ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage);
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.push;
		_DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;

		bool enemy_is_damaged = DamageEnemies (_PushAttackDamageRange, 0.0f, true);
		if (enemy_is_damaged == true) {
			AttackStartTime = 0.0f;
			PlayEffect ("damage_collision", GetFacingRight (), true);
		}
	}
	private void PlaySfxUnarmed (bool characterVoice, bool longCharacterVoice, bool forceMaleVoice)
	{
		if (Random.value < 0.8f && characterVoice) {
			if (longCharacterVoice) {
				switch (_PlayerStringID) {
				case PlayerEntity.ePlayerStringID.punk_girl: 
					SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "punk_girl_attack_long_"+ Random.Range(1,4)); 
					break;
				case PlayerEntity.ePlayerStringID.wheelchaired:
					if (forceMaleVoice) {
						SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_attack_male_long_" + Random.Range (1, 4));
					} else {
						SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_attack_long_" + Random.Range (1, 4));
					}
					break;
				}
			} else {
				switch (_PlayerStringID) {
				case PlayerEntity.ePlayerStringID.punk_girl: 
					SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "punk_girl_attack_"+ Random.Range(1,7)); 
					break;
				case PlayerEntity.ePlayerStringID.wheelchaired:
					if (forceMaleVoice) {
						SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_attack_male_" + Random.Range (1, 4));
					} else {
						SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "wheelchaired_attack_" + Random.Range (1, 4));
					}
					break;
				}
			}
		}

		// The generic swing sound plays on every call, whatever the voice roll.
		SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_"+Random.Range(1,7));
	}

	/// <summary>
	/// Consumes a thrown item at its impact frame. The molotov, frag grenade, gas grenade and acid
	/// bottle each play their own sound plus the item's impact sound, and are then removed from the
	/// hand. Other item types are left alone, and an empty hand returns early.
	/// </summary>
	private void OnRemoveItemExecute ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		if (WeaponItemInHandEntity == null) {
			return;
		}

		switch (WeaponItemInHandEntity._ItemType) {
		// Integer Random.Range(1, 3) yields 1 or 2.
		case ItemEntity.eItemType.frag_grenade: SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.other, "explosion_"+Random.Range(1,3)); break;
		case ItemEntity.eItemType.gas_grenade:  SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.character, "smoke"); break;
		case ItemEntity.eItemType.molotov:      SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.character, "flame"); break;
		case ItemEntity.eItemType.acid_bottle:  SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.character, "acid"); break;
		}

		// This switch must run after the sound switch, because DeleteWeaponItemInHand removes the
		// item whose type both switches read.
		switch (WeaponItemInHandEntity._ItemType) {
		case ItemEntity.eItemType.molotov:
		case ItemEntity.eItemType.frag_grenade:
		case ItemEntity.eItemType.gas_grenade:
		case ItemEntity.eItemType.acid_bottle:
			WeaponItemInHandEntity.PlayImpactSfx(gameObject);
			DeleteWeaponItemInHand ();
			break;
		}
	}

	/// <summary>
	/// Plays the muzzle effect of the held firearm at the shot frame. Item types not listed get no
	/// effect, and an empty hand returns early.
	/// </summary>
	private void OnEffectPlayerExecute ()
	{
		if (   IsCurrentAnimatorNameHashValid () == false
		    || IsAnimStateChanging            () == true
		    || IsAnimStateChangedSinceLateUpdate() == true) {
			// animation is being changed soon but current animation frame is updated, in this case we should not change any state relating this animation
			return;
		}

		if (WeaponItemInHandEntity == null) {
			return;
		}

		switch (WeaponItemInHandEntity._ItemType) {
		case ItemEntity.eItemType.shotgun:
		case ItemEntity.eItemType.assault_rifle:
		case ItemEntity.eItemType.rpg:
		case ItemEntity.eItemType.grenade_launcher:
			WeaponItemInHandEntity.PlayEffect ("muzzle_fire", GetFacingRight (), true);
			break;
		case ItemEntity.eItemType.pistol:
		case ItemEntity.eItemType.flare_gun:
			// The null check guards the read of _ExecutionCategory. Only an e1 execution switches
			// the pistol and flare gun to the muzzle_fire_2x effect.
			if (ExecutableEntity && ExecutableEntity._ExecutionCategory == "e1") {
				WeaponItemInHandEntity.PlayEffect ("muzzle_fire_2x", GetFacingRight (), true);
			} else {
				WeaponItemInHandEntity.PlayEffect ("muzzle_fire", GetFacingRight (), true);
			}
			break;
		case ItemEntity.eItemType.shock_gun:
		case ItemEntity.eItemType.flamethrower:
			WeaponItemInHandEntity.PlayEffect ("execution_muzzle_fire", GetFacingRight (), true);
			break;
		}
	}

	/// <summary>
	/// Returns the first enemy in list order that passes CanExecuteEnemy, or null if none does or
	/// the list is empty. The foreach casts each element to EnemyEntity, so the list must hold only
	/// that type.
	/// </summary>
	private EnemyEntity FindExecutableEnemyInRange ()
	{
		ArrayList executableEnemies = MapData.GetExecutableEnemies ();
		foreach (EnemyEntity cur in executableEnemies) {
			if (CanExecuteEnemy (cur) == true) {
				return cur;
			}
		}
		return null;
	}

	/// <summary>
	/// The enemy must be within 0.5 in y and closer than 2 × _PlayerInteractionDistanceZ in z. In
	/// x, it must lie more than 2 units behind and less than 4 units ahead of the facing direction.
	/// </summary>
	private bool CanExecuteEnemy (EnemyEntity enemy)
	{
		float rangeX = 4.0f;
		Vector3 pos = transform.position;

		float deltaY = Mathf.Abs (enemy.transform.position.y - pos.y);
		if (deltaY > 0.5f) {
			return false;
		}
		if (Mathf.Abs (enemy.transform.position.z - pos.z) < 2 * Constants._PlayerInteractionDistanceZ) {
			if (GetFacingRight () == true) {
				float deltaX = enemy.transform.position.x - pos.x;
				// The bounds are strict. Facing right from x = 10, an enemy at 13 (deltaX 3)
				// qualifies, one at 7.5 (deltaX −2.5) does not, and one at exactly 14 fails.
				if (-0.5 * rangeX < deltaX && deltaX < rangeX) {
					return true;
				}
			} else {
				// The difference is mirrored when facing left, so "ahead" always means the facing
				// side. From x = 10, an enemy at 7 gives deltaX 3 and qualifies.
				float deltaX = pos.x - enemy.transform.position.x;
				if (-0.5 * rangeX < deltaX && deltaX < rangeX) {

					return true;
				}
			}
		}
		return false;
	}
}
