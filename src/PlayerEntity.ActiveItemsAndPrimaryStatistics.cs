/*
 * Runs three active inventory item effects and computes the player's primary statistics. The
 * duplicating effect picks the nearest eligible map item, or the item in hand when none is near.
 * It resolves that item to a prefab from the GameManager catalogues, counts one more drop for the
 * run and spawns a copy. The magnet effect builds one timed buff and gives it to nearby ordinary
 * enemies, moving them to this player's team leader. Deploying places the held turret or totem
 * prefab beside the player and destroys the held item. Base statistics scale a raw value by an
 * attribute percentage and trait multipliers, and the modified statistic adds flat bonuses and
 * clamps the result to at least 1.
 */
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{
	/// <summary>
	/// Turns the chosen item into its source prefab and drops a new instance, so the original item
	/// stays where it is. Each catalogue search stops at the first match, and when nothing matches
	/// no drop happens.
	/// </summary>
	private void Use_inventory_item_file_of_duplicating()
	{
		// Returns the nearest eligible item within 3 units on the ground plane, or null when none
		// qualifies.
		ItemEntity closestItem = FindClosestItem_file_of_duplicating();

		GameObject itemObject = null;

		// With nothing close enough, the held item becomes the one to copy.
		if(closestItem == null)
		{
			closestItem = InventoryItemInHandEntity;
		}

		// Weapons are matched by blueprint type against the weapon catalogue rather than by object
		// name.
		if(closestItem.IsWeaponItem())
		{
			for(int i = 0; i < GameManager._Instance._BluePrintCatalogueWeapons.Length; i++)
			{
				if(closestItem.BluePrintType == GameManager._Instance._BluePrintCatalogueWeapons[i].Type)
				{
					itemObject = GameManager._Instance._BluePrintCatalogueWeapons[i].ItemObject;
					break;
				}
			}
		}
		else
		{
			// Non-weapons are looked up per item kind: most lists compare GameObject names, while
			// relics, clothes and spells compare blueprint type and pendants compare passive type.
			switch(closestItem._ItemType)
			{
				case ItemEntity.eItemType.food:
					// Food lists are tried in order small, medium, big; a later list is searched
					// only while itemObject is still null, so a name present in two lists resolves
					// to the earlier one.
					for(int i = 0; i < GameManager._Instance._Items_food_small_hp.Length; i++)
					{
						if(GameManager._Instance._Items_food_small_hp[i].name == closestItem.gameObject.name)
						{
							itemObject = GameManager._Instance._Items_food_small_hp[i];
							break;
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_food_medium_hp.Length; i++)
						{
							if(GameManager._Instance._Items_food_medium_hp[i].name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_food_medium_hp[i];
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_food_big_hp.Length; i++)
						{
							if(GameManager._Instance._Items_food_big_hp[i].name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_food_big_hp[i];
								break;
							}
						}
					}
					break;

				case ItemEntity.eItemType.drink:
					// Drink lists are tried in order good_better, good, bad, with the same
					// first-match rule as food.
					for(int i = 0; i < GameManager._Instance._Items_drink_good_better.Length; i++)
					{
						if(GameManager._Instance._Items_drink_good_better[i].name == closestItem.gameObject.name)
						{
							itemObject = GameManager._Instance._Items_drink_good_better[i];
							break;
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_drink_good.Length; i++)
						{
							if(GameManager._Instance._Items_drink_good[i].name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_drink_good[i];
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_drink_bad.Length; i++)
						{
							if(GameManager._Instance._Items_drink_bad[i].name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_drink_bad[i];
								break;
							}
						}
					}
					break;

				// All three active subtypes share one list, matched by the name of the entry's
				// GameObject.
				case ItemEntity.eItemType.active_inventory_item:
				case ItemEntity.eItemType.active_inventory_item_deploy:
				case ItemEntity.eItemType.active_inventory_item_throw:
					for(int i = 0; i < GameManager._Instance._Items_active.Length; i++)
					{
						if(GameManager._Instance._Items_active[i].GameObject.name == closestItem.gameObject.name)
						{
							itemObject = GameManager._Instance._Items_active[i].GameObject;
							break;
						}
					}
					break;

				case ItemEntity.eItemType.passive_inventory_item:
					// Relics compare BluePrintType, so differently named objects of the same relic
					// type resolve to the same prefab.
					for(int i = 0; i < GameManager._Instance._Items_relic.Length; i++)
					{
						if(GameManager._Instance._Items_relic[i].BluePrintType == closestItem.BluePrintType)
						{
							itemObject = GameManager._Instance._Items_relic[i].GameObject;
							break;
						}
					}
					break;

				case ItemEntity.eItemType.pendant_inventory_item:
					// The item's PassiveType is compared with each pendant entry's PendantType.
					for(int i = 0; i < GameManager._Instance._Items_pendant.Length; i++)
					{
						if(GameManager._Instance._Items_pendant[i].PendantType == closestItem.PassiveType)
						{
							itemObject = GameManager._Instance._Items_pendant[i].GameObject;
							break;
						}
					}
					break;

				case ItemEntity.eItemType.cloth:
					// Clothes use the clothes blueprint catalogue and return its ItemObject, like
					// weapons.
					for(int i = 0; i < GameManager._Instance._BluePrintCatalogueClothes.Length; i++)
					{
						if(closestItem.BluePrintType == GameManager._Instance._BluePrintCatalogueClothes[i].Type)
						{
							itemObject = GameManager._Instance._BluePrintCatalogueClothes[i].ItemObject;
							break;
						}
					}
					break;

				case ItemEntity.eItemType.default_player_item_guitar:
					// Guitar lists are searched from level 1 up to level 5, and the first name
					// match wins, so the lowest level holding that name is the prefab dropped.
					for(int i = 0; i < GameManager._Instance._Items_guitar_level_1.Length; i++)
					{
						if(GameManager._Instance._Items_guitar_level_1[i].GameObject.name == closestItem.gameObject.name)
						{
							itemObject = GameManager._Instance._Items_guitar_level_1[i].GameObject;
							break;
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_guitar_level_2.Length; i++)
						{
							if(GameManager._Instance._Items_guitar_level_2[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_guitar_level_2[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_guitar_level_3.Length; i++)
						{
							if(GameManager._Instance._Items_guitar_level_3[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_guitar_level_3[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_guitar_level_4.Length; i++)
						{
							if(GameManager._Instance._Items_guitar_level_4[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_guitar_level_4[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_guitar_level_5.Length; i++)
						{
							if(GameManager._Instance._Items_guitar_level_5[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_guitar_level_5[i].GameObject;
								break;
							}
						}
					}
					break;

				case ItemEntity.eItemType.default_player_item_wheelchair:
					// Same level 1 to 5 name search as the guitar, over the wheelchair lists.
					for(int i = 0; i < GameManager._Instance._Items_wheelchair_level_1.Length; i++)
					{
						if(GameManager._Instance._Items_wheelchair_level_1[i].GameObject.name == closestItem.gameObject.name)
						{
							itemObject = GameManager._Instance._Items_wheelchair_level_1[i].GameObject;
							break;
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_wheelchair_level_2.Length; i++)
						{
							if(GameManager._Instance._Items_wheelchair_level_2[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_wheelchair_level_2[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_wheelchair_level_3.Length; i++)
						{
							if(GameManager._Instance._Items_wheelchair_level_3[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_wheelchair_level_3[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_wheelchair_level_4.Length; i++)
						{
							if(GameManager._Instance._Items_wheelchair_level_4[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_wheelchair_level_4[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_wheelchair_level_5.Length; i++)
						{
							if(GameManager._Instance._Items_wheelchair_level_5[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_wheelchair_level_5[i].GameObject;
								break;
							}
						}
					}
					break;

				case ItemEntity.eItemType.default_player_item_belt:
					// Same level 1 to 5 name search, over the belt lists.
					for(int i = 0; i < GameManager._Instance._Items_belt_level_1.Length; i++)
					{
						if(GameManager._Instance._Items_belt_level_1[i].GameObject.name == closestItem.gameObject.name)
						{
							itemObject = GameManager._Instance._Items_belt_level_1[i].GameObject;
							break;
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_belt_level_2.Length; i++)
						{
							if(GameManager._Instance._Items_belt_level_2[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_belt_level_2[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_belt_level_3.Length; i++)
						{
							if(GameManager._Instance._Items_belt_level_3[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_belt_level_3[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_belt_level_4.Length; i++)
						{
							if(GameManager._Instance._Items_belt_level_4[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_belt_level_4[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_belt_level_5.Length; i++)
						{
							if(GameManager._Instance._Items_belt_level_5[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_belt_level_5[i].GameObject;
								break;
							}
						}
					}
					break;

				case ItemEntity.eItemType.default_player_item_crutch:
					// Same level 1 to 5 name search, over the crutch lists.
					for(int i = 0; i < GameManager._Instance._Items_crutch_level_1.Length; i++)
					{
						if(GameManager._Instance._Items_crutch_level_1[i].GameObject.name == closestItem.gameObject.name)
						{
							itemObject = GameManager._Instance._Items_crutch_level_1[i].GameObject;
							break;
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_crutch_level_2.Length; i++)
						{
							if(GameManager._Instance._Items_crutch_level_2[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_crutch_level_2[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_crutch_level_3.Length; i++)
						{
							if(GameManager._Instance._Items_crutch_level_3[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_crutch_level_3[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_crutch_level_4.Length; i++)
						{
							if(GameManager._Instance._Items_crutch_level_4[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_crutch_level_4[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_crutch_level_5.Length; i++)
						{
							if(GameManager._Instance._Items_crutch_level_5[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_crutch_level_5[i].GameObject;
								break;
							}
						}
					}
					break;

				case ItemEntity.eItemType.pet_item:
					// Same level 1 to 5 name search, over the pet lists.
					for(int i = 0; i < GameManager._Instance._Items_pet_level_1.Length; i++)
					{
						if(GameManager._Instance._Items_pet_level_1[i].GameObject.name == closestItem.gameObject.name)
						{
							itemObject = GameManager._Instance._Items_pet_level_1[i].GameObject;
							break;
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_pet_level_2.Length; i++)
						{
							if(GameManager._Instance._Items_pet_level_2[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_pet_level_2[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_pet_level_3.Length; i++)
						{
							if(GameManager._Instance._Items_pet_level_3[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_pet_level_3[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_pet_level_4.Length; i++)
						{
							if(GameManager._Instance._Items_pet_level_4[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_pet_level_4[i].GameObject;
								break;
							}
						}
					}

					if(itemObject == null)
					{
						for(int i = 0; i < GameManager._Instance._Items_pet_level_5.Length; i++)
						{
							if(GameManager._Instance._Items_pet_level_5[i].GameObject.name == closestItem.gameObject.name)
							{
								itemObject = GameManager._Instance._Items_pet_level_5[i].GameObject;
								break;
							}
						}
					}
					break;

				case ItemEntity.eItemType.spell_item:
					// Spells are matched by blueprint type in the spell catalogue.
					for(int i = 0; i < GameManager._Instance._BluePrintCatalogueSpells.Length; i++)
					{
						if(closestItem.BluePrintType == GameManager._Instance._BluePrintCatalogueSpells[i].Type)
						{
							itemObject = GameManager._Instance._BluePrintCatalogueSpells[i].ItemObject;
							break;
						}
					}
					break;

			}
		}

		// A UnityEngine.Object converts to false when null or destroyed, so an unmatched item
		// produces no drop.
		if(itemObject)
		{
			// The run's drop counter is raised for the prefab before the copy is created.
			GameManager._Instance.ChangeNumDroppedInThisRun(itemObject, 1);

			CreateItemAndDrop(itemObject);
		}
	}

	/// <summary>
	/// Scans all map items and returns the nearest one that can be duplicated, or null when none
	/// lies within range.
	/// </summary>
	protected ItemEntity FindClosestItem_file_of_duplicating()
	{
		// An empty item list returns null at once.
		if(MapData.GetItems().Count == 0)
        {
            return null;
        }

		ItemEntity closestItem = null;
		// The starting limit is a squared distance, so 9 means a radius of 3 units, and the limit
		// shrinks each time a closer item is found.
		float sqDistance = 9.0f;

		foreach(ItemEntity item in MapData.GetItems())
        {
			// Non-inventory items pass only when they are weapons marked pickable; every other
			// non-inventory item is skipped.
			if(!item.IsInventoryItem())
			{
				if(item.IsWeaponItem())
				{
					if(item._PickableItem == false)
					{
						continue;
					}
				}
				else
				{
					continue;
				}
			}

			// Items already in use, blueprints and both throwable kinds are never chosen.
			if(item.IsItemInUse())
			{
				continue;
			}

			if(item._ItemType == ItemEntity.eItemType.blueprint_item)
			{
				continue;
			}

			if(item._ItemType == ItemEntity.eItemType.throwable_heavy)
			{
				continue;
			}

			if(item._ItemType == ItemEntity.eItemType.throwable_light)
			{
				continue;
			}

			// Distance uses x and z only, so height is ignored; DiffVector2 is a shared member
			// reused as scratch space. An item 2 units off on x and 2 on z gives 8, under 9, and
			// counts.
			DiffVector2.x = item.transform.position.x - transform.position.x;
            DiffVector2.y = item.transform.position.z - transform.position.z;

			float tempSqDistance = DiffVector2.sqrMagnitude;
			// The comparison is strict, so an item exactly 3 units away (9) is excluded, and on a
			// tie the item found first in the list is kept.
			if(tempSqDistance < sqDistance)
			{
				closestItem = item;
				sqDistance = tempSqDistance;
			}
        }

		return closestItem;
	}

	/// <summary>
	/// Builds one buff and hands it to each qualifying enemy near the player, then sets that
	/// enemy's team leader to this player's team leader.
	/// </summary>
	private void Use_inventory_item_magnet_of_betrayal()
	{
		DamageableEntity.BuffProperty buff = new DamageableEntity.BuffProperty();

		// Clear runs first so no field keeps a leftover value before the buff fields are filled
		// in.
		buff.Clear();
		buff.BuffType = DamageableEntity.eBuffType.magnet_of_betrayal;
		// Each use rolls one duration between 25 and 35 seconds, shared by every enemy affected by
		// this use.
		buff.BuffFullSec = Random.Range(25.0f, 35.0f);
		// The period is 0, and both start times are set to the current time so the full duration
		// counts from this use.
		buff.BuffPeriodSec = 0.0f;
		buff.EntityWhoAddedBuff = this;
		buff.StartTimeFull = Time.time;
		buff.StartTimePeriod = Time.time;
		// The Singleton flag is passed along to StartBuff on each enemy together with the rest of
		// the buff.
		buff.Singleton = true;

		// The list is read again by index on each pass; only EnemyEntity instances are considered,
		// so other damageable entities are never buffed.
		for(int i = 0; i < MapData.GetDamageableEntities().Count; i++)
		{
			DamageableEntity damageableEntity = MapData.GetDamageableEntities()[i];

			if(damageableEntity is EnemyEntity)
			{
				// Enemies that refuse buffs and every boss, elite, npc and npc_animal category are
				// excluded.
				if((damageableEntity as EnemyEntity).IsAddBuffEnabled() == false)
				{
					continue;
				}

				if((damageableEntity as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.boss)
				{
					continue;
				}

				if((damageableEntity as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.elite)
				{
					continue;
				}

				if((damageableEntity as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.npc)
				{
					continue;
				}

				if((damageableEntity as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.npc_animal)
				{
					continue;
				}

				// Enemies already on this player's team, or ones this player cannot damage, are
				// skipped.
				if(AreWeInSameTeam(damageableEntity))
				{
					continue;
				}
				if(damageableEntity.IsDamageable(this) == false)
				{
					continue;
				}

				if(Mathf.Abs(damageableEntity.transform.position.y - transform.position.y) >= 3.0f ) // if enemy on same level ( a little bit higher or lower )
				{
					continue;
				}

				// The x distance is measured to the enemy's nearest x point, so wide enemies count
				// from their nearest side rather than their centre.
				DiffVector2.x = damageableEntity.GetNearestX(transform.position.x) - transform.position.x;
				DiffVector2.y = damageableEntity.transform.position.z - transform.position.z;

				// The test is strict: an enemy 3 units off on x and 4 on z gives exactly 25 and is
				// not affected.
				if(DiffVector2.sqrMagnitude < 25.0f)  // 5 x 5 bomb range
				{
					damageableEntity.StartBuff(buff);
					// The team leader comes from GetTeamLeaderEntity rather than this player, so
					// the enemy joins whoever leads the player's team.
					damageableEntity.SetTeamLeaderEntity(GetTeamLeaderEntity());
				}
			}
		}
	}

	/// <summary>
	/// Spawns the held active item's deployable prefab near the player, then destroys and clears
	/// the held item.
	/// </summary>
	private void DeployInventoryItem()
	{
		SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "use_inventory_item", true, true);

		// The spot starts 0.5 units ahead in the facing direction and stays at the player's
		// height.
		Vector3 pos = new Vector3(transform.position.x + 0.5f * (GetFacingRight() ? 1.0f : -1.0f), transform.position.y, transform.position.z);
		
		// A random extra 0 to 0.7 units forward and up to 1 unit either way on z are added, so the
		// forward offset ends up between 0.5 and 1.2 units.
		pos.x += Random.Range(0.0f, 0.7f) * (GetFacingRight() ? 1.0f : -1.0f);
		pos.z += Random.Range(-1.0f, 1.0f);

		// CalculateGroundPos fills GroundPos, whose y is copied onto the chosen spot.
		CalculateGroundPos(pos, false);  // acquire y from ground

		pos.y = GroundPos.y;

		// A spot that is blocked or holds a smashable entity falls back to the player's own
		// position.
		if(MapData.IsBlock(pos) || MapData.GetSmashableDamageAutomaticallyEntity(pos) != null)
		{
			pos = transform.position;

			CalculateGroundPos(pos, false);  // acquire y from ground
		}

		// Only the listed active types create an object; any other type skips the spawn, yet the
		// held item is still destroyed below.
		switch(InventoryItemInHandEntity.ActiveType)
		{
			case ItemEntity.eActiveType.fire_turret:
			case ItemEntity.eActiveType.machinegun_turret:
			case ItemEntity.eActiveType.shock_turret:
			case ItemEntity.eActiveType.snowman:
				// The local named gameObject hides the component's own gameObject property, and
				// the totem case reuses this same local because switch sections share one scope.
				GameObject gameObject = GameManager._Instance.CreateGameObject(InventoryItemInHandEntity.SpecObjectPrefab, pos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
				TurretEntity turretEntity = gameObject.GetComponent<TurretEntity>();
				// Turrets get this player as team leader, are initialized, then start their deploy
				// animation.
				turretEntity.SetTeamLeaderEntity(this);
				turretEntity.Initialize();
				turretEntity.SetAnimState(TurretEntity.eAnimState.deploy);
				break;

			case ItemEntity.eActiveType.healing_totem:
			case ItemEntity.eActiveType.scarecrow:
			case ItemEntity.eActiveType.skull_totem:
				gameObject = GameManager._Instance.CreateGameObject(InventoryItemInHandEntity.SpecObjectPrefab, pos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
				SmashableEntity smashableEntity = gameObject.GetComponent<SmashableEntity>();
				// Totem-like items are SmashableEntity objects and follow the same order: team
				// leader, Initialize, deploy animation.
				smashableEntity.SetTeamLeaderEntity(this);
				smashableEntity.Initialize();
				smashableEntity.SetAnimState(SmashableEntity.eAnimState.deploy);
				break;
		}

		// The held item is destroyed and its reference cleared whichever branch ran, so the item
		// is used up once deployed.
		Destroy(InventoryItemInHandEntity.gameObject);

		InventoryItemInHandEntity = null;
	}

	/// <summary>
	/// Scales the raw value by an attribute taken as a percentage and applies trait changes; an id
	/// with no case is returned unchanged.
	/// </summary>
	private float GetBasePrimaryStatistic(ePrimaryStatistic id, float value)
	{
		// The raw value is kept in temp because value is overwritten with the scaled result.
		float temp = value;
		switch(id)
		{
			case ePrimaryStatistic.hp:
				// Endurance acts as a percentage: endurance 80 with raw 100 gives 80 hp.
				value = 0.01f * _PlayerBaseStatistics.GetEndurance() * temp;
				// Trait multipliers stack: 80 hp with natural_healer becomes 48, and adding
				// combat_medic makes it 24.
				if(GetTrait(eTrait.natural_healer))
				{
					value *= 0.6f;
				}
				if(GetTrait(eTrait.glass))
				{
					value *= 0.1f;
				}
				if(GetTrait(eTrait.combat_medic))
				{
					value *= 0.5f;
				}
				if(GetTrait(eTrait.shaman))
				{
					value *= 0.5f;
				}
				if(GetTrait(eTrait.action_hero))
				{
					value *= 0.4f;
				}
				// The flat bonuses come after all multipliers, so life_giver adds a full 50 hp
				// whatever the multipliers were.
				if(GetTrait(eTrait.life_giver))
				{
					value += 50.0f;
				}

				if(GetTrait(eTrait.good_genes))
				{
					value += 200.0f;
				}
				break;
			case ePrimaryStatistic.unarmed_damage:
				// Unarmed damage scales with strength, critical with dexterity, and luck with
				// serendipity, using the same percentage rule with no trait changes.
				value = 0.01f * _PlayerBaseStatistics.GetStrenght() * temp;
				break;
			case ePrimaryStatistic.critical:
				value = 0.01f * _PlayerBaseStatistics.GetDexterity() * temp;
				break;
			case ePrimaryStatistic.recharge:
				// Recharge scales with intelligence; with both life_giver and shaman the result is
				// 0.5 times 3, or 1.5 times the scaled value.
				value = 0.01f * _PlayerBaseStatistics.GetIntelligence() * temp;
				if(GetTrait(eTrait.life_giver))
				{
					value = 0.5f * value; // reduces recharge because it gives hp per hit
				}
				if(GetTrait(eTrait.shaman))
				{
					value = 3.0f * value;
				}
				break;
			case ePrimaryStatistic.luck:
				value = 0.01f * _PlayerBaseStatistics.GetSerendipity() * temp;
				break;
		}

		return value;
	}

	/// <summary>
	/// Adds flat bonuses to an already computed value: the player's own modifiers, then those of
	/// carried items, then the highest unlocked ability tier, and returns at least 1.
	/// </summary>
	public override float GetModifiedPrimaryStatistic(ePrimaryStatistic id, float value)
	{
		// Every modifier entry with a matching ID is added, so several entries for one statistic
		// all count.
		for(int i = 0; i < PrimaryStatisticsModifiers.Length; i++)
		{
			if(PrimaryStatisticsModifiers[i].ID == id)
			{
				value += PrimaryStatisticsModifiers[i].Value;
			}
		}

		// One variable is reused as the current item across all the item loops below.
		ItemEntity itemEntity = null;

		// With the glass trait the hp statistic skips every item bonus, but the player's own
		// modifiers and the ability bonus still apply.
		if(GetTrait(eTrait.glass) && id == ePrimaryStatistic.hp)
		{
            // do not add any hp bonus to Jesus the poet
        }
        else
        {
        	
        	// Passive, pet and pendant lists are each checked for null before their modifiers are
        	// summed.
        	if(_InventoryItemsPassive != null)
			{
				for(int i1= 0; i1 < _InventoryItemsPassive.Count; i1++)
				{
					itemEntity = _InventoryItemsPassive[i1];

					for(int i = 0; i < itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers.Length; i++)
					{
						if(itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].ID == id)
						{
							value += itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].Value;
						}
					}
				}
			}

			if(_InventoryItemsPet != null)
			{
				for(int i1 = 0; i1 < _InventoryItemsPet.Count; i1++)
				{
					itemEntity = _InventoryItemsPet[i1];

					for(int i = 0; i < itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers.Length; i++)
					{
						if(itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].ID == id)
						{
							value += itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].Value;
						}
					}
				}
			}

			if(_InventoryItemsPendant != null)
			{
				for(int i1 = 0; i1 < _InventoryItemsPendant.Count; i1++)
				{
					itemEntity = _InventoryItemsPendant[i1];

					for(int i = 0; i < itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers.Length; i++)
					{
						if(itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].ID == id)
						{
							value += itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].Value;
						}
					}
				}
			}

			// The single default player item and default cloth add their matching modifiers the
			// same way as list items.
			if(_InventoryItemDefaultPlayerItem != null)
			{
				itemEntity = _InventoryItemDefaultPlayerItem;

				for(int i = 0; i < itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers.Length; i++)
				{
					if(itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].ID == id)
					{
						value += itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].Value;
					}
				}
			}

			if(_InventoryItemDefaultCloth != null)
			{
				itemEntity = _InventoryItemDefaultCloth;

				for(int i = 0; i < itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers.Length; i++)
				{
					if(itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].ID == id)
					{
						value += itemEntity._PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].Value;
					}
				}
			}
        }

		// The else-if chains add only the highest unlocked tier, so tier 4 is checked first and
		// lower tiers are not also added.
		switch(id)
		{
			case ePrimaryStatistic.hp:
				// Hp tiers give 10, 20, 30 or 40; unarmed damage gives 1 to 4, and critical,
				// recharge and luck give 4 to 16 in steps of 4.
				if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_endurance_up_4))
				{
					value += 40.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_endurance_up_3))
				{
					value += 30.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_endurance_up_2))
				{
					value += 20.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_endurance_up_1))
				{
					value += 10.0f;
				}
				break;
			case ePrimaryStatistic.unarmed_damage:
				if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_strenght_up_4))
				{
					value += 4.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_strenght_up_3))
				{
					value += 3.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_strenght_up_2))
				{
					value += 2.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_strenght_up_1))
				{
					value += 1.0f;
				}
				break;
			case ePrimaryStatistic.critical:
				if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_dexterity_up_4))
				{
					value += 16.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_dexterity_up_3))
				{
					value += 12.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_dexterity_up_2))
				{
					value += 8.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_dexterity_up_1))
				{
					value += 4.0f;
				}
				break;
			case ePrimaryStatistic.recharge:
				if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_intelligence_up_4))
				{
					value += 16.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_intelligence_up_3))
				{
					value += 12.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_intelligence_up_2))
				{
					value += 8.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_intelligence_up_1))
				{
					value += 4.0f;
				}
				break;
			case ePrimaryStatistic.luck:
				if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_serendipity_up_4))
				{
					value += 16.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_serendipity_up_3))
				{
					value += 12.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_serendipity_up_2))
				{
					value += 8.0f;
				}
				else if(IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_serendipity_up_1))
				{
					value += 4.0f;
				}
				break;
		}
		// The result never drops below 1: a base of 50 with a passive item of -60 and no ability
		// sums to -10 and returns 1.
		return Mathf.Max(1, value);
	}
}
