/*
 * Defines the state vocabulary that CharacterEntity and its subclasses share: an animation-state
 * enum, a table of precomputed Animator hashes, two serializable sprite-set records and an
 * AI-state enum. The hashes are static fields computed with Animator.StringToHash when the type's
 * statics initialize, so each name is hashed once rather than on every call, and Animator methods
 * that take an int id can use them directly. Both enums carry explicit, widely spaced numbers
 * rather than relying on declaration order. Nothing here links an enum member to a hash. The
 * string passed to each hash, not the field name, is what must match a state or parameter name in
 * the Animator controller.
 */
using System;
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
    /// <summary>
    /// Members are numbered in steps of ten so a variant can take the next free number beside its
    /// base without renumbering anything, as hit = 160 with hit_from_back = 161, or lie = 410 with
    /// lie_and_stand_up_automatically = 411. Because every value is explicit, moving a member
    /// changes nothing, but editing a number changes which member any stored integer casts back to.
    /// </summary>
    public enum eAnimState
    {
        /// <summary>
        /// Zero makes invalid the value of default(eAnimState) and of any eAnimState field never
        /// assigned, so an unset state reads as invalid rather than as idle.
        /// </summary>
        invalid = 0,

        repeat = 10, //指定播放格OR直到特定動態結束都是這個狀態

        /* Basic Animations */

        idle = 20,
        move = 30,
        roll = 40,
        dash_forward = 45,
        dash_back = 50,

        /* Attack Animations */
        attack_light = 60,
        attack_heavy = 70,
        attack_back = 80, // Back Attack
        attack_run = 90,
        attack_special = 100,
        under_attack_special = 110,

        inventory_item_pickup = 120,
        weapon_item_pickup = 130,
        weapon_item_attack = 140,
        weapon_item_throw = 150,

        hit = 160,
        hit_from_back = 161,

        knocked = 170,
        knocked_shotgun = 180,
        standup = 190,

        stunned = 200,

        execute = 210,

        break_away = 220, // Attack break pose

        die = 230,
        die_alone = 240,
        die_gas = 250,
        die_electricity = 260,
        die_acid = 270,

        /* Jump Animations */
        jump_up = 280,
        jump_down = 290,
        jump_landing = 300,

        /* Jump Attack Animations */
        air_attack_light = 310,
        air_attack_heavy = 320,
        air_item_throw = 330,

        air_knocked = 340,

        air_hit = 350,
        air_break_away = 360,

        block = 370,
        block_hit = 380,

        counter_attack = 390,

        cough = 400,

        lie = 410,
        lie_and_stand_up_automatically = 411,

        push = 420,
        pushed = 430,

        yx_attack = 440,
        yx_die = 450,
        yx_hit_up = 460,
        yx_hit_down = 470,

        grab_enemy = 480,
        grabbed = 490,
        twirl_enemy = 500,
        twirled = 510,
        throw_enemy = 520,
        throwed = 530,

        eat = 540,
        drink = 550,
        happy = 560,
        create_spell = 570,
        enraged = 580,

        hang_up = 590,
        hang_down = 600,
        hang_attack = 610,

        drone_call = 620,
        drone_control = 630,
        drone_hit = 640,

        special_weapon_deploy = 650,
        special_weapon_attack = 660,
        special_weapon_hit = 670,

        door_exit = 680,
        door_enter = 690,
        /// <summary>
        /// spawn_enter = 695 uses a gap inside the ten-step spacing, between door_enter = 690 and
        /// trap_hit = 700.
        /// </summary>
        spawn_enter = 695,
        trap_hit = 700,

        prepare_to_run = 710,

        do_cpr = 720,

        frozen = 730,
        frozen_hit = 740,
        frozen_hit_from_back = 741,

        bear_trapped = 750,

        dance = 760,

        maul = 770,
        comeback_attack_x = 780,
        throw_unique_item = 790,

        attack_charge = 800,
        attack_spin = 810,

        bladearm_grabbed = 820,

        use_inventory_item = 830,
        throw_inventory_item = 840,
        deploy_inventory_item = 850,

        // Boss 戰使用動作
        boss_start = 1000,
        /// <summary>
        /// Boss states form their own block starting at 1000, well above the regular states that
        /// end at 850. That lets boss_start_idle sit at 1001 and the attacks step by ten up to
        /// 1060, while boss_phase_change takes 1490 near the top of the block.
        /// </summary>
        boss_start_idle= 1001,
        boss_attack_01 = 1010,
        boss_attack_02 = 1020,
        boss_attack_03 = 1030,
        boss_attack_04 = 1040,
        boss_attack_05 = 1050,
        boss_attack_06 = 1060,
        boss_phase_change = 1490,

        /// <summary>
        /// teleport = 2000 lies outside both blocks. eAIState.teleport is 1500, so the two enums
        /// cannot be converted into each other by an integer cast.
        /// </summary>
        teleport = 2000,
    }
    /// <summary>
    /// StringToHash returns the same int for the same string, so each field equals the id the
    /// Animator uses for a state or parameter of that name. A name the controller lacks yields a
    /// hash that matches nothing in it.
    /// </summary>
    protected static int _Hash_idle = Animator.StringToHash("idle");
    protected static int _Hash_hit = Animator.StringToHash("hit");
    protected static int _Hash_hit_from_back = Animator.StringToHash("hit_from_back");
    /// <summary>
    /// Knocked is split into _ph_start, _ph_loop and _ph_last hashes, so the single
    /// eAnimState.knocked corresponds to three Animator names. The shotgun variant below repeats
    /// the same three-part pattern.
    /// </summary>
    protected static int _Hash_knocked_ph_start = Animator.StringToHash("knocked_ph_start");
    protected static int _Hash_knocked_ph_loop = Animator.StringToHash("knocked_ph_loop");
    protected static int _Hash_knocked_ph_last = Animator.StringToHash("knocked_ph_last");
    protected static int _Hash_knocked_shotgun_ph_start = Animator.StringToHash("knocked_shotgun_ph_start");
    protected static int _Hash_knocked_shotgun_ph_loop = Animator.StringToHash("knocked_shotgun_ph_loop");
    protected static int _Hash_knocked_shotgun_ph_last = Animator.StringToHash("knocked_shotgun_ph_last");
    protected static int _Hash_standup = Animator.StringToHash("standup");
    protected static int _Hash_stunned = Animator.StringToHash("stunned");
    protected static int _Hash_pushed = Animator.StringToHash("pushed");
    protected static int _Hash_enraged = Animator.StringToHash("enraged");
    protected static int _Hash_dance = Animator.StringToHash("dance");
    protected static int _Hash_maul = Animator.StringToHash("maul");
    protected static int _Hash_comeback_attack_x = Animator.StringToHash("comeback_attack_x");
    protected static int _Hash_throw_unique_item = Animator.StringToHash("throw_unique_item");
    protected static int _Hash_teleport_out = Animator.StringToHash("teleport_out");
    protected static int _Hash_teleport_in = Animator.StringToHash("teleport_in");
    /// <summary>
    /// The string differs from the field name: break_away hashes "break". Renaming the field is
    /// harmless, but a change to the string must be matched by a rename in the controller.
    /// </summary>
    protected static int _Hash_break_away = Animator.StringToHash("break");
    protected static int _Hash_die = Animator.StringToHash("die");
    protected static int _Hash_die_alone = Animator.StringToHash("die_alone");
    protected static int _Hash_die_gas = Animator.StringToHash("die_gas");
    protected static int _Hash_die_electricity = Animator.StringToHash("die_electricity");
    protected static int _Hash_die_acid = Animator.StringToHash("die_acid");
    protected static int _Hash_move = Animator.StringToHash("move");
    protected static int _Hash_move_back = Animator.StringToHash("move_back");
    protected static int _Hash_run = Animator.StringToHash("run");
    protected static int _Hash_roll = Animator.StringToHash("roll");
    protected static int _Hash_dash_forward = Animator.StringToHash("dash_forward");
    protected static int _Hash_dash_back = Animator.StringToHash("dash_back");
    /// <summary>
    /// Hashes "pickup_item", not the field's inventory_item_pickup.
    /// </summary>
    protected static int _Hash_inventory_item_pickup = Animator.StringToHash("pickup_item");
    protected static int _Hash_eat = Animator.StringToHash("eat");
    protected static int _Hash_drink = Animator.StringToHash("drink");
    protected static int _Hash_happy = Animator.StringToHash("happy");
    protected static int _Hash_create_spell = Animator.StringToHash("create_spell");
    protected static int _Hash_r_attack = Animator.StringToHash("r_attack");
    /// <summary>
    /// Hashes "r_prep", not the field's prepare_to_run.
    /// </summary>
    protected static int _Hash_prepare_to_run = Animator.StringToHash("r_prep");
    protected static int _Hash_attack = Animator.StringToHash("attack");
    /// <summary>
    /// Each numbered attack is a distinct name, so attack, attack_c2, attack_c3 and attack_c4 each
    /// need their own Animator state.
    /// </summary>
    protected static int _Hash_attack_c2 = Animator.StringToHash("attack_c2");
    protected static int _Hash_attack_c3 = Animator.StringToHash("attack_c3");
    protected static int _Hash_attack_c4 = Animator.StringToHash("attack_c4");
    protected static int _Hash_h_attack = Animator.StringToHash("h_attack");
    protected static int _Hash_h_attack_c2 = Animator.StringToHash("h_attack_c2");
    /// <summary>
    /// Hashes "h_prep", not the field's prepare_to_heavy_attack.
    /// </summary>
    protected static int _Hash_prepare_to_heavy_attack = Animator.StringToHash("h_prep");
    protected static int _Hash_back_attack = Animator.StringToHash("back_attack");
    /// <summary>
    /// The s_attack and s_hit groups mix numbered phases (ph1, ph2) with loop and last phases.
    /// s_hit_s1 has no ph2 entry while s_hit_s2 does, so the two sequences are not symmetric.
    /// </summary>
    protected static int _Hash_s_attack_ph1 = Animator.StringToHash("s_attack_ph1");
    protected static int _Hash_s_attack_ph2 = Animator.StringToHash("s_attack_ph2");
    protected static int _Hash_s_attack_ph_loop = Animator.StringToHash("s_attack_ph_loop");
    protected static int _Hash_s_attack_ph_last = Animator.StringToHash("s_attack_ph_last");
    protected static int _Hash_s_hit_s1_ph_loop = Animator.StringToHash("s_hit_s1_ph_loop");
    protected static int _Hash_s_hit_s1_ph_last = Animator.StringToHash("s_hit_s1_ph_last");
    protected static int _Hash_s_hit_s2_ph2 = Animator.StringToHash("s_hit_s2_ph2");
    protected static int _Hash_s_hit_s2_ph_loop = Animator.StringToHash("s_hit_s2_ph_loop");
    protected static int _Hash_s_hit_s2_ph_last = Animator.StringToHash("s_hit_s2_ph_last");
    protected static int _Hash_jump_up = Animator.StringToHash("jump_up");
    protected static int _Hash_jump_down = Animator.StringToHash("jump_down");
    protected static int _Hash_jump_landing = Animator.StringToHash("jump_landing");
    protected static int _Hash_jump_attack_up = Animator.StringToHash("jump_attack_up");
    protected static int _Hash_jump_attack_down = Animator.StringToHash("jump_attack_down");
    protected static int _Hash_jump_attack_landing = Animator.StringToHash("jump_attack_landing");
    protected static int _Hash_air_attack = Animator.StringToHash("air_attack");
    protected static int _Hash_air_attack_c2 = Animator.StringToHash("air_attack_c2");
    protected static int _Hash_air_attack_c3 = Animator.StringToHash("air_attack_c3");
    protected static int _Hash_air_h_attack = Animator.StringToHash("air_h_attack");
    protected static int _Hash_yx_attack = Animator.StringToHash("yx_attack");
    protected static int _Hash_yx_die = Animator.StringToHash("yx_die");
    protected static int _Hash_yx_hit_up = Animator.StringToHash("yx_hit_up");
    protected static int _Hash_yx_hit_down_ph_start = Animator.StringToHash("yx_hit_down_ph_start");
    protected static int _Hash_air_hit_ph_start = Animator.StringToHash("air_hit_ph_start");
    /// <summary>
    /// Hashes "air_break", matching the ground "break" above rather than the field's
    /// air_break_away.
    /// </summary>
    protected static int _Hash_air_break_away = Animator.StringToHash("air_break");
    protected static int _Hash_block = Animator.StringToHash("block");
    protected static int _Hash_block_hit = Animator.StringToHash("block_hit");
    protected static int _Hash_cough = Animator.StringToHash("cough");
    protected static int _Hash_lie = Animator.StringToHash("lie");
    protected static int _Hash_lie_standup = Animator.StringToHash("lie_standup");
    protected static int _Hash_grab_enemy = Animator.StringToHash("grab_enemy");
    protected static int _Hash_twirl_enemy = Animator.StringToHash("twirl_enemy");
    protected static int _Hash_throw_enemy = Animator.StringToHash("throw_enemy");
    protected static int _Hash_grabbed = Animator.StringToHash("grabbed");
    protected static int _Hash_twirled = Animator.StringToHash("twirled");
    protected static int _Hash_throwed_ph_start = Animator.StringToHash("throwed_ph_start");
    protected static int _Hash_hang_up = Animator.StringToHash("hang_up");
    protected static int _Hash_hang_down = Animator.StringToHash("hang_down");
    protected static int _Hash_drone_call = Animator.StringToHash("drone_call");
    protected static int _Hash_drone_control = Animator.StringToHash("drone_control");
    protected static int _Hash_drone_hit = Animator.StringToHash("drone_hit");
    /// <summary>
    /// Hashes the bare name "deploy", not the field's special_weapon_deploy.
    /// </summary>
    protected static int _Hash_special_weapon_deploy = Animator.StringToHash("deploy");
    protected static int _Hash_trap_hit = Animator.StringToHash("trap_hit");
    protected static int _Hash_attack_shotgun = Animator.StringToHash("attack_shotgun");
    protected static int _Hash_attack_shotgun_massacre = Animator.StringToHash("attack_shotgun_massacre");
    protected static int _Hash_attack_shotgun_dirty = Animator.StringToHash("attack_shotgun_dirty");
    protected static int _Hash_attack_shotgun_freezer = Animator.StringToHash("attack_shotgun_freezer");
    protected static int _Hash_attack_mace_fissure = Animator.StringToHash("attack_mace_fissure");
    protected static int _Hash_kneel_down = Animator.StringToHash("kneel_down");
    /// <summary>
    /// The CPR sequence uses six names, from the two charge phases through ready and activate to
    /// lie_cpr and cpr_standup, while eAnimState has only the single do_cpr = 720.
    /// </summary>
    protected static int _Hash_cpr_charge_ph1 = Animator.StringToHash("cpr_charge_ph1");
    protected static int _Hash_cpr_charge_ph2 = Animator.StringToHash("cpr_charge_ph2");
    protected static int _Hash_cpr_ready = Animator.StringToHash("cpr_ready");
    protected static int _Hash_cpr_activate = Animator.StringToHash("cpr_activate");
    protected static int _Hash_lie_cpr = Animator.StringToHash("lie_cpr");
    protected static int _Hash_cpr_standup = Animator.StringToHash("cpr_standup");
    /// <summary>
    /// Hashes "trapped", not the field's bear_trapped.
    /// </summary>
    protected static int _Hash_bear_trapped = Animator.StringToHash("trapped");
    protected static int _Hash_frozen = Animator.StringToHash("frozen");
    protected static int _Hash_frozen_hit = Animator.StringToHash("frozen_hit");     
    protected static int _Hash_frozen_hit_from_back = Animator.StringToHash("frozen_hit_from_back");
    protected static int _Hash_attack_charge_ph1 = Animator.StringToHash("attack_charge_ph1");
    protected static int _Hash_attack_charge_ph2 = Animator.StringToHash("attack_charge_ph2");
    protected static int _Hash_attack_charge_ph3 = Animator.StringToHash("attack_charge_ph3");
    protected static int _Hash_attack_spin_ph1 = Animator.StringToHash("attack_spin_ph1");
    protected static int _Hash_attack_spin_ph2 = Animator.StringToHash("attack_spin_ph2");
    protected static int _Hash_attack_spin_ph3 = Animator.StringToHash("attack_spin_ph3");
    protected static int _Hash_use_inventory_item = Animator.StringToHash("use_inventory_item");
    protected static int _Hash_throw_inventory_item = Animator.StringToHash("throw_inventory_item");
    protected static int _Hash_deploy_inventory_item = Animator.StringToHash("deploy_inventory_item");

    /// <summary>
    /// None of these names, including the idle/move/move_back transition hashes below, has a member
    /// of the same name in eAnimState. For example, start_idle differs from
    /// eAnimState.boss_start_idle.
    /// </summary>
    protected static int _Hash_start = Animator.StringToHash("start");
    protected static int _Hash_start_idle = Animator.StringToHash("start_idle");
    protected static int _Hash_idle_to_move = Animator.StringToHash("idle_to_move");
    protected static int _Hash_move_to_idle = Animator.StringToHash("move_to_idle");
    protected static int _Hash_idle_to_move_back = Animator.StringToHash("idle_to_move_back");
    protected static int _Hash_move_back_to_idle = Animator.StringToHash("move_back_to_idle");
    protected static int _Hash_move_to_move_back = Animator.StringToHash("move_to_move_back");
    protected static int _Hash_move_back_to_move = Animator.StringToHash("move_back_to_move");

    /// <summary>
    /// [System.Serializable] lets Unity store instances of this class inside serialized component
    /// fields and edit them in the Inspector. It only holds an ID string and a sprite array and has
    /// no behaviour.
    /// </summary>
    [System.Serializable]
    public class ChangeSpriteProperty
    {
        /// <summary>
        /// Nothing here enforces that IDs are unique or non-empty, or that Sprites has any
        /// elements.
        /// </summary>
        public string ID;
        public Sprite[] Sprites;
    }

    [System.Serializable]
    public class HeadSpriteProperty
    {
        public string ID;
        public Sprite[] Sprites;
        /// <summary>
        /// Adds one sprite beyond the array, named for UI use. HeadSpriteProperty otherwise matches
        /// ChangeSpriteProperty field for field, but it is a separate type, so the two are not
        /// interchangeable.
        /// </summary>
        public Sprite UISprite;
    }

    /// <summary>
    /// Uses the same ten-step numbering as eAnimState, but most names the two enums share carry
    /// different numbers. For example, idle is 30 here and 20 there, so
    /// (eAnimState)(int)eAIState.idle gives eAnimState.move, not idle.
    /// </summary>
    public enum eAIState
    {
        /// <summary>
        /// As in eAnimState, zero makes invalid the default of any unset eAIState.
        /// </summary>
        invalid = 0,

        /// <summary>
        /// repeat keeps the value 10 it has in eAnimState; apart from invalid, it is the only
        /// shared name whose number matches. create_spell, maul, hang_attack, drone_control,
        /// throw_unique_item and teleport all differ.
        /// </summary>
        repeat = 10,
        no_ai = 20,
        idle = 30,
        move_to_attack_distance = 40,
        move_to_run_attack_distance=50,
        move_to_keep_distance = 60,
        move_to_weapon = 70,
        move_to_pos = 80,
        attack = 90,
        run_attack = 100,
        keep_distance = 110,
        guard_position= 120,
        create_spell = 130,
        hang_attack = 140,
        drone_control = 150,
        deploy_weapon = 160,
        maul = 170,
        
        /// <summary>
        /// Later states jump to separate blocks at 500, 600, 1000 and 1500. This leaves room below
        /// each block for new states without renumbering, as jump_attack = 610 follows jump = 600.
        /// </summary>
        throw_unique_item = 500,

        jump = 600,
        jump_attack = 610,

        comeback_attack = 1000,

        teleport = 1500,
    }
}
