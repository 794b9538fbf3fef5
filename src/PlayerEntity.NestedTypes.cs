/*
 * Holds the player entity's nested data types and the lookup that prepares an execution animation.
 * PlayerBaseStatistics turns each of five stat tiers into a float. Normal gives 100, and small or
 * big give values from Constants. GetExecuteAnimParameters fills a caller-supplied
 * ExecuteAnimParameters object in three steps. It clears the object, builds animation IDs from the
 * held weapon's type string or from the character ID, then, for punk_girl and wheelchaired in
 * categories e1 to e3, sets distances, enemy delay and positioning values from hard-coded tables
 * keyed by weapon type. Any field a branch does not write keeps its cleared value.
 */
using UnityEngine;
using System;

public partial class PlayerEntity : CharacterEntity {

    /// <summary>
    /// Selects the character whose ID text names the unarmed camera and enemy animations in
    /// GetExecuteAnimParameters. The values are explicit and not consecutive (0, 1, 10, 20, 30,
    /// 40), so any code that stores them as integers depends on these exact numbers. Renumbering an
    /// entry changes what such stored integers mean.
    /// </summary>
    public enum ePlayerStringID{
        invalid    =  0,
        mercenary  =  1,
        punk_girl  = 10,
        wheelchaired  = 20,
        redneck  = 30,
        one_legged  = 40,
    }

    /// <summary>
    /// Serializable, so Unity can store and show its public fields with the object that owns it.
    /// Each of the five stats holds a tier, and each getter turns its own tier into a float.
    /// </summary>
    [Serializable]
	public class PlayerBaseStatistics{

		/// <summary>
		/// normal is 0, so a default-initialised instance has every stat at normal and every getter
		/// returns 100.
		/// </summary>
		public enum eBaseStat{
			normal     =  0,
			small    =  1,
			big	     =  2,
		}

        /// <summary>
        /// Each tier field is read only by its own getter below, so changing one stat's tier
        /// affects only that getter's result.
        /// </summary>
        public eBaseStat Endurance;
        public eBaseStat Strenght;
        public eBaseStat Dexterity;
        public eBaseStat Intelligence;
        public eBaseStat Serendipity;

		/// <summary>
		/// Starts from 100 and replaces it only for small or big. A tier outside the three named
		/// values, such as an integer cast into the enum, matches no case and also returns 100. The
		/// other four getters repeat this pattern with their own constants.
		/// </summary>
		public float GetEndurance(){
			float Value = 100f;
			switch(Endurance){
			    case eBaseStat.normal:
			        break;
			    case eBaseStat.small:
				    Value = Constants.PlayerBaseStatistics_Endurance_small;
		     		break;
			    case eBaseStat.big:
				    Value = Constants.PlayerBaseStatistics_Endurance_big;
				    break;
			}
			return Value;
		}

		/// <summary>
		/// Same mapping as GetEndurance, reading the Strenght field. The spelling here must match
		/// the Strenght-named constants it reads.
		/// </summary>
		public float GetStrenght(){
			float Value = 100f;
			switch(Strenght){
			    case eBaseStat.normal:
			        break;
			    case eBaseStat.small:
				    Value = Constants.PlayerBaseStatistics_Strenght_small;
				    break;
			    case eBaseStat.big:
				    Value = Constants.PlayerBaseStatistics_Strenght_big;
				    break;
			}
			return Value;
		}

		/// <summary>
		/// Same mapping for Dexterity: 100 for normal or any unnamed tier, otherwise the Dexterity
		/// constant for small or big.
		/// </summary>
		public float GetDexterity(){
			float Value = 100f;
			switch(Dexterity){
			    case eBaseStat.normal:
			        break;
			    case eBaseStat.small:
				    Value = Constants.PlayerBaseStatistics_Dexterity_small;
				    break;
			    case eBaseStat.big:
				    Value = Constants.PlayerBaseStatistics_Dexterity_big;
				    break;
			}
			return Value;
		}

		/// <summary>
		/// Same mapping for Intelligence with its own small and big constants.
		/// </summary>
		public float GetIntelligence(){
			float Value = 100f;
			switch(Intelligence){
			    case eBaseStat.normal:
			        break;
			    case eBaseStat.small:
				    Value = Constants.PlayerBaseStatistics_Intelligence_small;
				    break;
			    case eBaseStat.big:
				    Value = Constants.PlayerBaseStatistics_Intelligence_big;
				    break;
			}
			return Value;
		}

		/// <summary>
		/// Same mapping for Serendipity. Like the others, it keeps no state and gives the same
		/// result for the same tier.
		/// </summary>
		public float GetSerendipity(){
			float Value = 100f;
			switch(Serendipity){
			    case eBaseStat.normal:
			        break;
			    case eBaseStat.small:
				    Value = Constants.PlayerBaseStatistics_Serendipity_small;
				    break;
			    case eBaseStat.big:
				    Value = Constants.PlayerBaseStatistics_Serendipity_big;
				    break;
			}
			return Value;
		}
	}

    /// <summary>
    /// Output holder for GetExecuteAnimParameters. The caller passes in an instance and reads it
    /// back afterwards, so one instance can be reused between executions.
    /// </summary>
    private class ExecuteAnimParameters {
        public float MinDistance;
        public float MaxDistance;
        public float EnemyAnimationDelay;
        public string PlayerAnimID;
        public string EnemyAnimID;
        public string CameraAnimID;
        public bool EnemyReverseFacing;
        public bool PlayerUseEnemyZY;
        public float PlayerUseEnemyZYPlayerDeltaZ;
        public float EnemyDeltaX;

        /// <summary>
        /// Calls Clear so a new instance starts in the same state that GetExecuteAnimParameters
        /// sets before it fills anything in.
        /// </summary>
        public ExecuteAnimParameters() {
            Clear();
        }

        /// <summary>
        /// Resets distances, delay and EnemyDeltaX to 0, the three IDs to empty strings and both
        /// flags to false. GetExecuteAnimParameters never assigns EnemyDeltaX, so it always reads 0
        /// after a call.
        /// </summary>
        public void Clear() {
            MinDistance = 0f;
            MaxDistance = 0f;
            EnemyAnimationDelay = 0f;
            PlayerAnimID = string.Empty;
            EnemyAnimID = string.Empty;
            CameraAnimID = string.Empty;
            EnemyReverseFacing = false;
            PlayerUseEnemyZY = false;
            PlayerUseEnemyZYPlayerDeltaZ = 0f;
            EnemyDeltaX = 0f;
        }
    }

    /// <summary>
    /// Serializable holder for displaying an item: a count, name text and colour, localized name
    /// and description, an icon and a reference to an ItemEntity.
    /// </summary>
    [Serializable]
    public class ItemUIProperty {
        public int Amount;
        public string Name;
        public Color NameColor;
        public string LocalizedName;
        public string LocalizedDescription;
        public Sprite Icon;
        public ItemEntity UniqueItem;
    }

    // ************* Execution ANIMATIONS *************
    // EXECUTION PARAMs CLIKED BY THE PLAYER IN THE ENEMY

    private void GetExecuteAnimParameters(string executionCategory, ExecuteAnimParameters param) {     
        // **** CATEGORY DEPENDENT ***** DISTANCES BEHIND THE CHARACTER. BETWEEN ENEMIES AND PLAYERS

		param.Clear();

        // PLAYER AND ENEMY POSITIONS
        // INDEXED BY PLAYER STRING ID (PUNK GIRL, RENECK, ETCC)

        if (WeaponItemInHand && WeaponItemInHandUsable) {
            // With a usable weapon in hand, all three IDs come from the weapon's type string and
            // do not depend on the character. For a type string T this gives execute_T, execute_T
            // and executed_T, before the category suffix.
            param.PlayerAnimID = "execute_" + WeaponItemInHandEntity.GetItemTypeString();
            param.CameraAnimID = "execute_" + WeaponItemInHandEntity.GetItemTypeString();
            param.EnemyAnimID = "executed_" + WeaponItemInHandEntity.GetItemTypeString();
        } else {
            // The string starts as invalid. The default, invalid and mercenary cases leave it that
            // way, so a mercenary and any unnamed enum value share the invalid-named camera and
            // enemy animations.
            string playerStringID = "invalid";
            switch (_PlayerStringID) {
            // default sits in the same group as invalid and mercenary, so an integer cast into the
            // enum that matches no name also ends up here.
            default:
            case ePlayerStringID.invalid:
            case ePlayerStringID.mercenary:
                break;
            case ePlayerStringID.punk_girl:
                playerStringID = "punk_girl";
                break;
            case ePlayerStringID.wheelchaired:
                playerStringID = "wheelchaired";
                break;
            case ePlayerStringID.redneck:
                playerStringID = "redneck";
                break;
            case ePlayerStringID.one_legged:
                playerStringID = "one_legged";
                break;
            }
            // Unarmed, the player ID carries no character name, but the camera and enemy IDs do.
            // For punk_girl this gives execute, execute_punk_girl and executed_punk_girl.
            param.PlayerAnimID = "execute";
            param.CameraAnimID = "execute_" + playerStringID;
            param.EnemyAnimID = "executed_" + playerStringID;
        }
        // Only the player and camera IDs get the category suffix. Unarmed punk_girl in e2 gives
        // player execute_e2, camera execute_punk_girl_e2 and enemy executed_punk_girl. Armed with
        // type T in e1 gives execute_T_e1, execute_T_e1 and executed_T.
        param.PlayerAnimID += "_" + executionCategory;
        param.CameraAnimID += "_" + executionCategory;


        // Each block below matches one category string exactly (case-sensitive) and one character.
        // The blocks' conditions exclude each other, so at most one applies. In every row of every
        // block, MinDistance is no greater than MaxDistance.
        if (executionCategory == "e1" && _PlayerStringID == ePlayerStringID.punk_girl) {
            // An armed weapon type with no case in this switch leaves distances, delay and delta
            // at 0 and both flags false, as Clear set them.
            if (WeaponItemInHand && WeaponItemInHandUsable) {
				switch(WeaponItemInHandEntity._ItemType){
				case ItemEntity.eItemType.throwable_light:
				case ItemEntity.eItemType.throwable_heavy:
				case ItemEntity.eItemType.melee_1handed:
				case ItemEntity.eItemType.molotov:
				case ItemEntity.eItemType.frag_grenade:
					// Every row in this method writes the same six fields and sets
					// EnemyReverseFacing to false. Rows differ only in distances, delay,
					// PlayerUseEnemyZY and the Z delta.
					param.MinDistance = 1.1f; param.MaxDistance = 1.3f; param.EnemyAnimationDelay = 0.31111112f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.melee_2handed:
					param.MinDistance = 1.1f; param.MaxDistance = 1.6f; param.EnemyAnimationDelay = 0.62222224f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.chainsaw:
					// Each block repeats its own table. Editing this chainsaw row changes only
					// punk_girl in e1, not the same weapon in other categories or for the other
					// character.
					param.MinDistance = 1.1f; param.MaxDistance = 1.5f; param.EnemyAnimationDelay = 0.6f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.rpg:
					param.MinDistance = 1.5f; param.MaxDistance = 2f; param.EnemyAnimationDelay = 0.44444445f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.pistol:
				case ItemEntity.eItemType.flare_gun:
				case ItemEntity.eItemType.shock_gun:
					param.MinDistance = 1.1f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.shotgun:
				case ItemEntity.eItemType.flamethrower:
					// Shotgun and flamethrower share a row, as do assault_rifle and crossbow
					// below. Splitting a pair means giving each its own case with a full set of
					// values.
					param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.assault_rifle:
				case ItemEntity.eItemType.crossbow:
					param.MinDistance = 1.4f; param.MaxDistance = 1.6f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.gas_grenade:
				case ItemEntity.eItemType.acid_bottle:
					param.MinDistance = 1.3f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.62222224f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.sword:
				    param.MinDistance = 1.8f; param.MaxDistance = 2f; param.EnemyAnimationDelay = 0.31111112f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				}
            } else {
				// Unarmed punk_girl in e1 is the only row where MinDistance equals MaxDistance,
				// both 0.9. It also has a nonzero Z delta of 0.02.
				param.MinDistance = 0.9f; param.MaxDistance = 0.9f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.02f; 
            }
            // Because the block conditions exclude each other, these returns only end the search
            // early. They do not change which block applies.
            return;
        }

        // Uses the same weapon groupings as the punk_girl e1 block, with its own values.
        if (executionCategory == "e2" && _PlayerStringID == ePlayerStringID.punk_girl) {
            if (WeaponItemInHand && WeaponItemInHandUsable) {
				switch(WeaponItemInHandEntity._ItemType){
				case ItemEntity.eItemType.throwable_light:
				case ItemEntity.eItemType.throwable_heavy:
				case ItemEntity.eItemType.melee_1handed:
				case ItemEntity.eItemType.molotov:
				case ItemEntity.eItemType.frag_grenade:
					param.MinDistance = 1.6f; param.MaxDistance = 1.8f; param.EnemyAnimationDelay = 0.4f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.melee_2handed:
					param.MinDistance = 2f; param.MaxDistance = 2.3f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.chainsaw:
					param.MinDistance = 1.3f; param.MaxDistance = 1.6f; param.EnemyAnimationDelay = 0.73333335f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.rpg:
					param.MinDistance = 1.1f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.pistol:
				case ItemEntity.eItemType.flare_gun:
				case ItemEntity.eItemType.shock_gun:
					param.MinDistance = 1.1f; param.MaxDistance = 1.3f; param.EnemyAnimationDelay = 0.31111112f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.shotgun:
				case ItemEntity.eItemType.flamethrower:
					// This shotgun and flamethrower row holds the same values as the assault_rifle
					// and crossbow row just after it.
					param.MinDistance = 1.7f; param.MaxDistance = 2.1f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.assault_rifle:
				case ItemEntity.eItemType.crossbow:
					param.MinDistance = 1.7f; param.MaxDistance = 2.1f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.gas_grenade:
				case ItemEntity.eItemType.acid_bottle:
					param.MinDistance = 1.3f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.62222224f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.sword:
				    param.MinDistance = 1.5f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.6f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				}
            } else {
				// Unarmed punk_girl in e2: 1.1 to 1.3, with the 0.02 Z delta also used in unarmed
				// e1 and e3.
				param.MinDistance = 1.1f; param.MaxDistance = 1.3f; param.EnemyAnimationDelay = 0.44444445f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.02f; 
            }
            return;
        } 
        
        // In e3 the grouping changes. gas_grenade and acid_bottle join the light throwables, and
        // throwable_heavy moves to a row of its own.
        if(executionCategory == "e3" && _PlayerStringID == ePlayerStringID.punk_girl){
            if (WeaponItemInHand && WeaponItemInHandUsable) {
				switch(WeaponItemInHandEntity._ItemType){
				case ItemEntity.eItemType.throwable_light:
				case ItemEntity.eItemType.melee_1handed:
				case ItemEntity.eItemType.molotov:
				case ItemEntity.eItemType.frag_grenade:
				case ItemEntity.eItemType.gas_grenade:
				case ItemEntity.eItemType.acid_bottle:
					param.MinDistance = 1.3f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.62222224f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				// throwable_heavy in e3 has PlayerUseEnemyZY true and a negative Z delta of -0.02,
				// unlike the light throwables, which keep both off.
				case ItemEntity.eItemType.throwable_heavy:
					param.MinDistance = 1.2f; param.MaxDistance = 1.5f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = -0.02f; break;
				case ItemEntity.eItemType.melee_2handed:
					param.MinDistance = 1.6f; param.MaxDistance = 1.9f; param.EnemyAnimationDelay = 0.53333336f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.02f; break;
				case ItemEntity.eItemType.chainsaw:
					param.MinDistance = 0.9f; param.MaxDistance = 1.1f; param.EnemyAnimationDelay = 0.44444445f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.rpg:
					param.MinDistance = 0.9f; param.MaxDistance = 1.2f; param.EnemyAnimationDelay = 0.35555556f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.pistol:
				case ItemEntity.eItemType.flare_gun:
				case ItemEntity.eItemType.shock_gun:
					param.MinDistance = 0.9f; param.MaxDistance = 1.2f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.shotgun:
				case ItemEntity.eItemType.flamethrower:
					param.MinDistance = 1.4f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.assault_rifle:
				case ItemEntity.eItemType.crossbow:
					// assault_rifle and crossbow in e3 also use the -0.02 delta. melee_2handed and
					// sword use +0.02.
					param.MinDistance = 1.7f; param.MaxDistance = 1.9f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = -0.02f; break;
				case ItemEntity.eItemType.sword:
				    param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.31111112f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.02f; break;
				}
            } else {
				// Unarmed punk_girl in e3 keeps the e2 distances of 1.1 to 1.3 but uses a
				// different delay.
				param.MinDistance = 1.1f; param.MaxDistance = 1.3f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.02f; 
            }
            return;
        }

        // Wheelchaired e1 uses the same weapon groupings as punk_girl e1 but different distances
        // for several types. For example, chainsaw is 1.5 to 1.7 here against 1.1 to 1.5 there,
        // with the same 0.6 delay.
        if (executionCategory == "e1" && _PlayerStringID == ePlayerStringID.wheelchaired) {
            if (WeaponItemInHand && WeaponItemInHandUsable) {
				switch(WeaponItemInHandEntity._ItemType){
				case ItemEntity.eItemType.throwable_light:
				case ItemEntity.eItemType.throwable_heavy:
				case ItemEntity.eItemType.melee_1handed:
				case ItemEntity.eItemType.molotov:
				case ItemEntity.eItemType.frag_grenade:
					param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.31111112f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.melee_2handed:
					param.MinDistance = 1.4f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.62222224f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.chainsaw:
					param.MinDistance = 1.5f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.6f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.rpg:
					param.MinDistance = 1.5f; param.MaxDistance = 2f; param.EnemyAnimationDelay = 0.44444445f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.pistol:
				case ItemEntity.eItemType.flare_gun:
				case ItemEntity.eItemType.shock_gun:
					param.MinDistance = 1.1f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.shotgun:
				case ItemEntity.eItemType.flamethrower:
					param.MinDistance = 1.3f; param.MaxDistance = 1.5f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.assault_rifle:
				case ItemEntity.eItemType.crossbow:
					param.MinDistance = 1.7f; param.MaxDistance = 1.9f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.gas_grenade:
				case ItemEntity.eItemType.acid_bottle:
					param.MinDistance = 1.3f; param.MaxDistance = 1.5f; param.EnemyAnimationDelay = 0.62222224f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.sword:
				    param.MinDistance = 1.8f; param.MaxDistance = 2f; param.EnemyAnimationDelay = 0.31111112f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				}
            } else {
				// All three unarmed wheelchaired rows use MinDistance 1.2 and MaxDistance 1.4 and
				// differ only in delay and Z delta.
				param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.35555556f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; 
            }
            return;
        }       

        // Wheelchaired e2 puts gas_grenade and acid_bottle in the first group, so they take 1.6 to
        // 1.8 and delay 0.4. In punk_girl e2 they have a row of their own.
        if (executionCategory == "e2" && _PlayerStringID == ePlayerStringID.wheelchaired) {
            if (WeaponItemInHand && WeaponItemInHandUsable) {
				switch(WeaponItemInHandEntity._ItemType){
				case ItemEntity.eItemType.throwable_light:
				case ItemEntity.eItemType.throwable_heavy:
				case ItemEntity.eItemType.melee_1handed:
				case ItemEntity.eItemType.molotov:
				case ItemEntity.eItemType.frag_grenade:
				case ItemEntity.eItemType.gas_grenade:
				case ItemEntity.eItemType.acid_bottle:
					param.MinDistance = 1.6f; param.MaxDistance = 1.8f; param.EnemyAnimationDelay = 0.4f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.melee_2handed:
					param.MinDistance = 2f; param.MaxDistance = 2.3f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.chainsaw:
					param.MinDistance = 1.5f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.6f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.rpg:
					param.MinDistance = 1.4f; param.MaxDistance = 1.6f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.pistol:
				case ItemEntity.eItemType.flare_gun:
				case ItemEntity.eItemType.shock_gun:
					param.MinDistance = 1.4f; param.MaxDistance = 1.6f; param.EnemyAnimationDelay = 0.31111112f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.shotgun:
				case ItemEntity.eItemType.flamethrower:
					param.MinDistance = 1.7f; param.MaxDistance = 2.1f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.assault_rifle:
				case ItemEntity.eItemType.crossbow:
					param.MinDistance = 1.7f; param.MaxDistance = 2.1f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.sword:
				    param.MinDistance = 1.5f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.6f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
                }
            } else {
				// Unarmed wheelchaired in e2: same 1.2 to 1.4 distances with a longer delay and no
				// Z delta.
				param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.51111114f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; 
            }
            return;
        }      

        // Wheelchaired e3 follows the punk_girl e3 grouping, including the separate
        // throwable_heavy row with delta -0.02, but several types have their own distances.
        if (executionCategory == "e3" && _PlayerStringID == ePlayerStringID.wheelchaired) {
            if (WeaponItemInHand && WeaponItemInHandUsable) {
				switch(WeaponItemInHandEntity._ItemType){
				case ItemEntity.eItemType.throwable_light:
				case ItemEntity.eItemType.melee_1handed:
				case ItemEntity.eItemType.molotov:
				case ItemEntity.eItemType.frag_grenade:
				case ItemEntity.eItemType.gas_grenade:
				case ItemEntity.eItemType.acid_bottle:
					param.MinDistance = 1.3f; param.MaxDistance = 1.5f; param.EnemyAnimationDelay = 0.62222224f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.throwable_heavy:
					param.MinDistance = 1.2f; param.MaxDistance = 1.5f; param.EnemyAnimationDelay = 0.33333334f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = -0.02f; break;
				case ItemEntity.eItemType.melee_2handed:
					param.MinDistance = 1.6f; param.MaxDistance = 1.9f; param.EnemyAnimationDelay = 0.53333336f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.02f; break;
				case ItemEntity.eItemType.chainsaw:
					param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.44444445f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.rpg:
					param.MinDistance = 0.9f; param.MaxDistance = 1.2f; param.EnemyAnimationDelay = 0.35555556f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = false; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.pistol:
				case ItemEntity.eItemType.flare_gun:
				case ItemEntity.eItemType.shock_gun:
					param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.shotgun:
				case ItemEntity.eItemType.flamethrower:
					param.MinDistance = 1.4f; param.MaxDistance = 1.7f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.00f; break;
				case ItemEntity.eItemType.assault_rifle:
				case ItemEntity.eItemType.crossbow:
					// This row has the largest MinDistance of the wheelchaired e3 table, 1.9,
					// together with the -0.02 Z delta.
					param.MinDistance = 1.9f; param.MaxDistance = 2.1f; param.EnemyAnimationDelay = 0.42222223f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = -0.02f; break;
				case ItemEntity.eItemType.sword:
				    param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.31111112f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.02f; break;
				}
            } else {
				// Unarmed wheelchaired in e3 is the only unarmed wheelchaired row with a nonzero Z
				// delta of 0.02.
				param.MinDistance = 1.2f; param.MaxDistance = 1.4f; param.EnemyAnimationDelay = 0.46666667f; param.EnemyReverseFacing = false; param.PlayerUseEnemyZY = true; param.PlayerUseEnemyZYPlayerDeltaZ = 0.02f; 
            }
            // Any other category string, or any character other than punk_girl and wheelchaired
            // (mercenary, redneck, one_legged or invalid), matches no block. The method then ends
            // with the IDs set, but distances, delay and delta stay 0 and both flags stay false.
            return;
        }        
    }
}
