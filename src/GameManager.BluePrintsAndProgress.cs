/*
 * Blueprint and player-progress helpers for the game manager. Blueprint phases are read across
 * every active player's progress and collapsed to a highest or lowest value, or written to all of
 * them at once. Acquired blueprint items are turned into book entries and then saved. Save calls
 * return early when SaveEnabled is false, and each active player is mapped to its progress slot
 * through _PlayerId. Other helpers look up item rarities, icons and mission numbers, tell whether
 * the active room counts as outdoors, and reset the per-run drop counters on every item pool.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using Rewired;

///////////////////////////////////////////////////////////////////////////////////////

public partial class GameManager : MonoBehaviour {

	////////////////////////////////////////////////////////////////////////////////

	public eItemRarity GetBluePrintItemRarity(ItemEntity.eBluePrintType bluePrintType) {			// Get the item's rarity from the blueprint type
	
		for(int i = 0; i < _Items_cloth_level_2.Length; i++) {
			if(_Items_cloth_level_2[i].BluePrintType == bluePrintType) {
				return _Items_cloth_level_2[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_cloth_level_3.Length; i++) {
			if(_Items_cloth_level_3[i].BluePrintType == bluePrintType) {
				return _Items_cloth_level_3[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_cloth_level_4.Length; i++) {
			if(_Items_cloth_level_4[i].BluePrintType == bluePrintType) {
				return _Items_cloth_level_4[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_cloth_level_5.Length; i++) {
			if(_Items_cloth_level_5[i].BluePrintType == bluePrintType) {
				return _Items_cloth_level_5[i].Rarity;
			}
		}

		for(int i = 0; i < _Items_spell_level_2.Length; i++) {
			if(_Items_spell_level_2[i].BluePrintType == bluePrintType) {
				return _Items_spell_level_2[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_spell_level_3.Length; i++) {
			if(_Items_spell_level_3[i].BluePrintType == bluePrintType) {
				return _Items_spell_level_3[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_spell_level_4.Length; i++) {
			if(_Items_spell_level_4[i].BluePrintType == bluePrintType) {
				return _Items_spell_level_4[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_spell_level_5.Length; i++) {
			if(_Items_spell_level_5[i].BluePrintType == bluePrintType) {
				return _Items_spell_level_5[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_weapon_level_2.Length; i++) {
			if(_Items_weapon_level_2[i].BluePrintType == bluePrintType) {
				return _Items_weapon_level_2[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_weapon_level_3.Length; i++) {
			if(_Items_weapon_level_3[i].BluePrintType == bluePrintType) {
				return _Items_weapon_level_3[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_weapon_level_4.Length; i++) {
			if(_Items_weapon_level_4[i].BluePrintType == bluePrintType) {
				return _Items_weapon_level_4[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_weapon_level_5.Length; i++) {
			if(_Items_weapon_level_5[i].BluePrintType == bluePrintType) {
				return _Items_weapon_level_5[i].Rarity;
			}
		}
		for(int i = 0; i < _Items_relic.Length; i++) {
			if(_Items_relic[i].BluePrintType == bluePrintType) {
				return _Items_relic[i].Rarity;
			}
		}

		return eItemRarity.common;
	}

	////////////////////////////////////////////////////////////////////////////////

	public bool IsOutsideRoom() {								// IsOutsideRoom
		// A negative index means no mission room is active, and that case counts as outside.
		if(_MissionRoomActive < 0) {
			return true;
		}

		// Only the four open-air biomes can be outside. Any other biome falls through to the final
		// return false.
		switch(_RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Biome) {
			case GameManager.eBiomeType.forest:
			case GameManager.eBiomeType.city:
			case GameManager.eBiomeType.mountain:
			case GameManager.eBiomeType.desert:
				{
					// Within an open-air biome, the pvp, shop and camp shop rooms still count as
					// indoors. Every other room type counts as outside.
					switch(_RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room) {
						case GameManager.eRoomType.aboveground_pvp:
						case GameManager.eRoomType.aboveground_shop:
						case GameManager.eRoomType.camp_main_shop:
							return false;
						default:
							return true;
					}
				}
		}

		return false;
	}

	public bool IsPersonSaved(CampObject.eType type) {			// IsPersonSaved
		// Checks every progress slot, not just the active players. Uninitialized slots are
		// skipped, and one slot reporting the person as saved is enough.
		for (int i = 0; i < _PlayerProgresses.Count; i++) {
			if (!_PlayerProgresses [i].IsInitialized ()) {
				continue;
			}
			if (_PlayerProgresses [i].IsPersonSaved (type)) {
				return true;
			}
		}

		return false;
	}

	////////////////////////////////////////////////////////////////////////////////

	BluePrintProperty.eBluePrintPhase GetBluePrintPhaseHighest(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType bluePrintType) {			// Get the highest blueprint item level from player progresses

		// not_known is the starting floor. With no active players, or when every player is at
		// not_known, the result stays not_known. The > test depends on the enum order of the
		// phases.
		BluePrintProperty.eBluePrintPhase highestBluePrintItem = BluePrintProperty.eBluePrintPhase.not_known;

		for (int i = 0; i < ActiveMapData._Players.Count; i++) {
			// Progress slots are indexed by the player's _PlayerId, not by the player's position
			// in _Players.
			int idx = ActiveMapData._Players [i]._PlayerId;

			BluePrintProperty.eBluePrintPhase thisBluePrintPhase = _PlayerProgresses [idx].GetBluePrintPhase (category, bluePrintType);
			if (thisBluePrintPhase > highestBluePrintItem) {
				highestBluePrintItem = thisBluePrintPhase;
			}

		}

		return highestBluePrintItem;
	}

	BluePrintProperty.eBluePrintPhase GetBluePrintPhaseLowest(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType bluePrintType) {			// Get the lowest blueprint item level from player progresses
		// end_enum is a sentinel above every real phase, so the first player's phase always
		// replaces it. For example, two players at phases 3 and 1 give 1.
		BluePrintProperty.eBluePrintPhase lowestBluePrintItem = BluePrintProperty.eBluePrintPhase.end_enum;

		for (int i = 0; i < ActiveMapData._Players.Count; i++) {
			int idx = ActiveMapData._Players [i]._PlayerId;

			BluePrintProperty.eBluePrintPhase thisBluePrintPhase = _PlayerProgresses [idx].GetBluePrintPhase (category, bluePrintType);
			if (thisBluePrintPhase < lowestBluePrintItem) {
				lowestBluePrintItem = thisBluePrintPhase;
			}
		}

		// The sentinel survives only when there are no active players. In that case not_known is
		// reported instead of end_enum.
		if (lowestBluePrintItem == BluePrintProperty.eBluePrintPhase.end_enum) {
			lowestBluePrintItem = BluePrintProperty.eBluePrintPhase.not_known;
		}

		return lowestBluePrintItem;
	}

	void SetBluePrintPhase(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType bluePrintType, BluePrintProperty.eBluePrintPhase bluePrintPhase) {
		// Writes the same phase into every active player's progress, so all players in the session
		// end up sharing it.
		for (int i = 0; i < ActiveMapData._Players.Count; i++) {
			int idx = ActiveMapData._Players [i]._PlayerId;
			_PlayerProgresses [idx].SetBluePrintPhase (category, bluePrintType, bluePrintPhase);
		}
	}

	GameObject GetBluePrintItem(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType bluePrintType) {
		// The category chooses which catalogue to scan, and the first entry whose Type matches
		// gives the object. A category with no case here, such as invalid, or a type missing from
		// its catalogue, returns null.
		switch (category) {
			case ItemEntity.eBluePrintCategory.abilities:
				{
					for (int i = 0; i < _BluePrintCatalogueAbilities.Length; i++) {
						if (bluePrintType == _BluePrintCatalogueAbilities[i].Type) {
							return _BluePrintCatalogueAbilities[i].BluePrintObject;
						}
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.weapons:
				{
					for (int i = 0; i < _BluePrintCatalogueWeapons.Length; i++) {
						if (bluePrintType == _BluePrintCatalogueWeapons[i].Type) {
							return _BluePrintCatalogueWeapons[i].BluePrintObject;
						}
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.clothes:
				{
					for (int i = 0; i < _BluePrintCatalogueClothes.Length; i++) {
						if (bluePrintType == _BluePrintCatalogueClothes[i].Type) {
							return _BluePrintCatalogueClothes[i].BluePrintObject;
						}
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.spells:
				{
					for (int i = 0; i < _BluePrintCatalogueSpells.Length; i++) {
						if (bluePrintType == _BluePrintCatalogueSpells[i].Type) {
							return _BluePrintCatalogueSpells[i].BluePrintObject;
						}
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.relics:
				{
					for (int i = 0; i < _BluePrintCatalogueRelics.Length; i++) {
						if (bluePrintType == _BluePrintCatalogueRelics[i].Type) {
							return _BluePrintCatalogueRelics[i].BluePrintObject;
						}
					}
				}
				break;
		}
		return null;
	}

	public void WriteAcquiredBluePrintsToBook(bool deleteBluePrintItems) {
		// With deletion on, each player's blueprint items are drained one at a time until
		// RemoveABluePrintItem returns false. Each removed blueprint is marked
		// just_written_to_blueprint_book in every active player's progress, not only its holder's,
		// so one player's find counts for all.
		if (deleteBluePrintItems) {
			// Loop players
			for (int i = 0; i < ActiveMapData._Players.Count; i++) {
				ItemEntity.eBluePrintCategory outCategory = ItemEntity.eBluePrintCategory.invalid;
				ItemEntity.eBluePrintType outBluePrintType = ItemEntity.eBluePrintType.invalid;
				while (ActiveMapData._Players [i].RemoveABluePrintItem (out outCategory, out outBluePrintType)) {
					// Loop players
					for (int q = 0; q < ActiveMapData._Players.Count; q++) {
						int idx = ActiveMapData._Players [q]._PlayerId;
						_PlayerProgresses [idx].SetBluePrintPhase (outCategory, outBluePrintType, BluePrintProperty.eBluePrintPhase.just_written_to_blueprint_book);
					}
				}
			}

			// Save
			SavePlayerProgresses(true);
		} else {


			// Without deletion, each player writes their own acquired blueprints, and the invalid
			// phases are left in place on save.
			for (int i = 0; i < ActiveMapData._Players.Count; i++) {
				ActiveMapData._Players [i].WriteAcquiredBluePrintsToBook ();
			}
			// Save
			SavePlayerProgresses(false);
		}
	}

	////////////////////////////////////////////////////////////////////////////////
	public void SavePlayerProgresses(bool clearInvalidPhasesBeforeSave) {
		// With saving disabled, nothing is written, including the badge and cell data.
		if (!SaveEnabled) {
			return;
		}

		for (int i = 0; i < ActiveMapData._Players.Count; i++) {
			int idx = ActiveMapData._Players [i]._PlayerId;
			// The badge and cell are handed to the progress before Save, so anything they store
			// there goes into the same save.
			ActiveMapData._Players [i].SaveBadgeAndCell (_PlayerProgresses [idx]);
			_PlayerProgresses [idx].Save (clearInvalidPhasesBeforeSave);
		}
	}
	public PlayerProgress GetPlayerProgress(int idx) {
		// Returns null before the progress list exists. After that, idx goes straight to the
		// indexer with no range check here.
		if (_PlayerProgresses == null) {
			return null;
		}
		return _PlayerProgresses [idx];
	}
	////////////////////////////////////////////////////////////////////////////////

	public void SavePerson(CampObject.eType type) {
		// Records the person in each active player's progress. It does nothing when saving is
		// disabled.
		if (!SaveEnabled) {
			return;
		}

		for (int i = 0; i < ActiveMapData._Players.Count; i++) {
			int idx = ActiveMapData._Players [i]._PlayerId;
			_PlayerProgresses [idx].SavePerson (type);
		}
	}
	public void BossDefeated() {
		// Records the boss defeat in each active player's progress. This too is skipped entirely
		// when saving is disabled.
		if (!SaveEnabled) {
			return;
		}

		for (int i = 0; i < ActiveMapData._Players.Count; i++) {
			int idx = ActiveMapData._Players [i]._PlayerId;
			_PlayerProgresses [idx].BossDefeated ();
		}
	}

	////////////////////////////////////////////////////////////////////////////////

	public int GetActiveMissionNum() {											// Is the active missions num
		// Maps mission_1 through mission_5 to 1 through 5. Any other mission type also yields 1.
		switch(ActiveMissionType) {
			case eMissionType.mission_1: return 1;
			case eMissionType.mission_2: return 2;
			case eMissionType.mission_3: return 3;
			case eMissionType.mission_4: return 4;
			case eMissionType.mission_5: return 5;
			default: return 1;
		}
	}

	public Sprite GetTraitIcon(Entity.eTrait traitId) {
		// Returns the first trait entry that matches and has an icon. A matching entry with a null
		// icon is skipped, and the search continues.
		for (int i = 0; i < Traits.Length; i++) {
			if (traitId == Traits [i].TraitID) {
				if (Traits [i].Icon != null) {
					return Traits [i].Icon;
				}
			}
		}

		// Falls back to the first entry's icon, so Traits must hold at least one element, or this
		// line throws.
		return Traits [0].Icon;
	}
	public Sprite GetBuffIcon(DamageableEntity.eBuffType id) {
		// Uses the same first-match-with-icon search as GetTraitIcon, applied to the buff table.
		for (int i = 0; i < Buffs.Length; i++) {
			if (id == Buffs [i].BuffID) {
				if (Buffs [i].Icon != null) {
					return Buffs [i].Icon;
				}
			}
		}

		// Falls back to Buffs[0].Icon, so the Buffs array must not be empty.
		return Buffs [0].Icon;
	}
	public Sprite GetDOTIcon(DamageableEntity.eDamageType id) {
		// Uses the same lookup again, keyed by damage type over the DOT table.
		for (int i = 0; i < DOTs.Length; i++) {
			if (id == DOTs [i].DOTID) {
				if (DOTs [i].Icon != null) {
					return DOTs [i].Icon;
				}
			}
		}

		// Falls back to DOTs[0].Icon, so the DOTs array must not be empty.
		return DOTs [0].Icon;
	}

	void ClearNumDroppedInThisRun() {
		// Resets the per-run drop counter to zero on every item pool: pendants, relics, actives,
		// level 1 to 5 pools for each equipment kind, the remaining weapons and pets. Unlike
		// GetBluePrintItemRarity, this also covers the level 1 pools.
		for (int i = 0; i < _Items_pendant.Length; i++) {
			_Items_pendant [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_relic.Length; i++) {
			_Items_relic [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_active.Length; i++) {
			_Items_active [i].NumDroppedInThisRun = 0f;
		}

		// The guitar pools for levels 1 to 5.
		for (int i = 0; i < _Items_guitar_level_1.Length; i++) {
			_Items_guitar_level_1 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_guitar_level_2.Length; i++) {
			_Items_guitar_level_2 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_guitar_level_3.Length; i++) {
			_Items_guitar_level_3 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_guitar_level_4.Length; i++) {
			_Items_guitar_level_4 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_guitar_level_5.Length; i++) {
			_Items_guitar_level_5 [i].NumDroppedInThisRun = 0f;
		}

		// The wheelchair pools for levels 1 to 5.
		for (int i = 0; i < _Items_wheelchair_level_1.Length; i++) {
			_Items_wheelchair_level_1 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_wheelchair_level_2.Length; i++) {
			_Items_wheelchair_level_2 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_wheelchair_level_3.Length; i++) {
			_Items_wheelchair_level_3 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_wheelchair_level_4.Length; i++) {
			_Items_wheelchair_level_4 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_wheelchair_level_5.Length; i++) {
			_Items_wheelchair_level_5 [i].NumDroppedInThisRun = 0f;
		}

		// The belt pools for levels 1 to 5.
		for (int i = 0; i < _Items_belt_level_1.Length; i++) {
			_Items_belt_level_1 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_belt_level_2.Length; i++) {
			_Items_belt_level_2 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_belt_level_3.Length; i++) {
			_Items_belt_level_3 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_belt_level_4.Length; i++) {
			_Items_belt_level_4 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_belt_level_5.Length; i++) {
			_Items_belt_level_5 [i].NumDroppedInThisRun = 0f;
		}

		// The crutch pools for levels 1 to 5.
		for (int i = 0; i < _Items_crutch_level_1.Length; i++) {
			_Items_crutch_level_1 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_crutch_level_2.Length; i++) {
			_Items_crutch_level_2 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_crutch_level_3.Length; i++) {
			_Items_crutch_level_3 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_crutch_level_4.Length; i++) {
			_Items_crutch_level_4 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_crutch_level_5.Length; i++) {
			_Items_crutch_level_5 [i].NumDroppedInThisRun = 0f;
		}

		// The cloth pools, starting at level 1.
		for (int i = 0; i < _Items_cloth_level_1.Length; i++) {
			_Items_cloth_level_1 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_cloth_level_2.Length; i++) {
			_Items_cloth_level_2 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_cloth_level_3.Length; i++) {
			_Items_cloth_level_3 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_cloth_level_4.Length; i++) {
			_Items_cloth_level_4 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_cloth_level_5.Length; i++) {
			_Items_cloth_level_5 [i].NumDroppedInThisRun = 0f;
		}

		// The spell pools, starting at level 1.
		for (int i = 0; i < _Items_spell_level_1.Length; i++) {
			_Items_spell_level_1 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_spell_level_2.Length; i++) {
			_Items_spell_level_2 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_spell_level_3.Length; i++) {
			_Items_spell_level_3 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_spell_level_4.Length; i++) {
			_Items_spell_level_4 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_spell_level_5.Length; i++) {
			_Items_spell_level_5 [i].NumDroppedInThisRun = 0f;
		}

		// The weapon pools, starting at level 1.
		for (int i = 0; i < _Items_weapon_level_1.Length; i++) {
			_Items_weapon_level_1 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_weapon_level_2.Length; i++) {
			_Items_weapon_level_2 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_weapon_level_3.Length; i++) {
			_Items_weapon_level_3 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_weapon_level_4.Length; i++) {
			_Items_weapon_level_4 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_weapon_level_5.Length; i++) {
			_Items_weapon_level_5 [i].NumDroppedInThisRun = 0f;
		}
		// The leftover weapon pool sits outside the leveled arrays and is reset separately.
		for (int i = 0; i < _Items_weapon_remaining.Length; i++) {
			_Items_weapon_remaining [i].NumDroppedInThisRun = 0f;
		}

		// The pet pools close out the reset.
		for (int i = 0; i < _Items_pet_level_1.Length; i++) {
			_Items_pet_level_1 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_pet_level_2.Length; i++) {
			_Items_pet_level_2 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_pet_level_3.Length; i++) {
			_Items_pet_level_3 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_pet_level_4.Length; i++) {
			_Items_pet_level_4 [i].NumDroppedInThisRun = 0f;
		}
		for (int i = 0; i < _Items_pet_level_5.Length; i++) {
			_Items_pet_level_5 [i].NumDroppedInThisRun = 0f;
		}
	}

	////////////////////////////////////////////////////////////////////////////////
}
