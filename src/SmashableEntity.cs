/*
 * Drives breakable and interactive map props (crates, chests, cars and mine wagons, a pear tree, a
 * prisoner cage, totems and explosives) on top of DamageableEntity, with the serialized _Type
 * choosing which branches run. Update runs per-type checks and then a hand-written animation state
 * machine, in which pending states in _AnimStateNew are committed through Enter_/Update_/Exit_
 * handlers. Incoming hits pass through DoDamage, which reshapes the damage for the type, applies
 * it, and either moves the prop to hit or calls DoHPZeroThings to break it and spawn loot. A
 * separate Shadow entity is created in Initialize and kept in step on flip, rotation, sorting,
 * visibility and destruction. Delayed effects such as wheels, explosions and area damage are
 * scheduled with Invoke by method name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Smashable prop whose behaviour, damage rules and loot all branch on _Type, and whose hit and
/// break sounds branch on _MaterialType.
/// </summary>
public class SmashableEntity : DamageableEntity {
    /// <summary>
    /// Animator state hashes are computed once per class, so state checks compare ints instead of
    /// looking up strings every frame; each one must match a state name in the prop's Animator
    /// controller.
    /// </summary>
    private static int _Hash_on_ground = Animator.StringToHash("on_ground");
    private static int _Hash_idle = Animator.StringToHash("idle");
    private static int _Hash_hit = Animator.StringToHash("hit");
    private static int _Hash_landing = Animator.StringToHash("landing");
    private static int _Hash_broken = Animator.StringToHash("broken");
    private static int _Hash_deploy = Animator.StringToHash("deploy");
    private static int _Hash_explode = Animator.StringToHash("explode");

    /// <summary>
    /// Explicit values leave gaps, so new kinds can be slotted in without shifting the numbers
    /// already saved in scenes and prefabs.
    /// </summary>
    public enum eType
    {
        common = 0,
        car = 100,
        damaged_car = 200,
        chest_small = 300,
        chest_medium = 400,
        chest_big = 500,
        chest_camp = 600,
        chest_supply = 610,
        small_smashable = 700,
        small_smashable_money_only = 705,
        medium_smashable = 800,
        big_smashable = 900,
        item_stand_free = 1000,
        item_stand_free_spell = 1002,
        item_stand_free_drink = 1005,
        item_stand_money = 1100,
        item_stand_weapon = 1200,
        pear_tree = 1300,
        mine_wagon_acid = 1400,
        mine_wagon_tnt = 1500,
        damaged_mine_wagon = 1600,
        cage = 1700,

        healing_totem = 5000,
        skull_totem = 5100,
        scarecrow = 5200,
        explosive = 5300,
    }

    public enum eMaterialType
    {
        undefined = 0,
        wood = 100,
        stone = 200,
        metal = 300,
        pot = 400,
        cloth = 500,
    }

    /// <summary>
    /// invalid marks "no state yet" and is also used briefly to force a re-entry; repeat is a
    /// request to replay the current state, not a real state with handlers.
    /// </summary>
    public enum eAnimState
    {
        invalid = 0,
        repeat,
        nothing,
        on_ground,
        idle,
        hit,
        landing,
        broken,
        fall,
        deploy,
        explode,
    }

    [Space(10)]
    public GameObject ShadowPrefab;
    /// <summary>
    /// Spawned from ShadowPrefab in Initialize; stays null when no prefab is set, which is why
    /// every use below checks it first.
    /// </summary>
    [System.NonSerialized, HideInInspector]
    public Entity Shadow;

    /// <summary>
    /// Serialized kind of prop. It can change at runtime: ChangeCarToDamaged turns car and wagon
    /// types into their damaged versions.
    /// </summary>
    public eType _Type = eType.common;
    public eMaterialType _MaterialType = eMaterialType.undefined;

    [Space(10)]
    public float LandingPosY = 0;

    /// <summary>
    /// Previous, current and pending animation states. _AnimStateNew starts as on_ground while
    /// _AnimState is invalid, so the first state machine pass enters on_ground.
    /// </summary>
    protected eAnimState _AnimStatePrev = eAnimState.invalid;
    protected eAnimState _AnimState = eAnimState.invalid;
    protected eAnimState _AnimStateNew = eAnimState.on_ground;

    /// <summary>
    /// CarSmoke and CarFire record which damage effect is already playing, so each one starts only
    /// once on the way from full health down to the damaged car.
    /// </summary>
    private bool CarSmoke = false;
    private bool CarFire = false;
    public GameObject WheelPrefab;
    public GameObject FruitPrefab;
    /// <summary>
    /// Counts hits on the pear tree; every third hit drops a fruit and the count resets.
    /// </summary>
    private int NumTreeHit = 0;
    /// <summary>
    /// Fruits created on the pear tree in Initialize, still attached to their nodes; DoDamage
    /// throws them off one at a time from the front of the list.
    /// </summary>
    private List<ItemEntity> FruitsOnTree = null;
    public Sprite CarDamagedBody;
    public Sprite CarOriginalBody;

    public bool Undestroyable = false;
    /// <summary>
    /// Seconds in on_ground before the prop breaks by itself; zero or less (the default -1) turns
    /// the countdown off.
    /// </summary>
    public float TimeSelfDestruct = -1;
    private float TimeInitialized = 0;
    /// <summary>
    /// Next time a throttled check may run. Update (for common and smashable types) and
    /// Update_on_ground (for totems) both use it, but a prop has only one type, so only one of them
    /// ever reads it.
    /// </summary>
    private float TimeLastActivationCheck = 0;

    /// <summary>
    /// Set from outside; only read by DropBluePrint, which chest types call when they break.
    /// </summary>
    [System.NonSerialized, HideInInspector]
    public bool DropBluePrintWhenDestroyed = false;

    /// <summary>
    /// NPC held by a cage. Having one changes how DoDamage treats the cage, and breaking the cage
    /// rescues it.
    /// </summary>
    [System.NonSerialized, HideInInspector]
    public NPCEntity PrisonerInCage = null;

    /// <summary>
    /// End of a 0.2 second window after a code-driven hit effect; hits inside the window do not
    /// raise the effect position again.
    /// </summary>
    private float HitEffectAndAnimFromCodeTime = 0;

    /// <summary>
    /// Renderer of the explosive's child named position_sign, found in Initialize; SetSortingOrder
    /// pins it to a fixed sorting order.
    /// </summary>
    private Renderer GroundSignRenderer = null;

    /// <summary>
    /// Set when a grounded player walks into this prop's automatic-damage area; DoDamage then
    /// forces HP to zero so such a prop always breaks in one step.
    /// </summary>
    private bool ReceivedSmashableDamageAutomatically = false;

    /// <summary>
    /// Props live on the Smashable layer and start without gravity; gravity is only switched on
    /// while falling or deploying.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        gameObject.layer = LayerMask.NameToLayer("Smashable");

        UseGravity(false);

        CalculateNearestXFromWidth = true;
    }

    /// <summary>
    /// Runs once; later calls return at the guard. Sets type-specific starting state (half HP for
    /// damaged vehicles, fruits on the pear tree, the explosive's ground sign) and spawns the
    /// shadow.
    /// </summary>
    public override void Initialize()
    {
        if (_Initialized)
        {
            return;
        }

        base.Initialize();

        // Start of the self-destruct countdown; Enter_on_ground overwrites it when a countdown is
        // set.
        TimeInitialized = Time.time;

        if (_Type == eType.damaged_car)
        {
            // Damaged vehicles start at half health, e.g. _MaxHP 200 gives 100 HP and an HP bar at
            // 50 percent, matching the point where an intact car turns damaged.
            _CurrentHP = 0.5f * this._MaxHP;
            SetHPBar(100.0F * _CurrentHP / this._MaxHP);

            ChangeCarBodySprite();
        }
        else if (_Type == eType.damaged_mine_wagon)
        {
            _CurrentHP = 0.5f * this._MaxHP;
            SetHPBar(100.0F * _CurrentHP / this._MaxHP);

            ChangeCarBodySprite();
        }
        else if (_Type == eType.pear_tree)
        {
            // Creates three fruits, one at each node _pear_01 to _pear_03. Each is parented to its
            // node, so it moves with the tree, registered in the map's item list, and marked in
            // use with impact and shadow off so it hangs still until DoDamage throws it.
            for (int i = 0; i < 3; i++)
            {
                GameObject fruitObj = GameManager._Instance.CreateGameObject(FruitPrefab, GetNodeTransform("_pear_0" + (i + 1)).position, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
                ItemEntity fruit = fruitObj.GetComponent<ItemEntity>();
                fruit.Initialize();
                fruit.UniqueSortingOrder = true;
                fruit.transform.parent = GetNodeTransform("_pear_0" + (i + 1));
                fruit.SetSortingOrderByInt(_SortingOrder);
                MapData.GetItems().Add(fruit);
                fruit.SetItemInUse(true);
                fruit.SetAnimState(ItemEntity.eAnimState.idle);
                fruit.ImpactEnabled = false;
                fruit.SetShadowVisible(false);
                if (FruitsOnTree == null)
                {
                    FruitsOnTree = new List<ItemEntity>();
                }
                FruitsOnTree.Add(fruit);
            }
        }
        else if (_Type == eType.explosive)
        {
            // Takes the first renderer named position_sign and stops searching.
            foreach (Renderer r in _Renders)
            {
                if (r.gameObject.name == "position_sign")
                {
                    GroundSignRenderer = r;
                    break;
                }
            }
        }

        // The shadow is placed at the ground point under the prop and moved to the Playfield
        // sorting layer so it draws with the playfield.
        if (ShadowPrefab)
        {
            CalculateGroundPos(this.transform.position, false);
            GameObject shadowObj = GameManager._Instance.CreateGameObject(ShadowPrefab, GroundPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            Shadow = shadowObj.GetComponent<Entity>();
            Shadow.Initialize();

            foreach (Renderer r in Shadow._Renders)
            {
                r.sortingLayerName = "Playfield";
            }
        }
    }

    /// <summary>
    /// Ignores repeat calls once the entity is marked destroyed, so the breaking and exploding
    /// paths can call this without scheduling the destruction twice.
    /// </summary>
    public override void DestroyEntity(float time = 0f)
    {
        if (Destroyed)
        {
            return;
        }

        base.DestroyEntity(time);
    }

    /// <summary>
    /// The shadow is a separate GameObject, so it has to be destroyed together with this one.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Shadow != null)
        {
            Destroy(Shadow.gameObject);
        }
    }

    /// <summary>
    /// Mirrors the flip onto the shadow so both keep facing the same way.
    /// </summary>
    public override void Flip()
    {
        base.Flip();

        if (Shadow)
        {
            Shadow.Flip();
        }
    }


    public override void SetFacingRight(bool value)
    {
        base.SetFacingRight(value);
        if (Shadow)
        {
            Shadow.SetFacingRight(value);
        }
    }

    /// <summary>
    /// Only the X rotation is passed to the shadow; its Y and Z stay at zero so it stays flat on
    /// the ground.
    /// </summary>
    public override void ModifyAnimNodeRotation(float x, float y, float z)
    {
        base.ModifyAnimNodeRotation(x, y, z);

        if (Shadow)
        {
            Shadow.ModifyAnimNodeRotation(x, 0, 0);
        }
    }

    /// <summary>
    /// Nothing runs while the game is paused with time scale zero, including the state machine.
    /// </summary>
    protected override void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        base.Update();

        switch (_Type)
        {
            case eType.car:
            case eType.mine_wagon_acid:
            case eType.mine_wagon_tnt:
                // A burning car loses 10 percent of max HP per second. With _MaxHP 100, fire
                // starts at 75 HP and drains 10 HP per second, so the car reaches 50 HP and turns
                // damaged after about 2.5 seconds.
                if (CarFire)
                {
                    _CurrentHP -= 0.1f * _MaxHP * Time.smoothDeltaTime;
                }
                // ChangeCarToDamaged sets _Type to a damaged type, so this case stops matching and
                // the change happens only once.
                if (_CurrentHP / _MaxHP <= 0.5f)
                {
                    ChangeCarToDamaged();
                }
                break;
            case eType.chest_small:
            case eType.chest_medium:
            case eType.chest_big:
            case eType.chest_camp:
            case eType.chest_supply:
                // A chest that landed as a fallen block stays that way while any player or other
                // damageable entity stands in its block area. When nobody is inside, it is rebuilt
                // as an ordinary ground-unit block, and the category change stops this check from
                // running again.
                if (BlockMapCategory == MapData.eBlockMapCategory.fallen_block && _AnimState != eAnimState.fall)
                {
                    bool found = false;

                    foreach (PlayerEntity player in MapData._Players)
                    {
                        Entity e = MapData.GetFallenBlockEntity(player.transform.position);
                        if (e == this)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // Skips the chest itself, since its own position always lies inside its
                        // own block area.
                        for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
                        {
                            DamageableEntity entity = MapData.GetDamageableEntities()[i];
                            if (entity == this)
                            {
                                continue;
                            }
                            Entity e = MapData.GetFallenBlockEntity(entity.transform.position);
                            if (e == this)
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        MapData.RemoveDynamicPolygonBlockMap(this);
                        BlockMapCategory = MapData.eBlockMapCategory.block_for_ground_units;
                        SetDynamicPolygonBlockMaps();
                    }
                }
                break;
            case eType.common:
            case eType.small_smashable:
            case eType.small_smashable_money_only:
            case eType.medium_smashable:
                // Throttled to once every 0.05 seconds. Undestroyable props are left out because
                // DoDamage would not lower their HP anyway.
                if (!Undestroyable && TimeLastActivationCheck < Time.time)
                {
                    TimeLastActivationCheck = Time.time + 0.05f;

                    if (BlockMapCategory == MapData.eBlockMapCategory.smashable_damage_automatically && _AnimState != eAnimState.fall)
                    {
                        foreach (PlayerEntity player in MapData._Players)
                        {
                            // Players in the air are skipped, so jumping over the area does not
                            // break the prop.
                            if (player.IsMidAir())
                            {
                                continue;
                            }

                            Entity e = MapData.GetSmashableDamageAutomaticallyEntity(player.transform.position);
                            if (e == this)
                            {
                                ReceivedSmashableDamageAutomatically = true;

                                _DoDamageParameters.Clear();
                                _DoDamageParameters.entityWhoAttack = player;
                                // Damage equal to the current HP. The flag set just above also
                                // makes DoDamage force HP to zero, so the prop breaks even if the
                                // damage is changed on the way.
                                _DoDamageParameters.damage1.Damage = 1 * _CurrentHP;
                                _DoDamageParameters.damageAnimType = global::DamageableEntity.eDamageAnimType.hit;
                                _DoDamageParameters.itemType = global::ItemEntity.eItemType.unarmed;
                                // Counts as a hit from behind when the prop faces right and the
                                // player is to its left, or faces left and the player is to its
                                // right.
                                DoDamage(_DoDamageParameters, (GetFacingRight() && player.transform.position.x < transform.position.x) || (!GetFacingRight() && player.transform.position.x > transform.position.x));

                                break;
                            }
                        }
                    }
                }
                break;
        }

        // The state machine runs after the type checks, so a transition they request is handled in
        // the same frame.
        UpdateAnimStateMachine();

        // Records the position after this frame's movement and state changes.
        Position_After_Update = transform.position;
    }




    //------------------------------- Anim -------------------------------//

    void SetAnimStateInternal(eAnimState state)
    {
        _AnimStateNew = state;

        if (_AnimStateNew == _AnimState)
        {
            _AnimStateNew = eAnimState.repeat;
        }
    }

    /// <summary>
    /// Requests a state and applies it at once, running the old state's exit and the new state's
    /// enter before returning.
    /// </summary>
    public void SetAnimState(eAnimState state)
    {
        SetAnimStateInternal(state);
        UpdateAnimStateNew(true);
    }

    /// <summary>
    /// Does nothing while no change is pending. For repeat, the current state is moved into
    /// _AnimStateNew and _AnimState is set to invalid, so the enter handler sees a difference and
    /// replays the state. Example: hit while in hit leads to Exit_hit, then Enter_hit with
    /// _AnimStatePrev left as invalid.
    /// </summary>
    protected void UpdateAnimStateNew(bool exitAnimState)
    {
        if (_AnimState != _AnimStateNew)
        {
            if (exitAnimState)
            {
                UpdateAnimState(_AnimState, false, false, true); // callbacks regarding exit from old animstate
            }

            if (_AnimStateNew == eAnimState.repeat)
            {
                _AnimStateNew = _AnimState;
                _AnimState = eAnimState.invalid;
            }

            UpdateAnimState(_AnimStateNew, true, false, false);
        }
    }

    /// <summary>
    /// Three steps per frame: commit any pending state with its exit, run the current state's
    /// handlers, then commit anything requested during them without calling an exit again. After
    /// the first step current equals pending, so the enter and exit calls in the second step do
    /// nothing unless a handler changed the state.
    /// </summary>
    protected void UpdateAnimStateMachine()
    {
        UpdateAnimStateNew(true);

        UpdateAnimState(_AnimState, true, true, true);

        UpdateAnimStateNew(false);
    }

    /// <summary>
    /// Dispatches to the handlers of one state. invalid and repeat fall to the default case and run
    /// nothing.
    /// </summary>
    void UpdateAnimState(eAnimState animState, bool enter, bool update, bool exit)
    {
        switch (animState)
        {
            case eAnimState.nothing:
                {
                    if (enter)
                    {
                        Enter_nothing();
                    }
                    if (update)
                    {
                        Update_nothing();
                    }
                    if (exit)
                    {
                        Exit_nothing();
                    }
                    break;
                }
            case eAnimState.on_ground:
                {
                    if (enter)
                    {
                        Enter_on_ground();
                    }
                    if (update)
                    {
                        Update_on_ground();
                    }
                    if (exit)
                    {
                        Exit_on_ground();
                    }
                    break;
                }
            case eAnimState.idle:
                {
                    if (enter)
                    {
                        Enter_idle();
                    }
                    if (update)
                    {
                        Update_idle();
                    }
                    if (exit)
                    {
                        Exit_idle();
                    }
                    break;
                }
            case eAnimState.hit:
                {
                    if (enter)
                    {
                        Enter_hit();
                    }
                    if (update)
                    {
                        Update_hit();
                    }
                    if (exit)
                    {
                        Exit_hit();
                    }
                    break;
                }
            case eAnimState.landing:
                {
                    if (enter)
                    {
                        Enter_landing();
                    }
                    if (update)
                    {
                        Update_landing();
                    }
                    if (exit)
                    {
                        Exit_landing();
                    }
                    break;
                }
            case eAnimState.broken:
                {
                    if (enter)
                    {
                        Enter_broken();
                    }
                    if (update)
                    {
                        Update_broken();
                    }
                    if (exit)
                    {
                        Exit_broken();
                    }
                    break;
                }
            case eAnimState.fall:
                {
                    if (enter)
                    {
                        Enter_fall();
                    }
                    if (update)
                    {
                        Update_fall();
                    }
                    if (exit)
                    {
                        Exit_fall();
                    }
                    break;
                }
            case eAnimState.deploy:
                {
                    if (enter)
                    {
                        Enter_deploy();
                    }
                    if (update)
                    {
                        Update_deploy();
                    }
                    if (exit)
                    {
                        Exit_deploy();
                    }
                    break;
                }
            case eAnimState.explode:
                {
                    if (enter)
                    {
                        Enter_explode();
                    }
                    if (update)
                    {
                        Update_explode();
                    }
                    if (exit)
                    {
                        Exit_explode();
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Commits the pending state and returns true only when it differs from the current one. Every
    /// Enter_ handler returns early on false, which makes enter calls safe to repeat.
    /// </summary>
    protected bool OnAnimStateEnter()
    {
        if (_AnimState != _AnimStateNew)
        {
            _AnimStatePrev = _AnimState;
            _AnimState = _AnimStateNew;

            return true;
        }

        return false;
    }

    /// <summary>
    /// True while a different state is pending. Exit_ handlers use it to run their cleanup only
    /// when the state is really being left.
    /// </summary>
    protected bool OnAnimStateExit()
    {
        if (_AnimState != _AnimStateNew)
        {
            return true;
        }

        return false;
    }

    protected virtual void Enter_nothing()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }
    }

    protected virtual void Update_nothing()
    {
    }

    protected virtual void Exit_nothing()
    {
        if (!OnAnimStateExit())
        {
            return;
        }
    }

    protected virtual void Enter_on_ground()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }

        // Each prop gets a random animator speed between 0.8 and 1.1, so neighbouring props do not
        // animate in sync; Exit_on_ground resets it to 1.
        SetAnimatorSpeed(Random.Range(0.8f, 1.1f));

        int hash_on_ground = SmashableEntity._Hash_on_ground;
        // A controller without an on_ground state logs an error and pauses the editor.
        if (!_Animator.HasState(0, hash_on_ground))
        {
            Debug.LogError("No _Hash_on_ground animstate! " + gameObject.name);
            Debug.Break();
        }

        AnimatorPlay(hash_on_ground, 0, 0);

        PlayEffect("on_ground", GetFacingRight(), false);

        SetSortingOrder(transform.position.z);

        // The self-destruct countdown restarts on every entry into on_ground, including the return
        // after each hit. With TimeSelfDestruct 5 and the last entry at time 10, the prop breaks
        // on the first frame after time 15.
        if (TimeSelfDestruct > 0)
        {
            TimeInitialized = Time.time;
        }
    }

    protected virtual void Update_on_ground()
    {
        // Timed-out props go straight to broken without losing HP, so DoHPZeroThings and loot
        // drops do not run on this path.
        if (TimeSelfDestruct > 0 && TimeInitialized + TimeSelfDestruct < Time.time)
        {
            SetAnimState(eAnimState.broken);
            return;
        }

        switch (_Type)
        {
            case eType.healing_totem:
                // Every 0.5 seconds, heals living players on the same team by 5 if their distance
                // on the ground plane (X and Z, height ignored) is under 2.5.
                if (TimeLastActivationCheck < Time.time)
                {
                    TimeLastActivationCheck = Time.time + 0.5f;

                    float radius = 2.5f;
                    Vector3 pos = transform.position;
                    foreach (PlayerEntity player in MapData._Players)
                    {
                        if (player._CurrentHP <= 0)
                        {
                            continue;
                        }
                        if (!AreWeInSameTeam(player))
                        {
                            continue;
                        }

                        DiffVector2.x = player.transform.position.x - pos.x;
                        DiffVector2.y = player.transform.position.z - pos.z;

                        if (DiffVector2.sqrMagnitude < radius * radius)
                        {
                            player.Heal(5);
                        }
                    }
                }
                break;
            case eType.skull_totem:
                // Fires once per second and picks one of three buffs from the whole second of the
                // next check time. Example: at time 12.3 the next check is 13.3, 13 % 3 = 1, so
                // vulnerable is cast. Each buff lasts 1 second and is applied in an area of size
                // 6.
                if (TimeLastActivationCheck < Time.time)
                {
                    TimeLastActivationCheck = Time.time + 1f;

                    if ((int)TimeLastActivationCheck % 3 == 0)
                    {
                        PlayEffect("spell_weak", GetFacingRight(), true);

                        BuffProperty buffParameters = new BuffProperty();
                        buffParameters.Clear();
                        buffParameters.BuffType = global::DamageableEntity.eBuffType.weak;
                        buffParameters.BuffFullSec = 1;
                        buffParameters.BuffPeriodSec = 0;
                        buffParameters.EntityWhoAddedBuff = this;
                        buffParameters.StartTimeFull = Time.time;
                        buffParameters.StartTimePeriod = Time.time;
                        buffParameters.Singleton = true;
                        GameManager._Instance.DoAreaBuff(buffParameters, this, 6, false);
                    }

                    if ((int)TimeLastActivationCheck % 3 == 1)
                    {
                        PlayEffect("spell_vulnerable", GetFacingRight(), true);

                        BuffProperty buffParameters = new BuffProperty();
                        buffParameters.Clear();
                        buffParameters.BuffType = global::DamageableEntity.eBuffType.vulnerable;
                        buffParameters.BuffFullSec = 1;
                        buffParameters.BuffPeriodSec = 0;
                        buffParameters.EntityWhoAddedBuff = this;
                        buffParameters.StartTimeFull = Time.time;
                        buffParameters.StartTimePeriod = Time.time;
                        buffParameters.Singleton = true;
                        GameManager._Instance.DoAreaBuff(buffParameters, this, 6, false);
                    }

                    if ((int)TimeLastActivationCheck % 3 == 2)
                    {
                        PlayEffect("spell_curse_of_chief", GetFacingRight(), true);

                        BuffProperty buffParameters = new BuffProperty();
                        buffParameters.Clear();
                        buffParameters.BuffType = global::DamageableEntity.eBuffType.curse_of_chief;
                        buffParameters.BuffFullSec = 1;
                        buffParameters.BuffPeriodSec = 0;
                        buffParameters.EntityWhoAddedBuff = this;
                        buffParameters.StartTimeFull = Time.time;
                        buffParameters.StartTimePeriod = Time.time;
                        buffParameters.Singleton = true;
                        GameManager._Instance.DoAreaBuff(buffParameters, this, 6, false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Puts back the normal animator speed and stops the looping on_ground effect.
    /// </summary>
    protected virtual void Exit_on_ground()
    {
        if (!OnAnimStateExit())
        {
            return;
        }

        SetAnimatorSpeed(1);

        StopEffect("on_ground", false);
    }

    protected virtual void Enter_idle()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }

        AnimatorPlay(_Hash_idle, 0, 0);

        PlayEffect("idle", GetFacingRight(), false);
    }

    protected virtual void Update_idle()
    {
    }

    protected virtual void Exit_idle()
    {
        if (!OnAnimStateExit())
        {
            return;
        }

        StopEffect("idle", false);
    }

    /// <summary>
    /// An undestroyable cage plays the hit_broken state, and explosives skip the Animator here
    /// because DoDamage plays their hit in code. Random.Range with ints excludes the maximum, so
    /// (1, 3) picks sound 1 or 2 and (1, 5) picks 1 to 4.
    /// </summary>
    protected virtual void Enter_hit()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }

        if (_Type == eType.cage && Undestroyable)
        {
            AnimatorPlay("hit_broken", 0, 0);
        }
        else if (_Type != eType.explosive)
        {
            AnimatorPlay(_Hash_hit, 0, 0);
        }

        PlayEffect("hit", GetFacingRight(), true);

        switch (_MaterialType)
        {
            case eMaterialType.undefined:
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "hit_undefined_" + (Random.Range(1, 3)), true, true, false);
                break;
            case eMaterialType.cloth:
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "hit_cloth", true, true, false);
                break;
            case eMaterialType.metal:
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "hit_metal_" + (Random.Range(1, 5)), true, true, false);
                break;
            case eMaterialType.pot:
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "hit_pot", true, true, false);
                break;
            case eMaterialType.stone:
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "hit_stone_" + (Random.Range(1, 3)), true, true, false);
                break;
            case eMaterialType.wood:
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "hit_wood_" + (Random.Range(1, 5)), true, true, false);
                break;
        }
    }

    protected virtual void Update_hit()
    {
        // Waits until the Animator is actually in the hit state, since the state switch can take a
        // frame to show up.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_hit)
        {
            return;
        }

        // Once the hit clip has played through, the prop returns to on_ground. An undestroyable
        // cage stays in hit: it plays hit_broken, so the hash check above already returns.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            if (_Type == eType.cage && Undestroyable)
            {
            }
            else
            {
                SetAnimState(eAnimState.on_ground);
            }
        }
    }

    protected virtual void Exit_hit()
    {
        if (!OnAnimStateExit())
        {
            return;
        }
    }

    /// <summary>
    /// Plays the landing effect and clip, a random landing sound for chests, and moves the shadow
    /// to the ground point under the prop.
    /// </summary>
    protected virtual void Enter_landing()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }

        PlayEffect("landing", GetFacingRight(), false);

        AnimatorPlay(_Hash_landing, 0, 0);

        switch (_Type)
        {
            case eType.chest_small:
            case eType.chest_medium:
            case eType.chest_big:
            case eType.chest_camp:
            case eType.chest_supply:
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "landing_chest_" + (Random.Range(1, 3)), true, true, false);
                break;
        }

        SetShadowVisible(true);

        CalculateGroundPos(this.transform.position, false);
        if (Shadow)
        {
            Shadow.transform.position = GroundPos;
        }
    }

    protected virtual void Update_landing()
    {
        // Same wait-then-finish pattern as Update_hit: on_ground is requested once the landing
        // clip reaches its end.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_landing)
        {
            return;
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            SetAnimState(eAnimState.on_ground);
        }
    }

    protected virtual void Exit_landing()
    {
        if (!OnAnimStateExit())
        {
            return;
        }

        StopEffect("landing", false);

        // Sorting order is recalculated from depth, since the prop may now be at a new position.
        SetSortingOrder(transform.position.z);
    }

    /// <summary>
    /// Adds the one-shot dust puff of a landing.
    /// </summary>
    void OnEffectLanding()
    {
        PlayEffect("landing_dust", GetFacingRight(), true);
    }

    /// <summary>
    /// A cage opens and frees its prisoner but stays in the scene, made undestroyable with 1 HP so
    /// later hits only play hit_broken. Other props stop blocking ground units, play their broken
    /// effect, fade their shadow and ask for destruction with 10 passed as the delay.
    /// </summary>
    protected virtual void Enter_broken()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }

        SetAnimatorSpeed(Random.Range(0.8f, 1.1f));

        if (_Type == eType.cage)
        {
            AnimatorPlay(_Hash_broken, 0, 0);

            SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "open_cage", true, true, false);

            PrisonerInCage.Rescue();

            Undestroyable = true;

            _CurrentHP = 1;
        }
        else
        {
            MapData.RemoveDynamicPolygonBlockMap(this);
            BlockMapCategory = MapData.eBlockMapCategory.block_for_ground_units;

            PlayEffect("broken", GetFacingRight(), true);

            // Falls back to the idle clip for controllers without a broken state.
            if (_Animator.HasState(0, _Hash_broken))
            {
                AnimatorPlay(_Hash_broken, 0, 0);
            }
            else
            {
                AnimatorPlay(_Hash_idle, 0, 0);
            }

            SetShadowVisible(true);

            CalculateGroundPos(this.transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
                Shadow.FadeOut(0.5f);
            }

            DestroyEntity(10);

            switch (_MaterialType)
            {
                case eMaterialType.undefined:
                    break;
                case eMaterialType.cloth:
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "break_cloth", true, true, false);
                    break;
                case eMaterialType.metal:
                    // Metal vehicles that are already damaged use a dedicated car break sound;
                    // other metal uses one of two random metal sounds.
                    if (_Type == eType.damaged_car || _Type == eType.damaged_mine_wagon)
                    {
                        SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "break_car", true, true, false);
                    }
                    else
                    {
                        SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "break_metal_" + (Random.Range(1, 3)), true, true, false);
                    }
                    break;
                case eMaterialType.pot:
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "break_pot_" + (Random.Range(1, 3)), true, true, false);
                    break;
                case eMaterialType.stone:
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "break_stone", true, true, false);
                    break;
                case eMaterialType.wood:
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "break_wood_" + (Random.Range(1, 4)), true, true, false);
                    break;
            }
        }
    }

    protected virtual void Update_broken()
    {
    }

    protected virtual void Exit_broken()
    {
        if (!OnAnimStateExit())
        {
            return;
        }

        SetAnimatorSpeed(1);
    }

    /// <summary>
    /// Falling plays idle and switches on gravity; the shadow is placed on the ground point under
    /// the prop and faded in so it grows clearer as the prop comes down.
    /// </summary>
    protected virtual void Enter_fall()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }

        AnimatorPlay(_Hash_idle, 0, 0);

        UseGravity(true);

        SetSortingOrder(transform.position.z);

        SetShadowVisible(true);
        CalculateGroundPos(this.transform.position, false);
        if (Shadow)
        {
            Shadow.transform.position = GroundPos;
            Shadow.FadeIn(1f, true);
        }
    }

    protected virtual void Update_fall()
    {
        // Ground height is worked out again every frame, because it can change under the prop
        // while it falls.
        CalculateGroundPos(this.transform.position, false); // because of navmesh layer
        float diff = transform.position.y - GroundPos.y;
        // Lands once the height above ground drops to LandingPosY and snaps to exactly that
        // height. Example: LandingPosY 0.2, y 3.1, ground 3.0 gives diff 0.1, and y becomes 3.1 -
        // 0.1 + 0.2 = 3.2.
        if (diff <= LandingPosY)
        {
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - diff + LandingPosY, this.transform.position.z);
            SetAnimState(eAnimState.landing);
        }
    }

    protected virtual void Exit_fall()
    {
        if (!OnAnimStateExit())
        {
            return;
        }

        UseGravity(false);
    }

    /// <summary>
    /// The prop cannot be damaged while deploying; Exit_deploy turns damage back on. Explosives
    /// also fall under gravity during deploy, with their shadow faded in.
    /// </summary>
    protected virtual void Enter_deploy()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }

        SetDamageable(false);

        if (_Animator.HasState(0, _Hash_deploy))
        {
            AnimatorPlay(_Hash_deploy, 0, 0);
        }

        if (_Type == eType.explosive)
        {
            UseGravity(true);

            SetShadowVisible(true);
            CalculateGroundPos(this.transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
                Shadow.FadeIn(1f, true);
            }
        }
    }

    protected virtual void Update_deploy()
    {
        // Deploy ends in on_ground once the clip completes. Without a deploy state in the Animator
        // the hash never matches, so the prop stays in deploy and cannot be damaged.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_deploy)
        {
            return;
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            SetAnimState(eAnimState.on_ground);
        }
    }

    protected virtual void Exit_deploy()
    {
        if (!OnAnimStateExit())
        {
            return;
        }

        SetDamageable(true);
    }

    /// <summary>
    /// Takes the prop out of the damageable list and the block map first, so it cannot be hit again
    /// or block movement while exploding. It then plays the effect, sound and camera shake, and
    /// deals area damage 0.1 seconds later.
    /// </summary>
    protected virtual void Enter_explode()
    {
        if (!OnAnimStateEnter())
        {
            return;
        }

        MapData.RemoveDamageableEntity(this);

        if (_Animator.HasState(0, _Hash_explode))
        {
            AnimatorPlay(_Hash_explode, 0, 0);
        }
        else
        {
            AnimatorPlay(_Hash_idle, 0, 0);
        }

        MapData.RemoveDynamicPolygonBlockMap(this);

        PlayEffect("explosion", GetFacingRight(), true);

        SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "explosion_small_" + (Random.Range(1, 3)), true, true, false);

        GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.bigger_than_knocked, "walker_droid_explosive", Vector3.zero);

        // Called by name, so renaming DoExplosionAreaDamage silently stops the area damage.
        Invoke("DoExplosionAreaDamage", 0.1f);

        SetShadowVisible(true);
        CalculateGroundPos(this.transform.position, false);
        if (Shadow)
        {
            Shadow.transform.position = GroundPos;
            Shadow.FadeOut(0.5f);
        }
    }

    protected virtual void Update_explode()
    {
        // When the explode clip finishes, the state moves to nothing; leaving explode runs
        // Exit_explode, which asks for destruction.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_explode)
        {
            return;
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            SetAnimState(eAnimState.nothing);
        }
    }

    protected virtual void Exit_explode()
    {
        if (!OnAnimStateExit())
        {
            return;
        }

        // Passes 5 as the destruction delay. DestroyEntity ignores further calls once the entity
        // is marked destroyed.
        DestroyEntity(5);
    }

    public void SetShadowVisible(bool visible)
    {
        if (Shadow)
        {
            Shadow.SetVisible(visible);
        }
    }

    /// <summary>
    /// The shadow is sorted one step behind the prop so it always draws underneath it. The
    /// explosive's ground sign ignores depth and uses a fixed sorting order.
    /// </summary>
    public override void SetSortingOrder(float posZ)
    {
        base.SetSortingOrder(posZ);

        if (Shadow)
        {
            Shadow.SetSortingOrderByInt(_SortingOrder - 1);
        }

        if (GroundSignRenderer)
        {
            GroundSignRenderer.sortingOrder = Constants.GroundSignRendererSortingOrder;
        }
    }

    //------------------------------- DoDamage -------------------------------//

    protected override void DoHPZeroThings(eDamageAnimType damageAnimType, eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage)
    {
        // Runs only once per entity: the flag is cleared at once, so further zero-HP hits do not
        // break the prop or drop loot again.
        if (!this.DoHPZeroThingsCallEnabled)
        {
            return;
        }

        this.DoHPZeroThingsCallEnabled = false;

        // Breaking is requested before any loot is spawned.
        SetAnimState(eAnimState.broken);

        DamageableEntity tempEntityWhoAttack = entityWhoAttack;
        // Luck is 100 when there is no attacker. A player's team leader, if any, replaces the
        // attacker so its luck is the one used.
        float tempPlayersLuck = 100;
        if (tempEntityWhoAttack) // could be null
        {
            PlayerEntity teamLeader = tempEntityWhoAttack.GetTeamLeaderIfPlayerEntity();
            if (teamLeader)
            {
                tempEntityWhoAttack = teamLeader;
            }

            tempPlayersLuck = tempEntityWhoAttack.GetModifiedLuck();
        }

        List<GameObject> itemDrop = null;
        float maxPlayersLuck = 0;
        switch (_Type)
        {
            // Small and medium smashables roll one loot table with the attacker's luck; medium
            // also has a 10 percent chance of an extra weapon. The 1.0 and 1.5 passed with each
            // drop differ by size of the prop.
            case eType.small_smashable_money_only:
                itemDrop = GameManager._Instance.GetItemDropBySmashableSmallMoneyOnly(tempPlayersLuck);
                foreach (GameObject itemD in itemDrop)
                {
                    CreateItemAndDrop(itemD, 1.0f, true);
                }
                break;
            case eType.small_smashable:
                itemDrop = GameManager._Instance.GetItemDropBySmashableSmall(tempPlayersLuck);
                foreach (GameObject itemD in itemDrop)
                {
                    CreateItemAndDrop(itemD, 1.0f, true);
                }
                break;
            case eType.medium_smashable:
                itemDrop = GameManager._Instance.GetItemDropBySmashableMedium(tempPlayersLuck);
                foreach (GameObject itemD in itemDrop)
                {
                    CreateItemAndDrop(itemD, 1.5f, true);
                }
                if (Random.value < 0.1f)
                {
                    GameObject weaponPrefab = GameManager._Instance.GetRandomWeaponPrefab(tempPlayersLuck);
                    if (weaponPrefab)
                    {
                        CreateItemAndDrop(weaponPrefab, 1.5f, true);
                    }
                }
                break;
            case eType.damaged_car:
            case eType.big_smashable:
            case eType.damaged_mine_wagon:
                itemDrop = GameManager._Instance.GetItemDropBySmashableBig(tempPlayersLuck);
                foreach (GameObject itemD in itemDrop)
                {
                    CreateItemAndDrop(itemD, 1.0f, true);
                }

                // Big props and damaged vehicles also roll once for each player on the map: a 5
                // percent chance of that character's own weapon kind, then a 20 percent chance of
                // a random weapon, each using that player's luck.
                foreach (PlayerEntity player in MapData._Players)
                {
                    switch (player._PlayerStringID)
                    {
                        case global::PlayerEntity.ePlayerStringID.punk_girl:
                            if (Random.value < 0.05f)
                            {
                                GameObject weaponPrefab = GameManager._Instance.GetRandomGuitarPrefab(player.GetModifiedLuck());
                                if (weaponPrefab)
                                {
                                    CreateItemAndDrop(weaponPrefab, 1.0f, true);
                                }
                            }
                            break;
                        case global::PlayerEntity.ePlayerStringID.wheelchaired:
                            if (Random.value < 0.05f)
                            {
                                GameObject weaponPrefab = GameManager._Instance.GetRandomWheelchairPrefab(player.GetModifiedLuck());
                                if (weaponPrefab)
                                {
                                    CreateItemAndDrop(weaponPrefab, 1.0f, true);
                                }
                            }
                            break;
                        case global::PlayerEntity.ePlayerStringID.redneck:
                            if (Random.value < 0.05f)
                            {
                                GameObject weaponPrefab = GameManager._Instance.GetRandomBeltPrefab(player.GetModifiedLuck());
                                if (weaponPrefab)
                                {
                                    CreateItemAndDrop(weaponPrefab, 1.0f, true);
                                }
                            }
                            break;
                        case global::PlayerEntity.ePlayerStringID.one_legged:
                            if (Random.value < 0.05f)
                            {
                                GameObject weaponPrefab = GameManager._Instance.GetRandomCrutchPrefab(player.GetModifiedLuck());
                                if (weaponPrefab)
                                {
                                    CreateItemAndDrop(weaponPrefab, 1.0f, true);
                                }
                            }
                            break;
                    }

                    if (Random.value < 0.2f)
                    {
                        GameObject weaponPrefab = GameManager._Instance.GetRandomWeaponPrefab(player.GetModifiedLuck());
                        if (weaponPrefab)
                        {
                            CreateItemAndDrop(weaponPrefab, 1.0f, true);
                        }
                    }
                }
                break;
            case eType.chest_camp:
                // Each player gets a separate roll from the camp chest table.
                foreach (PlayerEntity player in MapData._Players)
                {
                    itemDrop = GameManager._Instance.GetItemDropByChestCamp(player);
                    foreach (GameObject itemD in itemDrop)
                    {
                        CreateItemAndDrop(itemD, 1.0f, true);
                    }
                }
                break;
            case eType.chest_supply:
                // Always makes four weapon rolls at a fixed luck of 100, no matter who opened it.
                for (int i = 0; i < 4; i++)
                {
                    GameObject weaponPrefab = GameManager._Instance.GetRandomWeaponPrefab(100);
                    if (weaponPrefab)
                    {
                        CreateItemAndDrop(weaponPrefab, 1.0f, true);
                    }
                }
                break;
            case eType.chest_small:
                // Chests roll loot once for each player with that player's luck, and keep the
                // highest luck seen for the single blueprint roll at the end. With no players, the
                // blueprint roll uses luck 0.
                maxPlayersLuck = 0;
                foreach (PlayerEntity player in MapData._Players)
                {
                    if (player.GetModifiedLuck() > maxPlayersLuck)
                    {
                        maxPlayersLuck = player.GetModifiedLuck();
                    }

                    itemDrop = GameManager._Instance.GetItemDropByChestSmall(player.GetModifiedLuck());
                    foreach (GameObject itemD in itemDrop)
                    {
                        CreateItemAndDrop(itemD, 1.0f, true);
                    }

                    if (Random.value < 0.9f)
                    {
                        GameObject weaponPrefab = GameManager._Instance.GetRandomWeaponPrefab(player.GetModifiedLuck());
                        if (weaponPrefab)
                        {
                            CreateItemAndDrop(weaponPrefab, 1.0f, true);
                        }
                    }
                }

                DropBluePrint(maxPlayersLuck);
                break;
            case eType.chest_medium:
                maxPlayersLuck = 0;
                foreach (PlayerEntity player in MapData._Players)
                {
                    if (player.GetModifiedLuck() > maxPlayersLuck)
                    {
                        maxPlayersLuck = player.GetModifiedLuck();
                    }

                    itemDrop = GameManager._Instance.GetItemDropByChestMedium(player.GetModifiedLuck());
                    foreach (GameObject itemD in itemDrop)
                    {
                        CreateItemAndDrop(itemD, 1.5f, true);
                    }

                    if (Random.value < 0.2f)
                    {
                        GameObject clothPrefab = GameManager._Instance.GetRandomClothPrefab(player.GetModifiedLuck());
                        if (clothPrefab)
                        {
                            CreateItemAndDrop(clothPrefab, 1.5f, true);
                        }
                    }
                    if (Random.value < 0.3f)
                    {
                        GameObject spellPrefab = GameManager._Instance.GetRandomSpellPrefab(player.GetModifiedLuck());
                        if (spellPrefab)
                        {
                            CreateItemAndDrop(spellPrefab, 1.5f, true);
                        }
                    }
                    if (Random.value < 0.9f)
                    {
                        GameObject weaponPrefab = GameManager._Instance.GetRandomWeaponPrefab(player.GetModifiedLuck());
                        if (weaponPrefab)
                        {
                            CreateItemAndDrop(weaponPrefab, 1.5f, true);
                        }
                    }
                }

                DropBluePrint(maxPlayersLuck);
                break;
            case eType.chest_big:
                maxPlayersLuck = 0;
                foreach (PlayerEntity player in MapData._Players)
                {
                    if (player.GetModifiedLuck() > maxPlayersLuck)
                    {
                        maxPlayersLuck = player.GetModifiedLuck();
                    }

                    itemDrop = GameManager._Instance.GetItemDropByChestBig(player.GetModifiedLuck());
                    foreach (GameObject itemD in itemDrop)
                    {
                        CreateItemAndDrop(itemD, 1.5f, true);
                    }

                    // Big chests give a 20 percent chance of the character's own weapon kind, then
                    // three independent 50 percent rolls for clothing, a spell and a weapon.
                    switch (player._PlayerStringID)
                    {
                        case global::PlayerEntity.ePlayerStringID.punk_girl:
                            if (Random.value < 0.2f)
                            {
                                GameObject weaponPrefab = GameManager._Instance.GetRandomGuitarPrefab(player.GetModifiedLuck());
                                if (weaponPrefab)
                                {
                                    CreateItemAndDrop(weaponPrefab, 1.5f, true);
                                }
                            }
                            break;
                        case global::PlayerEntity.ePlayerStringID.wheelchaired:
                            if (Random.value < 0.2f)
                            {
                                GameObject weaponPrefab = GameManager._Instance.GetRandomWheelchairPrefab(player.GetModifiedLuck());
                                if (weaponPrefab)
                                {
                                    CreateItemAndDrop(weaponPrefab, 1.5f, true);
                                }
                            }
                            break;
                        case global::PlayerEntity.ePlayerStringID.redneck:
                            if (Random.value < 0.2f)
                            {
                                GameObject weaponPrefab = GameManager._Instance.GetRandomBeltPrefab(player.GetModifiedLuck());
                                if (weaponPrefab)
                                {
                                    CreateItemAndDrop(weaponPrefab, 1.5f, true);
                                }
                            }
                            break;
                        case global::PlayerEntity.ePlayerStringID.one_legged:
                            if (Random.value < 0.2f)
                            {
                                GameObject weaponPrefab = GameManager._Instance.GetRandomCrutchPrefab(player.GetModifiedLuck());
                                if (weaponPrefab)
                                {
                                    CreateItemAndDrop(weaponPrefab, 1.5f, true);
                                }
                            }
                            break;
                    }

                    if (Random.value < 0.5f)
                    {
                        GameObject clothPrefab = GameManager._Instance.GetRandomClothPrefab(player.GetModifiedLuck());
                        if (clothPrefab)
                        {
                            CreateItemAndDrop(clothPrefab, 1.5f, true);
                        }
                    }
                    if (Random.value < 0.5f)
                    {
                        GameObject spellPrefab = GameManager._Instance.GetRandomSpellPrefab(player.GetModifiedLuck());
                        if (spellPrefab)
                        {
                            CreateItemAndDrop(spellPrefab, 1.5f, true);
                        }
                    }
                    if (Random.value < 0.5f)
                    {
                        GameObject weaponPrefab = GameManager._Instance.GetRandomWeaponPrefab(player.GetModifiedLuck());
                        if (weaponPrefab)
                        {
                            CreateItemAndDrop(weaponPrefab, 1.5f, true);
                        }
                    }
                }

                DropBluePrint(maxPlayersLuck);
                break;
        }
    }

    /// <summary>
    /// Drops at most one blueprint, and only when DropBluePrintWhenDestroyed is set. The chance
    /// depends on the active mission, and mission types not listed here drop none.
    /// </summary>
    void DropBluePrint(float maxPlayerLuck)
    {
        if (DropBluePrintWhenDestroyed)
        {
            GameObject bluePrintPrefab = null;
            switch (GameManager._Instance.ActiveMissionType)
            {
                case GameManager.eMissionType.mission_1:
                    {
                        // Mission 1 starts at 80 percent, or 70 percent if any player has traits
                        // enabled.
                        float chance = 0.8f;

                        foreach (PlayerEntity player in MapData._Players)
                        {
                            if (player.IsTraitsEnabled())
                            {
                                chance = 0.7f;
                                break;
                            }
                        }

                        float maxFoundBluePrints = 0;
                        foreach (PlayerEntity player in MapData._Players)
                        {
                            PlayerProgress progress = GameManager._Instance.GetPlayerProgress(player._PlayerId);
                            if (progress != null)
                            {
                                float f = progress.GetNumFoundBluePrints();
                                if (f > maxFoundBluePrints)
                                {
                                    maxFoundBluePrints = f;
                                }
                            }
                        }

                        // A high blueprint count of any player replaces the chance set above,
                        // including the trait-based one: 50 percent above the larger limit, 60
                        // percent above the middle one.
                        if (maxFoundBluePrints > Constants.NumFoundBluePrintsALot)
                        {
                            chance = 0.5f;
                        }
                        else if (maxFoundBluePrints > Constants.NumFoundBluePrintsMiddle)
                        {
                            chance = 0.6f;
                        }

                        // While two or fewer mission rooms are active, a blueprint always drops.
                        if (Random.value < chance || GameManager._Instance.GetMissionRoomNumActive() <= 2)
                        {
                            bluePrintPrefab = GameManager._Instance.GetRandomBluePrintPrefab(maxPlayerLuck);
                        }
                        break;
                    }
                case GameManager.eMissionType.mission_2:
                    {
                        float chance = 0.5f;

                        if (Random.value < chance)
                        {
                            bluePrintPrefab = GameManager._Instance.GetRandomBluePrintPrefab(maxPlayerLuck);
                        }
                        break;
                    }
                case GameManager.eMissionType.mission_3:
                    {
                        float chance = 0.4f;

                        if (Random.value < chance)
                        {
                            bluePrintPrefab = GameManager._Instance.GetRandomBluePrintPrefab(maxPlayerLuck);
                        }
                        break;
                    }
                case GameManager.eMissionType.mission_4:
                    {
                        float chance = 0.3f;

                        if (Random.value < chance)
                        {
                            bluePrintPrefab = GameManager._Instance.GetRandomBluePrintPrefab(maxPlayerLuck);
                        }
                        break;
                    }
            }

            if (bluePrintPrefab)
            {
                CreateItemAndDrop(bluePrintPrefab, 1.5f, true);
            }
        }
    }

    /// <summary>
    /// Order matters: the damageable check, broken props (except cages), cage rules and falling
    /// props come first, each returning false. Damage is then reshaped for the type and applied,
    /// and the prop either breaks or enters hit. It returns true when damage was applied, false
    /// when refused or when the prop is undestroyable.
    /// </summary>
    public override bool DoDamage(DoDamageParameters p, bool attackedFromBack)
    {
        if (!IsDamageable(p.entityWhoAttack))
        {
            return false;
        }

        if (_Type != eType.cage && _AnimState == eAnimState.broken)
        {
            return false;
        }

        // A cage holding a prisoner only accepts hits from players, and only while some player is
        // within 6 units on the ground plane (squared distance under 36).
        if (_Type == eType.cage && PrisonerInCage != null)
        {
            bool found = false;
            foreach (PlayerEntity player in MapData._Players)
            {
                DiffVector2.x = player.transform.position.x - transform.position.x;
                DiffVector2.y = player.transform.position.z - transform.position.z;

                if (DiffVector2.sqrMagnitude < 36)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                return false;
            }

            if (!(p.entityWhoAttack is PlayerEntity))
            {
                return false;
            }

            // While any enemies have been created on the map, each damage part against the cage is
            // capped at 1.
            if (MapData.NumCreatedEnemies != 0)
            {
                p.damage1.Damage = Mathf.Min(p.damage1.Damage, 1);
                p.damage2.Damage = Mathf.Min(p.damage2.Damage, 1);
                p.damage3.Damage = Mathf.Min(p.damage3.Damage, 1);
            }
        }

        if (_AnimState == eAnimState.fall)
        {
            return false;
        }

        // Vehicles take at most 10 percent of max HP from each damage part, so they pass through
        // the smoke and fire stages instead of breaking at once.
        if (_Type == eType.car || _Type == eType.mine_wagon_acid || _Type == eType.mine_wagon_tnt)
        {
            p.damage1.Damage = Mathf.Min(p.damage1.Damage, 0.1f * _MaxHP);
            p.damage2.Damage = Mathf.Min(p.damage2.Damage, 0.1f * _MaxHP);
            p.damage3.Damage = Mathf.Min(p.damage3.Damage, 0.1f * _MaxHP);
        }
        else if (_Type == eType.healing_totem || _Type == eType.scarecrow || _Type == eType.skull_totem)
        {
            // Totems and the scarecrow ignore bleed, smoke and poison. All types then turn every
            // part into normal damage.
            switch (p.damage1.DamageType)
            {
                case eDamageType.bleed:
                case eDamageType.smoke:
                case eDamageType.poison:
                    p.damage1.Damage = 0;
                    break;
            }
            switch (p.damage2.DamageType)
            {
                case eDamageType.bleed:
                case eDamageType.smoke:
                case eDamageType.poison:
                    p.damage2.Damage = 0;
                    break;
            }
            switch (p.damage3.DamageType)
            {
                case eDamageType.bleed:
                case eDamageType.smoke:
                case eDamageType.poison:
                    p.damage3.Damage = 0;
                    break;
            }

            p.damage1.DamageType = eDamageType.normal;
            p.damage2.DamageType = eDamageType.normal;
            p.damage3.DamageType = eDamageType.normal;
        }
        else
        {
            p.damage1.DamageType = eDamageType.normal;
            p.damage2.DamageType = eDamageType.normal;
            p.damage3.DamageType = eDamageType.normal;
        }

        // Damage over time and extra damage entries are removed, so props only take the direct
        // part of a hit.
        p.damage1.DOT = false;
        p.damage2.DOT = false;
        p.damage3.DOT = false;
        if (p.damage4AndMore != null)
        {
            p.damage4AndMore.Clear();
            p.damage4AndMore = null;
        }

        // HP before the hit, passed to DoHPZeroThings.
        float hpBeforeDamage = _CurrentHP;

        // Undestroyable props still run the reactions below, but their HP never drops.
        if (!Undestroyable)
        {
            DoDamageBase(p, attackedFromBack);

            // A clumsy attacker hitting unarmed breaks the prop in one blow.
            if (p.entityWhoAttack && p.entityWhoAttack.GetTrait(eTrait.clumsy) && p.itemType == global::ItemEntity.eItemType.unarmed)
            {
                _CurrentHP = 0;
            }

            if (ReceivedSmashableDamageAutomatically)
            {
                _CurrentHP = 0;
            }
        }

        if (attackedFromBack)
        {
            ReactForAttackFromBack(_CurrentHP <= 0, false);
        }

        if (_CurrentHP <= 0)
        {
            DoHPZeroThings(p.damageAnimType, p.damage1.DamageType, p.itemType, p.entityWhoAttack, hpBeforeDamage);

            return true;
        }

        if (_Type == eType.car || _Type == eType.mine_wagon_acid || _Type == eType.mine_wagon_tnt)
        {
            // Vehicle stages from the HP ratio, checked from the most severe down. Example, _MaxHP
            // 200: 180 HP (0.9) starts smoke, 140 HP (0.7) replaces smoke with fire, 100 HP (0.5)
            // turns the vehicle damaged.
            if (_CurrentHP / _MaxHP <= 0.5f)
            {
                ChangeCarToDamaged();
            }
            else if (_CurrentHP / _MaxHP <= 0.75f)
            {
                if (!CarFire)
                {
                    CarFire = true;
                    StopEffect("car_smoke", false);
                    // Acid wagons use the acid loop instead of the smoke loop, so the matching
                    // loop is stopped here.
                    SoundManager._Instance.StopSfx(this.gameObject, _Type == eType.mine_wagon_acid ? "loop_acid" : "loop_smoke", true);
                    PlayEffect("car_fire", GetFacingRight(), true);
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "loop_fire", false, false, false);
                }
            }
            else if (_CurrentHP / _MaxHP <= 0.95f)
            {
                if (!CarSmoke)
                {
                    CarSmoke = true;
                    PlayEffect("car_smoke", GetFacingRight(), true);
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, (_Type == eType.mine_wagon_acid ? "loop_acid" : "loop_smoke"), false, false, false);
                }
            }
        }

        if (_Type == eType.pear_tree)
        {
            NumTreeHit++;
            // Every third hit throws the front fruit from the tree, moving it and its shadow under
            // the map and back to unit scale first. Once the list is empty, further hits throw
            // nothing.
            if (NumTreeHit >= 3)
            {
                NumTreeHit = 0;

                if (FruitsOnTree.Count > 0)
                {
                    ItemEntity fruit = FruitsOnTree[0];
                    fruit.transform.parent = MapData.transform;
                    if (fruit.Shadow)
                    {
                        fruit.Shadow.transform.parent = MapData.transform;
                    }
                    fruit.transform.localScale = Vector3.one;
                    fruit.UniqueSortingOrder = true;
                    _ThrowParameters.Clear();
                    _ThrowParameters.entityWhoThrown = this;
                    _ThrowParameters.doDamageWhenThrown = false;
                    _ThrowParameters.throwingRight = true;
                    _ThrowParameters.directionXY = Random.Range(0f, 90f);
                    _ThrowParameters.directionZ = Random.Range(85f, 65f); ;
                    _ThrowParameters.force = Random.Range(0.5f, 1f);
                    _ThrowParameters.forceInCurveY = 0;
                    _ThrowParameters.rotation = 0;
                    _ThrowParameters.randomRotation = false;
                    fruit.StartThrowInCurve(_ThrowParameters);
                    FruitsOnTree.RemoveAt(0);
                }
            }
        }

        // Hitting a cage also triggers the prisoner's interaction with that player, but not again
        // while the cage is still in its hit state.
        if (_Type == eType.cage && PrisonerInCage != null && p.entityWhoAttack is PlayerEntity && _AnimState != eAnimState.hit)
        {
            PrisonerInCage.DoNPCInteraction(p.entityWhoAttack as PlayerEntity);
        }

        if (_Type == eType.explosive)
        {
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
        }

        // Always enters hit, even if it is already current, so the clip and hit sound restart on
        // every accepted hit.
        SetAnimState(eAnimState.hit);

        if (Undestroyable)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clears damage over time, the smoke and fire effects and their sound loops, then plays the
    /// explosion. Wheels, area damage and the new body sprite follow by timer. Changing _Type here
    /// makes later calls see a damaged type.
    /// </summary>
    void ChangeCarToDamaged()
    {
        StopAllDOTs();

        CarSmoke = false;
        CarFire = false;
        StopEffect("car_smoke", false);
        SoundManager._Instance.StopSfx(this.gameObject, _Type == eType.mine_wagon_acid ? "loop_acid" : "loop_smoke", true);
        StopEffect("car_fire", false);
        SoundManager._Instance.StopSfx(this.gameObject, "loop_fire", true);
        PlayEffect("car_explosion", GetFacingRight(), true);
        SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "explosion_" + (Random.Range(1, 3)), true, true, false);

        // The delays stagger the effects: area damage at 0.2 seconds, wheels at 0.3 and 0.4, body
        // sprite at 0.5. The methods are found by name.
        Invoke("CreateWheel1", 0.3f);
        Invoke("CreateWheel2", 0.4f);
        Invoke("ChangeCarBodySprite", 0.5f);

        switch (_Type)
        {
            case eType.mine_wagon_acid:
                // An acid wagon uses the acid explosion, which adds acid damage over time; TNT
                // wagons and cars share the car explosion.
                _Type = eType.damaged_mine_wagon;
                Invoke("DoMineWagonAcidExplosionAreaDamage", 0.2f);
                break;
            case eType.mine_wagon_tnt:
                _Type = eType.damaged_mine_wagon;
                Invoke("DoCarExplosionAreaDamage", 0.2f);
                break;
            default:
                _Type = eType.damaged_car;
                Invoke("DoCarExplosionAreaDamage", 0.2f);
                break;
        }
    }

    /// <summary>
    /// Throws a wheel from the _wheel_01 node at a direction of 30 to 60, which InitWheelItem sends
    /// away from the way the vehicle faces.
    /// </summary>
    void CreateWheel1()
    {
        if (WheelPrefab != null)
        {
            Transform node = GetNodeTransform("_wheel_01");
            Quaternion rotation = Quaternion.identity;
            rotation.eulerAngles = new Vector3(0, 0, node.eulerAngles.z);
            GameObject thrownItemObj = GameManager._Instance.CreateGameObject(WheelPrefab, new Vector3(node.position.x, node.position.y, node.position.z), rotation, GameManager.eParentType.mapdata, MapData);
            InitWheelItem(thrownItemObj, Random.Range(30f, 60f), Random.Range(4f, 6f), 0, true);
        }
    }

    /// <summary>
    /// Throws a wheel from the _wheel_02 node at 120 to 150, which InitWheelItem mirrors so the
    /// wheel flies toward the facing side.
    /// </summary>
    void CreateWheel2()
    {
        if (WheelPrefab != null)
        {
            Transform node = GetNodeTransform("_wheel_02");
            Quaternion rotation = Quaternion.identity;
            rotation.eulerAngles = new Vector3(0, 0, node.eulerAngles.z);
            GameObject thrownItemObj = GameManager._Instance.CreateGameObject(WheelPrefab, new Vector3(node.position.x, node.position.y, node.position.z), rotation, GameManager.eParentType.mapdata, MapData);
            InitWheelItem(thrownItemObj, Random.Range(120f, 150f), Random.Range(4f, 6f), 0, true);
        }
    }

    void InitWheelItem(GameObject obj, float direction, float force, float deltaZ, bool pickableItem)
    {
        ItemEntity item = obj.GetComponent<ItemEntity>();
        item.Initialize();

        // Collision with entities is turned back on 2 seconds later, so the wheel does not hit
        // things right after it appears.
        item.CollisionWithEntitiesEnabled = false;
        item.Invoke("EnableCollisionWithEntities", 2.0f);

        // UniqueSortingOrder is off only while the sorting order is set from this vehicle's depth,
        // then switched back on.
        item.UniqueSortingOrder = false;
        item.SetSortingOrder(transform.position.z - deltaZ);
        item.UniqueSortingOrder = true;

        MapData.GetItems().Add(item);
        item.SetItemInUse(true);
        item.SetAnimState(ItemEntity.eAnimState.break_away);
        item.ImpactEnabled = false;
        // Directions above 90 are mirrored, e.g. 130 becomes 50, and flip the throw side to the
        // vehicle's facing. This only decides throwingRight; the throw angles are drawn at random
        // below.
        bool throwingRight = !GetFacingRight();
        if (direction > 90)
        {
            direction = 180 - direction;
            throwingRight = GetFacingRight();
        }
        // A wheel facing the other way is flipped while keeping its Z rotation, so the tilt taken
        // from the wheel node survives.
        if (item.GetFacingRight() != GetFacingRight())
        {
            Quaternion rotation = item.transform.rotation;
            item.Flip();
            item.transform.rotation = Quaternion.Euler(item.transform.rotation.eulerAngles.x, item.transform.rotation.eulerAngles.y, rotation.eulerAngles.z);
        }
        item.ModifyAnimNodeRotation((item.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, item.transform.rotation.eulerAngles.y, item.transform.rotation.eulerAngles.z);
        item.transform.rotation = Quaternion.identity;
        // Moves the wheel onto this vehicle's depth and turns the depth difference into extra
        // height through Constants.AnimRotationXTan.
        item.transform.position = new Vector3(item.transform.position.x, item.transform.position.y + (item.transform.position.z - transform.position.z) * Constants.AnimRotationXTan, transform.position.z);
        item._PickableItem = pickableItem;
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = false;
        _ThrowParameters.throwingRight = throwingRight;
        _ThrowParameters.directionXY = Random.Range(0f, 90f);
        _ThrowParameters.directionZ = Random.Range(-90f, 45f); ;
        _ThrowParameters.force = force;
        _ThrowParameters.forceInCurveY = Random.Range(7f, 12f);
        _ThrowParameters.rotation = 0;
        _ThrowParameters.randomRotation = false;
        item.StartThrowInCurve(_ThrowParameters);
    }

    /// <summary>
    /// Explosion for cars and TNT wagons: 20 to 30 explosion damage plus 4 seconds of fire ticking
    /// every 0.2 seconds, in an area as wide as this prop.
    /// </summary>
    private void DoCarExplosionAreaDamage()
    {
        _DoDamageParameters.Clear();
        _DoDamageParameters.itemType = global::ItemEntity.eItemType.frag_grenade;
        _DoDamageParameters.damageAnimType = global::DamageableEntity.eDamageAnimType.knock;
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.Damage = Random.Range(20f, 30f);
        _DoDamageParameters.damage1.DamageType = global::DamageableEntity.eDamageType.explosion;
        _DoDamageParameters.damage2.DOT = true;
        _DoDamageParameters.damage2.DOTFullSec = 4;
        _DoDamageParameters.damage2.DOTPeriodSec = 0.2f;
        _DoDamageParameters.damage2.Damage = 1;
        _DoDamageParameters.damage2.DamageType = global::DamageableEntity.eDamageType.fire;
        GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, _Width, 0);
    }

    /// <summary>
    /// Acid wagon explosion: same direct hit, a shorter 2 second fire, and 6 seconds of acid
    /// ticking once per second.
    /// </summary>
    private void DoMineWagonAcidExplosionAreaDamage()
    {
        _DoDamageParameters.Clear();
        _DoDamageParameters.itemType = global::ItemEntity.eItemType.frag_grenade;
        _DoDamageParameters.damageAnimType = global::DamageableEntity.eDamageAnimType.knock;
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.Damage = Random.Range(20f, 30f);
        _DoDamageParameters.damage1.DamageType = global::DamageableEntity.eDamageType.explosion;
        _DoDamageParameters.damage2.DOT = true;
        _DoDamageParameters.damage2.DOTFullSec = 2;
        _DoDamageParameters.damage2.DOTPeriodSec = 0.2f;
        _DoDamageParameters.damage2.Damage = 1;
        _DoDamageParameters.damage2.DamageType = global::DamageableEntity.eDamageType.fire;
        _DoDamageParameters.damage3.DOT = true;
        _DoDamageParameters.damage3.DOTFullSec = 6;
        _DoDamageParameters.damage3.DOTPeriodSec = 1;
        _DoDamageParameters.damage3.Damage = 1;
        _DoDamageParameters.damage3.DamageType = global::DamageableEntity.eDamageType.acid;
        GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, _Width, 0);
    }

    /// <summary>
    /// Swaps the sprite of the first child named body. The current sprite is stored as the original
    /// the first time, so later swaps can restore it; other types leave the sprite untouched.
    /// </summary>
    void ChangeCarBodySprite()
    {
        Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in transforms)
        {
            if (t.gameObject.name == "body")
            {
                if (CarOriginalBody == null)
                {
                    CarOriginalBody = t.GetComponent<SpriteRenderer>().sprite;
                }

                switch (_Type)
                {
                    case eType.car:
                    case eType.mine_wagon_acid:
                    case eType.mine_wagon_tnt:
                        t.GetComponent<SpriteRenderer>().sprite = CarOriginalBody;
                        break;
                    case eType.damaged_car:
                    case eType.damaged_mine_wagon:
                        t.GetComponent<SpriteRenderer>().sprite = CarDamagedBody;
                        break;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Unity calls this when the component is changed in the editor, so changing a vehicle type
    /// shows the matching body sprite right away.
    /// </summary>
    void OnValidate()
    {
        switch (_Type)
        {
            case eType.car:
            case eType.damaged_car:
            case eType.mine_wagon_acid:
            case eType.mine_wagon_tnt:
            case eType.damaged_mine_wagon:
                ChangeCarBodySprite();
                break;
        }
    }

    /// <summary>
    /// Only requests explode; all the explosion work happens in Enter_explode.
    /// </summary>
    private void OnExplode()
    {
        SetAnimState(eAnimState.explode);
    }

    /// <summary>
    /// Area damage of the exploding prop: 20 to 30 explosion damage and 4 seconds of fire in an
    /// area of size 2.
    /// </summary>
    private void DoExplosionAreaDamage()
    {
        _DoDamageParameters.Clear();
        _DoDamageParameters.itemType = global::ItemEntity.eItemType.frag_grenade;
        _DoDamageParameters.damageAnimType = global::DamageableEntity.eDamageAnimType.knock;
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.Damage = Random.Range(20f, 30f);
        _DoDamageParameters.damage1.DamageType = global::DamageableEntity.eDamageType.explosion;
        _DoDamageParameters.damage2.DOT = true;
        _DoDamageParameters.damage2.DOTFullSec = 4;
        _DoDamageParameters.damage2.DOTPeriodSec = 0.2f;
        _DoDamageParameters.damage2.Damage = 1;
        _DoDamageParameters.damage2.DamageType = global::DamageableEntity.eDamageType.fire;
        GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, 2, 0);
    }

    /// <summary>
    /// Plays the hit effect and movement in code for props without an Animator hit state;
    /// no_damageanim and alone hits do nothing. Within 0.2 seconds of the last one, the position is
    /// not raised, so quick hits do not push the prop higher.
    /// </summary>
    public void DoHitEffectAndAnimFromCode(DamageableEntity.eDamageAnimType damageAnimType, DamageableEntity entityWhoAttack, bool enableMatchTarget)
    {
        if (damageAnimType == global::DamageableEntity.eDamageAnimType.no_damageanim || damageAnimType == global::DamageableEntity.eDamageAnimType.alone)
        {
            return;
        }

        bool gravityUsed = IsGravityUsed();

        if (HitEffectAndAnimFromCodeTime > Time.time)
        {
            gravityUsed = false;
        }
        else
        {
            HitEffectAndAnimFromCodeTime = Time.time + 0.2f;
        }

        Vector3 hitEffectPos = transform.position;

        if (entityWhoAttack)
        {
            float attackPosX = entityWhoAttack.transform.position.x;
            // A character that has started an attack is judged from where the attack began, so the
            // effect faces away from the attack's start even if the attacker has since moved.
            if (entityWhoAttack is global::CharacterEntity && (entityWhoAttack as global::CharacterEntity).AttackStartTime > 0.0f)
            {
                attackPosX = (entityWhoAttack as global::CharacterEntity).AttackStartPosX;
            }
            PlayEffect("hit", (transform.position.x - attackPosX) < 0, true);

            if (gravityUsed)
            {
                hitEffectPos.y = hitEffectPos.y + 0.2f;
            }
        }
        else
        {
            PlayEffect("hit", GetFacingRight(), true);

            if (gravityUsed)
            {
                hitEffectPos.y = hitEffectPos.y + 0.2f;
            }
        }

        if (enableMatchTarget)
        {
            if (IsGravityUsed())
            {
                UseGravity(true); // matchtarget works only when gravity is used
            }
            // Moves the prop toward the hit position over 0.1 seconds.
            MatchTarget(hitEffectPos, 0.1f, true, GroundUnit, true);
        }
    }
}
