/*
 * Gives a game entity hit points, a footprint on the map, timed buffs and damage-over-time (DOT)
 * effects, and advances those effects every frame. Awake finds the head node and the renderers
 * under the "_pelvis" child and creates the buff and DOT lists. Initialize then registers a
 * blocking polygon with MapData and fills HP, and OnDestroy unregisters the entity. Update walks
 * Buffs and DOTs backward: it fires each entry's periodic action when its period has passed and
 * removes entries whose full duration is over. StartBuff and StopBuff count entries of the same
 * type so that looping effects start with the first entry and stop with the last. The virtual
 * hooks here return neutral values until a subclass overrides them.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class DamageableEntity : Entity
{
	/// <summary>
	/// Knock outcomes, with invalid and max placed before and after the real values blocked,
	/// knocked and stun.
	/// </summary>
	public enum eKnockType
	{
		invalid,
		blocked,
		knocked,
		stun,

		max
	};

	[HideInInspector]
	public eDamageAnimType _ItemType;
	private bool Damageable = true;
    private bool MidAir = false;

	/// <summary>
	/// Base maximum HP from the inspector; the effective maximum is GetModifiedPrimaryStatistic(hp,
	/// _MaxHP), which scales it by player count and mission.
	/// </summary>
	[Space(10)]
	public float _MaxHP = 0.0f;
	[HideInInspector]
	public float _CurrentHP = 0.0f;

	[HideInInspector]
	public int _XPLevel = 1;
	[HideInInspector]
	public int _XPNumKilledEnemies = 0;

	public MapData.eBlockMapCategory BlockMapCategory = MapData.eBlockMapCategory.invalid;

	[Space(10)]
	public float _Height = 1.0f;
	/// <summary>
	/// Width and depth size the fallback rectangle in SetDynamicPolygonBlockMaps when there is no
	/// PolygonCollider2D.
	/// </summary>
	public float _Width = 0.2f;
	public float _Depth = 0.2f;

	protected float _MaxHP_Original = 0.0f;

	[Space(10)]
	protected float _UnarmedBaseDamage = 5f;
	protected float _UnarmedBaseDamage_Original = 0f;
	protected float _CriticalDamagePercent = 5f;
	protected float _CriticalDamagePercent_Original = 0f;
	protected float _SpellRechargeSpeed = 100f;
	protected float _SpellRechargeSpeed_Original = 0f;
	protected float _Luck = 100f;
	protected float _Luck_Original = 0f;

    private GameObject _ChestNode = null;
    protected GameObject _HeadNode = null;

    [HideInInspector]
	public int AutoComboAttack = 0;

	[HideInInspector]
	public DamageableEntity EnemyWillBeDamaged = null;

	/// <summary>
	/// Update, StartBuff and ExtendBuffFullTime read an entry into a local, change it and write it
	/// back by index, so the list holds the updated copy.
	/// </summary>
	protected List<BuffProperty> Buffs = null;
	protected bool Buff_NeedEnraged = false;
	protected float Buff_NeedEnragedTime = float.PositiveInfinity;
	protected bool Buff_NeedDance = false;

	private List<DOTProperty> DOTs = null;
	protected float DOT_NeedCoughTime = float.PositiveInfinity;

	protected List<SpriteRenderer> BuffDOTIcons = null;

	/// <summary>
	/// Shared scratch parameters; Update clears them before each fill so that no field from an
	/// earlier buff tick is carried into the next area-damage call.
	/// </summary>
	protected DoDamageParameters _DoDamageParameters;
	protected ThrowParameters _ThrowParameters;

	protected Color DOT_color;
	protected float DOT_color_RMin = 0;
	protected float DOT_color_RMax = 0;
	protected float DOT_color_GMin = 0;
	protected float DOT_color_GMax = 0;
	protected float DOT_color_BMin = 0;
	protected float DOT_color_BMax = 0;
	protected float DOT_color_Range = 0;
	protected bool DOT_NeedCough = false;

	[HideInInspector]
	protected List<Renderer> _RendersToColoring = null;
	private float _ColoringTime = 1f;
	private Color _ColoringFromColor;
	private Color _ColoringToColor;
	private Color _ColoringCurrentChannels;
	private Color _ColoringCurrentColor;
	protected Color _ColoringBase;

	protected bool CalculateNearestXFromWidth = false;

	[HideInInspector]
	private bool Unstoppable = false;

	protected Vector3 _CurrentMovementDirection;
	protected float _CurrentMoveSpeed = 0f;
	/// <summary>
	/// Scales buff and DOT periods but not their full durations: with Multiplier 2, a 0.4 s DOT
	/// period ticks every 0.8 s, while the DOT still ends after DOTFullSec.
	/// </summary>
	protected float Multiplier = 1f;

	[HideInInspector]
	public float HitRollingObjectDamageEnabledTime = 0;

	[Space(10)]
	public bool HasBlood = true;

    [HideInInspector]
    public bool GroundUnit = true;
    protected bool FoundGoodMovePosition = false;

    [HideInInspector]
    public bool DamagedInThisRoom = false;
    [HideInInspector]
    public bool AlmostFatalDamageInThisRoom = false;
    [HideInInspector]
    public bool NeedExtraRewardWhenDie = false;

    protected float HitPlayerDamageEnabledTime = 0f;

    [HideInInspector]
    public bool DoHPZeroThingsCallEnabled = true;

    protected override void Awake()
	{
        base.Awake();

        _Height /= Constants.AnimRotationXCos;
        UseGravity(true);

        if (_AnimNode != null)
		{
			// Only direct children of the animation node are checked for "_pelvis"; the first
			// match is scanned and the loop then breaks, so _RendersToColoring stays null when
			// there is no such child.
			Transform[] TopLevelTransforms = Utils.GetTopLevelChildren(_AnimNode.transform);
			foreach (Transform Tr in TopLevelTransforms)
			{
				if (Tr.gameObject.name == "_pelvis")
				{
					_RendersToColoring = new List<Renderer>();

					// The search includes inactive objects; when several objects are named "_head"
					// or "_chest", the last one visited wins because the loop never breaks.
					Transform[] Trans = Tr.gameObject.GetComponentsInChildren<Transform>(true);

					foreach (Transform OneTr in Trans)
					{
                        if (OneTr.gameObject.name == "_head")
                        {
                            _HeadNode = OneTr.gameObject;
                        }
                        if (OneTr.gameObject.name == "_chest")
                        {
                            _ChestNode = OneTr.gameObject;
                        }

                        // Every renderer under the pelvis is collected for tinting except those on
                        // objects whose name contains "_skeleton".
                        if (OneTr.gameObject.name.Contains("_skeleton") == false)
						{
							Renderer Renderer = OneTr.gameObject.GetComponent<Renderer>();
							if (Renderer != null)
							{
								_RendersToColoring.Add(Renderer);
							}
						}
					}

					break;
				}
			}
		}

        // Fallback search over the whole hierarchy, inactive objects included, that stops at the
        // first "_head".
        if (_HeadNode == null)
        {
            Transform[] Trans = GetComponentsInChildren<Transform>(true);
            foreach (Transform OneTr in Trans)
            {
                if (OneTr.gameObject.name == "_head")
                {
                    _HeadNode = OneTr.gameObject;
                    break;
                }
            }
        }

        _ColoringBase = Color.white;
        _ColoringCurrentColor = _ColoringBase;

        Buffs = new List<BuffProperty>();
        DOTs = new List<DOTProperty>();

        _DoDamageParameters.Clear();
        _ThrowParameters.Clear();
    }

    /// <summary>
    /// Returns at once when _Initialized is already set, so repeat calls do not register a second
    /// block map or refill HP.
    /// </summary>
    public override void Initialize()
	{
		if (_Initialized)
			return;

        base.Initialize();

        if (BlockMapCategory != MapData.eBlockMapCategory.invalid)
        {
            SetDynamicPolygonBlockMaps();
        }

		// HP starts at the raw _MaxHP, not at the modified maximum that Update and
		// GetCurrentHPInPercent divide by.
		_CurrentHP = _MaxHP;

		SetSortingOrder(transform.position.z);
    }

    /// <summary>
    /// Registers this entity's footprint with MapData, using the first path of a PolygonCollider2D
    /// when one exists and a centred rectangle otherwise.
    /// </summary>
    protected void SetDynamicPolygonBlockMaps()
    {
        PolygonCollider2D Collider = GetComponent<PolygonCollider2D>();
        if (Collider != null)
        {
            Vector2[] ColliderPath = Collider.GetPath(0);

            for (int Cnt = 0; Cnt < ColliderPath.Length; ++Cnt)
            {
                // The collider offset is added so that the points are relative to the transform
                // rather than to the collider's own origin.
                ColliderPath[Cnt] += Collider.offset;
            }
            MapData.AddDynamicPolygonBlockMap(this, BlockMapCategory, ColliderPath);
        }
        else
        {
            // Both sides are at least 0.25, and depth is also capped at 1.8 times the interaction
            // distance; with the defaults 0.2 and 0.2, each side becomes 0.25, so the corners sit
            // at ±0.125.
            float RoundedEntityWidth = Mathf.Max(0.25f, _Width);
            float RoundedEntityDepth = Mathf.Max(0.25f, Mathf.Min(1.8f * Constants._EntityInteractionDistanceZ, _Depth));

            Vector2[] DynamicPolygonBlockMap_Path = new Vector2[4];

            // Corners run top-left, top-right, bottom-right, bottom-left, all centred on the
            // entity.
            DynamicPolygonBlockMap_Path[0].x = -0.5f * RoundedEntityWidth;
            DynamicPolygonBlockMap_Path[0].y = 0.5f * RoundedEntityDepth;
            DynamicPolygonBlockMap_Path[1].x = 0.5f * RoundedEntityWidth;
            DynamicPolygonBlockMap_Path[1].y = 0.5f * RoundedEntityDepth;
            DynamicPolygonBlockMap_Path[2].x = 0.5f * RoundedEntityWidth;
            DynamicPolygonBlockMap_Path[2].y = -0.5f * RoundedEntityDepth;
            DynamicPolygonBlockMap_Path[3].x = -0.5f * RoundedEntityWidth;
            DynamicPolygonBlockMap_Path[3].y = -0.5f * RoundedEntityDepth;

            MapData.AddDynamicPolygonBlockMap(this, BlockMapCategory, DynamicPolygonBlockMap_Path);
        }
    }

    protected override void OnDestroy()
	{
        base.OnDestroy();

        // Unity's bool check on the MapData object skips unregistering when it is missing or
        // already destroyed.
        if (MapData)
        {
            MapData.RemoveDynamicPolygonBlockMap(this);
            MapData.RemoveDamageableEntity(this);
        }
	}

	protected override void Update()
	{
		// Nothing advances while the game is paused with a time scale of zero.
		if (Time.timeScale == 0f)
			return;

        base.Update();

		// HP before any DOT ticks this frame, passed to DoHPZeroThings as the pre-damage value.
		float prevHP = _CurrentHP;

		bool Changed = false;
		bool PlayDamageDotSound = false;

		// Iterates backward because StopBuff removes at the current index; going backward keeps
		// the indices still to be visited valid.
		for (int i = Buffs.Count - 1; i >= 0; --i)
		{
			BuffProperty Buff = Buffs[i];

			// A period of zero disables periodic actions. Example: StartTimePeriod 10, period 1,
			// Multiplier 1 fires on the first frame after 11, and the timer restarts at that
			// frame's time, so missed ticks are never made up.
			if (Buff.BuffPeriodSec > 0f && Buff.StartTimePeriod + Buff.BuffPeriodSec * Multiplier < Time.time)
			{
				switch (Buff.BuffType)
				{
				case eBuffType.electric_aura:
					// 5 instant electricity damage plus a 1-damage DOT every 0.4 s for 3 s to
					// targets within 2.5 units; the effect and sound play only when DoAreaDamage
					// returns true.
					_DoDamageParameters.Clear();
					_DoDamageParameters.itemType = ItemEntity.eItemType.spell_item;
					_DoDamageParameters.damageAnimType = eDamageAnimType.hit;
					_DoDamageParameters.entityWhoAttack = this;
					_DoDamageParameters.damage1.DamageType = eDamageType.electricity;
					_DoDamageParameters.damage1.Damage = 5f;
					_DoDamageParameters.damage2.DamageType = eDamageType.electricity;
					_DoDamageParameters.damage2.Damage = 1f;
					_DoDamageParameters.damage2.DOT = true;
					_DoDamageParameters.damage2.DOTFullSec = 3f;
					_DoDamageParameters.damage2.DOTPeriodSec = 0.4f;
					if (GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, 2.5f))
					{
						PlayEffect("buff_electric_aura_attack", GetFacingRight(), true);
						SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "electricity", true, true, false);
					}
					break;
				case eBuffType.barbed_wire:
					_DoDamageParameters.Clear();
					_DoDamageParameters.itemType = ItemEntity.eItemType.spell_item;
					_DoDamageParameters.damageAnimType = eDamageAnimType.hit;
					_DoDamageParameters.entityWhoAttack = this;
					_DoDamageParameters.damage1.DamageType = eDamageType.bleed;
					_DoDamageParameters.damage1.Damage = 8f;
					_DoDamageParameters.damage2.DamageType = eDamageType.bleed;
					_DoDamageParameters.damage2.Damage = 1f;
					_DoDamageParameters.damage2.DOT = true;
					_DoDamageParameters.damage2.DOTFullSec = 3f;
					_DoDamageParameters.damage2.DOTPeriodSec = 0.5f;
					if (GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, 1.5f))
					{
						PlayEffect("buff_barbed_wire_attack", GetFacingRight(), true);
					}
					break;
				case eBuffType.slow_healing_large:
					{
						// A fraction of the modified maximum HP is spread across the buff's ticks.
						// Example: max 100, small buff 0.3 gives 30; a 2 s period of a 10 s buff
						// gives 6 per tick, or 3 with chem_resistant; the result is truncated with
						// a minimum of 1.
						float Value = GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP);

						float HealAmount = 0.8f * Value;
						if (GetTrait(eTrait.chem_resistant) == true)
							HealAmount *= 0.5f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper) == true)
							HealAmount *= 1.1f;

						HealAmount *= (Buff.BuffPeriodSec / Buff.BuffFullSec);

						Heal(Mathf.Max(1, (int)HealAmount));
					}
					break;
				case eBuffType.slow_healing_medium:
					{
						float Value = GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP);

						float HealAmount = 0.5f * Value;
						if (GetTrait(eTrait.chem_resistant) == true)
							HealAmount *= 0.5f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper) == true)
							HealAmount *= 1.1f;

						HealAmount *= (Buff.BuffPeriodSec / Buff.BuffFullSec);

						Heal(Mathf.Max(1, (int)HealAmount));
					}
					break;
				case eBuffType.slow_healing_small:
					{
						float Value = GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP);

						float HealAmount = 0.3f * Value;
						if (GetTrait(eTrait.chem_resistant) == true)
							HealAmount *= 0.5f;
						if (IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_innkeeper) == true)
							HealAmount *= 1.1f;

						HealAmount *= (Buff.BuffPeriodSec / Buff.BuffFullSec);

						Heal(Mathf.Max(1, (int)HealAmount));
					}
					break;
				case eBuffType.drunk:
					if (this is PlayerEntity)
					{
						(this as PlayerEntity).PlayDrunkEffectAndSfx();
					}
					break;
				case eBuffType.uglyface:
					// 70 explosion damage within 2.5 units. The effect, camera shake and sound
					// play whether or not anything was hit; Random.Range(1, 3) on ints picks sound
					// 1 or 2.
					_DoDamageParameters.Clear();
					_DoDamageParameters.itemType = ItemEntity.eItemType.drink;
					_DoDamageParameters.damageAnimType = eDamageAnimType.hit;
					_DoDamageParameters.entityWhoAttack = this;
					_DoDamageParameters.damage1.DamageType = eDamageType.explosion;
					_DoDamageParameters.damage1.Damage = 70f;
					if (GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, 2.5f) == true)
					{
					}
					PlayEffect("uglyface", GetFacingRight(), true);
					GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "explosion", Vector3.zero);
					SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "explosion_" + Random.Range(1, 3), true, true, false);
					break;
				case eBuffType.shithead:
					if (this is CharacterEntity)
					{
						(this as CharacterEntity).DoPooSmall();
					}
					break;
				}

				// Restarts the period timer and writes the changed copy back into the list.
				Buff.StartTimePeriod = Time.time;
				Buffs[i] = Buff;
			}

			// Expiry is checked after the periodic block, so a final tick that falls in the same
			// frame as the end still runs before the buff is removed.
			if (Buff.StartTimeFull + Buff.BuffFullSec < Time.time)
			{
				StopBuff(i);
			}
		}

		// Index of one DOT per visual type; because the loop runs backward, this is the
		// highest-index entry of that type, so stacked DOTs of one type play their visuals only
		// once per tick.
		int RenderingNodeIdx_Bleed = -1;
		int RenderingNodeIdx_Ice = -1;
		int RenderingNodeIdx_Acid = -1;
		int RenderingNodeIdx_Poison = -1;
		int RenderingNodeIdx_Electricity = -1;

		for (int i = DOTs.Count - 1; i >= 0; --i)
		{
			DOTProperty DOT = DOTs[i];

			switch (DOT.damageProperty.DamageType)
			{
			case eDamageType.bleed:
				if (RenderingNodeIdx_Bleed == -1)
					RenderingNodeIdx_Bleed = i;
				break;
			case eDamageType.ice:
				if (RenderingNodeIdx_Ice == -1)
					RenderingNodeIdx_Ice = i;
				break;
			case eDamageType.acid:
				if (RenderingNodeIdx_Acid == -1)
					RenderingNodeIdx_Acid = i;
				break;
			case eDamageType.poison:
				if (RenderingNodeIdx_Poison == -1)
					RenderingNodeIdx_Poison = i;
				break;
			case eDamageType.electricity:
				if (RenderingNodeIdx_Electricity == -1)
					RenderingNodeIdx_Electricity = i;
				break;
			}

			// Same timing as buffs. When the attacker check fails, the timer still restarts, so
			// that tick is skipped rather than delayed.
			if (DOT.damageProperty.DOTPeriodSec > 0f && DOT.startTimePeriod + DOT.damageProperty.DOTPeriodSec * Multiplier < Time.time)
			{
				if (IsDamageable(DOT.entityWhoAttack) == true)
				{
					switch (DOT.damageProperty.DamageType)
					{
					// Oil and water DOTs never deal damage; every other type deals damage only
					// while HP is above zero.
					case eDamageType.oil:
					case eDamageType.water:
						break;
					default:
						if (_CurrentHP > 0f)
						{
							DoOneDamage(false, DOT.damageProperty, DOT.successfulBlock, DOT.entityWhoAttack, ItemEntity.eItemType.invalid);
							Changed = true;
							PlayDamageDotSound = true;
						}
						break;
					}

					switch (DOT.damageProperty.DamageType)
					{
					case eDamageType.bleed:
						if (RenderingNodeIdx_Bleed == i)
						{
							PlayEffect("dot_back_bleed", GetFacingRight(), true);
							PlayEffect("dot_fore_bleed", GetFacingRight(), true);
							ColoringImmediately(Constants.Color_dot_bleed, false);
							// Cancelling before invoking restarts the 0.1 s clear timer instead of
							// stacking several ColoringClear calls.
							CancelInvoke("ColoringClear");
							base.Invoke("ColoringClear", 0.1f);
						}
						break;
					case eDamageType.fire:
						break;
					case eDamageType.dark_fire:
						break;
					case eDamageType.oil:
						break;
					case eDamageType.water:
						break;
					case eDamageType.ice:
						if (RenderingNodeIdx_Ice == i)
						{
							ColoringImmediately(Constants.Color_dot_bleed, false);
							CancelInvoke("ColoringClear");
							base.Invoke("ColoringClear", 0.1f);
						}
						break;
					case eDamageType.acid:
						if (RenderingNodeIdx_Acid == i)
						{
							PlayEffect("dot_back_acidspread", GetFacingRight(), true);
							PlayEffect("dot_fore_acidspread", GetFacingRight(), true);
						}
						break;
					case eDamageType.poison:
						if (RenderingNodeIdx_Poison == i)
						{
							PlayEffect("dot_back_poisonspread", GetFacingRight(), true);
							PlayEffect("dot_fore_poisonspread", GetFacingRight(), true);
						}
						break;
					case eDamageType.smoke:
						break;
					case eDamageType.electricity:
						break;
					}

					// Runs for each DOT that ticks while HP is at or below zero, so DoHPZeroThings
					// can be called more than once in a frame even though no further damage is
					// applied.
					if (_CurrentHP <= 0)
					{
						DoHPZeroThings(eDamageAnimType.alone, DOT.damageProperty.DamageType, ItemEntity.eItemType.unarmed, DOT.entityWhoAttack, prevHP);
					}
				}

				DOT.startTimePeriod = Time.time;
				DOTs[i] = DOT;
			}

			if (DOT.startTimeFull + DOT.damageProperty.DOTFullSec < Time.time)
			{
				StopDOT(i);
			}
		}

		// The HP bar is refreshed once per frame after all ticks; for example, 45 HP of a modified
		// 150 sends 30.
		if (Changed)
			SetHPBar(100f * _CurrentHP / GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP));

		if (PlayDamageDotSound == true)
			SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "damage_dot_" + Random.Range(1, 4), true, true, false);
	}

	public virtual float GetModifiedLuck()
	{
		return GetModifiedPrimaryStatistic(ePrimaryStatistic.luck, _Luck);
	}

	/// <summary>
	/// Only hp and unarmed_damage are changed; the other statistics return unchanged. For hp, base
	/// 100 with 2 players in mission 3 gives 100 × EnemyHPMultiplierWhen2Players ×
	/// MissionTypeMultiplier_HP². A player count outside 1 to 4 keeps a multiplier of 1.
	/// </summary>
	public virtual float GetModifiedPrimaryStatistic(ePrimaryStatistic id, float value)
	{
		switch (id)
		{
		case ePrimaryStatistic.hp:
			{
				float HPMultiplier = 1.0f;
				switch (GameManager._Instance.GetActiveMapData()._Players.Count)
				{
				case 1:
					HPMultiplier = 1.0f;
					break;
				case 2:
					HPMultiplier = Constants.EnemyHPMultiplierWhen2Players;
					break;
				case 3:
					HPMultiplier = Constants.EnemyHPMultiplierWhen3Players;
					break;
				case 4:
					HPMultiplier = Constants.EnemyHPMultiplierWhen4Players;
					break;
				}

				value = HPMultiplier * value * Mathf.Pow(Constants.MissionTypeMultiplier_HP, GameManager._Instance.GetActiveMissionNum() - 1);


				// Easing for plain enemies in mission 1 once the enemy hit streak reaches 3: rooms
				// 2 to 6 scale the value by 0.5 to 0.9, so base 100 in room 4 becomes 70, and
				// other rooms are unchanged.
				if (GameManager._Instance.GetActiveMissionNum() == 1 &&
					GameManager._Instance.GetHitNumInRowMaxEnemy() >= 3 &&
					this is EnemyEntity && !(this is EliteEntity) && !(this is BossEntity))
				{
					switch (GameManager._Instance.GetMissionRoomNumByMapData(MapData))
					{
					case 0:
						break;
					case 1:
						break;
					case 2:
						value = 0.5f * value;
						break;
					case 3:
						value = 0.6f * value;
						break;
					case 4:
						value = 0.7f * value;
						break;
					case 5:
						value = 0.8f * value;
						break;
					case 6:
						value = 0.9f * value;
						break;
					}
				}

			}
			break;
		case ePrimaryStatistic.unarmed_damage:
			// The mission scaling has exponent zero in mission 1, so only the room easing below
			// applies there.
			value *= Mathf.Pow(Constants.MissionTypeMultiplier_UnarmedBaseDamage, GameManager._Instance.GetActiveMissionNum() - 1);

			if (GameManager._Instance.GetActiveMissionNum() == 1 &&
				GameManager._Instance.GetHitNumInRowMaxEnemy() >= 3 &&
				this is EnemyEntity && !(this is EliteEntity) && !(this is BossEntity))
			{
				switch (GameManager._Instance.GetMissionRoomNumByMapData(MapData))
				{
				case 0:
					break;
				case 1:
					break;
				case 2:
					value = 0.5f * value;
					break;
				case 3:
					value = 0.6f * value;
					break;
				case 4:
					value = 0.7f * value;
					break;
				case 5:
					value = 0.8f * value;
					break;
				case 6:
					value = 0.9f * value;
					break;
				}
			}
			break;
		case ePrimaryStatistic.critical:
			break;
		case ePrimaryStatistic.recharge:
			break;
		case ePrimaryStatistic.luck:
			break;
		}

		return value;
	}

	/// <summary>
	/// These hooks return their input or a neutral value (false or zero), so a plain
	/// DamageableEntity has no resistances, traits, money, abilities or passive items until a
	/// subclass overrides them.
	/// </summary>
	public virtual float GetModifiedUnarmedExtraDamage(eUnarmedExtraDamage id, float value)
	{
		return value;
	}

	public virtual float GetDamageModifiedByResistance(eResistance id, float value)
	{
		return value;
	}

	public virtual bool GetExtraStatistic(eExtraStatistic id)
	{
		return false;
	}
	public virtual void DoExtraStatistic(eExtraStatistic id)
	{
	}
	public virtual bool GetTrait(eTrait id)
	{
		return false;
	}
	public virtual float GetMoney()
	{
		return 0f;
	}
	public virtual bool IsAbilityUnlocked(ItemEntity.eBluePrintType id)
	{
		return false;
	}
	public virtual bool HasPassiveItem(ItemEntity.ePassiveType id)
	{
		return false;
	}
	public virtual int GetPassiveItemNum(ItemEntity.ePassiveType id)
	{
		return 0;
	}

	protected virtual void SetHPBar(float percent)
	{
	}

	private float GetCurrentHPInPercent()
	{
		// Same formula Update passes to SetHPBar: current HP as a percentage of the modified
		// maximum.
		return 100f * _CurrentHP / GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP);
	}

	protected virtual void DoHPZeroThings(eDamageAnimType damageAnimType, eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage)
	{
	}

	protected void StopAllBuffs()
	{
		for (int i = Buffs.Count - 1; i >= 0; --i)
		{
			StopBuff(i);
		}
	}

	/// <summary>
	/// Walks backward so removals do not skip entries; every buff of the given type is stopped.
	/// </summary>
	protected void StopBuffByType(eBuffType buffType)
	{
		for (int i = Buffs.Count - 1; i >= 0; --i)
		{
			if (buffType == Buffs[i].BuffType)
			{
				StopBuff(i);
			}
		}
	}

	/// <summary>
	/// Removes one buff and undoes its visuals. typeCount includes the entry being removed, so a
	/// count of 1 means it is the last of its type, and shared looping effects and flags are
	/// cleared only then.
	/// </summary>
	private void StopBuff(int idx)
	{
		BuffProperty buffProperty = Buffs[idx];

		BuffDOTIcons.Remove(buffProperty.IconRenderer);
		if (buffProperty.IconRenderer != null)
			Destroy(buffProperty.IconRenderer.gameObject);

		int typeCount = 0;
		foreach (BuffProperty b in Buffs)
		{
			if (b.BuffType == buffProperty.BuffType)
			{
				typeCount += 1;
			}
		}

		switch (buffProperty.BuffType)
		{
		case eBuffType.enraged:
			if (typeCount == 1)
			{
				Buff_NeedEnraged = false;
				StopEffect("buff_enraged_loop");
			}
			break;
		case eBuffType.dance:
			if (typeCount == 1)
			{
				Buff_NeedDance = false;
			}
			break;
		case eBuffType.electric_aura:
			if (typeCount == 1)
			{
				StopEffect("buff_electric_aura");
			}
			break;
		case eBuffType.barbed_wire:
			if (typeCount == 1)
			{
				StopEffect("buff_barbed_wire");
			}
			break;
		case eBuffType.shield:
			if (typeCount == 1)
			{
				StopEffect("buff_shield");
			}
			break;
		case eBuffType.invulnerability:
			if (typeCount == 1)
			{
				StopEffect("buff_invulnerability");
			}
			break;
		case eBuffType.invulnerability_boss:
			if (typeCount == 1)
			{
				StopEffect("buff_invulnerability_boss");
			}
			break;
		case eBuffType.uglyface:
			if (typeCount == 1)
			{
				PlayEffect("buff_uglyface", GetFacingRight(), false);
				if (this is PlayerEntity)
				{
					(this as PlayerEntity).ChangeHeadToOriginal();
				}
			}
			break;
		case eBuffType.shithead:
			if (typeCount == 1)
			{
				PlayEffect("buff_shithead", GetFacingRight(), false);
				if (this is PlayerEntity)
				{
					(this as PlayerEntity).ChangeHeadToOriginal();
				}
			}
			break;
		// When the last magnet buff ends, an enemy drops its targets and becomes its own team
		// leader again.
		case eBuffType.magnet_of_betrayal:
			if (typeCount == 1 && this is EnemyEntity)
			{
				(this as EnemyEntity).ClearTargets();
				SetTeamLeaderEntity(this);
			}
			break;
		}

		// Removal comes last because the type count above has to include this entry.
		Buffs.RemoveAt(idx);
	}

	/// <summary>
	/// Counts existing buffs of the same type before adding, so after the increment below a
	/// typeCount of 1 marks the first of its type and triggers start effects.
	/// </summary>
	public void StartBuff(BuffProperty buff)
	{
		bool addNewBuff = true;

		int typeCount = 0;
		foreach (BuffProperty b in Buffs)
		{
			if (b.BuffType == buff.BuffType)
			{
				typeCount += 1;
			}
		}

		// A singleton buff replaces the first entry of its type in place, reusing that entry's
		// icon and keeping whichever end time is later. Example: old start 10 and length 20 (ends
		// 30), new start 15 and length 5 (ends 20); the new entry takes 10 and 20. typeCount 999
		// suppresses start effects.
		if (buff.Singleton == true)
		{
			for (int i = 0; i < Buffs.Count; ++i)
			{
				if (Buffs[i].BuffType == buff.BuffType)
				{
					if (buff.StartTimeFull + buff.BuffFullSec < Buffs[i].StartTimeFull + Buffs[i].BuffFullSec)
					{
						buff.StartTimeFull = Buffs[i].StartTimeFull;
						buff.BuffFullSec = Buffs[i].BuffFullSec;
					}

					buff.IconRenderer = Buffs[i].IconRenderer;
					Buffs[i] = buff;

					addNewBuff = false;
					typeCount = 999;
					break;
				}
			}
		}

		if (addNewBuff == true)
		{
			// The icon is created in the map data with the animation tilt; BuffDOTIcons is created
			// lazily on first use.
			GameObject BuffIcon = GameManager._Instance.CreateGameObject(GameManager._Instance.BuffIconUIPrefab, transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.mapdata, MapData);

			buff.IconRenderer = BuffIcon.GetComponent<SpriteRenderer>();
			buff.IconRenderer.sprite = GameManager._Instance.GetBuffIcon(buff.BuffType);

			if (BuffDOTIcons == null)
			{
				BuffDOTIcons = new List<SpriteRenderer>();
			}
			BuffDOTIcons.Add(buff.IconRenderer);

			Buffs.Add(buff);

			typeCount += 1;
		}

		switch (buff.BuffType)
		{
		case eBuffType.enraged:
			if (typeCount == 1)
			{
				PlayEffect("buff_enraged_start", GetFacingRight(), false);
				PlayEffect("buff_enraged_loop", GetFacingRight(), false);
			}
			// The enraged flag is set on every start or merge, but its effects play only for the
			// first entry.
			Buff_NeedEnraged = true;
			break;
		case eBuffType.dance:
			Buff_NeedDance = true;
			break;
		case eBuffType.electric_aura:
			if (typeCount == 1)
			{
				PlayEffect("buff_electric_aura", GetFacingRight(), false);
			}
			break;
		case eBuffType.barbed_wire:
			if (typeCount == 1)
			{
				PlayEffect("buff_barbed_wire", GetFacingRight(), false);
			}
			break;
		case eBuffType.shield:
			if (typeCount == 1)
			{
				PlayEffect("buff_shield", GetFacingRight(), false);
			}
			break;
		case eBuffType.invulnerability:
			if (typeCount == 1)
			{
				// Elite entities get an extra start effect before the shared invulnerability loop.
				if (this is EliteEntity)
				{
					PlayEffect("buff_invulnerability_start", GetFacingRight(), false);
				}

				PlayEffect("buff_invulnerability", GetFacingRight(), false);
			}
			break;
		case eBuffType.invulnerability_boss:
			if (typeCount == 1)
			{
				PlayEffect("buff_invulnerability_boss", GetFacingRight(), false);
			}
			break;
		case eBuffType.uglyface:
			if (typeCount == 1)
			{
				PlayEffect("buff_uglyface", GetFacingRight(), false);
				if (this is PlayerEntity)
				{
					(this as PlayerEntity).ChangeHeadByIdx((int)PlayerEntity.eCharacterHeadIndices.uglyface);
				}
			}
			break;
		case eBuffType.shithead:
			if (typeCount == 1)
			{
				PlayEffect("buff_shithead", GetFacingRight(), false);
				if (this is PlayerEntity)
				{
					(this as PlayerEntity).ChangeHeadByIdx((int)PlayerEntity.eCharacterHeadIndices.shithead);
				}
			}
			break;
		case eBuffType.curse_of_chief:
			if (typeCount == 1)
			{
				PlayEffect("buff_curse_of_chief_start", GetFacingRight(), false);
			}
			break;
		case eBuffType.weak:
			if (typeCount == 1)
			{
				PlayEffect("buff_weak_start", GetFacingRight(), false);
			}
			break;
		case eBuffType.vulnerable:
			if (typeCount == 1)
			{
				PlayEffect("buff_vulnerable_start", GetFacingRight(), false);
			}
			break;
		case eBuffType.magnet_of_betrayal:
			if (typeCount == 1 && this is EnemyEntity)
			{
				(this as EnemyEntity).ClearTargets();
			}
			break;
		}
	}

	/// <summary>
	/// Adds time to every buff of the type, and a negative value shortens them; Update applies the
	/// new end time on its next expiry check.
	/// </summary>
	public void ExtendBuffFullTime(eBuffType type, float time)
	{
		for (int i = Buffs.Count - 1; i >= 0; --i)
		{
			BuffProperty buffProperty = Buffs[i];
			if (type == buffProperty.BuffType)
			{
				buffProperty.BuffFullSec += time;
				Buffs[i] = buffProperty;
			}
		}
	}

	protected void StopAllDOTs()
	{
		// Walks backward so that each removal by StopDOT leaves the lower indices still to be
		// visited unchanged.
		for (int i = DOTs.Count - 1; i >= 0; --i)
		{
			StopDOT(i);
		}
	}
}
