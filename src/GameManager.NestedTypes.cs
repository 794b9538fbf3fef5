/*
 * Declares the inspector-editable records and enums that GameManager uses to describe enemies,
 * items, blueprints, effects, weather, spells, rooms and missions, along with a few methods that
 * work on that data. Per-run drop counters sit on the item property records, and
 * ChangeNumDroppedInThisRun finds the record for a prefab and adjusts its counter.
 * BluePrintProperty creates one hidden ItemEntity under the active map data on first request and
 * reuses it afterwards. OnBluePrintPickedUp logs each pickup and shows a temporary UI object that
 * a delayed Invoke removes. Whether elite enemies are enabled, and how many hits in a row an enemy
 * may take, depend on the active mission, player traits and blueprint counts; the hit limit is
 * cached once calculated.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using UnityEngine.UI;
using System;
using AmplifyColor;

public partial class GameManager : MonoBehaviour
{
    public delegate void Function();

    #region parameters

    /// <summary>
    /// Nested records such as BluePrintProperty have no GameManager reference of their own and
    /// reach it through this static field, so it must be set before they call into it; it starts
    /// null.
    /// </summary>
    public static GameManager _Instance = null;
	
    /// <summary>
    /// Passed to CreateGameObject to choose where a new object is parented; the mapdata choice is
    /// used together with a MapData argument.
    /// </summary>
    public enum eParentType
    {
        nothing,
		game_manager = 100,
        mapdata = 200
    }
	
	[System.Serializable]
    public class EnemyTypeProperty
	{
        public eEnemyType Type;
		public GameObject GameObject;
		public Sprite CharacterSprite;
	}
    /// <summary>
    /// Groups separated by blank lines use distinct numeric bands, for example army types in the
    /// hundreds and elite types from 20000. Unity stores serialized enum fields by number, so
    /// changing an existing value would change what saved inspector data maps to; invalid is 0, the
    /// default for an unset field.
    /// </summary>
    public enum eEnemyType
    {
        invalid,

        army_commando = 100,
        army_flametrooper = 200,
        army_hazmat = 300,
        army_officer = 400,
        army_soldier = 500,
        army_soldier_rpg = 600,
        army_woman = 700,
        army_drone_darkfire = 720,
        army_drone_electric = 730,

        infected_businessman = 1100,
        infected_dustman = 1200,
        infected_farmer = 1300,
        infected_holidaymaker = 1400,
        infected_rocker = 1500,
        infected_security = 1600,
        infected_woman = 1700,

        infected_bulldog = 5000,
        infected_gorilla = 5100,
        infected_owl = 5200,
        infected_bat = 5210,
        infected_tiger = 5300,
        infected_vulture = 5400,
        infected_warthog = 5500,

        reinforcement = 10000,
        skeleton = 10100,

        elite_army_tracked_robot = 20000,
        elite_infected_woodcutter = 20100,
        elite_infected_bladearm = 20200,

        npc_animal_flying = 30000,
        npc_animal_ground = 30100,

        boss_walker_droid = 40000,
        boss_mutant_bison = 40100,
        boss_army_heli = 40200,
        boss_desert_warrior = 40300,
    }

    [System.Serializable]
    public class BluePrintProperty
    {
        public ItemEntity.eBluePrintCategory Category;
        public ItemEntity.eBluePrintType Type;
        public ItemEntity.eBluePrintType ConditionBluePrint;
        public BluePrintProperty.eBluePrintPhase PhaseDefault;
        public GameObject BluePrintObject;
        public GameObject ItemObject;
        public Sprite IconSprite;
        public Sprite BluePrintItemSprite;
        public bool UseGlobalNumCellsToUnlock = true;
        public int NumCellsToUnlock = 0;
        public int NumUpgrades = 0;
        public bool UseGlobalNumCellsToUpgrade = true;
        /// <summary>
        /// Sized for five entries, the same count as the upgrade_1 to upgrade_5 phases in
        /// eBluePrintPhase.
        /// </summary>
        public int[] NumCellsToUpgrade = new int[5];

        #region Item

        /// <summary>
        /// Created on the first GetItemInstance call and then reused, so each BluePrintProperty
        /// holds at most one live instance at a time.
        /// </summary>
        private ItemEntity ItemInstance = null;

        /// <summary>
        /// Builds the ItemObject prefab under the active map data and sets it up as a hidden,
        /// in-use, non-animated display item. The prefab must carry an ItemEntity component,
        /// because the result of GetComponent is used without a null check. Initialize runs before
        /// the setters so they act on an initialized entity.
        /// </summary>
        private void CreateItemInstance()
        {
            GameObject tmpGameObject = GameManager._Instance.CreateGameObject(this.ItemObject, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, GameManager._Instance.GetActiveMapData());
            this.ItemInstance = tmpGameObject.GetComponent<ItemEntity>();
            this.ItemInstance.Initialize();
            this.ItemInstance.SetItemInUse(true);
            this.ItemInstance.SetVisible(false);
            this.ItemInstance.SetShadowVisible(false);
            this.ItemInstance.SetAnimState(ItemEntity.eAnimState.nothing);

            // World position and rotation are reset first. After the object is reparented, the
            // local values are reset as well, so the item ends up at the origin of the map data
            // object wherever that object sits.
            this.ItemInstance.transform.position = Vector3.zero;
            this.ItemInstance.transform.rotation = Quaternion.identity;
            // Clears any extra rotation on the animation node, so a reused prefab does not keep a
            // tilt from its own setup.
            this.ItemInstance.ModifyAnimNodeRotation(0F, 0F, 0F);

            this.ItemInstance.UniqueSortingOrder = false;
            // Parenting to the active map data ties the item's lifetime and position to that map
            // object.
            this.ItemInstance.transform.parent = GameManager._Instance.GetActiveMapData().transform;
            // Not every item has a shadow. Unity's overloaded bool check skips a missing or
            // destroyed Shadow, and when one exists it is moved under the map data too.
            if (this.ItemInstance.Shadow)
            {
                this.ItemInstance.Shadow.transform.parent = GameManager._Instance.GetActiveMapData().transform;
            }
            this.ItemInstance.transform.localPosition = Vector3.zero;
            this.ItemInstance.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Removes the cached display item, if one exists, through the entity's own DestroyEntity.
        /// Does nothing if GetItemInstance was never called. The ItemInstance field is left as it
        /// is.
        /// </summary>
        public void DeleteItemInstance()
        {
            if (this.ItemInstance != null)
            {
                this.ItemInstance.DestroyEntity(0F);
            }
        }

        /// <summary>
        /// Lazy accessor: the first call creates the instance and later calls return the same one.
        /// It needs GameManager._Instance and an active map data to be available when the instance
        /// is first created.
        /// </summary>
        public ItemEntity GetItemInstance()
        {
            if (this.ItemInstance == null)
            {
                this.CreateItemInstance();
            }
            return this.ItemInstance;
        }

        #endregion

        #region upgrade

        /// <summary>
        /// Numbers rise in the listed order, from not_known at 0 through the unlock states to the
        /// five upgrade steps at 1010–1050, with end_enum well above all of them.
        /// </summary>
        public enum eBluePrintPhase
        {
            not_known = 0,
            condition_not_met = 50,

            dropped_in_this_run = 100,
            just_written_to_blueprint_book = 190,
            use_cells_to_unlock_still_new_sign = 195,
            use_cells_to_unlock = 200,
            unlocked = 300,

            upgrade_1 = 1010,
            upgrade_2 = 1020,
            upgrade_3 = 1030,
            upgrade_4 = 1040,
            upgrade_5 = 1050,

            end_enum = 99999,
        }

        /// <summary>
        /// Upgrades count only while the upgrade blueprint UI is enabled. For example, with
        /// NumUpgrades set to 3 and the UI disabled, callers get 0 and see the blueprint as having
        /// no upgrades.
        /// </summary>
        public int GetNumUpgrades()
        {
            if (GameManager._Instance.UpgradeBluePrintUIEnabled)
            {
                return this.NumUpgrades;
            }
            return 0;
        }

        #endregion
    }
    [System.Serializable]
    public class PendantTypeProperty
    {
        public ItemEntity.ePassiveType PendantType;
        public GameManager.eItemRarity Rarity;
        public GameObject GameObject;
        /// <summary>
        /// HideInInspector keeps the runtime counter off the inspector. It is a float, so the int
        /// deltas passed to ChangeNumDroppedInThisRun are converted when added.
        /// </summary>
        [HideInInspector]
        public float NumDroppedInThisRun = 0F;
    }
    [System.Serializable]
    public class RelicTypeProperty
    {
        public GameManager.eItemRarity Rarity;
        public GameObject GameObject;
        [HideInInspector]
        public float NumDroppedInThisRun = 0F;

        public ItemEntity.eBluePrintType BluePrintType;
        /// <summary>
        /// Defaults to 1 for relic records that don't set it in the inspector.
        /// </summary>
        public int MaxStackUp = 1;
    }
    [System.Serializable]
    public class ActiveItemTypeProperty
    {
        public GameManager.eItemRarity Rarity;
        public GameObject GameObject;
        [HideInInspector]
        public float NumDroppedInThisRun = 0F;
    }
    [System.Serializable]
    public class DefaultPlayerItemProperty
    {
        public GameManager.eItemRarity Rarity;
        public GameObject GameObject;
        [HideInInspector]
        public float NumDroppedInThisRun = 0F;
    }
    [System.Serializable]
    public class ClothTypeProperty
    {
        public GameManager.eItemRarity Rarity;
        public GameObject GameObject;
        [HideInInspector]
        public float NumDroppedInThisRun = 0F;

        public ItemEntity.eBluePrintType BluePrintType;
    }
    [System.Serializable]
    public class SpellTypeProperty
    {
        public GameManager.eItemRarity Rarity;
        public GameObject GameObject;
        [HideInInspector]
        public float NumDroppedInThisRun = 0F;

        public ItemEntity.eBluePrintType BluePrintType;
    }
    [System.Serializable]
    public class WeaponTypeProperty
    {
        public ItemEntity.eWeaponType WeaponType;
        public GameManager.eItemRarity Rarity;
        public GameObject GameObject;
        [HideInInspector]
        public float NumDroppedInThisRun = 0F;

        public ItemEntity.eBluePrintType BluePrintType;
    }
    [System.Serializable]
    public class PetTypeProperty
    {
        public PetEntity.ePetType PetType;
        public GameManager.eItemRarity Rarity;
        public GameObject GameObject;
        [HideInInspector]
        public float NumDroppedInThisRun = 0F;


    }
    /// <summary>
    /// Finds the record whose prefab is prefabObject and adds value to its NumDroppedInThisRun.
    /// Arrays are searched in a fixed order: pendant, relic, active, then guitar, wheelchair, belt,
    /// crutch, cloth, spell and weapon levels 1–5, the remaining weapons, and finally pet levels
    /// 1–5. Only the first match is changed. A prefab found in no array changes nothing. Every
    /// array reached before a match must be non-null, because its Length is read.
    /// </summary>
    public void ChangeNumDroppedInThisRun(GameObject prefabObject, int value)
    {
        // A null prefab returns at once, so it cannot match a record whose GameObject is unset.
        if (prefabObject == null)
        {
            return;
        }

        // Pendants are checked first. Matching compares object references, so it must be the exact
        // prefab asset stored in the record, not a clone of it.
        for (int i = 0; i < this._Items_pendant.Length; i++)
        {
            if (this._Items_pendant[i].GameObject == prefabObject)
            {
                // Example: a counter at 2 with value 1 becomes 3. A negative value lowers the
                // counter.
                this._Items_pendant[i].NumDroppedInThisRun = this._Items_pendant[i].NumDroppedInThisRun + value;
                // Returning here means a prefab listed in several arrays is counted only in the
                // first one in the search order.
                return;
            }
        }

        // Relics are checked only if no pendant matched.
        for (int i = 0; i < this._Items_relic.Length; i++)
        {
            if (this._Items_relic[i].GameObject == prefabObject)
            {
                this._Items_relic[i].NumDroppedInThisRun = this._Items_relic[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // Active items come next, before any levelled arrays.
        for (int i = 0; i < this._Items_active.Length; i++)
        {
            if (this._Items_active[i].GameObject == prefabObject)
            {
                this._Items_active[i].NumDroppedInThisRun = this._Items_active[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // The guitar arrays are checked level by level from 1 to 5, and the first level containing
        // the prefab wins.
        for (int i = 0; i < this._Items_guitar_level_1.Length; i++)
        {
            if (this._Items_guitar_level_1[i].GameObject == prefabObject)
            {
                this._Items_guitar_level_1[i].NumDroppedInThisRun = this._Items_guitar_level_1[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_guitar_level_2.Length; i++)
        {
            if (this._Items_guitar_level_2[i].GameObject == prefabObject)
            {
                this._Items_guitar_level_2[i].NumDroppedInThisRun = this._Items_guitar_level_2[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_guitar_level_3.Length; i++)
        {
            if (this._Items_guitar_level_3[i].GameObject == prefabObject)
            {
                this._Items_guitar_level_3[i].NumDroppedInThisRun = this._Items_guitar_level_3[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_guitar_level_4.Length; i++)
        {
            if (this._Items_guitar_level_4[i].GameObject == prefabObject)
            {
                this._Items_guitar_level_4[i].NumDroppedInThisRun = this._Items_guitar_level_4[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_guitar_level_5.Length; i++)
        {
            if (this._Items_guitar_level_5[i].GameObject == prefabObject)
            {
                this._Items_guitar_level_5[i].NumDroppedInThisRun = this._Items_guitar_level_5[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // Wheelchair levels 1–5 follow the same first-match-by-level rule.
        for (int i = 0; i < this._Items_wheelchair_level_1.Length; i++)
        {
            if (this._Items_wheelchair_level_1[i].GameObject == prefabObject)
            {
                this._Items_wheelchair_level_1[i].NumDroppedInThisRun = this._Items_wheelchair_level_1[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_wheelchair_level_2.Length; i++)
        {
            if (this._Items_wheelchair_level_2[i].GameObject == prefabObject)
            {
                this._Items_wheelchair_level_2[i].NumDroppedInThisRun = this._Items_wheelchair_level_2[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_wheelchair_level_3.Length; i++)
        {
            if (this._Items_wheelchair_level_3[i].GameObject == prefabObject)
            {
                this._Items_wheelchair_level_3[i].NumDroppedInThisRun = this._Items_wheelchair_level_3[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_wheelchair_level_4.Length; i++)
        {
            if (this._Items_wheelchair_level_4[i].GameObject == prefabObject)
            {
                this._Items_wheelchair_level_4[i].NumDroppedInThisRun = this._Items_wheelchair_level_4[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_wheelchair_level_5.Length; i++)
        {
            if (this._Items_wheelchair_level_5[i].GameObject == prefabObject)
            {
                this._Items_wheelchair_level_5[i].NumDroppedInThisRun = this._Items_wheelchair_level_5[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // Belt levels 1–5 are checked in the same way.
        for (int i = 0; i < this._Items_belt_level_1.Length; i++)
        {
            if (this._Items_belt_level_1[i].GameObject == prefabObject)
            {
                this._Items_belt_level_1[i].NumDroppedInThisRun = this._Items_belt_level_1[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_belt_level_2.Length; i++)
        {
            if (this._Items_belt_level_2[i].GameObject == prefabObject)
            {
                this._Items_belt_level_2[i].NumDroppedInThisRun = this._Items_belt_level_2[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_belt_level_3.Length; i++)
        {
            if (this._Items_belt_level_3[i].GameObject == prefabObject)
            {
                this._Items_belt_level_3[i].NumDroppedInThisRun = this._Items_belt_level_3[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_belt_level_4.Length; i++)
        {
            if (this._Items_belt_level_4[i].GameObject == prefabObject)
            {
                this._Items_belt_level_4[i].NumDroppedInThisRun = this._Items_belt_level_4[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_belt_level_5.Length; i++)
        {
            if (this._Items_belt_level_5[i].GameObject == prefabObject)
            {
                this._Items_belt_level_5[i].NumDroppedInThisRun = this._Items_belt_level_5[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // Crutch levels 1–5 are checked in the same way.
        for (int i = 0; i < this._Items_crutch_level_1.Length; i++)
        {
            if (this._Items_crutch_level_1[i].GameObject == prefabObject)
            {
                this._Items_crutch_level_1[i].NumDroppedInThisRun = this._Items_crutch_level_1[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_crutch_level_2.Length; i++)
        {
            if (this._Items_crutch_level_2[i].GameObject == prefabObject)
            {
                this._Items_crutch_level_2[i].NumDroppedInThisRun = this._Items_crutch_level_2[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_crutch_level_3.Length; i++)
        {
            if (this._Items_crutch_level_3[i].GameObject == prefabObject)
            {
                this._Items_crutch_level_3[i].NumDroppedInThisRun = this._Items_crutch_level_3[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_crutch_level_4.Length; i++)
        {
            if (this._Items_crutch_level_4[i].GameObject == prefabObject)
            {
                this._Items_crutch_level_4[i].NumDroppedInThisRun = this._Items_crutch_level_4[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_crutch_level_5.Length; i++)
        {
            if (this._Items_crutch_level_5[i].GameObject == prefabObject)
            {
                this._Items_crutch_level_5[i].NumDroppedInThisRun = this._Items_crutch_level_5[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // Cloth levels 1–5 are checked in the same way.
        for (int i = 0; i < this._Items_cloth_level_1.Length; i++)
        {
            if (this._Items_cloth_level_1[i].GameObject == prefabObject)
            {
                this._Items_cloth_level_1[i].NumDroppedInThisRun = this._Items_cloth_level_1[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_cloth_level_2.Length; i++)
        {
            if (this._Items_cloth_level_2[i].GameObject == prefabObject)
            {
                this._Items_cloth_level_2[i].NumDroppedInThisRun = this._Items_cloth_level_2[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_cloth_level_3.Length; i++)
        {
            if (this._Items_cloth_level_3[i].GameObject == prefabObject)
            {
                this._Items_cloth_level_3[i].NumDroppedInThisRun = this._Items_cloth_level_3[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_cloth_level_4.Length; i++)
        {
            if (this._Items_cloth_level_4[i].GameObject == prefabObject)
            {
                this._Items_cloth_level_4[i].NumDroppedInThisRun = this._Items_cloth_level_4[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_cloth_level_5.Length; i++)
        {
            if (this._Items_cloth_level_5[i].GameObject == prefabObject)
            {
                this._Items_cloth_level_5[i].NumDroppedInThisRun = this._Items_cloth_level_5[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // Spell levels 1–5 are checked in the same way.
        for (int i = 0; i < this._Items_spell_level_1.Length; i++)
        {
            if (this._Items_spell_level_1[i].GameObject == prefabObject)
            {
                this._Items_spell_level_1[i].NumDroppedInThisRun = this._Items_spell_level_1[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_spell_level_2.Length; i++)
        {
            if (this._Items_spell_level_2[i].GameObject == prefabObject)
            {
                this._Items_spell_level_2[i].NumDroppedInThisRun = this._Items_spell_level_2[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_spell_level_3.Length; i++)
        {
            if (this._Items_spell_level_3[i].GameObject == prefabObject)
            {
                this._Items_spell_level_3[i].NumDroppedInThisRun = this._Items_spell_level_3[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_spell_level_4.Length; i++)
        {
            if (this._Items_spell_level_4[i].GameObject == prefabObject)
            {
                this._Items_spell_level_4[i].NumDroppedInThisRun = this._Items_spell_level_4[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_spell_level_5.Length; i++)
        {
            if (this._Items_spell_level_5[i].GameObject == prefabObject)
            {
                this._Items_spell_level_5[i].NumDroppedInThisRun = this._Items_spell_level_5[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // Weapon levels 1–5 come first, then the _Items_weapon_remaining array.
        for (int i = 0; i < this._Items_weapon_level_1.Length; i++)
        {
            if (this._Items_weapon_level_1[i].GameObject == prefabObject)
            {
                this._Items_weapon_level_1[i].NumDroppedInThisRun = this._Items_weapon_level_1[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_weapon_level_2.Length; i++)
        {
            if (this._Items_weapon_level_2[i].GameObject == prefabObject)
            {
                this._Items_weapon_level_2[i].NumDroppedInThisRun = this._Items_weapon_level_2[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_weapon_level_3.Length; i++)
        {
            if (this._Items_weapon_level_3[i].GameObject == prefabObject)
            {
                this._Items_weapon_level_3[i].NumDroppedInThisRun = this._Items_weapon_level_3[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_weapon_level_4.Length; i++)
        {
            if (this._Items_weapon_level_4[i].GameObject == prefabObject)
            {
                this._Items_weapon_level_4[i].NumDroppedInThisRun = this._Items_weapon_level_4[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_weapon_level_5.Length; i++)
        {
            if (this._Items_weapon_level_5[i].GameObject == prefabObject)
            {
                this._Items_weapon_level_5[i].NumDroppedInThisRun = this._Items_weapon_level_5[i].NumDroppedInThisRun + value;
                return;
            }
        }
        // The remaining weapons are checked only after all five weapon levels failed to match.
        for (int i = 0; i < this._Items_weapon_remaining.Length; i++)
        {
            if (this._Items_weapon_remaining[i].GameObject == prefabObject)
            {
                this._Items_weapon_remaining[i].NumDroppedInThisRun = this._Items_weapon_remaining[i].NumDroppedInThisRun + value;
                return;
            }
        }

        // Pets are checked last, so a pet prefab also listed in an earlier array is counted there
        // instead.
        for (int i = 0; i < this._Items_pet_level_1.Length; i++)
        {
            if (this._Items_pet_level_1[i].GameObject == prefabObject)
            {
                this._Items_pet_level_1[i].NumDroppedInThisRun = this._Items_pet_level_1[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_pet_level_2.Length; i++)
        {
            if (this._Items_pet_level_2[i].GameObject == prefabObject)
            {
                this._Items_pet_level_2[i].NumDroppedInThisRun = this._Items_pet_level_2[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_pet_level_3.Length; i++)
        {
            if (this._Items_pet_level_3[i].GameObject == prefabObject)
            {
                this._Items_pet_level_3[i].NumDroppedInThisRun = this._Items_pet_level_3[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_pet_level_4.Length; i++)
        {
            if (this._Items_pet_level_4[i].GameObject == prefabObject)
            {
                this._Items_pet_level_4[i].NumDroppedInThisRun = this._Items_pet_level_4[i].NumDroppedInThisRun + value;
                return;
            }
        }
        for (int i = 0; i < this._Items_pet_level_5.Length; i++)
        {
            if (this._Items_pet_level_5[i].GameObject == prefabObject)
            {
                this._Items_pet_level_5[i].NumDroppedInThisRun = this._Items_pet_level_5[i].NumDroppedInThisRun + value;
                return;
            }
        }

    }
    [System.Serializable]
    public class EffectProperty
    {
        public string EffectID;
        public GameObject EffectPrefab;
        public bool ParticleSystemEffect;
        public float DurationInSec = -1F;
    }
    [System.Serializable]
    public class PlayerColorProperty
    {
        public Color Color;
        [HideInInspector]
        public bool Reserved;
    }

    /// <summary>
    /// common takes the default 0, so an unset rarity field reads as common.
    /// </summary>
    public enum eItemRarity
    {
        common,
        rare = 100,
        epic = 200,
        legendary = 300
    }
    /// <summary>
    /// Numbers are grouped by family; the three autopick kinds sit at 100–102 and the three food
    /// sizes at 200–202.
    /// </summary>
    public enum eItemsCategory
    {
        nothing,
        autopick_money = 100,
        autopick_cell = 101,
        autopick_heal = 102,
        pendant = 150,
        passive = 160,
        active = 170,
        food_small_hp = 200,
        food_medium_hp = 201,
        food_big_hp = 202,
        drink = 300,
        cloth = 400,
        spell = 420,
        weapon = 450,
        guitar = 500,
        wheelchair = 505,
    }

    [System.Serializable]
    public class WeatherProperty
    {
        public eWeatherID WeatherID;
        public bool Outside;
        public Texture2D AmplifyColorLutTexture = null;
        public string WeatherObjectName = string.Empty;
        public string SoundID = string.Empty;
    }

    [System.Serializable]
    public class SpellProperty
    {
        public eSpellID SpellID;
        public float CoolDownTimeDefault;
        public Sprite Icon;
        public GameObject SpellObjectPrefab;
        public GameObject SpellObject2Prefab;
        /// <summary>
        /// A record created in code starts with an invalid spell ID, zero cooldown and no icon or
        /// prefabs until these are assigned.
        /// </summary>
        public SpellProperty()
		{
            this.SpellID = GameManager.eSpellID.invalid;
            this.CoolDownTimeDefault = 0F;
            this.Icon = null;
            this.SpellObjectPrefab = null;
            this.SpellObject2Prefab = null;
        }

	}

    [System.Serializable]
    public class TraitProperty
    {
        public Entity.eTrait TraitID;
        public Sprite Icon;
        /// <summary>
        /// A record created in code starts with no_trait and no icon.
        /// </summary>
        public TraitProperty()
        {
            this.TraitID = Entity.eTrait.no_trait;
            this.Icon = null;
        }

    }

    [System.Serializable]
    public class BuffProperty
    {
        public DamageableEntity.eBuffType BuffID;
        public Sprite Icon;
        /// <summary>
        /// A record created in code starts with an invalid buff type and no icon.
        /// </summary>
        public BuffProperty()
        {
            this.BuffID = DamageableEntity.eBuffType.invalid;
            this.Icon = null;
        }

    }

    [System.Serializable]
    public class DOTProperty
    {
        public DamageableEntity.eDamageType DOTID;
        public Sprite Icon;
        /// <summary>
        /// A record created in code defaults to the normal damage type and no icon.
        /// </summary>
        public DOTProperty()
        {
            this.DOTID = DamageableEntity.eDamageType.normal;
            this.Icon = null;
        }

    }

    /// <summary>
    /// not_defined is 0, the value an unset field takes.
    /// </summary>
    public enum eBiomeType
    {
        not_defined,
        forest = 50,
        city = 100,
        mountain = 110,
        shelter = 120,
        mine = 150,
        laboratory = 200,
        desert = 250,
        hideout = 300
    }

    /// <summary>
    /// Numbers fall into bands: camp rooms below 100, dungeon rooms from 200 to 390, and
    /// aboveground rooms from 2100.
    /// </summary>
    public enum eRoomType
    {
        no_room,
        camp_main = 10,
        camp_main_shop = 12,
        camp_middle_mission = 15,
        camp_after_mission = 20,
        camp_before_mission = 30,

        dungeon_start = 200,
        dungeon = 210,
        dungeon_shop = 220,
        dungeon_treasure_room = 230,
        dungeon_mine_to_laboratory = 240,
        dungeon_city_shelter_to_mine = 250,
        dungeon_end = 390,

        aboveground = 2100,
        aboveground_interesting = 2101,
        aboveground_shop = 2110,
        aboveground_pvp = 2111,
        aboveground_boss = 2120,
        aboveground_from_dungeon = 2130,

        aboveground_forest_to_city = 2200,
        aboveground_camp_to_biome = 2201,
        aboveground_tutorial = 2210,
        aboveground_work_in_progress = 2220
    }

    /// <summary>
    /// Plain directions come first, followed by the special entrances and exits for dungeons,
    /// shops, pvp and bosses.
    /// </summary>
    public enum eDoorType
    {
        not_defined,
        left = 10,
        right = 20,
        north = 30,
        south = 50,
        aboveground_dungeon_entrance = 70,
        dungeon_exit_to_aboveground = 75,
        aboveground_dungeon_exit = 80,
        aboveground_shop_entrance = 90,
        aboveground_pvp_entrance = 100,
        boss_enter = 200,
        boss_exit = 210
    }

	[System.Serializable]
    public class RoomProperty
    {
        public string RoomID;
        public string SceneID;

        public eBiomeType Biome;
        public eRoomType Room;
        public eDoorType[] Doors;
        public bool EnterFirstDoorOnly;

        /// <summary>
        /// Range only limits the inspector field to 1–5; values assigned from code are not clamped.
        /// </summary>
        [Range(1, 5)]
        public int Size = 1;

    }

    [System.Serializable]
    public class EnemyInSpawnPointProperty
    {
        public eEnemyType Type;
        public ItemEntity.eWeaponType WeaponType = ItemEntity.eWeaponType.unarmed;
    }
    [System.Serializable]
    public class EnemiesInOneSpawnPoint
    {
        public EnemyInSpawnPointProperty[] OneSpawnPoint;
        [HideInInspector]
        public bool Reserved;
    }

    [System.Serializable]
    public class EnemyPack
    {
        public bool SpawnPointsRandom;
        public EnemiesInOneSpawnPoint[] SpawnPoints;
    }

    [System.Serializable]
    public class MissionRoomTemplate
    {
        public eBiomeType Biome;
        public eRoomType Room;

        public EnemyPack[] EnemyPacksInRoom;

        public eRoomType NextRoom2nd;
        public EnemyPack[] EnemyPacksInNextRoom2nd;

    }

    public enum eMissionType
    {
        invalid,
        mission_1 = 50,
        mission_2 = 100,
        mission_3 = 150,
        mission_4 = 200,
        mission_5 = 250,
        mission_6 = 300,
        mission_7 = 350,
        mission_max_enum = 9999
    }

    [System.Serializable]
    public class MissionTemplate
    {
        public eMissionType MissionType;
        public string MissionID;
        public eBiomeType MissionOutsideBiome;
        public eWeatherID[] OutsideWeathers;
        public eWeatherID[] InsideWeathers;
        public MissionRoomTemplate[] RoomTemplates;

    }

    [System.Serializable]
    public class MissionBiomeVariationTemplate
    {
        public eBiomeType[] BiomeTypes;
    }

    [System.Serializable]
    public class MissionRoom
    {
        public int PreviousMissionRoom_MissionRoomIdx = -1;
        public UnityEngine.SceneManagement.Scene SceneInstance;
        public UnityEngine.GameObject DynamicRootObject;
        public UnityEngine.GameObject StaticRootObject;
        public UnityEngine.GameObject WeatherRootObject;
        public MapData MapData;
        public Vector3 SceneDeltaVector = Vector3.zero;
        public int Room_RoomCatalogueIdx = -1;

        public DoorEntity DoorEnter;
        public int DoorEnter_RoomCatalogueDoorIdx = -1;
        public int NextRoom1st_MissionRoomIdx = -1;
        public int NextRoom1st_RoomCatalogueIdx = -1;

        public DoorEntity DoorExit1st;
        public int DoorExit1st_RoomCatalogueDoorIdx = -1;
        public int NextRoom2nd_MissionRoomIdx = -1;
        public int NextRoom2nd_RoomCatalogueIdx = -1;

        public DoorEntity DoorExit2nd;
        public int DoorExit2nd_RoomCatalogueDoorIdx = -1;

        /// <summary>
        /// Starts false; kept next to the EnemyPack assigned to this room.
        /// </summary>
        public bool EnemiesCreated = false;
        public EnemyPack EnemyPack;
    }

    [System.Serializable]
    public class SinceMissionStart_BluePrintsParameters
    {
        public ItemEntity.eBluePrintCategory Category;
        public ItemEntity.eBluePrintType Type;
    }

    /// <summary>
    /// Logs the pickup, then shows a new "blueprint acquired" UI object that replaces any one still
    /// on screen. Each call adds an entry, so picking up the same blueprint twice gives two
    /// entries.
    /// </summary>
    public void OnBluePrintPickedUp(ItemEntity.eBluePrintCategory bluePrintCategory, ItemEntity.eBluePrintType bluePrintType)
    {
        GameManager.SinceMissionStart_BluePrintsParameters tmpBluePrintParemeter = new GameManager.SinceMissionStart_BluePrintsParameters();
        tmpBluePrintParemeter.Category = bluePrintCategory;
        tmpBluePrintParemeter.Type = bluePrintType;
        this.SinceMissionStart_BluePrintsCollected.Add(tmpBluePrintParemeter);

        // If a popup is still showing, its pending timed destroy is cancelled first, so an old
        // timer cannot remove the new popup early. Example: pickups at 0 s and 5 s keep one popup
        // until 13 s instead of removing it at 8 s.
        if (this.BluePrintAcquiredUI != null)
        {
            base.CancelInvoke("DestroyBluePrintAcquiredUI");
            GameObject.Destroy(this.BluePrintAcquiredUI);
        }
        // The popup is placed at the manager's position, tilted on X by Constants.AnimRotationX,
        // and parented under the active map data.
        this.BluePrintAcquiredUI = this.CreateGameObject
        (
            this.BluePrintAcquiredUIPrefab,
            this.transform.position,
            Quaternion.Euler(Constants.AnimRotationX, 0.0f, 0.0f),
            GameManager.eParentType.mapdata,
            this.ActiveMapData
        );
        // Invoke finds the method by its name string, so renaming DestroyBluePrintAcquiredUI
        // without updating this string and the CancelInvoke string would break the timed cleanup.
        base.Invoke("DestroyBluePrintAcquiredUI", 8.0f);
    }
    /// <summary>
    /// Timed cleanup for the popup. Clearing the field means the next pickup will not try to cancel
    /// a timer or destroy an object that is already gone.
    /// </summary>
    void DestroyBluePrintAcquiredUI()
    {
        GameObject.Destroy(this.BluePrintAcquiredUI);
        this.BluePrintAcquiredUI = null;
    }




    #endregion

    #region HitInRowForEnemies
    /// <summary>
    /// In mission_1, elite enemies are enabled only if at least one player in the active map data
    /// has traits enabled, so an empty player list gives false. Every other mission type returns
    /// true.
    /// </summary>
    public bool IsEliteEnemyCreationEnabled()
    {
        if (this.ActiveMissionType == GameManager.eMissionType.mission_1)
        {
            foreach (PlayerEntity player in this.ActiveMapData._Players)
            {
                if (player.IsTraitsEnabled())
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// A stored value of 0 means "not yet calculated". The calculation always yields 2, 3 or 4, so
    /// it runs once and the result stays cached until something sets the field back to 0. Later
    /// changes to the mission or the players are not picked up before that.
    /// </summary>
    public int GetHitNumInRowMaxEnemy()
    {
        if(this.HitNumInRowMaxEnemy == 0)
        {
            this.CalculateHitNumInRowMaxEnemy();
        }
        return this.HitNumInRowMaxEnemy;
    }
    /// <summary>
    /// Other missions get 2. mission_1 starts at 4, drops to 3 if any player has traits enabled,
    /// and drops to 2 if any player's found blueprint count exceeds
    /// Constants.NumFoundBluePrintsMiddle. mission_2 starts at 3 and drops to 2 on the same
    /// blueprint test. Example: mission_1, no traits, and one player above the blueprint threshold
    /// gives 2.
    /// </summary>
    private void CalculateHitNumInRowMaxEnemy()
    {
        this.HitNumInRowMaxEnemy = 2;

        switch (this.ActiveMissionType)
        {
            case GameManager.eMissionType.mission_1:
                this.HitNumInRowMaxEnemy = 4;

                foreach (PlayerEntity player in this.ActiveMapData._Players)
                {
                    if (player.IsTraitsEnabled())
                    {
                        this.HitNumInRowMaxEnemy = 3;
                        // This break leaves only the foreach, so the blueprint check below still
                        // runs and can lower the value to 2.
                        break;
                    }
                }

                //Player BluePrint Requirements
                foreach (PlayerEntity player in this.ActiveMapData._Players)
                {
                    // Players with no progress record are skipped and cannot lower the limit.
                    PlayerProgress playerProgress = this.GetPlayerProgress(player._PlayerId);
                    if (playerProgress != null)
                    {
                        // The comparison is strictly greater, so a player exactly at the threshold
                        // keeps the higher limit.
                        if (playerProgress.GetNumFoundBluePrints() > Constants.NumFoundBluePrintsMiddle)
                        {
                            this.HitNumInRowMaxEnemy = 2;
                            break;
                        }
                    }
                }
                break;
            case GameManager.eMissionType.mission_2:
                this.HitNumInRowMaxEnemy = 3;
                //Player BluePrint Requirements
                foreach (PlayerEntity activePlayer in this.ActiveMapData._Players)
                {
                    PlayerProgress activePlayerProgress = this.GetPlayerProgress(activePlayer._PlayerId);
                    if (activePlayerProgress != null)
                    {
                        if (activePlayerProgress.GetNumFoundBluePrints() > Constants.NumFoundBluePrintsMiddle)
                        {
                            this.HitNumInRowMaxEnemy = 2;
                            break;
                        }
                    }
                }
                break;
        }
    }
    #endregion
}
