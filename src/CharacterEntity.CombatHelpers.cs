/*
 * Combat helpers shared by every character. The code attaches and detaches the held weapon item,
 * keeps held items and the shadow drawn in step with the character's sorting order, and scans the
 * map's damageable entities to pick or damage targets. It also drives hit reactions, bloody
 * footstep effects and per-attacker damage cooldowns. SetEnemyWillBeDamaged chooses
 * EnemyWillBeDamaged and may call MatchTarget to move the character toward it. DamageEnemies
 * applies _DoDamageParameters to every entity in range, and its hit count drives the hit slow-down
 * and combat_medic healing. Timing gates such as HitEffectAndAnimFromCodeTime, the
 * HitEnabledTime_* fields and BloodyFootstepsStartTime are compared with Time.time and pushed
 * forward when a hit or effect is accepted.
 */
using UnityEngine;

// 등장 인물 (모두)
public abstract partial class CharacterEntity : DamageableEntity
{
	/// <summary>
	/// Chooses the node a held item is parented to. A wheelchaired player holds pistol, flare_gun,
	/// shock_gun and food on "_right_hand_weapon_z" and every other item type on
	/// "_g_right_hand_weapon_z". All other characters use "_right_hand_weapon_z".
	/// </summary>
	public Transform	GetNodeTransform_right_hand_weapon_z(ItemEntity item)
	{
		if(this is PlayerEntity && (this as PlayerEntity)._PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired)
		{
			switch(item._ItemType)
			{
				case ItemEntity.eItemType.pistol:
				case ItemEntity.eItemType.flare_gun:
				case ItemEntity.eItemType.shock_gun:
				case ItemEntity.eItemType.food:
					return GetNodeTransform("_right_hand_weapon_z");
			}

			return GetNodeTransform("_g_right_hand_weapon_z");
		}

		return GetNodeTransform("_right_hand_weapon_z");
	}




	// weaponitem 이 이펙트인 경우가 있다. 주의하라. bleeding_body 의 workspace 를 보라....
	private void	SetWeaponItemInHand()
	{
		// Returns early when no weapon entity is set, so the steps below can dereference it
		// freely.
		if(WeaponItemInHandEntity == null)
			return;	// destroyed.


		// if equipped without damageable, then it must be flipped with animation when next attack was made.
		if(WeaponItemInHandEntity.GetFacingRight() != GetFacingRight())
		{
			// Flips the weapon to face the same way as the holder before it is parented; otherwise
			// it would show mirrored in the hand.
			WeaponItemInHandEntity.Flip();
		}



		// Only players update the weapon status panel, with the item's icon, localized name,
		// rarity colour and description, and switch the active panel to the item's type.
		if(this is PlayerEntity)
		{
			PlayerEntity	player = this as PlayerEntity;
			player.StatusPanel.SetItem(PlayerStatusPanel.eStatusPanel.weapon, WeaponItemInHandEntity.InventoryIcon, WeaponItemInHandEntity.GetLocalizedItemName(player._PlayerId), WeaponItemInHandEntity.GetItemNameColor(), WeaponItemInHandEntity.GetLocalizedItemDescription(player._PlayerId));
			player.ChangeActiveStatusPanel(WeaponItemInHandEntity._ItemType);
		}


		// World position and rotation are reset before reparenting, so the local values set below
		// start from a known state.
		WeaponItemInHandEntity.transform.position = Vector3.zero;
		WeaponItemInHandEntity.transform.rotation = Quaternion.identity;
		WeaponItemInHandEntity.ModifyAnimNodeRotation();


		// Cleared before the holder's sorting order is pushed onto the weapon by the
		// SetSortingOrder call at the end of this method.
		WeaponItemInHandEntity.UniqueSortingOrder = false;

		// the weapon item shadow's parent is destroyed when story is initialized. 
		if(WeaponItemInHandEntity.Shadow)
		{
			// The weapon's shadow is moved under the character so that it travels with the holder.
			WeaponItemInHandEntity.Shadow.transform.parent = transform;
		}

		// A grenade_launcher sits at the character's root origin rather than on a hand node.
		if(WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.grenade_launcher)
		{
			WeaponItemInHandEntity.transform.parent = transform;
			WeaponItemInHandEntity.transform.localPosition = Vector3.zero;
		}
		else
		{
			WeaponItemInHandEntity.transform.parent = GetNodeTransform_right_hand_weapon_z(WeaponItemInHandEntity);
			// Offsetting by the negated "_hand" node puts the weapon's grip on the hand node's
			// origin. For example, a "_hand" at (0.3, -0.1, 0) gives a local position of (-0.3,
			// 0.1, 0), with identity local rotation set next.
			WeaponItemInHandEntity.transform.localPosition = -WeaponItemInHandEntity.GetNodeLocalPos("_hand");
		}
		WeaponItemInHandEntity.transform.localRotation = Quaternion.identity;

		WeaponItemInHandEntity.SetShadowVisible(false);

		// Reapplying the order copies the holder's _SortingOrder onto the new weapon and the
		// shadow.
		SetSortingOrder(transform.position.z);
	}


	/// <summary>
	/// Precondition: WeaponItemInHandEntity must be non-null, because it is dereferenced without a
	/// check. The weapon and its shadow are moved under MapData before DestroyEntity, and only then
	/// is the reference cleared.
	/// </summary>
	protected void	DeleteWeaponItemInHand()
	{
		WeaponItemInHandUsable = false;
		WeaponItemInHandEntity.transform.parent = MapData.transform;
		// the weapon item shadow's parent is destroyed when story is initialized. 
		if(WeaponItemInHandEntity.Shadow)
		{
			WeaponItemInHandEntity.Shadow.transform.parent = MapData.transform;
		}
		WeaponItemInHandEntity.DestroyEntity();
		WeaponItemInHandEntity = null;


		if(this is PlayerEntity)
		{
			PlayerEntity	player = this as PlayerEntity;
			// The player's weapon panel falls back to an unarmed entry with no icon, the common
			// rarity colour and an empty description.
			player.StatusPanel.SetItem(PlayerStatusPanel.eStatusPanel.weapon, null, LocalizationManager._Instance.GetLocalizedText("status_unarmed"), Constants.Color_ItemRarity_Common, string.Empty);
			player.ChangeActiveStatusPanel(ItemEntity.eItemType.unarmed);
		}

		// The WeaponItemInHand flag is cleared last, after the entity reference and the panel are
		// reset.
		WeaponItemInHand = false;
	}


	/// <summary>
	/// Held weapon, held enemy and held inventory item all share the holder's order. The shadow
	/// gets one less so it draws behind; for example, 120 for the character gives 119 for the
	/// shadow.
	/// </summary>
	public override void	SetSortingOrder(float posZ)
	{
		base.SetSortingOrder(posZ);


		if(WeaponItemInHandEntity != null)
		{
			WeaponItemInHandEntity.SetSortingOrderByInt(_SortingOrder);
		}

		if(EnemyInHandEntity != null)
		{
			EnemyInHandEntity.SetSortingOrderByInt(_SortingOrder);
		}

		if(InventoryItemInHandEntity != null)
		{
			InventoryItemInHandEntity.SetSortingOrderByInt(_SortingOrder);
		}

		if(Shadow)
		{
			Shadow.SetSortingOrderByInt(_SortingOrder - 1);
		}
	}






	protected void	SetShadowVisible(bool visible)
	{
		if(Shadow)
		{
			Shadow.SetVisible(visible);
		}
	}




	protected void	SetShadowPositionToGroundPos()
	{
		if(Shadow)
		{
			// Pins the shadow to GroundPos, for example while the character itself is off the
			// ground.
			Shadow.transform.position = GroundPos;
		}
	}







	/// <summary>
	/// Returns the nearest free weapon item on the XZ plane within range, or null. Items with a
	/// price, non-weapons, items in use and unpickable items are skipped. When allItem is false the
	/// item's type must also appear in _UsableItems.
	/// </summary>
	protected virtual ItemEntity	FindWeaponItemNearby(float range, bool allItem)
	{
		if(MapData.GetItems().Count == 0)
		{
			return null;
		}


		{
			// Starting at infinity means that, if every item is filtered out, sqrDist stays above
			// range*range and the result is null.
			float	sqrDist = Mathf.Infinity;
			ItemEntity	min_item = null;
			foreach(ItemEntity item in MapData.GetItems())
			{
				if(item.GetPrice() > 0)	continue;
				if(!item.IsWeaponItem())	continue;
				if(item.IsItemInUse())	continue;
				if(!item._PickableItem)	continue;
				if(!allItem)
				{
					bool	contained_in_usable_items = false;
					foreach(ItemEntity.eItemType type in _UsableItems)
					{
						if(type == item._ItemType)
						{
							contained_in_usable_items = true;
							// throwable_heavy 인 경우 급한 경우를 대비하여 bluePrintType 을 검사한다.
							if(item._ItemType == ItemEntity.eItemType.throwable_heavy)
							{
								switch(item.BluePrintType)
								{
									case ItemEntity.eBluePrintType.barrel_fire:
									case ItemEntity.eBluePrintType.barrel_poison:
									case ItemEntity.eBluePrintType.nitrogen_cylinder:
										break;
									default:
										// 원래 이 무기는 agressive 를 죽이기 위한 것인데 통조림 상자로 적을 죽여서는 안되기 때문.
										if(this is EnemyEntity && (this as EnemyEntity)._EnemyType == GameManager.eEnemyType.infected_businessman)
										{
											contained_in_usable_items = false;
										}	break;
								}
							}
							// The scan of _UsableItems stops at the first matching type.
							break;
						}
					}
					if(!contained_in_usable_items)	continue;
				}
				// Items more than 0.5 above or below the character are ignored.
				if(Mathf.Abs(item.transform.position.y - transform.position.y) > 0.5f)	continue;
				// DiffVector2 is a shared field reused as scratch space: its x holds the X gap and
				// its y holds the Z gap.
				DiffVector2.x = item.transform.position.x - transform.position.x;	DiffVector2.y = item.transform.position.z - transform.position.z;
				float	sqrMag = DiffVector2.sqrMagnitude;
				if(sqrMag < sqrDist)
				{
					min_item = item;
					sqrDist = sqrMag;
				}
			}
			// Comparing squared values avoids a square root. For example, with range 2 the nearest
			// item at sqrDist 5 is beyond 4, so the result is null.
			if(sqrDist > range*range)
			{
				min_item = null;
			}

			return min_item;
		}
	}




	/// <summary>
	/// Resets and then picks EnemyWillBeDamaged from the damageable entities in front of the
	/// character. Three candidates are tracked: the nearest regular target, the nearest mid-air
	/// target (ground attacks only) and the nearest smashable (air attacks only). With matchTarget
	/// set, it may then move the character next to the chosen target.
	/// </summary>
	protected void	SetEnemyWillBeDamaged(bool onlyCharacterEntities, float maxDistanceXAttack, float minDistanceXAttack, bool matchTarget, float distanceXBeforeMatch, float distanceXAfterMatch, bool airAttack)
	{
		EnemyWillBeDamaged = null;
		float	closestDist = Mathf.Infinity;
		float	closestDist2 = Mathf.Infinity;
		DamageableEntity	closestDamageableEntity2 = null;
		DamageableEntity	closestDamageableEntitySmashableEntity = null;
		float	closestDistSmashableEntity = Mathf.Infinity;
		Vector3	playerPos = transform.position;


		//>> distanceY : for 그로기보스방 고든 꼭대기로 가면 스킬 눌러도 아무일 없는 현상 수정.
		float	distanceY = 0f;
		float	distanceZ = 0f;


		for(int i = 0; i < MapData.GetDamageableEntities().Count; ++i)
		{
			distanceY = 0f;
			// distanceZ is reset for each entity because the air-attack multipliers below scale it
			// in place.
			distanceZ = this is PlayerEntity ? Constants._PlayerInteractionDistanceZ : Constants._EntityInteractionDistanceZ;

			DamageableEntity	entity = MapData.GetDamageableEntities()[i];
			if(entity == this)	continue;
			if(AreWeInSameTeam(entity))	continue;
			if(onlyCharacterEntities && !(entity is CharacterEntity))	continue;


			if(entity is SmashableEntity)
			{
				// When both match distances are non-zero, smashable and turret entities are only
				// considered for a matched air attack.
				if(distanceXBeforeMatch != 0f && distanceXAfterMatch != 0f)
				{
					if(!matchTarget)	continue;
					if(!airAttack)	continue;
				}
				if((entity as SmashableEntity).Undestroyable)	continue;
			}
			if(entity is SpecialEntity && (entity as SpecialEntity).Undestroyable)	continue;
			if(entity is TurretEntity)
			{
				if(distanceXBeforeMatch != 0f && distanceXAfterMatch != 0f)
				{
					if(!matchTarget)	continue;
					if(!airAttack)	continue;
				}
				if((entity as TurretEntity).Undestroyable)	continue;
			}

			if(!entity.IsDamageable(this))	continue;


			// for SetDistanceToCheckAttack
			distanceY = GetEntityInteractionDistanceY(entity, playerPos);
			// Air attacks with matchTarget widen the height band: at least 4 for grounded targets
			// and at least 2 for mid-air ones. For example, a computed band of 1.2 becomes 4
			// against a grounded target.
			if(airAttack && !entity.IsMidAir() )
			{
				if(matchTarget)
				{
					distanceY = Mathf.Max(4f, distanceY);
				}
			}
			else
			if(airAttack && entity.IsMidAir() && matchTarget)
			{
				distanceY = Mathf.Max(2f, distanceY);
			}
			// Air attacks widen the depth band by the first matching case: bosses ×1.8, mid-air
			// targets ×1.6, smashables ×1.5. For example, a band of 0.5 becomes 0.9 for a boss.
			if( airAttack)
			{
				if(entity is BossEntity)
				{
					distanceZ *= 1.8f;
				}
				else
				if(entity.IsMidAir())
				{
					distanceZ *= 1.6f;
				}
				else
				if(entity is SmashableEntity)
				{
					distanceZ *= 1.5f;
				}
			}



			if(Mathf.Abs(entity.transform.position.z - playerPos.z) < distanceZ)	// 위 공격을 사용할 때, 멀리 날라가는 경우(브레이커 나이프) 잡히지 않는다.
			{
				if(Mathf.Abs(entity.transform.position.y - playerPos.y) < distanceY)
				{
					if(GetFacingRight())
					{
						// dist is measured forward from the character to the target's nearest X.
						// Because the minimum is clamped at 0, targets behind never qualify. For
						// example, facing right at x=3 with a nearest X of 4.2 gives dist 1.2,
						// which passes when maxDistanceXAttack is 1.5.
						float	dist = entity.GetNearestX(playerPos.x) - playerPos.x;

						if(Mathf.Max(0f, minDistanceXAttack) <= dist && dist <= maxDistanceXAttack)
						{
							if(airAttack)
							{
								if(entity is SmashableEntity)
								{
									if(dist < closestDistSmashableEntity)
									{
										closestDamageableEntitySmashableEntity = entity;
										closestDistSmashableEntity = dist;
									}
								}
								else
								if(dist < closestDist)
								{
									EnemyWillBeDamaged = entity;
									closestDist = dist;
								}
							}
							else
							{
								// Ground attacks keep mid-air targets apart in
								// closestDamageableEntity2, which overrides the pick after the
								// loop.
								if(entity.IsMidAir())
								{
									if(dist < closestDist2)
									{
										closestDamageableEntity2 = entity;
										closestDist2 = dist;
									}
								}
								else
								if(dist < closestDist)
								{
									EnemyWillBeDamaged = entity;
									closestDist = dist;
								}
							}
						}
					}
					else
					{
						// Mirror of the right-facing case: a positive dist means the target is to
						// the left.
						float	dist = playerPos.x - entity.GetNearestX(playerPos.x);

						if(Mathf.Max(0f, minDistanceXAttack) <= dist && dist <= maxDistanceXAttack)
						{
							if(airAttack)
							{
								if(entity is SmashableEntity)
								{
									if(dist < closestDistSmashableEntity)
									{
										closestDamageableEntitySmashableEntity = entity;
										closestDistSmashableEntity = dist;
									}
								}
								else
								if(dist < closestDist)
								{
									EnemyWillBeDamaged = entity;
									closestDist = dist;
								}
							}
							else
							{
								if(entity.IsMidAir())
								{
									if(dist < closestDist2)
									{
										closestDamageableEntity2 = entity;
										closestDist2 = dist;
									}
								}
								else
								if(dist < closestDist)
								{
									EnemyWillBeDamaged = entity;
									closestDist = dist;
								}
							}
						}
					}
				}
			}
		}


		// With an air attack, the smashable is used when no other target was found. Under
		// matchTarget it replaces the other target when that target is too far to trigger a match
		// (closestDist >= distanceXBeforeMatch). Otherwise the nearer of the two wins.
		if(airAttack)
		if(closestDamageableEntitySmashableEntity != null)
		{
			if(EnemyWillBeDamaged == null)
			{
				EnemyWillBeDamaged = closestDamageableEntitySmashableEntity;
				closestDist = closestDistSmashableEntity;
			}
			else
			if(matchTarget)
			{
				if(closestDist >= distanceXBeforeMatch)
				{
					EnemyWillBeDamaged = closestDamageableEntitySmashableEntity;
					closestDist = closestDistSmashableEntity;
				}
			}
			else
			if(closestDistSmashableEntity < closestDist)
			{
				EnemyWillBeDamaged = closestDamageableEntitySmashableEntity;
				closestDist = closestDistSmashableEntity;
			}
		}


		// A mid-air candidate, which exists only for ground attacks, replaces any grounded pick
		// whatever their distances.
		if(closestDamageableEntity2 != null)
		{
			EnemyWillBeDamaged = closestDamageableEntity2;
			closestDist = closestDist2;
		}



		if(matchTarget)
		if(EnemyWillBeDamaged != null)
		{
			// The depth band is restored to its base value, since the loop may have scaled it.
			distanceZ = this is PlayerEntity ? Constants._PlayerInteractionDistanceZ : Constants._EntityInteractionDistanceZ;
			if(airAttack)
			{
				// The character moves only when the target is closer than distanceXBeforeMatch. It
				// lands distanceXAfterMatch short of the target on the near side; for example,
				// facing right with the target at x=5 and 0.8 gives newPos.x 4.2.
				if(closestDist < distanceXBeforeMatch)
				{
					Vector3	newPos = EnemyWillBeDamaged.transform.position;
					if(EnemyWillBeDamaged is BossEntity)
					{
						// Bosses are approached from their nearest X edge rather than their pivot.
						newPos.x = EnemyWillBeDamaged.GetNearestX(playerPos.x);
					}
					newPos.x += (GetFacingRight() ? 1 : -1) * -distanceXAfterMatch;
					// A grounded target's y is raised by max(_Height - 0.6/AnimRotationXCos, 0.5)
					// but never above the character's current y. A mid-air target keeps its own y.
					if(EnemyWillBeDamaged.IsMidAir())
					{
						// 적이 공중에 있으면 적 높이로 점프하지 않도록
					}
					else
					{
						// height 없이 적의 발아래로 계산되는 경우가 있다...
						newPos.y = Mathf.Min(newPos.y + Mathf.Max(EnemyWillBeDamaged._Height - 0.6f / Constants.AnimRotationXCos, 0.5f), transform.position.y);
					}


					// 20181009 match 해서 날아가는 경우 방지 매치 속도 조정
					float	fMatchTargetTime = 0.15f;// 원래 값은 gacha 로봇 그라운드용이다. // 적이 지형보다 약간 아래에 있을 수 있기 때문에 타임을 늘린다.
					// For ground-blocking targets whose Z gap exceeds the band, the match time
					// halves to 0.075 and z stops 0.7·distanceZ short of the target on the
					// character's side. For example, band 0.5, character z 2 and target z 1 give
					// newPos.z 1.35. Within the band, the character keeps its own z.
					if(EnemyWillBeDamaged.BlockMapCategory == MapData.eBlockMapCategory.block_for_ground_units || EnemyWillBeDamaged.BlockMapCategory == MapData.eBlockMapCategory.block_for_all)
					{
						float	deltaZ = transform.position.z - newPos.z;
						if(Mathf.Abs(deltaZ) > distanceZ)
						{
							fMatchTargetTime *= 0.5f;
							if(deltaZ > 0f)
							{
								// 아래에 맞을 적이 있으면 위에서 공격하고 ,
								// 위에 맞을 적이 있으면 check distance//2 만큼 뒤에서 공격한다. 이유는 주인공의 키가 커서 위에서 자동 타격에 안걸리기 때문.
								// Geek 타겟으로 점프 했을 때 올라올 ㅐ가 있기 때문에 z축 이동 거리를 늘린다.
								newPos.z += 0.7f * distanceZ;
							}
							else
							{
								newPos.z -= 0.7f * distanceZ;
							}
						}
						else
						{
							newPos.z = transform.position.z;
						}
					}
					else
					{
						// Other target categories get z 0.02 below the target's own.
						newPos.z -= 0.02f;	// z 차이가 있지만 위에서 공격하게 하기 위해 높이를 약간 내린다. 이로 인해 위에 지상에서 날라온 적과 충돌이 일어나 밀려 내려가는 현상이 생긴다.
					}


					MatchTarget(newPos, fMatchTargetTime, true, GroundUnit, true);
				}
			}
			else
			{
				// Ground attacks use the same X placement with a fixed 0.15 match time.
				// Ground-blocking targets keep the character's z.
				if(closestDist < distanceXBeforeMatch)
				{
					// enemy's original position is 0.02f forward than character's position.
					Vector3	newPos = EnemyWillBeDamaged.transform.position;
					if(EnemyWillBeDamaged is BossEntity)
					{
						newPos.x = EnemyWillBeDamaged.GetNearestX(playerPos.x);
					}
					newPos.x += (GetFacingRight() ? 1 : -1) * -distanceXAfterMatch;

					if(EnemyWillBeDamaged.BlockMapCategory == MapData.eBlockMapCategory.block_for_ground_units || EnemyWillBeDamaged.BlockMapCategory == MapData.eBlockMapCategory.block_for_all)
					{
						newPos.z = transform.position.z;
					}
					else
					{
						newPos.z -= 0.02f;	// z 차이가 있지만 위에서 공격하게 하기 위해 높이를 약간 내린다. 이로 인해 위에 지상에서 날라온 적과 충돌이 일어나 밀려 내려가는 현상이 생긴다.
					}


					MatchTarget(newPos, 0.15f, true, GroundUnit, true);
				}
			}
		}
	}




	/// <summary>
	/// Applies _DoDamageParameters to each eligible entity in range and returns true when any
	/// DoDamage call returned true. Both hit counters are fields, reset here, so callers can read
	/// them afterwards. back scans behind the character instead of in front.
	/// </summary>
	protected bool	DamageEnemies(float maxRangeDistanceX, float minRangeDistanceX, bool animationSlowEnabled, bool enemyAnimationSlowEnabled = false, float animationSlowSpeed = 0.4f, float animationSlowDurationInSec = 0.33f, bool back = false, bool onlyDamageEnemiesOnGround = false)
	{
		DamageEnemies_numEnemyDamaged = 0;
		DamageEnemies_numSmashableEnemyDamaged = 0;
		Vector3 playerPos = transform.position;
		// A minimum of zero becomes -0.2, so targets whose nearest edge is slightly behind the
		// character are still hit. Both bounds are exclusive: facing right with max 1.0 gives -0.2
		// < dist < 1.0.
		if(minRangeDistanceX == 0f)
		{
			minRangeDistanceX = -0.2f;
		}


		for(int i = 0; i < MapData.GetDamageableEntities().Count; ++i)
		{
			DamageableEntity	entity = MapData.GetDamageableEntities()[i];
			if(entity == this)	continue;
			if(AreWeInSameTeam(entity))	continue;
			if(!entity.IsDamageable(this))	continue;
			if(onlyDamageEnemiesOnGround && entity.IsMidAir())	continue;

			float	deltaZ = this is PlayerEntity ? Constants._PlayerInteractionDistanceZ : Constants._EntityInteractionDistanceZ;

			if(Mathf.Abs(entity.transform.position.z - playerPos.z) < deltaZ)	// 위 공격을 사용할 때, 멀리 날라가는 경우(브레이커 나이프) 잡히지 않는다.
			if(Mathf.Abs(entity.transform.position.y - playerPos.y) < GetEntityInteractionDistanceY(entity, playerPos))
			{
				// 대상 방향을 보고있는 경우
				if(!back && GetFacingRight() || back && !GetFacingRight())
				{
					bool	enemyFacedAwayFromMe = false;
					float	dist = entity.GetNearestX(playerPos.x) - playerPos.x;

					if(minRangeDistanceX < dist && dist < maxRangeDistanceX)
					{
						if(entity.GetFacingRight())
						{
							// The target counts as facing away when it faces right and the attack
							// began left of its pivot, unless the damage animation type is alone.
							if(AttackStartPosX < entity.transform.position.x && _DoDamageParameters.damageAnimType != DamageableEntity.eDamageAnimType.alone)
							{
								enemyFacedAwayFromMe = true;
							}
						}


						// Blood shows on the weapon for any bleeding target in range, even when
						// DoDamage then returns false.
						if(WeaponItemInHandEntity && entity.HasBlood)
						{
							WeaponItemInHandEntity.ShowBloodySprites();
						}


						if(entity.DoDamage(_DoDamageParameters, enemyFacedAwayFromMe))
						{
							DamageEnemies_numEnemyDamaged++;
							if(entity is SmashableEntity)
							{
								DamageEnemies_numSmashableEnemyDamaged++;
							}
						}

						// Enemies in range are slowed whether or not the damage landed.
						if(enemyAnimationSlowEnabled && entity is EnemyEntity)
						{
							EnemyEntity	enemyEntity = entity as EnemyEntity;
							enemyEntity.StartAnimationSlow(animationSlowSpeed, animationSlowDurationInSec);
						}
					}
				}
				else
				{
					// Mirror of the branch above: dist is positive to the left, and a left-facing
					// target hit from its right counts as facing away.
					float	dist = playerPos.x - entity.GetNearestX(playerPos.x);
					if(minRangeDistanceX < dist && dist < maxRangeDistanceX)
					{
						bool	enemyFacedAwayFromMe = false;
						if(!entity.GetFacingRight())
						{
							if(AttackStartPosX > entity.transform.position.x && _DoDamageParameters.damageAnimType != DamageableEntity.eDamageAnimType.alone)
							{
								enemyFacedAwayFromMe = true;
							}
						}


						if(WeaponItemInHandEntity && entity.HasBlood)
						{
							WeaponItemInHandEntity.ShowBloodySprites();
						}


						if(entity.DoDamage(_DoDamageParameters, enemyFacedAwayFromMe))
						{
							DamageEnemies_numEnemyDamaged++;
							if(entity is SmashableEntity)
							{
								DamageEnemies_numSmashableEnemyDamaged++;
							}
						}

						if(enemyAnimationSlowEnabled && entity is EnemyEntity)
						{
							EnemyEntity	enemyEntity = entity as EnemyEntity;
							enemyEntity.StartAnimationSlow(animationSlowSpeed, animationSlowDurationInSec);
						}
					}
				}
			}
		}


		// The attacker itself slows only when at least one hit landed.
		if(animationSlowEnabled && DamageEnemies_numEnemyDamaged > 0)
		{
			// 캐릭터들의 animation speed 를 slow 한다.
			StartAnimationSlow(animationSlowSpeed, animationSlowDurationInSec);
		}



		// combat_medic heals 3 once per call, not per target, when at least one hit landed and no
		// ranged weapon is held.
		if(DamageEnemies_numEnemyDamaged > 0 && GetTrait(Entity.eTrait.combat_medic))
		{
			if(WeaponItemInHandEntity)
			{
				if(!WeaponItemInHandEntity.IsRangedWeapon())
				{
					Heal(3f);
				}
			}
			else
			{
				Heal(3f);
			}
		}



		return (DamageEnemies_numEnemyDamaged > 0);
	}


	/// <summary>
	/// The stop is scheduled with Invoke. Cancelling it first makes a new call restart the duration
	/// instead of stacking; for example, slowing at t=1 and again at t=1.2 for 0.33 ends at 1.53.
	/// </summary>
	public void	StartAnimationSlow(float animationSlowSpeed, float animationSlowDurationInSec)
	{
		SetAnimatorSlowSpeed(animationSlowSpeed);

		if(WeaponItemInHandEntity)
		{
			WeaponItemInHandEntity.SetAnimatorSlowSpeed(animationSlowSpeed);
		}

		// replace time if it is already set
		CancelInvoke("StopAnimationSlow");
		Invoke("StopAnimationSlow", animationSlowDurationInSec);
	}

	/// <summary>
	/// Called by name through Invoke, so renaming this method breaks the slow-down timer. It
	/// restores speed 1 on the character and on its held weapon.
	/// </summary>
	void StopAnimationSlow()
	{
		SetAnimatorSlowSpeed(1f);

		if(WeaponItemInHandEntity)
		{
			WeaponItemInHandEntity.SetAnimatorSlowSpeed(1f);
		}
	}






	// =================================================== damanged effect
	// HitEffectAndAnimFromCodeTime : 0.2f 초 동안에 상대방의 타격 모션과 이펙트 출력을 제한.
	// 이래야 동시다발적으로 닿아서 버튼을 마구 터보모드 처럼 뽑아내는 것이 방지된다.
	public void	DoHitEffectAndAnimFromCode(DamageableEntity.eDamageAnimType damageAnimType, DamageableEntity entityWhoAttack, bool enableMatchTarget)
	{
		// no_damageanim and alone produce neither the effect nor the knockback.
		if(damageAnimType == DamageableEntity.eDamageAnimType.no_damageanim || damageAnimType == DamageableEntity.eDamageAnimType.alone)
		{
			return;
		}


		bool	use_gravity = IsGravityUsed();
		// Within 0.2 seconds of an accepted hit the vertical lift is suppressed. Hits inside that
		// window do not extend it.
		if(HitEffectAndAnimFromCodeTime > Time.time)
		{
			use_gravity = false;
		}
		else
		{
			HitEffectAndAnimFromCodeTime = Time.time + 0.2f;
		}


		Vector3 position = transform.position;
		if(_AnimState == eAnimState.bear_trapped)
		{
			PlayEffect("hit", GetFacingRight(), true);

			if(use_gravity)
			{
				position.y += 0.2f;
			}
		}
		else
		if(damageAnimType == DamageableEntity.eDamageAnimType.trap_hit)
		{
			PlayEffect("hit_up", GetFacingRight(), true);

			if(use_gravity)
			{
				position.y += 0.4f;
			}
		}
		else
		if( entityWhoAttack)
		{
			float	entityWhoAttackPosX = entityWhoAttack.transform.position.x;
			if(entityWhoAttack is CharacterEntity && (entityWhoAttack as CharacterEntity).AttackStartTime > 0f)
			{
				// When the attacker's AttackStartTime is positive, its attack start X is used
				// instead of its current X.
				entityWhoAttackPosX = (entityWhoAttack as CharacterEntity).AttackStartPosX;
			}
			PlayEffect("hit", transform.position.x - entityWhoAttackPosX < 0, true);
			// The character is pushed 0.1 away from the attacker. For example, self at 5 and
			// attacker at 4 give x 5.1, and the effect's facing argument is false.
			position.x += Mathf.Sign(transform.position.x - entityWhoAttackPosX) * 0.1f;

			if(use_gravity)
			{
				position.y += 0.2f;
			}
		}
		else
		{
			PlayEffect("hit", GetFacingRight(), true);

			if(use_gravity)
			{
				position.y += 0.2f;
			}
		}


		// 이콜 때림으로 인한 knockback 에 대한 description 은 주석 151011 을 보라.
		if(enableMatchTarget)
		{
			// Gravity is switched on when it is already in use, before the 0.1 second move to the
			// knockback position.
			if(IsGravityUsed())
			{
				UseGravity();
			}
			MatchTarget(position, 0.1f, true, GroundUnit, true);
		}
	}
	// =================================================== damanged effect




	public bool	ZoomOutCamera()
	{
		// Returns true for move and for the light, heavy, back, special and under-special attack
		// states.
		if(_AnimState == eAnimState.move)
		{
			return true;
		}
		if(_AnimState == eAnimState.attack_light)
		{
			return true;
		}
		if(_AnimState == eAnimState.attack_heavy)
		{
			return true;
		}
		if(_AnimState == eAnimState.attack_back)
		{
			return true;
		}
		if(_AnimState == eAnimState.attack_special)
		{
			return true;
		}
		if(_AnimState == eAnimState.under_attack_special)
		{
			return true;
		}
		return false;
	}




	#region bloodyFootsteps
	/// <summary>
	/// While the bloody window is open, each step spawns a footprint on the ground and returns;
	/// otherwise, and once the window expires, it spawns foot dust.
	/// </summary>
	public override void	OnEffectMove()
	{
		if(BloodyFootstepsStartTime > 0f)
		{
			if(BloodyFootstepsStartTime + BloodyFootstepsDuration > Time.time)
			{
				Vector3 pos = transform.position;
				pos.y = GameManager._Instance.GetGroundY(pos + Vector3.up);

				float	rotateDeg = GetFacingRight() ? 0 : 180;

				float	angle = 0f;
				float	debugAngle = 0f;
				// The first step has no previous position, so it uses 0 or 180 by facing.
				if(BloodyFootstepsPrevPos != Vector3.zero)
				{
					Vector2	tiltVector = new Vector2(transform.position.x - BloodyFootstepsPrevPos.x, transform.position.z - BloodyFootstepsPrevPos.z);
					// Vector2.Angle is unsigned, from 0 to 180, against +X on the XZ plane. It is
					// clamped to BloodyFootstepsMaxAngle toward the facing side. Then a step
					// toward lower z is negated when facing right, or mapped to 360 - angle when
					// facing left. For example, facing right, a move of (1, -1) gives 45, clamped
					// with max 30 to 30, then -30.
					angle = Vector2.Angle(tiltVector, Vector2.right);

					debugAngle = angle;
					if(GetFacingRight() && angle > BloodyFootstepsMaxAngle)
					{
						angle = BloodyFootstepsMaxAngle;
					}
					if(!GetFacingRight() && 180f - angle > BloodyFootstepsMaxAngle)
					{
						angle = 180f - BloodyFootstepsMaxAngle;
					}

					if(GetFacingRight())
					{
						if(transform.position.z < BloodyFootstepsPrevPos.z)
						{
							angle = -angle;
						}
					}
					if(!GetFacingRight())
					{
						if(transform.position.z < BloodyFootstepsPrevPos.z)
						{
							angle = 180f + (180f - angle);
						}
					}

					rotateDeg = angle;
				}

				string	effectName = "footsteps_bloody";
				if(this is EnemyEntity)
				{
					// Boss, army_machine and elite enemies return here, so they leave neither
					// footprints nor dust.
					switch((this as EnemyEntity)._EnemyCategory)
					{
					case EnemyEntity.eEnemyCategory.boss:
					case EnemyEntity.eEnemyCategory.army_machine:
					case EnemyEntity.eEnemyCategory.elite:
						return;	// 보스는 제외한다.
					}

					switch((this as EnemyEntity)._EnemyType)
					{
					case GameManager.eEnemyType.infected_bulldog :		effectName = "footsteps_bulldog";		break;
					case GameManager.eEnemyType.infected_gorilla :		effectName = "footsteps_gorilla";		break;
					case GameManager.eEnemyType.infected_tiger :		effectName = "footsteps_tiger";		break;
					case GameManager.eEnemyType.infected_warthog :		effectName = "footsteps_warthog";		break;
					}
				}
				// The offset is rotated by the unclamped angle, while the sprite uses the clamped
				// rotateDeg.
				GameManager._Instance.PlayEffectInternal(MapData, effectName, pos + Quaternion.Euler(0f, debugAngle, 0f) * BloodyFootstepsDeltaVector, BloodyFootstepsColor, rotateDeg);

				// toggle between lefts and rights
				BloodyFootstepsDeltaVector.z = -BloodyFootstepsDeltaVector.z;
				BloodyFootstepsPrevPos = transform.position;


				// The bloodstone passive heals 1 per bloody footprint.
				if(HasPassiveItem(ItemEntity.ePassiveType.bloodstone))
				{
					Heal(1f);
				}
				return;
			}
			else
			{
				// An expired window resets the start time and falls through to foot dust.
				BloodyFootstepsStartTime = 0f;
			}
		}

		PlayEffect("foot_dust", GetFacingRight(), true);
	}

	/// <summary>
	/// Starts a window only when none is active. A new colour during an active window is ignored
	/// and does not extend its duration.
	/// </summary>
	public void	StartBloodyFootsteps(Color color)
	{
		if(BloodyFootstepsStartTime + BloodyFootstepsDuration < Time.time)
		{
			BloodyFootstepsStartTime = 0f;
		}

		if(BloodyFootstepsStartTime == 0f)
		{
			BloodyFootstepsStartTime = Time.time;
			BloodyFootstepsColor = color;
		}
	}
	#endregion bloodyFootsteps




	public bool	HasRangedWeaponInHand()
	{
		if(WeaponItemInHandEntity && WeaponItemInHandEntity.IsRangedWeapon())
		{
			return true;
		}
		return false;
	}





	/// <summary>
	/// Picks one head set at random from the first min(12, length) sets, only while HeadSpritesIdx
	/// is negative. It blanks every "headtop_" and "headdress_" child under "_head", inactive ones
	/// included. Then it assigns each sprite in the set to the children whose names match exactly.
	/// </summary>
	public virtual void InitHeadSprites()
	{
		if(_HeadSprites.Length == 0)
		{
			return;
		}

		if(HeadSpritesIdx < 0)
		{
			// Random.Range with integers excludes the maximum, so 20 sets give indices 0 to 11.
			HeadSpritesIdx = Random.Range(0, Mathf.Min(12, _HeadSprites.Length));
		}

		Transform[] childs = GetNodeTransform("_head").GetComponentsInChildren<Transform>(true);
		foreach(Transform child in childs)
		{
			if(child.gameObject.name.Contains("headtop_"))
			{
				child.GetComponent<SpriteRenderer>().sprite = null;
			}
			else
			if(child.gameObject.name.Contains("headdress_"))
			{
				child.GetComponent<SpriteRenderer>().sprite = null;
			}
		}

		foreach(Sprite sprite in _HeadSprites[HeadSpritesIdx].Sprites)
		{
			foreach(Transform child in childs)
			{
				if(child.gameObject.name == sprite.name)
				{
					child.GetComponent<SpriteRenderer>().sprite = sprite;
				}
			}			
		}
	}
	// 머리 스프라이트를 조정한다.



	// =================================================== attacked from back
	public override void	ReactForAttackFromBack(bool hpZero, bool forceFlip)
	{
		// A flip is forced when hpZero or forceFlip is set. Otherwise the character does not turn
		// when unstoppable, bear-trapped, in a drone state, or in a special-weapon state while
		// holding a weapon.
		if(!hpZero && !forceFlip)
		{
			if(IsUnstoppable())
			{
				return;	// 0이 아닌 경우(너무 많이 맞으면 그로기가 끌려가는 문제). 그로기 상태에서+ 거대 적의 그로기가 끌려오는 문제도 체크한다.
			}
			if(_AnimState == eAnimState.bear_trapped)
			{
				return;
			}
			if(_AnimState == eAnimState.drone_control || _AnimState == eAnimState.drone_hit)
			{
				return;
			}
			if(_AnimState == eAnimState.special_weapon_attack || _AnimState == eAnimState.special_weapon_hit)
			{
				if(WeaponItemInHandEntity)
				{
					return;	// 검의 후속 베기등에 반응하면 뒤로 도는 부자연스러운 현상이 있다.
				}
			}
		}

		Flip();
	}
	// =================================================== attacked from back

	public	eAnimState	GetAnimState()
	{
		return	_AnimState;
	}




	//>> for special maps....
	public virtual bool	IsProtectedFromDamage(DamageableEntity.DoDamageParameters p)
	{
		// Returns true while a per-source cooldown is running. Otherwise it starts a new cooldown
		// and lets the hit through. For example, one bat hit at t=10 blocks bat hits from any bat
		// until t=10 plus HitEnabledTime_infected_bat.
		if(p.damageAnimType == DamageableEntity.eDamageAnimType.trap_hit)
		{
			if(Time.time < HitTrapDamageEnabledTime)
			{
				return true;
			}
			else
			{
				// The trap window is restarted here even when an attacker check below then blocks
				// the hit.
				HitTrapDamageEnabledTime = Time.time + Constants.HitTrapDamageEnabledTime;
			}
		}


		// Only enemy attackers are checked, and only the first matching branch applies.
		if(p.entityWhoAttack is EnemyEntity)
		{
			if( (p.entityWhoAttack as EnemyEntity)._EnemyType == GameManager.eEnemyType.infected_bat)
			{
				if(Time.time < HitEnabledTime_infected_bat)
				{
					return true;
				}
				else
				{
					HitEnabledTime_infected_bat = Time.time + Constants.HitEnabledTime_infected_bat;
				}
			}
			else
			if((p.entityWhoAttack as EnemyEntity)._EnemyType == GameManager.eEnemyType.infected_rocker && p.itemType == ItemEntity.eItemType.melee_1handed)	// 호환성테스트 map 과
			{
				if(Time.time < HitEnabledTime_infected_rocker_melee_1h)
				{
					return true;
				}
				else
				{
					HitEnabledTime_infected_rocker_melee_1h = Time.time + Constants.HitEnabledTime_infected_rocker_melee_1h;
				}
			}
			else
			if((p.entityWhoAttack as EnemyEntity)._EnemyType == GameManager.eEnemyType.elite_army_tracked_robot)
			{
				if(Time.time < HitEnabledTime_elite_army_tracked_robot)
				{
					return true;
				}
				else
				{
					HitEnabledTime_elite_army_tracked_robot = Time.time + Constants.HitEnabledTime_elite_army_tracked_robot;
				}
			}
			else
			if((p.entityWhoAttack as EnemyEntity)._EnemyType == GameManager.eEnemyType.elite_infected_woodcutter && p.damage1.DamageType == eDamageType.explosion)
			{
				if(Time.time < HitEnabledTime_elite_infected_woodcutter)
				{
					return true;
				}
				else
				{
					HitEnabledTime_elite_infected_woodcutter = Time.time + Constants.HitEnabledTime_elite_infected_woodcutter;
				}
			}
			else
			if((p.entityWhoAttack as EnemyEntity)._EnemyType == GameManager.eEnemyType.elite_infected_bladearm && p.damage1.DamageType == eDamageType.bleed)
			{
				if(Time.time < HitEnabledTime_elite_infected_bladearm)
				{
					return true;
				}
				else
				{
					HitEnabledTime_elite_infected_bladearm = Time.time + Constants.HitEnabledTime_elite_infected_bladearm;
				}
			}
			else
			if((p.entityWhoAttack as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.boss)
			{
				if(Time.time < HitEnabledTime_boss)
				{
					return true;
				}
				else
				{
					switch((p.entityWhoAttack as EnemyEntity)._EnemyType)
					{
					case GameManager.eEnemyType.boss_army_heli:
						// heli 가 jet 으로 바껴서 beak 모양이 jet 모양으로 바뀐 경우에는 아래 문제가 없을 수도 있다.
						if((p.entityWhoAttack as EnemyEntity)._AnimState == CharacterEntity.eAnimState.boss_attack_01)
						{
							HitEnabledTime_boss = Time.time + 0.1f;
						}
						else
						{
							HitEnabledTime_boss = Time.time + Constants.HitEnabledTime_boss;	// order map 에서 포탑 플레이에 가서는 안된다...
						}

						break;
					default:
						HitEnabledTime_boss = Time.time + Constants.HitEnabledTime_boss;	// order map 에서 포탑 플레이에 가서는 안된다...
						break;
					}
				}
			}
		}


		return false;
	}
	//<< for special maps....
}
