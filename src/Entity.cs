/*
 * Entity is a Unity component that gives game objects shared behavior: localized names for trait,
 * stat and resistance enums, render ordering, attached visual effects, fading and removal, simple
 * gravity, timed movement toward a point or another entity, and team checks. Awake caches the
 * transform, animator, renderers and the "_anim" child. Start runs a one-time Initialize. Update
 * culls expired effects, and LateUpdate applies gravity after the frame's other movement. Effect
 * instances live in _EffectInstances: PlayEffect creates them, StopEffect or a duration ends them,
 * and Update removes them. GroundPos is a cache that both the gravity step and IsBlockOrHigh
 * write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Entity : MonoBehaviour
{
	/// <summary>
	/// Maps a trait to its localized display text through a literal key of the form
	/// "eTrait.&lt;member name&gt;". Five traits (small_belly, sniper, one_hander, claustrophobia
	/// and slow_metabolism) first add one or two Constants values to LocalizationManager's
	/// _Variables, in the order written, and only then fetch the text. Any value without a case
	/// returns the literal "invalid" without going through localization. This includes an integer
	/// cast to eTrait that matches no member.
	/// </summary>
	public string GetIDString(Entity.eTrait id)
	{
		switch (id)
		{
		case Entity.eTrait.no_trait:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.no_trait");
		case Entity.eTrait.small_belly:
			// AddInt runs on every lookup of this trait, not just the first one, and always runs
			// before GetLocalizedText.
			LocalizationManager._Instance._Variables.AddInt(Constants.eTrait_small_belly_eat_again_time);
			return LocalizationManager._Instance.GetLocalizedText("eTrait.small_belly");
		case Entity.eTrait.big_belly:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.big_belly");
		case Entity.eTrait.brave:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.brave");
		case Entity.eTrait.shy:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.shy");
		case Entity.eTrait.sniper:
			LocalizationManager._Instance._Variables.AddInt(Constants.eTrait_sniper);
			return LocalizationManager._Instance.GetLocalizedText("eTrait.sniper");
		case Entity.eTrait.alcoholist:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.alcoholist");
		case Entity.eTrait.hunter:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.hunter");
		case Entity.eTrait.one_hander:
			// Two values are added here, one_hander_1 first and then one_hander_2, before the text
			// is fetched.
			LocalizationManager._Instance._Variables.AddInt(Constants.eTrait_one_hander_1);
			LocalizationManager._Instance._Variables.AddInt(Constants.eTrait_one_hander_2);
			return LocalizationManager._Instance.GetLocalizedText("eTrait.one_hander");
		case Entity.eTrait.hot_blooded:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.hot_blooded");
		case Entity.eTrait.optimistic:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.optimistic");
		case Entity.eTrait.fructose_intolerance:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.fructose_intolerance");
		case Entity.eTrait.vegetarian:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.vegetarian");
		case Entity.eTrait.low_carbohydrate_diet:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.low_carbohydrate_diet");
		case Entity.eTrait.dragon_skin:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.dragon_skin");
		case Entity.eTrait.sadist:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.sadist");
		case Entity.eTrait.chem_resistant:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.chem_resistant");
		case Entity.eTrait.animal_saver:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.animal_saver");
		case Entity.eTrait.bloody_marty:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.bloody_marty");
		case Entity.eTrait.bruiser:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.bruiser");
		case Entity.eTrait.natural_healer:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.natural_healer");
		case Entity.eTrait.berserker:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.berserker");
		case Entity.eTrait.lunatic:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.lunatic");
		case Entity.eTrait.glass:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.glass");
		case Entity.eTrait.combat_medic:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.combat_medic");
		case Entity.eTrait.destroyer:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.destroyer");
		case Entity.eTrait.finesse:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.finesse");
		case Entity.eTrait.firearm:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.firearm");
		case Entity.eTrait.pyromaniac:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.pyromaniac");
		case Entity.eTrait.iron_fist:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.iron_fist");
		case Entity.eTrait.ninja:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.ninja");
		case Entity.eTrait.knight:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.knight");
		case Entity.eTrait.flower_lover:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.flower_lover");
		case Entity.eTrait.life_giver:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.life_giver");
		case Entity.eTrait.claustrophobia:
			LocalizationManager._Instance._Variables.AddInt(Constants.eTrait_claustrophobia_critical_outside);
			LocalizationManager._Instance._Variables.AddInt(Constants.eTrait_claustrophobia_damage_inside);
			return LocalizationManager._Instance.GetLocalizedText("eTrait.claustrophobia");
		case Entity.eTrait.slow_metabolism:
			LocalizationManager._Instance._Variables.AddInt(Constants.eTrait_slow_metabolism_extra_hp);
			LocalizationManager._Instance._Variables.AddInt(Constants.eTrait_slow_metabolism_extra_damage);
			return LocalizationManager._Instance.GetLocalizedText("eTrait.slow_metabolism");
		case Entity.eTrait.involuntary_muscles:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.involuntary_muscles");
		case Entity.eTrait.irritable_bowel_syndrome:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.irritable_bowel_syndrome");
		case Entity.eTrait.hypochondriasis:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.hypochondriasis");
		case Entity.eTrait.clumsy:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.clumsy");
		case Entity.eTrait.shaman:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.shaman");
		case Entity.eTrait.barbarian:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.barbarian");
		case Entity.eTrait.action_hero:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.action_hero");
		case Entity.eTrait.antiquarian:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.antiquarian");
		case Entity.eTrait.gambler:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.gambler");
		case Entity.eTrait.good_genes:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.good_genes");
		case Entity.eTrait.prepper:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.prepper");
		case Entity.eTrait.ornithophobia:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.ornithophobia");
		case Entity.eTrait.runner:
			return LocalizationManager._Instance.GetLocalizedText("eTrait.runner");
		// Unmatched values end here. Unlike the other enums, eTrait's zero member no_trait has its
		// own localized case, so zero never reaches this branch.
		default:
			return "invalid";
		}
	}

	/// <summary>
	/// Localized text for an unarmed damage-over-time kind, found by the key
	/// "eUnarmedExtraDamage.&lt;name&gt;". The enum's invalid member (0) has no case and gets the
	/// literal "invalid".
	/// </summary>
	public string GetIDString(Entity.eUnarmedExtraDamage id)
	{
		switch (id)
		{
		case Entity.eUnarmedExtraDamage.DOT_Fire:
			return LocalizationManager._Instance.GetLocalizedText("eUnarmedExtraDamage.DOT_Fire");
		case Entity.eUnarmedExtraDamage.DOT_Acid:
			return LocalizationManager._Instance.GetLocalizedText("eUnarmedExtraDamage.DOT_Acid");
		case Entity.eUnarmedExtraDamage.DOT_Electricity:
			return LocalizationManager._Instance.GetLocalizedText("eUnarmedExtraDamage.DOT_Electricity");
		case Entity.eUnarmedExtraDamage.DOT_Bleed:
			return LocalizationManager._Instance.GetLocalizedText("eUnarmedExtraDamage.DOT_Bleed");
		default:
			return "invalid";
		}
	}

	/// <summary>
	/// Localized resistance name. The keys are literal member names, so the numeric gaps in
	/// eResistance (for example bullet = 1000 next to poison = 60) have no effect on the lookup.
	/// invalid and any unlisted number return "invalid".
	/// </summary>
	public string GetIDString(Entity.eResistance id)
	{
		switch (id)
		{
		case Entity.eResistance.general:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.general");
		case Entity.eResistance.bleed:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.bleed");
		case Entity.eResistance.fire:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.fire");
		case Entity.eResistance.dark_fire:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.dark_fire");
		case Entity.eResistance.ice:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.ice");
		case Entity.eResistance.acid:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.acid");
		case Entity.eResistance.poison:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.poison");
		case Entity.eResistance.smoke:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.smoke");
		case Entity.eResistance.electricity:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.electricity");
		case Entity.eResistance.bullet:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.bullet");
		case Entity.eResistance.explosion:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.explosion");
		case Entity.eResistance.arrow:
			return LocalizationManager._Instance.GetLocalizedText("eResistance.arrow");
		default:
			return "invalid";
		}
	}

	/// <summary>
	/// Localized name of a primary statistic. Only the five named stats have cases, so invalid (0)
	/// returns the literal "invalid".
	/// </summary>
	public string GetIDString(Entity.ePrimaryStatistic id)
	{
		switch (id)
		{
		case Entity.ePrimaryStatistic.hp:
			return LocalizationManager._Instance.GetLocalizedText("ePrimaryStatistic.hp");
		case Entity.ePrimaryStatistic.unarmed_damage:
			return LocalizationManager._Instance.GetLocalizedText("ePrimaryStatistic.unarmed_damage");
		case Entity.ePrimaryStatistic.critical:
			return LocalizationManager._Instance.GetLocalizedText("ePrimaryStatistic.critical");
		case Entity.ePrimaryStatistic.recharge:
			return LocalizationManager._Instance.GetLocalizedText("ePrimaryStatistic.recharge");
		case Entity.ePrimaryStatistic.luck:
			return LocalizationManager._Instance.GetLocalizedText("ePrimaryStatistic.luck");
		default:
			return "invalid";
		}
	}

	/// <summary>
	/// Localized name of an extra statistic. fast_food, firecracker_shoes and low_wind_resistance
	/// each add one constant to _Variables before the lookup. vengeance and sprint each add two,
	/// the base value first and then the seconds value.
	/// </summary>
	public string GetIDString(Entity.eExtraStatistic id)
	{
		switch (id)
		{
		case Entity.eExtraStatistic.fast_food:
			LocalizationManager._Instance._Variables.AddInt(Constants.eExtraStatistic_fast_food);
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.fast_food");
		case Entity.eExtraStatistic.invincibility:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.invincibility");
		case Entity.eExtraStatistic.heavy_impact:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.heavy_impact");
		case Entity.eExtraStatistic.fall_to_guard:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.fall_to_guard");
		case Entity.eExtraStatistic.immunity_to_curses:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.immunity_to_curses");
		case Entity.eExtraStatistic.firecracker_shoes:
			LocalizationManager._Instance._Variables.AddInt(Constants.eExtraStatistic_firecracker_shoes);
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.firecracker_shoes");
		case Entity.eExtraStatistic.cute_executioner:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.cute_executioner");
		case Entity.eExtraStatistic.low_wind_resistance:
			LocalizationManager._Instance._Variables.AddInt(Constants.eExtraStatistic_low_wind_resistance);
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.low_wind_resistance");
		case Entity.eExtraStatistic.wing:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.wing");
		case Entity.eExtraStatistic.tranquility:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.tranquility");
		case Entity.eExtraStatistic.necromancy:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.necromancy");
		case Entity.eExtraStatistic.flow:
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.flow");
		case Entity.eExtraStatistic.vengeance:
			LocalizationManager._Instance._Variables.AddInt(Constants.eExtraStatistic_vengeance);
			LocalizationManager._Instance._Variables.AddInt(Constants.eExtraStatistic_vengeance_seconds);
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.vengeance");
		case Entity.eExtraStatistic.sprint:
			LocalizationManager._Instance._Variables.AddInt(Constants.eExtraStatistic_sprint);
			LocalizationManager._Instance._Variables.AddInt(Constants.eExtraStatistic_sprint_seconds);
			return LocalizationManager._Instance.GetLocalizedText("eExtraStatistic.sprint");
		default:
			return "invalid";
		}
	}

    /// <summary>
    /// Caches the components that later methods use on every call: _Renders for sorting, fading and
    /// visibility, and _Animator for the speed and play helpers. Renderers are taken from inactive
    /// children as well, so hidden parts still fade and sort correctly once shown.
    /// </summary>
    protected virtual void Awake()
    {
        this._Transform = base.transform;
        this._Animator = base.GetComponent<Animator>();
        this._Renders = base.GetComponentsInChildren<Renderer>(true);
        // GetComponentsInChildren includes this object itself and inactive descendants. The root
        // can therefore be the "_anim" node, and the first match in the returned order wins.
        Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>(true);
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.gameObject.name == "_anim")
            {
                this._AnimNode = transform.gameObject;
                break;
            }
        }
        // FacingRight starts true, so before any Flip the anim node tilts by +AnimRotationX around
        // x. Flip later applies the negated angle when the entity faces left.
        this.ModifyAnimNodeRotation(((!this.FacingRight) ? -1 : 1) * Constants.AnimRotationX, 0f, 0f);
        this._EffectInstances = new List<Entity.EffectInstanceProperty>();
        // Every entity starts as its own team leader. AreWeInSameTeam relies on this when it
        // compares leaders.
        this.SetTeamLeaderEntity(this);
        this.Position_After_Update = base.transform.position;
    }

    private void Start()
    {
        this.Initialize();
    }

    /// <summary>
    /// Runs its body once. Other code may call it before Start, and the _Initialized flag then
    /// turns Start's call into a no-op.
    /// </summary>
    public virtual void Initialize()
    {
        if (this._Initialized)
        {
            return;
        }
        this._Initialized = true;
        for (int i = 0; i < this._EntityEffectProtos.Length; i++)
        {
            // Local effect protos are numbered starting at the length of the global proto array.
            // With 5 global protos, local ones get 5, 6 and so on. PlayEffectInternal uses these
            // numbers to find and replace earlier instances of the same proto.
            this._EntityEffectProtos[i].UniqueNum = GameManager._Instance._EntityEffectProtos.Length + i;
        }
        this.Position_After_Update = base.transform.position;
        // DefaultFlip turns the entity to face left once at startup, by the same Flip path used at
        // runtime.
        if (this.DefaultFlip)
        {
            this.Flip();
        }
    }

    /// <summary>
    /// Every frame, drops effects whose DestroyTime has passed and records the current position.
    /// </summary>
    protected virtual void Update()
    {
        // While the game is paused (timeScale 0), both effect expiry and the position snapshot
        // stop.
        if (Time.timeScale == 0f)
        {
            return;
        }
        this.DestroyOldEffectInstances();
        // Position_After_Update is also set in Awake and Initialize, so it holds a real position
        // before the first Update.
        this.Position_After_Update = base.transform.position;
    }

    /// <summary>
    /// Gravity runs in LateUpdate, after this frame's Update calls and coroutine steps such as
    /// MatchTargetCoroutine. It therefore adjusts the position those left behind.
    /// </summary>
    protected virtual void LateUpdate()
    {
        this.Update_GravityModifiedPosition();
    }

    /// <summary>
    /// The Destroyed flag makes repeat calls no-ops, so the first requested delay wins. A time of 0
    /// destroys without a delay; any other value schedules destruction after that many seconds.
    /// </summary>
    public virtual void DestroyEntity(float time)
    {
        if (this.Destroyed)
        {
            return;
        }
        this.Destroyed = true;
        if (time == 0f)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject, time);
        }
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Turns the entity to face the other way by rotating the root 180° around y. It then mirrors
    /// every local z offset so that depth layering inside the hierarchy survives the turn.
    /// </summary>
    public virtual void Flip()
    {
        this.FacingRight = !this.FacingRight;
        // A 180° yaw maps each local (x, y, z) to (-x, y, -z) in the world. The loop below negates
        // local z so each part keeps its world depth offset relative to its parent.
        base.transform.rotation = Quaternion.Euler(0f, (!this.FacingRight) ? 180 : 0, 0f);
        Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>(true);
        // The array includes the root's own transform. The root's z is negated here and again
        // below, so it ends unchanged and only the descendants keep the mirrored z.
        foreach (Transform transform in componentsInChildren)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -transform.localPosition.z);
        }
        // Re-applies the anim node tilt with the sign that matches the new facing.
        this.ModifyAnimNodeRotation(((!this.FacingRight) ? -1 : 1) * Constants.AnimRotationX, 0f, 0f);
        base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, -base.transform.localPosition.z);
    }

    /// <summary>
    /// Converts a z position into a sorting order through GameManager and applies it. When
    /// UniqueSortingOrder is set, it nudges the order up by one if another damageable entity on the
    /// map already uses the same order and stands within 20 units in x. For example, a computed 100
    /// with a neighbour at 100 becomes 101.
    /// </summary>
    public virtual void SetSortingOrder(float posZ)
    {
        this._SortingOrder = GameManager._Instance.CalculateSortingOrder(posZ);
        if (this.UniqueSortingOrder)
        {
            // Only the first clash found causes a bump, and the loop then stops. The bumped value
            // is not rechecked, so it can still equal a third entity's order.
            for (int i = 0; i < this.MapData.GetDamageableEntities().Count; i++)
            {
                DamageableEntity damageableEntity = this.MapData.GetDamageableEntities()[i];
                if (!(damageableEntity == this))
                {
                    if (damageableEntity.GetSortingOrder() == this._SortingOrder)
                    {
                        if (Mathf.Abs(damageableEntity.transform.position.x - base.transform.position.x) < 20f)
                        {
                            this._SortingOrder++;
                            break;
                        }
                    }
                }
            }
        }
        this.SetSortingOrderByInt(this._SortingOrder);
    }

    /// <summary>
    /// Applies the order to every cached renderer. When EnableEffectSortingOrder is set, it also
    /// applies the order to the renderers of live effect instances, except those flagged
    /// DoNotChangeSortingOrder.
    /// </summary>
    public virtual void SetSortingOrderByInt(int sortingOrder)
    {
        this._SortingOrder = sortingOrder;
        Renderer[] renders = this._Renders;
        foreach (Renderer renderer in renders)
        {
            renderer.sortingOrder = this._SortingOrder;
        }
        if (this.EnableEffectSortingOrder)
        {
            foreach (Entity.EffectInstanceProperty effectInstanceProperty in this._EffectInstances)
            {
                if (effectInstanceProperty.EffectRenders != null)
                {
                    // Effect objects destroyed by the engine compare equal to null here, so their
                    // stale entries are skipped until DestroyOldEffectInstances removes them.
                    if (!(effectInstanceProperty.EffectGameObject == null))
                    {
                        if (!effectInstanceProperty.DoNotChangeSortingOrder)
                        {
                            foreach (Renderer renderer2 in effectInstanceProperty.EffectRenders)
                            {
                                renderer2.sortingOrder = this._SortingOrder;
                            }
                        }
                    }
                }
            }
        }
    }

    public int GetSortingOrder()
    {
        return this._SortingOrder;
    }

    /// <summary>
    /// Searches the whole hierarchy, including the root and inactive objects, and returns the first
    /// object whose name equals nodeID. It returns null when no name matches.
    /// </summary>
    public GameObject GetNodeObject(string nodeID)
    {
        Transform[] componentsInChildren = base.transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.gameObject.name == nodeID)
            {
                return transform.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first matching node's local position. When no node matches it returns
    /// Vector3.zero, which cannot be told apart from a node that really sits at the origin.
    /// </summary>
    public Vector3 GetNodeLocalPos(string nodeID)
    {
        Transform[] componentsInChildren = base.transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.gameObject.name == nodeID)
            {
                return transform.localPosition;
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Same search as GetNodeObject, but returns the Transform. PlayEffectInternal uses it to find
    /// the spawn and attach point.
    /// </summary>
    public Transform GetNodeTransform(string nodeID)
    {
        Transform[] componentsInChildren = base.transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.gameObject.name == nodeID)
            {
                return transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike the getters above, this shifts every node with the given name by deltaZ, not just the
    /// first.
    /// </summary>
    public void ModifyNodeLocalPosZ(string nodeID, float deltaZ)
    {
        Transform[] componentsInChildren = base.transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.gameObject.name == nodeID)
            {
                transform.transform.localPosition = new Vector3(transform.transform.localPosition.x, transform.transform.localPosition.y, transform.transform.localPosition.z + deltaZ);
            }
        }
    }

    /// <summary>
    /// Spawns one instance of an effect prototype and registers it in _EffectInstances. If the
    /// proto disallows multiple instances, earlier instances of the same proto (same UniqueNum) are
    /// destroyed first. The instance appears at the named node, or at the root when the name is
    /// empty or not found. It is either parented to that node or left in the map with a rotation
    /// derived from right. Its expiry time comes from DurationInSec when useDurationInSec is set.
    /// </summary>
    private void PlayEffectInternal(EntityEffectProto proto, bool right, bool useDurationInSec)
    {
        if (!proto.AllowMultipleInstances)
        {
            // The list is walked backwards so that RemoveAt does not shift the entries still to be
            // checked.
            for (int i = this._EffectInstances.Count - 1; i >= 0; i--)
            {
                if (this._EffectInstances[i].ProtoUniqueNum == proto.UniqueNum)
                {
                    if (this._EffectInstances[i].EffectGameObject)
                    {
                        UnityEngine.Object.Destroy(this._EffectInstances[i].EffectGameObject);
                    }
                    this._EffectInstances.RemoveAt(i);
                }
            }
        }
        Transform transform = null;
        if (proto.NodeID.Length > 0)
        {
            transform = this.GetNodeTransform(proto.NodeID);
        }
        if (transform == null)
        {
            transform = base.transform;
        }
        Quaternion rotation = Quaternion.identity;
        if (!proto.AttachToNode)
        {
            // A detached effect gets a 180° yaw when right is false. Its x tilt matches the anim
            // node's tilt only if WhenNotAttachedUseRotationXCamera is set. Its z copies the spawn
            // node's world z angle only if WhenNotAttachedUseRotationZTransform is set. Attached
            // effects keep identity here and take the node's rotation below.
            float x = (!proto.WhenNotAttachedUseRotationXCamera) ? 0f : ((!right) ? (-Constants.AnimRotationX) : Constants.AnimRotationX);
            float y = (!right) ? 180 : 0;
            float z = (!proto.WhenNotAttachedUseRotationZTransform) ? 0f : transform.eulerAngles.z;
            rotation = Quaternion.Euler(x, y, z);
        }
        Entity.EffectInstanceProperty effectInstanceProperty = new Entity.EffectInstanceProperty();
        // The object is first created under the map data. Attached effects are re-parented to the
        // node further down.
        effectInstanceProperty.EffectGameObject = GameManager._Instance.CreateGameObject(proto.EffectPrefab, transform.position, rotation, GameManager.eParentType.mapdata, this.MapData);
        effectInstanceProperty.EffectParticleSystem = effectInstanceProperty.EffectGameObject.GetComponentInChildren<ParticleSystem>();
        effectInstanceProperty.EffectRenders = effectInstanceProperty.EffectGameObject.GetComponentsInChildren<Renderer>(true);
        effectInstanceProperty.EffectID = proto.EffectID;
        effectInstanceProperty.ProtoUniqueNum = proto.UniqueNum;
        effectInstanceProperty.DoNotChangeSortingOrder = proto.DoNotChangeSortingOrder;
        if (useDurationInSec)
        {
            // A negative DurationInSec is treated as 10 seconds. A zero duration, or
            // useDurationInSec false, leaves DestroyTime at float.MaxValue, so the instance lasts
            // until StopEffect or a replay of a single-instance proto removes it.
            if (proto.DurationInSec < 0f)
            {
                proto.DurationInSec = 10f;
            }
            if (proto.DurationInSec > 0f)
            {
                effectInstanceProperty.DestroyTime = Time.time + proto.DurationInSec;
                if (!proto.AttachToNode)
                {
                    // Detached effects also get an engine-scheduled Destroy that is never shorter
                    // than 2 seconds. For example, with DurationInSec 0.5 the list entry expires
                    // after 0.5 s but the object lives for 2 s. Attached effects are removed only
                    // through the list.
                    UnityEngine.Object.Destroy(effectInstanceProperty.EffectGameObject, Mathf.Max(2f, proto.DurationInSec));
                }
            }
        }
        // New effects take the entity's current sorting order unless the proto opts out. Later
        // changes reach them through SetSortingOrderByInt.
        if (!effectInstanceProperty.DoNotChangeSortingOrder)
        {
            foreach (Renderer renderer in effectInstanceProperty.EffectRenders)
            {
                renderer.sortingOrder = this._SortingOrder;
            }
        }
        if (proto.AttachToNode)
        {
            // An effect whose root carries an Entity is flipped to match this entity's facing
            // before it is parented.
            if (proto.IsEntity)
            {
                Entity component = effectInstanceProperty.EffectGameObject.GetComponent<Entity>();
                if (component.GetFacingRight() != this.GetFacingRight())
                {
                    component.Flip();
                }
            }
            // World position and rotation are reset before parenting, and the local values are
            // zeroed after. This puts the effect exactly on the node with the node's orientation,
            // whatever its spawn transform was.
            effectInstanceProperty.EffectGameObject.transform.position = Vector3.zero;
            effectInstanceProperty.EffectGameObject.transform.rotation = Quaternion.identity;
            effectInstanceProperty.EffectGameObject.transform.parent = transform;
            effectInstanceProperty.EffectGameObject.transform.localPosition = Vector3.zero;
            effectInstanceProperty.EffectGameObject.transform.localRotation = Quaternion.identity;
        }
        // Stop, then Clear, then Play restarts the first ParticleSystem found from an empty state
        // instead of continuing whatever the prefab began emitting on spawn.
        if (effectInstanceProperty.EffectParticleSystem != null)
        {
            effectInstanceProperty.EffectParticleSystem.Stop();
            effectInstanceProperty.EffectParticleSystem.Clear();
            effectInstanceProperty.EffectParticleSystem.Play();
        }
        this._EffectInstances.Add(effectInstanceProperty);
    }

    /// <summary>
    /// Plays every local proto whose EffectID matches, so duplicate IDs each spawn an instance.
    /// Global protos from GameManager are searched only when no local proto matches, which lets an
    /// entity override a shared effect by reusing its ID.
    /// </summary>
    public void PlayEffect(string effectID, bool right, bool useDurationInSec = true)
    {
        bool foundLocalProto = false;
        foreach (EntityEffectProto entityEffectProto in this._EntityEffectProtos)
        {
            if (entityEffectProto.EffectID == effectID)
            {
                foundLocalProto = true;
                this.PlayEffectInternal(entityEffectProto, right, useDurationInSec);
            }
        }
        if (!foundLocalProto)
        {
            foreach (EntityEffectProto entityEffectProto2 in GameManager._Instance._EntityEffectProtos)
            {
                if (entityEffectProto2.EffectID == effectID)
                {
                    this.PlayEffectInternal(entityEffectProto2, right, useDurationInSec);
                }
            }
        }
    }

    /// <summary>
    /// Stops particle emission for every live instance with this EffectID and, when clear is set,
    /// removes the particles already emitted. Each instance is given 2 more seconds before
    /// DestroyOldEffectInstances destroys its object. Instances whose object is already gone are
    /// left as they are.
    /// </summary>
    public void StopEffect(string effectID, bool clear = false)
    {
        foreach (Entity.EffectInstanceProperty effectInstanceProperty in this._EffectInstances)
        {
            if (effectInstanceProperty.EffectID == effectID)
            {
                if (!(effectInstanceProperty.EffectGameObject == null))
                {
                    if (effectInstanceProperty.EffectParticleSystem != null)
                    {
                        effectInstanceProperty.EffectParticleSystem.Stop();
                        if (clear)
                        {
                            effectInstanceProperty.EffectParticleSystem.Clear();
                        }
                    }
                    effectInstanceProperty.DestroyTime = Time.time + 2f;
                }
            }
        }
    }

    /// <summary>
    /// Destroys the object and drops the entry for each instance whose DestroyTime has passed.
    /// Entries still at float.MaxValue never match.
    /// </summary>
    private void DestroyOldEffectInstances()
    {
        for (int i = this._EffectInstances.Count - 1; i >= 0; i--)
        {
            if (this._EffectInstances[i].DestroyTime < Time.time)
            {
                if (this._EffectInstances[i].EffectGameObject)
                {
                    UnityEngine.Object.Destroy(this._EffectInstances[i].EffectGameObject);
                }
                this._EffectInstances.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Sets up a fade toward alpha 1 and restarts FadeCoroutine. By default the fade begins at
    /// alpha 0. With fromZeroAlpha false it continues from the current alpha, so an interrupted
    /// fade-out reverses without a jump.
    /// </summary>
    public void FadeIn(float fadeTime = 1f, bool fromZeroAlpha = true)
    {
        this._FadeTime = fadeTime;
        this._FadeFromAlpha = 0f;
        this._FadeToAlpha = 1f;
        if (!fromZeroAlpha)
        {
            if (this._FadeCurrentAlpha != this._FadeFromAlpha)
            {
                this._FadeFromAlpha = this._FadeCurrentAlpha;
            }
        }
        // Stopping by name ends a fade already running from either FadeIn or FadeOut, so only one
        // fade drives the renderers at a time.
        base.StopCoroutine("FadeCoroutine");
        base.StartCoroutine("FadeCoroutine");
    }

    /// <summary>
    /// Fades toward alpha 0 over fadeTime seconds, always starting from the current alpha. For
    /// example, an entity at 0.4 fades from 0.4 rather than from 1.
    /// </summary>
    public void FadeOut(float fadeTime)
    {
        this._FadeTime = fadeTime;
        this._FadeFromAlpha = 1f;
        this._FadeToAlpha = 0f;
        if (this._FadeCurrentAlpha != this._FadeFromAlpha)
        {
            this._FadeFromAlpha = this._FadeCurrentAlpha;
        }
        base.StopCoroutine("FadeCoroutine");
        base.StartCoroutine("FadeCoroutine");
    }

    /// <summary>
    /// Interpolates alpha linearly from _FadeFromAlpha to _FadeToAlpha over _FadeTime seconds,
    /// writing it into each renderer's material color with RGB kept. For example, fading out over
    /// 0.5 s gives alpha 0.5 at t = 0.25.
    /// </summary>
    private IEnumerator FadeCoroutine()
    {
        for (float t = 0f; t <= this._FadeTime; t += Time.deltaTime)
        {
            this._FadeCurrentAlpha = Mathf.Lerp(this._FadeFromAlpha, this._FadeToAlpha, t / this._FadeTime);
            foreach (Renderer renderer in this._Renders)
            {
                // Reading renderer.material gives each renderer its own material instance, so the
                // alpha change affects only this entity.
                this._FadeCurrentColor.r = renderer.material.color.r;
                this._FadeCurrentColor.g = renderer.material.color.g;
                this._FadeCurrentColor.b = renderer.material.color.b;
                this._FadeCurrentColor.a = this._FadeCurrentAlpha;
                renderer.material.color = this._FadeCurrentColor;
            }
            yield return null;
        }
        // After the loop ends, the exact target alpha is written once more, because the last step
        // usually stops short of t equal to _FadeTime.
        foreach (Renderer renderer2 in this._Renders)
        {
            this._FadeCurrentColor.r = renderer2.material.color.r;
            this._FadeCurrentColor.g = renderer2.material.color.g;
            this._FadeCurrentColor.b = renderer2.material.color.b;
            this._FadeCurrentColor.a = this._FadeToAlpha;
            renderer2.material.color = this._FadeCurrentColor;
        }
        yield break;
    }

    /// <summary>
    /// Hides the entity by setting alpha to 0. When v is true it restores the alpha of the last
    /// fade step, not full opacity, so a half-faded entity stays half-faded.
    /// </summary>
    public void SetVisible(bool v)
    {
        foreach (Renderer renderer in this._Renders)
        {
            Color color;
            color.r = renderer.material.color.r;
            color.g = renderer.material.color.g;
            color.b = renderer.material.color.b;
            if (v)
            {
                color.a = this._FadeCurrentAlpha;
            }
            else
            {
                color.a = 0f;
            }
            renderer.material.color = color;
        }
    }

    /// <summary>
    /// Starts fading and destroying after startTimeInSec seconds. The Destroying flag ignores
    /// repeat calls and also blocks FlashOutAndDestroy.
    /// </summary>
    public void FadeOutAndDestroy(float startTimeInSec = 3f)
    {
        if (this.Destroying)
        {
            return;
        }
        this.Destroying = true;
        // Invoke calls the method by name, so StartFadeOutAndDestroy must keep its name. With the
        // default of 3 s, the object is gone about 4 s after this call.
        base.Invoke("StartFadeOutAndDestroy", startTimeInSec);
    }

    /// <summary>
    /// Fades over 0.5 s and destroys after 1 s, so the fade finishes before the object is removed.
    /// </summary>
    protected virtual void StartFadeOutAndDestroy()
    {
        this.FadeOut(0.5f);
        this.DestroyEntity(1f);
    }

    /// <summary>
    /// Blinks the entity and then destroys it at once. It shares the Destroying guard with
    /// FadeOutAndDestroy, so only the first of the two requested ever runs.
    /// </summary>
    public void FlashOutAndDestroy()
    {
        if (this.Destroying)
        {
            return;
        }
        this.Destroying = true;
        base.StartCoroutine("FlashOutCoroutine");
    }

    private IEnumerator FlashOutCoroutine()
    {
        for (int i = 0; i < 5; i++)
        {
            // The loop runs for i = 0 to 4. The entity is hidden on 0, 2 and 4 and shown on 1 and
            // 3, each for 0.25 s. It ends hidden and is destroyed after 1.25 s.
            bool visible = i % 2 != 0;
            this.SetVisible(visible);
            yield return new WaitForSeconds(0.25f);
        }
        this.DestroyEntity(0f);
        yield break;
    }

    /// <summary>
    /// Swaps in blood-stained sprites once; the _Bloody flag makes later calls no-ops. Each
    /// BloodySpriteProperty replaces the sprite on every node it matches, including inactive nodes.
    /// </summary>
    public void ShowBloodySprites()
    {
        if (this._Bloody)
        {
            return;
        }
        this._Bloody = true;
        Transform[] componentsInChildren = base.transform.GetComponentsInChildren<Transform>(true);
        foreach (Entity.BloodySpriteProperty bloodySpriteProperty in this._BloodySprites)
        {
            foreach (Transform transform in componentsInChildren)
            {
                // A property with a NodeID matches nodes by that name. A property with an empty
                // NodeID instead matches nodes named like its sprite.
                if (bloodySpriteProperty.NodeID.Length > 0)
                {
                    if (transform.gameObject.name == bloodySpriteProperty.NodeID)
                    {
                        transform.GetComponent<SpriteRenderer>().sprite = bloodySpriteProperty.Sprite;
                    }
                }
                else if (transform.gameObject.name == bloodySpriteProperty.Sprite.name)
                {
                    transform.GetComponent<SpriteRenderer>().sprite = bloodySpriteProperty.Sprite;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when no "_anim" node was found in Awake.
    /// </summary>
    public virtual void ModifyAnimNodeRotation(float x, float y, float z)
    {
        if (this._AnimNode)
        {
            this._AnimNode.transform.localRotation = Quaternion.Euler(x, y, z);
        }
    }

    /// <summary>
    /// Animator speed is chosen from two stored values. A slow speed that is not about 1 overrides
    /// the normal speed. For example, slow 0.3 with normal 1.5 runs at 0.3, and slow 1 with normal
    /// 1.5 runs at 1.5. Both setters store their value and recompute, so calling order does not
    /// matter.
    /// </summary>
    public void SetAnimatorSlowSpeed(float speed)
    {
        this._AnimatorSlowSpeed = speed;
        this._Animator.speed = ((!Mathf.Approximately(this._AnimatorSlowSpeed, 1f)) ? this._AnimatorSlowSpeed : this._AnimatorSpeed);
    }

    public void SetAnimatorSpeed(float speed)
    {
        this._AnimatorSpeed = speed;
        this._Animator.speed = ((!Mathf.Approximately(this._AnimatorSlowSpeed, 1f)) ? this._AnimatorSlowSpeed : this._AnimatorSpeed);
    }

    public bool GetFacingRight()
    {
        return this.FacingRight;
    }

    /// <summary>
    /// Sets only the flag. Unlike Flip, it changes no rotation, positions or anim node tilt.
    /// </summary>
    public virtual void SetFacingRight(bool value)
    {
        this.FacingRight = value;
    }

    /// <summary>
    /// Turning gravity on starts the fall clock now, so falling speed builds from zero. Turning it
    /// off resets the clock to 0.
    /// </summary>
    public void UseGravity(bool value = true)
    {
        this.GravityUsed = value;
        this.GravityStartTime = ((!value) ? 0f : Time.time);
    }

    public bool IsGravityUsed()
    {
        return this.GravityUsed;
    }

    /// <summary>
    /// Pulls the entity toward the ground by an amount that grows with the time since
    /// GravityStartTime, and never lets it go below GroundPos.y + MinDistanceFromGround.
    /// </summary>
    protected void Update_GravityModifiedPosition()
    {
        if (!this.GravityUsed)
        {
            return;
        }
        this.CalculateGroundPos(base.transform.position, false);
        // An exact float comparison works here because the clamp below writes exactly this value.
        // While the entity rests, the fall clock keeps moving to now, so a later fall starts with
        // no built-up speed.
        if (base.transform.position.y == this.GroundPos.y + this.MinDistanceFromGround)
        {
            this.GravityStartTime = Time.time;
            return;
        }
        this.GravityModifiedPosition.x = base.transform.position.x;
        // The offset is GlobalGravity × elapsed × smoothDeltaTime. For example, after 0.5 s with
        // smoothDeltaTime 0.02 the step is 0.01 × GlobalGravity, and it doubles by 1 s.
        this.GravityModifiedPosition.y = base.transform.position.y + Constants.GlobalGravity * (Time.time - this.GravityStartTime) * Time.smoothDeltaTime;
        this.GravityModifiedPosition.z = base.transform.position.z;
        if (this.GroundPos.y + this.MinDistanceFromGround > this.GravityModifiedPosition.y)
        {
            this.GravityModifiedPosition.y = this.GroundPos.y + this.MinDistanceFromGround;
        }
        base.transform.position = this.GravityModifiedPosition;
    }

    /// <summary>
    /// Updates the cached ground height under pos. The cache is keyed on x and z only, so vertical
    /// moves reuse the last ground height. ForceCalculateGroundPos starts true, which forces the
    /// very first query, and it is cleared once used.
    /// </summary>
    protected void CalculateGroundPos(Vector3 pos, bool forceCalculate = false)
    {
        if (this.ForceCalculateGroundPos)
        {
            this.ForceCalculateGroundPos = false;
            forceCalculate = true;
        }
        if (!forceCalculate && pos.x == this.GroundPos.x && pos.z == this.GroundPos.z)
        {
            return;
        }
        // The ground is queried from 10 units above pos over a distance of 40. If that returns
        // GroundPosInvalid, a second, wider query is made from 20 units above over 60.
        this.GroundPos.y = GameManager._Instance.GetGroundY(pos + 10f * Vector3.up, 40f);
        if (Constants.GroundPosInvalid == this.GroundPos.y)
        {
            this.GroundPos.y = GameManager._Instance.GetGroundY(pos + 20f * Vector3.up, 60f);
        }
        this.GroundPos.x = pos.x;
        this.GroundPos.z = pos.z;
    }

    /// <summary>
    /// Reports whether a move from fromPos to toPos is not allowed: the map marks toPos as blocked,
    /// the ground there rises more than 0.3 above fromPos.y, or, on maps with slopes, the climb is
    /// at least 45°. As a side effect it overwrites GroundPos with the ground under toPos.
    /// </summary>
    protected virtual bool IsBlockOrHigh(Vector3 fromPos, Vector3 toPos, bool groundUnit)
    {
        if (this.MapData.IsBlock(toPos, groundUnit))
        {
            return true;
        }
        this.CalculateGroundPos(toPos, false);
        if (fromPos.y < this.GroundPos.y - 0.3f)
        {
            return true;
        }
        if (this.MapData.HasSlope && Mathf.Abs(this.GroundPos.y - fromPos.y) > 0.001f)
        {
            // 57.29578 converts radians to degrees. Because rises over 0.3 already return true
            // above, this check decides small steep steps. For example, a rise of 0.2 over 0.1
            // horizontal gives 63.4° and is blocked, while 0.2 over 1 gives 11.3° and is allowed.
            // Drops give negative angles and never block.
            float slopeAngle = 57.29578f * Mathf.Atan2(this.GroundPos.y - fromPos.y, Mathf.Abs(this.GroundPos.x - fromPos.x));
            if (slopeAngle >= 45f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Like MatchTarget, but the destination follows targetEntity plus deltaPos while the move
    /// runs.
    /// </summary>
    public void MatchTargetEntity(Entity targetEntity, Vector3 deltaPos, float time, bool checkBlockMap, bool groundUnit, bool sortingOrderEnabled = true)
    {
        this.MatchTarget(targetEntity.transform.position + deltaPos, time, checkBlockMap, groundUnit, sortingOrderEnabled);
        // Set after MatchTarget because stopping a running move there clears MatchEntity and its
        // offset.
        this.MatchEntity = targetEntity;
        this.MatchEntityDeltaPos = deltaPos;
    }

    /// <summary>
    /// Moves the entity to targetPos over time seconds in a coroutine, replacing any move in
    /// progress. Only x and y differences count toward starting a move: if both are within 0.001,
    /// nothing starts, even when z differs.
    /// </summary>
    public void MatchTarget(Vector3 targetPos, float time, bool checkBlockMap, bool groundUnit, bool sortingOrderEnabled = true)
    {
        if (this._MatchTargetCoroutine != null)
        {
            base.StopCoroutine(this._MatchTargetCoroutine);
            this._MatchTargetCoroutine = null;
            this.MatchEntity = null;
            this.MatchEntityDeltaPos = Vector3.zero;
        }
        if (Mathf.Abs(targetPos.x - base.transform.position.x) > 0.001 || Mathf.Abs(targetPos.y - base.transform.position.y) > 0.001)
        {
            this.MatchVector = targetPos - base.transform.position;
            this.MatchTime = time;
            this.MatchTargetTime = Time.time + time;
            this.MatchTargetCheckBlockMap = checkBlockMap;
            this.MatchTargetCheckBlockMapGroundUnit = groundUnit;
            this._MatchTargetCoroutine = base.StartCoroutine(this.MatchTargetCoroutine(sortingOrderEnabled));
        }
    }

    /// <summary>
    /// Each unpaused frame it takes a step along MatchVector and stops early when blocked. For a
    /// fixed target MatchTime stays at the full duration, so each step is MatchVector × deltaTime /
    /// time. For example, 10 units over 2 s with deltaTime 0.02 gives 0.1 per frame.
    /// </summary>
    private IEnumerator MatchTargetCoroutine(bool sortingOrderEnabled)
    {
        while (Time.time <= this.MatchTargetTime)
        {
            // Time.time does not advance while timeScale is 0, so waiting here extends the move by
            // the length of the pause.
            while (Time.timeScale == 0f)
            {
                yield return null;
            }
            // When following an entity, the vector and remaining time are recomputed every frame.
            // Each step then covers deltaTime / remaining of the current gap, and the Min caps the
            // final step at the whole gap.
            if (this.MatchEntity)
            {
                this.MatchVector = this.MatchEntity.transform.position + this.MatchEntityDeltaPos - this.transform.position;
                this.MatchTime = this.MatchTargetTime - Time.time;
            }
            if (this.MatchTime > 0f)
            {
                this._NextMatchTargetPos = this.MatchVector * Mathf.Min(this.MatchTime, Time.deltaTime) / this.MatchTime;
                this._NextMatchTargetPos += this.transform.position;
            }
            else
            {
                this._NextMatchTargetPos = this.transform.position;
            }
            // A blocked step keeps the entity in place and sets MatchTargetTime to 0, which ends
            // the loop when the next frame checks it.
            if (this.MatchTargetCheckBlockMap && this.IsBlockOrHigh(this.transform.position, this._NextMatchTargetPos, this.MatchTargetCheckBlockMapGroundUnit))
            {
                this._NextMatchTargetPos = this.transform.position;
                this.MatchTargetTime = 0f;
            }
            if (sortingOrderEnabled)
            {
                // The sorting order is recomputed only when the step changes z, which keeps depth
                // layering in line with movement.
                if (Mathf.Abs(this._NextMatchTargetPos.z - this.transform.position.z) > 0f)
                {
                    this.SetSortingOrder(this._NextMatchTargetPos.z);
                }
            }
            this.transform.position = this._NextMatchTargetPos;
            yield return null;
        }
        // Resets the match state to its defaults so a later MatchTarget starts clean.
        this.MatchEntity = null;
        this.MatchEntityDeltaPos = Vector3.zero;
        this.MatchTime = 0f;
        this.MatchTargetTime = 0f;
        this.MatchTargetCheckBlockMap = true;
        this.MatchTargetCheckBlockMapGroundUnit = true;
        this._MatchTargetCoroutine = null;
        yield break;
    }

    public void SetTeamLeaderEntity(Entity leaderEntity)
    {
        this.TeamLeaderEntity = leaderEntity;
    }

    public Entity GetTeamLeaderEntity()
    {
        return this.TeamLeaderEntity;
    }

    /// <summary>
    /// Decides whether otherEntity counts as an ally by comparing team leaders. The checks are
    /// ordered and the first one that decides wins.
    /// </summary>
    public bool AreWeInSameTeam(Entity otherEntity)
    {
        // This betrayal check comes first, so an enemy with magnet_of_betrayal is hostile to a
        // player-led team even if it shares that team's leader.
        if (this.TeamLeaderEntity is PlayerEntity)
        {
            if (otherEntity is EnemyEntity)
            {
                if ((otherEntity as EnemyEntity).HasBuff(DamageableEntity.eBuffType.magnet_of_betrayal))
                {
                    return false;
                }
            }
        }
        if (this.TeamLeaderEntity == otherEntity)
        {
            return true;
        }
        if (this.TeamLeaderEntity == otherEntity.GetTeamLeaderEntity())
        {
            return true;
        }
        // With PvP off, any two player-led teams are allies. With PvP on, players are allied only
        // through a shared leader.
        if (!GameManager._Instance.IsPVPEnabled())
        {
            if (this.TeamLeaderEntity is PlayerEntity)
            {
                if (otherEntity.GetTeamLeaderEntity() is PlayerEntity)
                {
                    return true;
                }
            }
        }
        // Two enemy-led teams are allied when their leaders share a category or either leader is
        // elite. They are also allied when the leaders form the pair
        // infected_animal/infected_human or army_human/army_machine, in either order. Every other
        // pairing falls through to false. Only the leaders' categories are compared, not those of
        // the entities themselves.
        if (this.TeamLeaderEntity is EnemyEntity && otherEntity.GetTeamLeaderEntity() is EnemyEntity)
        {
            EnemyEntity enemyEntity = this.TeamLeaderEntity as EnemyEntity;
            EnemyEntity enemyEntity2 = otherEntity.GetTeamLeaderEntity() as EnemyEntity;
            if (enemyEntity._EnemyCategory == enemyEntity2._EnemyCategory)
            {
                return true;
            }
            if (enemyEntity._EnemyCategory == EnemyEntity.eEnemyCategory.elite)
            {
                return true;
            }
            if (enemyEntity2._EnemyCategory == EnemyEntity.eEnemyCategory.elite)
            {
                return true;
            }
            if (enemyEntity._EnemyCategory == EnemyEntity.eEnemyCategory.infected_animal)
            {
                if (enemyEntity2._EnemyCategory == EnemyEntity.eEnemyCategory.infected_human)
                {
                    return true;
                }
            }
            if (enemyEntity._EnemyCategory == EnemyEntity.eEnemyCategory.infected_human)
            {
                if (enemyEntity2._EnemyCategory == EnemyEntity.eEnemyCategory.infected_animal)
                {
                    return true;
                }
            }
            if (enemyEntity._EnemyCategory == EnemyEntity.eEnemyCategory.army_human)
            {
                if (enemyEntity2._EnemyCategory == EnemyEntity.eEnemyCategory.army_machine)
                {
                    return true;
                }
            }
            if (enemyEntity._EnemyCategory == EnemyEntity.eEnemyCategory.army_machine)
            {
                if (enemyEntity2._EnemyCategory == EnemyEntity.eEnemyCategory.army_human)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns null when the leader is not a PlayerEntity, including when this entity leads itself
    /// and is some other kind.
    /// </summary>
    public PlayerEntity GetTeamLeaderIfPlayerEntity()
    {
        if (this.TeamLeaderEntity is PlayerEntity)
        {
            return this.TeamLeaderEntity as PlayerEntity;
        }
        return null;
    }

    public virtual void SetMapData(MapData mapData)
    {
        this.MapData = mapData;
    }

    public MapData GetMapData()
    {
        return this.MapData;
    }

    /// <summary>
    /// Animation event handler: the event's string parameter is the effect ID, played in the
    /// current facing direction with duration handling on.
    /// </summary>
    public void OnEffectString(AnimationEvent animationEvent)
    {
        this.PlayEffect(animationEvent.stringParameter, this.GetFacingRight(), true);
    }

    public void OnSoundString(AnimationEvent animationEvent)
    {
        SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.character, animationEvent.stringParameter, true, true, false);
    }

    /// <summary>
    /// Differs from OnSoundString only in passing false where OnSoundString passes true for the two
    /// middle flags of PlaySfx.
    /// </summary>
    public void OnSoundStringFixedPitchAndVolume(AnimationEvent animationEvent)
    {
        SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.character, animationEvent.stringParameter, false, false, false);
    }

    public void OnSoundStringRandom(AnimationEvent animationEvent)
    {
        // Picks one of intParameter numbered variants: the int Range upper bound is exclusive, so
        // intParameter 3 gives name_1, name_2 or name_3.
        SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.character, animationEvent.stringParameter + "_" + UnityEngine.Random.Range(1, animationEvent.intParameter + 1), true, true, false);
    }

    /// <summary>
    /// Wraps an angle into [0, 360) by whole turns. For example, -90 becomes 270 and 725 becomes 5.
    /// </summary>
    public float NormalizeAngle(float value)
    {
        while (value < 0f)
        {
            value += 360f;
        }
        while (value >= 360f)
        {
            value -= 360f;
        }
        return value;
    }

    public void SetControllerGlyphPlayerControllerID(int playerControllerID)
    {
        Utils.SetControllerGlyphPlayerControllerID(base.gameObject, playerControllerID);
    }

    /// <summary>
    /// Records the requested state hash so IsCurrentAnimatorNameHashValid can tell whether the
    /// animator has actually reached it.
    /// </summary>
    public void AnimatorPlay(int stateNameHash, int animationLayer = 0, float normalizedTime = 0f)
    {
        this._Animator.Play(stateNameHash, animationLayer, normalizedTime);
        this._AnimatorPlayHash = stateNameHash;
    }

    /// <summary>
    /// The string is hashed with StringToHash so the stored value can be compared against a short
    /// name hash.
    /// </summary>
    public void AnimatorPlay(string stateNameString, int animationLayer = 0, float normalizedTime = 0f)
    {
        this._Animator.Play(stateNameString, animationLayer, normalizedTime);
        this._AnimatorPlayHash = Animator.StringToHash(stateNameString);
    }

    /// <summary>
    /// A hash of 0 means nothing has been played yet, and the method then returns false. The check
    /// always reads layer 0, whichever layer the play call targeted.
    /// </summary>
    public bool IsCurrentAnimatorNameHashValid()
    {
        return this._AnimatorPlayHash != 0 && this._Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == this._AnimatorPlayHash;
    }

    [HideInInspector]
    public GameObject Prefab;

    public bool DefaultFlip;

    protected bool _Initialized;

    protected MapData MapData;

    [HideInInspector]
    public Transform _Transform;

    [HideInInspector]
    public Animator _Animator;

    /// <summary>
    /// 1 means no slowdown. Any other value overrides _AnimatorSpeed in the two speed setters.
    /// </summary>
    protected float _AnimatorSlowSpeed = 1f;

    protected float _AnimatorSpeed = 1f;

    private int _AnimatorPlayHash;

    protected float _AnimatorPlayTime;

    [HideInInspector]
    public Renderer[] _Renders;

    protected GameObject _AnimNode;

    [HideInInspector]
    private bool FacingRight = true;

    private float _FadeTime = 1f;

    private float _FadeFromAlpha;

    private float _FadeToAlpha;

    private Color _FadeCurrentColor;

    /// <summary>
    /// Starts at 1, treating the entity as fully opaque before any fade. SetVisible(true) restores
    /// this value.
    /// </summary>
    private float _FadeCurrentAlpha = 1f;

    protected bool Destroying;

    protected int _SortingOrder;

    /// <summary>
    /// When true, SetSortingOrder bumps the order by one to avoid a nearby entity with the same
    /// order.
    /// </summary>
    [HideInInspector]
    public bool UniqueSortingOrder = true;

    /// <summary>
    /// When false, sorting order changes after spawn no longer reach effect renderers.
    /// </summary>
    [HideInInspector]
    public bool EnableEffectSortingOrder = true;

    /// <summary>
    /// Effect prototypes searched before GameManager's global list. Initialize numbers them after
    /// the global ones.
    /// </summary>
    public EntityEffectProto[] _EntityEffectProtos;

    [HideInInspector]
    public List<Entity.EffectInstanceProperty> _EffectInstances;

    public Entity.BloodySpriteProperty[] _BloodySprites;

    protected bool _Bloody;

    protected bool Destroyed;

    /// <summary>
    /// Starts as invalid on all axes. Together with ForceCalculateGroundPos this makes the first
    /// CalculateGroundPos call query the ground.
    /// </summary>
    protected Vector3 GroundPos = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

    private bool GravityUsed;

    protected float GravityStartTime;

    private Vector3 GravityModifiedPosition = Vector3.zero;

    /// <summary>
    /// Height kept between the entity and the ground; gravity clamps to GroundPos.y plus this
    /// value.
    /// </summary>
    protected float MinDistanceFromGround;

    /// <summary>
    /// Set to true to make the next CalculateGroundPos call query the ground even when x and z have
    /// not changed. The call clears it again.
    /// </summary>
    [HideInInspector]
    public bool ForceCalculateGroundPos = true;

    [HideInInspector]
    public Vector3 Position_After_Update = Vector3.zero;

    private Vector3 MatchVector;

    private Entity MatchEntity;

    private Vector3 MatchEntityDeltaPos = Vector3.zero;

    protected float MatchTime;

    private float MatchTargetTime;

    /// <summary>
    /// Default true, so the next match move checks the block map as for a ground unit unless told
    /// otherwise.
    /// </summary>
    private bool MatchTargetCheckBlockMap = true;

    private bool MatchTargetCheckBlockMapGroundUnit = true;

    private Coroutine _MatchTargetCoroutine;

    protected Vector3 _NextPlannedPos;

    protected Vector3 _NextMatchTargetPos;

    private Entity TeamLeaderEntity;

    protected Vector2 DiffVector2 = Vector2.zero;

    /// <summary>
    /// Every eResistance value in declaration order, including invalid.
    /// </summary>
    protected Array eResistanceTypes = Enum.GetValues(typeof(Entity.eResistance));

    /// <summary>
    /// Bookkeeping for one spawned effect: its object, its first particle system, its renderers for
    /// sorting, the proto number used for single-instance replacement, and the time after which
    /// Update destroys it.
    /// </summary>
    [Serializable]
    public class EffectInstanceProperty
    {
        public EffectInstanceProperty()
        {
        }

        public int ProtoUniqueNum;

        public string EffectID;

        public int EffectProtoIdx;

        public GameObject EffectGameObject;

        public ParticleSystem EffectParticleSystem;

        public Renderer[] EffectRenders;

        public bool DoNotChangeSortingOrder;

        /// <summary>
        /// float.MaxValue means no expiry until StopEffect or a duration sets a real time.
        /// </summary>
        public float DestroyTime = float.MaxValue;
    }

    /// <summary>
    /// A replacement sprite for ShowBloodySprites and the node name it targets.
    /// </summary>
    [Serializable]
    public class BloodySpriteProperty
    {
        public BloodySpriteProperty()
        {
        }

        public Sprite Sprite;

        /// <summary>
        /// Empty means the target node is found by the sprite's own name instead.
        /// </summary>
        public string NodeID;
    }

    /// <summary>
    /// Member names form the localization keys in GetIDString. The value 0 is invalid, which has no
    /// localized text.
    /// </summary>
    public enum eExtraStatistic
    {
        invalid,
        fast_food = 10,
        invincibility = 20,
        heavy_impact = 30,
        immunity_to_curses = 40,
        firecracker_shoes = 50,
        cute_executioner = 60,
        fall_to_guard = 70,
        low_wind_resistance = 80,
        wing = 90,
        tranquility = 100,
        necromancy = 110,
        flow = 120,
        vengeance = 130,
        sprint = 140
    }

    public enum ePrimaryStatistic
    {
        invalid,
        hp = 10,
        unarmed_damage = 20,
        critical = 30,
        recharge = 40,
        luck = 50
    }

    public enum eResistance
    {
        invalid,
        general = 10,
        bleed = 15,
        fire = 20,
        dark_fire = 21,
        ice = 25,
        acid = 30,
        smoke = 40,
        electricity = 50,
        poison = 60,
        bullet = 1000,
        explosion = 1010,
        arrow = 1020
    }

    /// <summary>
    /// Values are spaced by tens, with some in-between values such as 51 and 1041. GetIDString
    /// looks traits up by case, not by numeric order.
    /// </summary>
    public enum eTrait
    {
        no_trait,
        small_belly = 10,
        big_belly = 20,
        brave = 30,
        shy = 40,
        sniper = 50,
        low_carbohydrate_diet = 51,
        alcoholist = 60,
        hunter = 70,
        one_hander = 80,
        hot_blooded = 90,
        optimistic = 100,
        fructose_intolerance = 110,
        vegetarian = 120,
        dragon_skin = 130,
        sadist = 140,
        chem_resistant = 150,
        animal_saver = 160,
        bloody_marty = 1010,
        bruiser = 1020,
        natural_healer = 1030,
        berserker = 1040,
        lunatic = 1041,
        glass = 1050,
        combat_medic = 1060,
        destroyer = 1070,
        finesse = 1080,
        firearm = 1090,
        pyromaniac = 1100,
        iron_fist = 1110,
        ninja = 1120,
        knight = 1130,
        flower_lover = 1140,
        life_giver = 1150,
        claustrophobia = 1160,
        slow_metabolism = 1170,
        involuntary_muscles = 1180,
        irritable_bowel_syndrome = 1190,
        hypochondriasis = 1200,
        clumsy = 1210,
        shaman = 1220,
        barbarian = 1230,
        action_hero = 1240,
        antiquarian = 1250,
        gambler = 1260,
        good_genes = 1270,
        prepper = 1280,
        ornithophobia = 1290,
        runner = 1300
    }

    public enum eUnarmedExtraDamage
    {
        invalid,
        DOT_Fire = 10,
        DOT_Acid = 20,
        DOT_Electricity = 30,
        DOT_Bleed = 40
    }
}
