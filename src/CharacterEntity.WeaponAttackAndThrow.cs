/*
 * Drives a character's weapon attack and weapon throw animation states. Per-frame Update and Exit
 * handlers step ranged weapons through three attack animation phases. On leaving the attack state,
 * they decide whether a used-up weapon is thrown or dropped. Animation events call the
 * OnAttackDamage_item family, which spawns projectiles (some delayed through Invoke) or damages
 * enemies directly through DamageEnemies, then lowers the weapon's NumUseBeforeBreak according to
 * traits, abilities and passive items. The throw state plays the weapon's throw clip, and its
 * OnThrowItemDo event detaches and launches the weapon and clears WeaponItemInHandEntity, which
 * the other handlers check before acting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Abstract class of Character.
/// </summary>
public abstract partial class CharacterEntity : DamageableEntity
{
	/// <summary>
	/// Runs each frame in the weapon attack state, and only for the listed ranged types; melee
	/// types get no phase handling here. When the weapon's phase 1 clip reaches normalizedTime 1,
	/// the clip from GetAttackAnimHash_weapon_item_attack plays. When that clip in turn reaches 1,
	/// the weapon's phase 3 clip plays.
	/// </summary>
	protected virtual void Update_weapon_item_attack()
	{
		if (WeaponItemInHandEntity == null)
			return;
		
		switch (WeaponItemInHandEntity._ItemType)
		{
		case ItemEntity.eItemType.shotgun:
		case ItemEntity.eItemType.pistol:
		case ItemEntity.eItemType.flare_gun:
		case ItemEntity.eItemType.shock_gun:
		case ItemEntity.eItemType.assault_rifle:
		case ItemEntity.eItemType.crossbow:
		case ItemEntity.eItemType.rpg:
		case ItemEntity.eItemType.flamethrower:
			if (!IsCurrentAnimatorNameHashValid())
				break;
			
			// Go to attack phase 2
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == WeaponItemInHandEntity.Get_CharacterAnim_Hash_attack_ph1())
			{
				// Transition to ph2
				if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					AnimatorPlay(GetAttackAnimHash_weapon_item_attack(), 0, 0f);
					// The crossbow's own weapon animation is started instead by
					// OnAttackDamage_item when the shot is fired.
					if (WeaponItemInHandEntity._ItemType != ItemEntity.eItemType.crossbow)
						WeaponItemInHandEntity.StartWeaponAttackAnim(0f);
					
					WeaponItemInHandEntity.CreateSpecObjectOnWeaponAttack(this);
				}
			}
			
			// Go to attack phase 3
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == GetAttackAnimHash_weapon_item_attack())
			{
				// Change to ph3
				if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_attack_ph3(), 0, 0f);
				}
			}
			break;
		}
	}
	/// <summary>
	/// Runs when leaving the weapon attack state. It resets combo and phase flags so the next
	/// attack starts at combo step 1, and stops any looping attack effect. A weapon whose uses are
	/// at or below zero is disposed of: if the next state is idle or move, that state is replaced
	/// by the throw state so the character throws it; otherwise it is dropped at once.
	/// </summary>
	protected virtual void Exit_weapon_item_attack()
	{
		if (OnAnimStateExit())
		{
			CheckPlayerInputBlockAndRollEnabled = false;
			
			OnAttackEndDisabledBecauseOfCombo = false;
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AttackComboWeapon = 1;
			AttackStartTime = 0f;
			
			EnemyWillBeDamaged = null;
			
			if (WeaponItemInHandEntity)
			{
				WeaponItemInHandEntity.StopWeaponAttackEffectLoop();
				if (WeaponItemInHandEntity.NumUseBeforeBreak <= 0f)
				{
					if (_AnimStateNew == eAnimState.idle || _AnimStateNew == eAnimState.move)	// NOT ATTACKING
					{
						_AnimStateNew = eAnimState.weapon_item_throw;
					}
					else	// WHILE ATTACKING
					{
						DropWeaponItem();
					}
				}
			}
		}
	}
	/// <summary>
	/// Picks the character clip for the attack phase. It starts from the weapon's own attack hash
	/// and overrides it only for a player's shotgun of the four listed blueprints, a player's
	/// fissure mace, and an army_woman enemy holding one of those shotguns. Any other blueprint or
	/// character keeps the weapon's hash.
	/// </summary>
	protected int GetAttackAnimHash_weapon_item_attack()
	{
		int AttackAnimHash_weapon_item_attack = WeaponItemInHandEntity.Get_CharacterAnim_Hash_attack();
		
		// Player
		if (this is PlayerEntity)
		{
			switch (WeaponItemInHandEntity._ItemType)
			{
			case ItemEntity.eItemType.shotgun:
				switch (WeaponItemInHandEntity.BluePrintType)
				{
				case ItemEntity.eBluePrintType.shotgun: AttackAnimHash_weapon_item_attack = _Hash_attack_shotgun; break;
				case ItemEntity.eBluePrintType.shotgun_massacre: AttackAnimHash_weapon_item_attack = _Hash_attack_shotgun_massacre; break;
				case ItemEntity.eBluePrintType.shotgun_dirty: AttackAnimHash_weapon_item_attack = _Hash_attack_shotgun_dirty; break;
				case ItemEntity.eBluePrintType.shotgun_freezer: AttackAnimHash_weapon_item_attack = _Hash_attack_shotgun_freezer; break;
				}
				break;
			case ItemEntity.eItemType.melee_2handed:
				switch (WeaponItemInHandEntity.BluePrintType)
				{
				case ItemEntity.eBluePrintType.melee_2handed_mace_fissure: AttackAnimHash_weapon_item_attack = _Hash_attack_mace_fissure; break;
				}
				break;
			}
		}
		// Enemy
		else if (this is EnemyEntity)
		{
			EnemyEntity enemy = (this as EnemyEntity);
			switch (enemy._EnemyType)
			{
			case GameManager.eEnemyType.army_woman:
				switch (WeaponItemInHandEntity._ItemType)
				{
				case ItemEntity.eItemType.shotgun:
					switch (WeaponItemInHandEntity.BluePrintType)
					{
					case ItemEntity.eBluePrintType.shotgun: AttackAnimHash_weapon_item_attack = _Hash_attack_shotgun; break;
					case ItemEntity.eBluePrintType.shotgun_massacre: AttackAnimHash_weapon_item_attack = _Hash_attack_shotgun_massacre; break;
					case ItemEntity.eBluePrintType.shotgun_dirty: AttackAnimHash_weapon_item_attack = _Hash_attack_shotgun_dirty; break;
					case ItemEntity.eBluePrintType.shotgun_freezer: AttackAnimHash_weapon_item_attack = _Hash_attack_shotgun_freezer; break;
					}
					break;
				}
				break;
			}
		}
		
		return AttackAnimHash_weapon_item_attack;
	}
	/// <summary>
	/// Fires one main projectile from the _projectile node. Besides the direct call in
	/// OnAttackDamage_item, it also runs by name through Invoke for delayed follow-up shots, which
	/// is why the weapon may be gone by the time it runs.
	/// </summary>
	void CreateProjectileWeaponItemInHand()
	{
		// This happens when ItemEntity has been destroyed before this is invoked somehow
		if (!WeaponItemInHandEntity)
			return;
		
		WeaponItemInHandEntity.PlayWeaponAttackProjectileSound();
		
		switch (WeaponItemInHandEntity.BluePrintType)
		{
		case ItemEntity.eBluePrintType.flare_gun_burst_shot:
			// Each burst shot gets its own force between 0.8 and 1.2 times the weapon's force,
			// e.g. a force of 10 gives 8 to 12, and a random Z direction between -5 and 5.
			float ProjectileForce = Random.Range(0.8f * WeaponItemInHandEntity.ProjectileForce, 1.2f * WeaponItemInHandEntity.ProjectileForce);
			CreateProjectile(GetNodeTransform("_projectile"),
					Vector3.zero,
					WeaponItemInHandEntity.ProjectilePrefab,
					ProjectileForce,		// Projectile Force
					Random.Range(-5f, 5f),			// Direction Z
					true,	// Directional
					0.02f
					);
			
			break;
		case ItemEntity.eBluePrintType.pistol_commando:
			// Uses the Z direction stored by OnAttackDamage_item_SetProjectileDirectionZ, which
			// holds that event's value only while its OnAttackDamage_item call runs and is 0
			// otherwise.
			CreateProjectile(GetNodeTransform("_projectile"),
					Vector3.zero,
					WeaponItemInHandEntity.ProjectilePrefab,
					WeaponItemInHandEntity.ProjectileForce,		// Projectile Force
					WeaponItemInHandEntity_ProjectileDirectionZ,			// Direction Z
					true,	// Directional
					0.02f
					);
			
			break;
		default:
			CreateProjectile(GetNodeTransform("_projectile"),
					Vector3.zero,
					WeaponItemInHandEntity.ProjectilePrefab,
					WeaponItemInHandEntity.ProjectileForce,		// Projectile Force
					0f,			// Direction Z
					true,	// Directional
					0.02f
					);
			
			break;
		}
	}
	
	/// <summary>
	/// Fires a secondary projectile built from SpecObjectPrefab at 60% of the main force, e.g. a
	/// force of 10 gives 6. OnAttackDamage_item schedules it only for the smoke grenade assault
	/// rifle, 0.30 s after the attack, alongside the third main shot.
	/// </summary>
	void CreateProjectileSecondaryWeaponItemInHand()
	{
		// This happens when ItemEntity has been destroyed before this is invoked somehow
		if (!WeaponItemInHandEntity)
			return;
		
		switch (WeaponItemInHandEntity.BluePrintType)
		{
		case ItemEntity.eBluePrintType.assault_rifle_with_smoke_grenade_launcher:
			SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "grenade_launcher", true, true, false);
			break;
		}
		
		switch (WeaponItemInHandEntity._ItemType)
		{
		case ItemEntity.eItemType.shotgun:
		case ItemEntity.eItemType.pistol:
		case ItemEntity.eItemType.flare_gun:
		case ItemEntity.eItemType.shock_gun:
		case ItemEntity.eItemType.assault_rifle:
		case ItemEntity.eItemType.rpg:
		case ItemEntity.eItemType.grenade_launcher:
		case ItemEntity.eItemType.flamethrower:
			WeaponItemInHandEntity.PlayEffect("muzzle_fire_secondary", GetFacingRight(), true);
			break;
		}
		
		CreateProjectile(GetNodeTransform("_projectile"),
				Vector3.zero,
				WeaponItemInHandEntity.SpecObjectPrefab,
				0.6f * WeaponItemInHandEntity.ProjectileForce,		// Projectile Force
				0f,			// Direction Z
				true,	// Directional
				0.02f
				);
	}

	/// <summary>
	/// Animation event that stores the event's float as the weapon's ProjectileForce before
	/// attacking. Unlike the Z direction, this value is not reset afterwards, so it stays on the
	/// weapon for later attacks.
	/// </summary>
	void OnAttackDamage_item_SetProjectileForce(AnimationEvent animationEvent)
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		
		if (IsAnimStateChanging())
			return;
		
		if (IsAnimStateChangedSinceLateUpdate())
			return;
		
		if (WeaponItemInHandEntity == null)
			return;
		
		WeaponItemInHandEntity.ProjectileForce = animationEvent.floatParameter;
		OnAttackDamage_item();
	}
	
	void OnAttackDamage_item_SetProjectileDirectionZ(AnimationEvent animationEvent)
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		
		if (IsAnimStateChanging())
			return;
		
		if (IsAnimStateChangedSinceLateUpdate())
			return;
		
		if (WeaponItemInHandEntity == null)
			return;
		
		// The direction is kept only for the duration of the OnAttackDamage_item call below, then
		// returns to 0.
		WeaponItemInHandEntity_ProjectileDirectionZ = animationEvent.floatParameter;
		OnAttackDamage_item();
		WeaponItemInHandEntity_ProjectileDirectionZ = 0f;
	}
	
	/// <summary>
	/// Animation event for combo hits before the last one. The flag makes OnAttackDamage_item use
	/// the hit reaction instead of knock, and keeps a broken weapon in hand until the final hit. It
	/// is cleared afterwards so later events behave normally.
	/// </summary>
	void OnAttackDamage_item_NotLastInCombo()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		
		if (IsAnimStateChanging())
			return;
		
		if (IsAnimStateChangedSinceLateUpdate())
			return;
		
		this.AttackDamage_item_NotLastInCombo = true;
		OnAttackDamage_item();
		this.AttackDamage_item_NotLastInCombo = false;
	}
	
	/// <summary>
	/// Core attack event. It aborts during state changes or without a weapon. Otherwise it plays
	/// blueprint extras and muzzle effects, then either fires projectiles or damages enemies in
	/// range directly, and finally charges the weapon's durability.
	/// </summary>
	void OnAttackDamage_item()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		
		if (IsAnimStateChanging())
			return;
		
		if (IsAnimStateChangedSinceLateUpdate())
			return;
		
		if (WeaponItemInHandEntity == null)
			return;
		
		AttackPhase_CounterAttackPossible = false;
		
		EnemyWillBeDamaged = null;
		
		// A weapon without a broken state only clicks empty at zero uses and nothing else happens.
		// A weapon with a broken state can still attack at zero uses and is dropped at the end of
		// this method.
		if (WeaponItemInHandEntity.NumUseBeforeBreak <= 0f)
		{
			if (!WeaponItemInHandEntity.HasBrokenState())
			{
				SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "gun_empty", true, true, false);
				return;
			}
		}
		
			bool OnAttackDamage_item_DamageEnemySuccess = false;
	
			// Weapons with a projectile prefab shoot; weapons without one deal direct damage in
			// the else branch below.
			bool CreateProjectileOnAttack = WeaponItemInHandEntity.ProjectilePrefab != null;
			
			// Make additional effects according to Weapon
			switch (WeaponItemInHandEntity.BluePrintType)
			{
			case ItemEntity.eBluePrintType.sword_blade_wind:
				if (this is PlayerEntity)
				{
					// Blade wind projectiles come only on the second and fourth combo steps.
					if ((AttackComboWeapon == 2) || (AttackComboWeapon == 4))
					{
						CreateProjectile(GetNodeTransform("_effect_projectile"),
								Vector3.zero,
								WeaponItemInHandEntity.SpecObjectPrefab,
								WeaponItemInHandEntity.ProjectileForce,		// Projectile Force
								0f,		// Direction Z
								true,	// Directional
								0.02f
								);
					}
				}
				break;
			case ItemEntity.eBluePrintType.chainsaw_windstorm:
				if (this is PlayerEntity)
				{
					// Only create if timer has been finished
					if (WeaponItemInHandEntity.IsSpecObjectCoolDownTimerFinished())
					{
						// The cooldown restarts before spawning, so the three windstorm
						// projectiles, one centered and two offset back and to the sides, appear
						// at most once per cooldown.
						WeaponItemInHandEntity.SetSpecObjectCoolDownTimer();
						
						CreateProjectile(GetNodeTransform("_effect_projectile"),
								Vector3.zero,
								WeaponItemInHandEntity.SpecObjectPrefab,
								WeaponItemInHandEntity.ProjectileForce,		// Projectile Force
								0f,		// Direction Z
								true,	// Directional
								0.02f
								);
						
						CreateProjectile(GetNodeTransform("_effect_projectile"),
								new Vector3(-0.4f, 0f, -0.3f),
								WeaponItemInHandEntity.SpecObjectPrefab,
								WeaponItemInHandEntity.ProjectileForce,		// Projectile Force
								0f,		// Direction Z
								true,	// Directional
								0.02f
								);
						
						CreateProjectile(GetNodeTransform("_effect_projectile"),
								new Vector3(-0.5f, 0f, 0.3f),
								WeaponItemInHandEntity.SpecObjectPrefab,
								WeaponItemInHandEntity.ProjectileForce,		// Projectile Force
								0f,		// Direction Z
								true,	// Directional
								0.02f
								);
					}
				}
				break;
			case ItemEntity.eBluePrintType.shock_gun_big_ball:
				if (this is PlayerEntity)
				{
					CreateProjectile(GetNodeTransform("_effect_projectile"),
							Vector3.zero,
							WeaponItemInHandEntity.SpecObjectPrefab,
							WeaponItemInHandEntity.ProjectileForce,		// Projectile Force
							0f,		// Direction Z
							true,	// Directional
							0.02f
							);
				}
				break;
			case ItemEntity.eBluePrintType.flare_gun_burst_shot:
				// These three delayed shots come on top of the one that the projectile path below
				// fires at once when the weapon has a projectile prefab.
				Invoke("CreateProjectileWeaponItemInHand", 0.02f);
				Invoke("CreateProjectileWeaponItemInHand", 0.1f);
				Invoke("CreateProjectileWeaponItemInHand", 0.15f);
				break;
			case ItemEntity.eBluePrintType.melee_2handed_mace_fissure:
				if (this is PlayerEntity)
				{
					// Check Ground
					if (Mathf.Abs(GroundPos.y - GameManager._Instance.GetGroundY(GetNodeTransform("_effect_projectile").position + 10f * Vector3.up, 40f)) < 2f)
					{
						// The fissure effects and camera shake play only when the ground height
						// GetGroundY returns for a point 10 units above the effect node (with 40
						// as its second argument) is within 2 units of the character's ground
						// height.
						PlayEffect("mace_fissure_stone", GetFacingRight(), true);
						PlayEffect("mace_fissure_crack", GetFacingRight(), true);
						GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
					}
				}
				break;
			case ItemEntity.eBluePrintType.pistol_dark_fire:
				if (this is PlayerEntity)
				{
					if (WeaponItemInHandEntity.IsSpecObjectCoolDownTimerFinished())
					{
						WeaponItemInHandEntity.SetSpecObjectCoolDownTimer();
						WeaponItemInHandEntity.PlayEffect("muzzle_fire_secondary", GetFacingRight(), true);
						SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "flamethrower", true, true, false);
						// When its cooldown has finished, the dark fire pistol sprays flames
						// instead of a projectile, so the direct damage branch below hits enemies
						// in range. Otherwise it shoots its normal projectile.
						CreateProjectileOnAttack = false;
					}
				}
				break;
			}
			
			switch (WeaponItemInHandEntity._ItemType)
			{
			case ItemEntity.eItemType.shotgun:
			case ItemEntity.eItemType.pistol:
			case ItemEntity.eItemType.flare_gun:
			case ItemEntity.eItemType.shock_gun:
			case ItemEntity.eItemType.assault_rifle:
			case ItemEntity.eItemType.rpg:
			case ItemEntity.eItemType.grenade_launcher:
			case ItemEntity.eItemType.flamethrower:
				WeaponItemInHandEntity.PlayEffect("muzzle_fire", GetFacingRight(), true);
				break;
			
			case ItemEntity.eItemType.crossbow:
				// The crossbow's own animation starts here rather than in
				// Update_weapon_item_attack.
				WeaponItemInHandEntity.StartWeaponAttackAnim(0f);
				break;
			}
			
			// Do Damage using Projectile
			if (CreateProjectileOnAttack)
			{
				CreateProjectileWeaponItemInHand();
				
				// Assault rifles fire three main shots: one now and two at 0.15 s and 0.30 s. The
				// smoke grenade variant adds its secondary shot at 0.30 s, and
				// Enter_weapon_item_throw cancels any shots still pending. On this path
				// DamageEnemySuccess stays false, so a projectile hit neither resets
				// AttackStartTime nor charges a broken-state weapon.
				if (WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.assault_rifle)
				{
					if (WeaponItemInHandEntity.BluePrintType == ItemEntity.eBluePrintType.assault_rifle_with_smoke_grenade_launcher)
					{
						Invoke("CreateProjectileWeaponItemInHand", 0.15f);
						Invoke("CreateProjectileWeaponItemInHand", 0.30f);
						Invoke("CreateProjectileSecondaryWeaponItemInHand", 0.30f);
					}
					else
					{
						Invoke("CreateProjectileWeaponItemInHand", 0.15f);
						Invoke("CreateProjectileWeaponItemInHand", 0.30f);
					}
				}
			}
			// Do actual Damage
			else
			{
				WeaponItemInHandEntity.PlayWeaponAttackDamageWithoutProjectileSound();
				
				// Shotguns, two-handed melee and chainsaws knock enemies back, and everything else
				// hits; a non-final combo hit always uses hit.
				DamageableEntity.eDamageAnimType DamageTypeEnemy = DamageableEntity.eDamageAnimType.hit;
				switch (WeaponItemInHandEntity._ItemType)
				{
				// Shotgun, 2 Handed-Melee
				case ItemEntity.eItemType.shotgun:
				case ItemEntity.eItemType.melee_2handed:
				case ItemEntity.eItemType.chainsaw:
					DamageTypeEnemy = DamageableEntity.eDamageAnimType.knock;
					break;
				}
				if (this.AttackDamage_item_NotLastInCombo)
				{
					DamageTypeEnemy = DamageableEntity.eDamageAnimType.hit;
				}
				
				_DoDamageParameters.Clear();
				_DoDamageParameters.entityWhoAttack = this;
				
				// The first three damages go into fixed fields and any further ones into
				// damage4AndMore, which NeedMoreThan3Damages is called for first; e.g. five
				// damages fill damage1 to damage3 and add two list entries.
				if (WeaponItemInHandEntity.Damages.Length > 3)
				{
					_DoDamageParameters.NeedMoreThan3Damages();
				}
				
				for (int ii = 0; ii < WeaponItemInHandEntity.Damages.Length; ++ii)
				{
					if (ii == 0)		_DoDamageParameters.damage1 = WeaponItemInHandEntity.Damages[ii];
					else if (ii == 1)	_DoDamageParameters.damage2 = WeaponItemInHandEntity.Damages[ii];
					else if (ii == 2)	_DoDamageParameters.damage3 = WeaponItemInHandEntity.Damages[ii];
					else
					{
						DamageableEntity.DamageProperty damage4 = new DamageableEntity.DamageProperty();
						damage4 = WeaponItemInHandEntity.Damages[ii];
						_DoDamageParameters.damage4AndMore.Add(damage4);
					}
				}
				
				_DoDamageParameters.damageAnimType = DamageTypeEnemy;
				_DoDamageParameters.itemType = WeaponItemInHandEntity._ItemType;
				
				float distXYToUse = WeaponItemInHandEntity.AttackDistance;
				// The hunter trait doubles shotgun reach, e.g. an attack distance of 3 becomes 6.
				if (GetTrait(Entity.eTrait.hunter))
				{
					if (WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.shotgun)
					{
						distXYToUse *= 2f;
					}
				}
				
				OnAttackDamage_item_DamageEnemySuccess = DamageEnemies(
					distXYToUse,
					0f,
					WeaponItemInHandEntity.AnimationSlowNeeded, 
					false,
					WeaponItemInHandEntity.AnimationSlowSpeed, 
					WeaponItemInHandEntity.AnimationSlowInSec);
			}
			
			// Reset AttackStartTime when OnAttackDamage_item_DamageEnemySuccess
			if (OnAttackDamage_item_DamageEnemySuccess)
			{
				// A successful direct hit restarts AttackStartTime at zero.
				AttackStartTime = 0f; 
				
				WeaponItemInHandEntity.PlayEffect("damage_collision", GetFacingRight(), true);
			}
		
		// Do Not Reduce Break if this is EliteEntity
		if (this is EliteEntity)
			return;
		
		// Elite characters never lose durability. Weapons with a broken state lose it only on a
		// successful direct hit whose damaged count differs from the smashable damaged count.
		// Weapons without one lose it on every attack that got past the empty check, hit or miss.
		if (WeaponItemInHandEntity.HasBrokenState())
		{
			if (OnAttackDamage_item_DamageEnemySuccess)
			if (this.DamageEnemies_numEnemyDamaged != this.DamageEnemies_numSmashableEnemyDamaged)
			{
				// Barbarian reduces Break for Chance
				if (GetTrait(Entity.eTrait.barbarian))
				{
					// if Ranged Weapon
					if (!ItemEntity.IsMelee(WeaponItemInHandEntity._ItemType))
					{
						// Barbarians always lose a use on ranged weapons. On melee weapons they
						// lose one only by chance: 80% for the cold shovel and freezer chainsaw,
						// and 40% for the others.
						WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
					}
					else
					{
						switch (WeaponItemInHandEntity.BluePrintType)
						{
						case ItemEntity.eBluePrintType.melee_2handed_shovel_cold:
						case ItemEntity.eBluePrintType.chainsaw_freezer:
							if (Random.value < 0.8f)
								WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
							break;
						default:
							if (Random.value < 0.4f)
								WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
							break;
						}
					}
				}
				else
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
				}
				
				// The repair kit and the bladesmith ability each give back 0.25, so a normal hit
				// with both costs 0.5. Destroyer costs one more use and clumsy empties the weapon.
				// Enemies lose one more on top, so an enemy's weapon loses 2 per hit.
				if (HasPassiveItem(ItemEntity.ePassiveType.weapon_repair_kit))
				{
					WeaponItemInHandEntity.NumUseBeforeBreak += 0.25f;
				}
				
				if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_bladesmith_expert))
				{
					WeaponItemInHandEntity.NumUseBeforeBreak += 0.25f;
				}
				
				// destroyer returns break here
				if (GetTrait(Entity.eTrait.destroyer))
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
				}
				
				// If this is clumsy:
				if (GetTrait(Entity.eTrait.clumsy))
				{
					WeaponItemInHandEntity.NumUseBeforeBreak = 0f;
				}
				
				// If this is Enemy weapon is broken differently
				if (this is EnemyEntity)
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
				}
			}
		}
		else
		{
			// For weapons without a broken state, action heroes spend 0.2 per shot on firearms, so
			// 3 uses give 15 shots, and 1 on crossbows and others. Otherwise the projectile expert
			// ability spends 0.75 except on crossbows, and the default is 1. Barbarians then empty
			// the weapon after a single attack, and enemies spend one more except with crossbows.
			if (GetTrait(Entity.eTrait.action_hero))
			{
				if (ItemEntity.IsFireArm(WeaponItemInHandEntity._ItemType))
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 0.2f;
				}
				else if (WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.crossbow)
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
				}
				else
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
				}
			}
			// Ability
			else if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_projectile_expert))
			{
				// Crossbow do not have `ability as projectile do not touch package
				if (WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.crossbow)
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
				}
				else
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 0.75f;
				}
			}
			else
			{
				WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
			}
			
			// If this is barbarian:
			if (GetTrait(Entity.eTrait.barbarian))
			{
				WeaponItemInHandEntity.NumUseBeforeBreak = 0f;
			}
			
			
			// If this is Enemy weapon is broken differently
			if (WeaponItemInHandEntity._ItemType != ItemEntity.eItemType.crossbow)	// 일회용품이라서 빼줌
			{
				if (this is EnemyEntity)
				{
					WeaponItemInHandEntity.NumUseBeforeBreak -= 1f;
				}
			}
		}
		
		// Clamping keeps stacked penalties, e.g. clumsy's 0 followed by an enemy's -1, from
		// leaving a negative count.
		WeaponItemInHandEntity.NumUseBeforeBreak = Mathf.Max(0f, WeaponItemInHandEntity.NumUseBeforeBreak);
		
		// A broken-state weapon at zero is dropped after the final combo hit. Weapons without a
		// broken state stay in hand until Exit_weapon_item_attack throws or drops them.
		if (WeaponItemInHandEntity.HasBrokenState() && WeaponItemInHandEntity.NumUseBeforeBreak <= 0f)
		{
			if (!AttackDamage_item_NotLastInCombo)
			{
				DropWeaponItem();
			}
		}
	}
	
	/// <summary>
	/// Animation event for the weapon's attack swing sound, with the same state and weapon guards
	/// as the damage events.
	/// </summary>
	public void OnPlayWeaponAttackAnimSound()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		
		if (IsAnimStateChanging())
			return;
		
		if (IsAnimStateChangedSinceLateUpdate())
			return;
		
		if (WeaponItemInHandEntity == null)
			return;
		
		WeaponItemInHandEntity.PlayWeaponAttackAnimSound();
	}
	/// <summary>
	/// Animation event that plays all three weapon attack sounds together, plus a flame sound for
	/// flare guns or an electricity sound for shock guns.
	/// </summary>
	public void OnSoundWeaponExecute()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		
		if (IsAnimStateChanging())
			return;
		
		if (IsAnimStateChangedSinceLateUpdate())
			return;
		
		if (WeaponItemInHandEntity == null)
			return;
		
		WeaponItemInHandEntity.PlayWeaponAttackAnimSound();
		WeaponItemInHandEntity.PlayWeaponAttackProjectileSound();
		WeaponItemInHandEntity.PlayWeaponAttackDamageWithoutProjectileSound();
		
		switch (WeaponItemInHandEntity._ItemType)
		{
		case ItemEntity.eItemType.flare_gun:
			SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "flame", true, true, false);
			break;
		case ItemEntity.eItemType.shock_gun:
			SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "electricity", true, true, false);
			break;
		}
	}
	
	#region WEAPON_THROW

	/// <summary>
	/// Enters the throw state. Pending delayed shots are cancelled so that none fire from a weapon
	/// leaving the hand. The weapon is marked unusable, movement and input checks are turned off,
	/// and both character and weapon start their throw animations.
	/// </summary>
	void Enter_weapon_item_throw()
	{
		if (OnAnimStateEnter())
		{
			// Weapons can create projectile on attack maximum of 3x
			base.CancelInvoke("CreateProjectileWeaponItemInHand");
			base.CancelInvoke("CreateProjectileSecondaryWeaponItemInHand");
			
			MoveEnabled = false;
			
			CheckPlayerInputBlockAndRollEnabled = false;
			
			// Weapon is not usable at this point (Not to be used with Sloww Magnet etc.)
			
			WeaponItemInHandUsable = false;
			
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_throw(), 0, 0f);
			WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.throwing);
		}
	}
	
	/// <summary>
	/// While the weapon is held, waits until the throw clip is the current state; after
	/// OnThrowItemDo clears the weapon, that check is skipped. If CheckMoveEnabled returns true the
	/// frame ends there; otherwise the state goes to idle once the clip reaches its end.
	/// </summary>
	protected virtual void Update_weapon_item_throw()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		
		if (WeaponItemInHandEntity)
		if (this._Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_throw())
			return;
		
		if (CheckMoveEnabled())
			return;
		
		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			// Transition to idle
			SetAnimState(eAnimState.idle);
		}
	}
	
	/// <summary>
	/// Leaving the throw state drops a weapon that is still in hand, e.g. when OnThrowItemDo never
	/// ran, and clears the held flag.
	/// </summary>
	protected virtual void Exit_weapon_item_throw()
	{
		if (OnAnimStateExit())
		{
			// Just to be sure...
			if (WeaponItemInHandEntity)
				DropWeaponItem();
			
			WeaponItemInHand = false;
			MoveEnabled = false;
			
			CheckPlayerInputBlockAndRollEnabled = false;
		}
	}

	// Animation Event - OnThrowDo
	void OnThrowItemDo()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		
		if (IsAnimStateChanging())
			return;
		
		if (IsAnimStateChangedSinceLateUpdate())
			return;
		
		if (WeaponItemInHandEntity == null)
			return;
		
		// Parenting, Rotation
		WeaponItemInHandEntity.transform.parent = MapData.transform;
		// The weapon and its shadow, if any, are parented to the map so they no longer follow the
		// character.
		if (WeaponItemInHandEntity.Shadow)
			WeaponItemInHandEntity.Shadow.transform.parent = MapData.transform;
		
		WeaponItemInHandEntity.transform.localScale = Vector3.one;
		WeaponItemInHandEntity.UniqueSortingOrder = true;
		
		// Change facing direction if necessary so that
		// Animation rotation below works.
		// If we don't do this, roll animation (which flips character)
		// Can end up in breaking the game.
		// I'm not sure why changing scale here doesn't break the game.
		// Using Euler Angles 0, 180, 0 yeah but why like this.
		if (WeaponItemInHandEntity.GetFacingRight() != GetFacingRight())
		{
			WeaponItemInHandEntity.SetFacingRight(GetFacingRight());
		}
		
		WeaponItemInHandEntity.ModifyAnimNodeRotation(
				(WeaponItemInHandEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX,
				WeaponItemInHandEntity.transform.rotation.eulerAngles.y,
				WeaponItemInHandEntity.transform.rotation.eulerAngles.z);

		WeaponItemInHandEntity.transform.rotation = Quaternion.identity;
		// The rotation moves to the anim node, and height makes up for depth: y rises by the
		// weapon's z offset from the character times AnimRotationXTan, and z snaps to the
		// character's. For example, an offset of 0.5 adds 0.5 times AnimRotationXTan.
		WeaponItemInHandEntity.transform.position = new Vector3(
				WeaponItemInHandEntity.transform.position.x,
				WeaponItemInHandEntity.transform.position.y
				+ (WeaponItemInHandEntity.transform.position.z - this.transform.position.z) * Constants.AnimRotationXTan,
				this.transform.position.z);
		
		

		
		
			// A straight throw in the facing direction with force 8 that damages what it hits.
			_ThrowParameters.Clear();
			_ThrowParameters.entityWhoThrown = this;
			_ThrowParameters.doDamageWhenThrown = true;
			_ThrowParameters.throwingRight = GetFacingRight();
			_ThrowParameters.directionXY = 0f;
			_ThrowParameters.directionZ = 0f;
			_ThrowParameters.force = 8f;
			_ThrowParameters.randomRotation = false;
			
			WeaponItemInHandEntity.StartThrow(_ThrowParameters);
		
		
		// Speed back to 1x
		WeaponItemInHandEntity.SetAnimatorSpeed(1f);
		
		// Status panel
		WeaponItemInHandEntity = null;
		// With the reference cleared above, later events and the clip check in
		// Update_weapon_item_throw skip the weapon. Players also get their weapon panel set to
		// unarmed.
		if (this is PlayerEntity)
		{
			PlayerEntity p = this as PlayerEntity;
			// Set Weapon Status to Unarmed
			p.StatusPanel.SetItem(
					PlayerStatusPanel.eStatusPanel.weapon,
					null,
					LocalizationManager._Instance.GetLocalizedText("status_unarmed"),
					Constants.Color_ItemRarity_Common,
					"");
			
			// Set Unarmed
			p.ChangeActiveStatusPanel(ItemEntity.eItemType.unarmed);
		}
		
		// Movement and input come back at the moment of the throw, before the throw clip ends.
		MoveEnabled = true;
		
		CheckPlayerInputBlockAndRollEnabled = true;
		
		SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "throw_item", true, true, false);
	}
	
	#endregion
}
