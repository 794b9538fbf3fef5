/*
 * Routes each animation state of a character to its own Enter, Update and Exit hooks, and
 * implements the idle and move states plus the per-frame movement step they share. State changes
 * use two fields: a requested state in _AnimStateNew and a committed state in _AnimState. An Enter
 * hook commits the request through OnAnimStateEnter, while an Exit hook acts only while the two
 * still differ, that is, after a request and before an Enter hook commits it. The move step turns
 * input into a position change, steers around blocked ground by trying rotated directions, and
 * keeps the sorting order in step with depth. It also flips the character, or swaps to a back-walk
 * animation, when input opposes the way it faces. A snapshot of the committed state lets callers
 * ask whether a commit has happened since the snapshot was taken.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
    /// <summary>
    /// Calls the hooks for one state in the fixed order Enter, Update, Exit, each gated by its own
    /// flag. Any combination of flags may be true, and with all three false nothing happens. Every
    /// case has the same shape, so adding a state means adding its three hooks and a case here. A
    /// value with no case falls to default and gets no hooks at all.
    /// </summary>
    private void UpdateAnimState( eAnimState animState, bool enter, bool update, bool exit )
    {
        switch( animState )
        {
            // Placing default first has no effect on matching in C#; it still only catches values
            // that have no case below.
            default:
                break;
            case eAnimState.idle:
                // Enter runs first so that, on the call where a change is pending, the new state
                // is committed before Update sees it. Enter_idle commits whatever _AnimStateNew
                // holds rather than checking that it equals idle, so its setup only makes sense
                // when the state passed here is the pending one.
                if( enter == true )
                {
                    Enter_idle();
                }

                if( update == true )
                {
                    Update_idle();
                }

                // Exit runs after Update, so if something during Update leaves _AnimStateNew
                // different from _AnimState, Exit_idle sees the pending change in this same call
                // and cleans up. With nothing pending, Exit_idle's guard makes it a no-op.
                if( exit == true )
                {
                    Exit_idle();
                }
                break;
            // Enter_move and Exit_move are non-virtual while Update_move is virtual, so subclasses
            // can change the move state's per-frame behaviour but can extend entry only through
            // Enter_move_OnAnimStateEnter.
            case eAnimState.move:
                if( enter == true )
                {
                    Enter_move();
                }

                if( update == true )
                {
                    Update_move();
                }

                if( exit == true )
                {
                    Exit_move();
                }
                break;
            case eAnimState.roll:
                if( enter == true )
                {
                    Enter_roll();
                }

                if( update == true )
                {
                    Update_roll();
                }

                if( exit == true )
                {
                    Exit_roll();
                }
                break;
            case eAnimState.dash_back:
                if( enter == true )
                {
                    Enter_dash_back();
                }

                if( update == true )
                {
                    Update_dash_back();
                }

                if( exit == true )
                {
                    Exit_dash_back();
                }
                break;
            case eAnimState.dash_forward:
                if( enter == true )
                {
                    Enter_dash_forward();
                }

                if( update == true )
                {
                    Update_dash_forward();
                }

                if( exit == true )
                {
                    Exit_dash_forward();
                }
                break;
            case eAnimState.attack_run:
                if( enter == true )
                {
                    Enter_attack_run();
                }

                if( update == true )
                {
                    Update_attack_run();
                }

                if( exit == true )
                {
                    Exit_attack_run();
                }
                break;
            case eAnimState.attack_light:
                if( enter == true )
                {
                    Enter_attack_light();
                }

                if( update == true )
                {
                    Update_attack_light();
                }

                if( exit == true )
                {
                    Exit_attack_light();
                }
                break;
            case eAnimState.attack_heavy:
                if( enter == true )
                {
                    Enter_attack_heavy();
                }

                if( update == true )
                {
                    Update_attack_heavy();
                }

                if( exit == true )
                {
                    Exit_attack_heavy();
                }
                break;
            case eAnimState.attack_back:
                if( enter == true )
                {
                    Enter_attack_back();
                }

                if( update == true )
                {
                    Update_attack_back();
                }

                if( exit == true )
                {
                    Exit_attack_back();
                }
                break;
            case eAnimState.attack_special:
                if( enter == true )
                {
                    Enter_attack_special();
                }

                if( update == true )
                {
                    Update_attack_special();
                }

                if( exit == true )
                {
                    Exit_attack_special();
                }
                break;
            case eAnimState.under_attack_special:
                if( enter == true )
                {
                    Enter_under_attack_special();
                }

                if( update == true )
                {
                    Update_under_attack_special();
                }

                if( exit == true )
                {
                    Exit_under_attack_special();
                }
                break;
            case eAnimState.inventory_item_pickup:
                if( enter == true )
                {
                    Enter_inventory_item_pickup();
                }

                if( update == true )
                {
                    Update_inventory_item_pickup();
                }

                if( exit == true )
                {
                    Exit_inventory_item_pickup();
                }
                break;
            case eAnimState.weapon_item_pickup:
                if( enter == true )
                {
                    Enter_weapon_item_pickup();
                }

                if( update == true )
                {
                    Update_weapon_item_pickup();
                }

                if( exit == true )
                {
                    Exit_weapon_item_pickup();
                }
                break;
            case eAnimState.weapon_item_attack:
                if( enter == true )
                {
                    Enter_weapon_item_attack();
                }

                if( update == true )
                {
                    Update_weapon_item_attack();
                }

                if( exit == true )
                {
                    Exit_weapon_item_attack();
                }
                break;
            case eAnimState.weapon_item_throw:
                if( enter == true )
                {
                    Enter_weapon_item_throw();
                }

                if( update == true )
                {
                    Update_weapon_item_throw();
                }

                if( exit == true )
                {
                    Exit_weapon_item_throw();
                }
                break;
            case eAnimState.hit:
                if( enter == true )
                {
                    Enter_hit();
                }

                if( update == true )
                {
                    Update_hit();
                }

                if( exit == true )
                {
                    Exit_hit();
                }
                break;
            case eAnimState.hit_from_back:
                if( enter == true )
                {
                    Enter_hit_from_back();
                }

                if( update == true )
                {
                    Update_hit_from_back();
                }

                if( exit == true )
                {
                    Exit_hit_from_back();
                }
                break;
            case eAnimState.trap_hit:
                if( enter == true )
                {
                    Enter_trap_hit();
                }

                if( update == true )
                {
                    Update_trap_hit();
                }

                if( exit == true )
                {
                    Exit_trap_hit();
                }
                break;
            case eAnimState.knocked:
                if( enter == true )
                {
                    Enter_knocked();
                }

                if( update == true )
                {
                    Update_knocked();
                }

                if( exit == true )
                {
                    Exit_knocked();
                }
                break;
            case eAnimState.knocked_shotgun:
                if( enter == true )
                {
                    Enter_knocked_shotgun();
                }

                if( update == true )
                {
                    Update_knocked_shotgun();
                }

                if( exit == true )
                {
                    Exit_knocked_shotgun();
                }
                break;
            case eAnimState.standup:
                if( enter == true )
                {
                    Enter_standup();
                }

                if( update == true )
                {
                    Update_standup();
                }

                if( exit == true )
                {
                    Exit_standup();
                }
                break;
            case eAnimState.stunned:
                if( enter == true )
                {
                    Enter_stunned();
                }

                if( update == true )
                {
                    Update_stunned();
                }

                if( exit == true )
                {
                    Exit_stunned();
                }
                break;
            case eAnimState.execute:
                if( enter == true )
                {
                    Enter_execute();
                }

                if( update == true )
                {
                    Update_execute();
                }

                if( exit == true )
                {
                    Exit_execute();
                }
                break;
            case eAnimState.break_away:
                if( enter == true )
                {
                    Enter_break_away();
                }

                if( update == true )
                {
                    Update_break_away();
                }

                if( exit == true )
                {
                    Exit_break_away();
                }
                break;
            case eAnimState.die:
                if( enter == true )
                {
                    Enter_die();
                }

                if( update == true )
                {
                    Update_die();
                }

                if( exit == true )
                {
                    Exit_die();
                }
                break;
            case eAnimState.die_alone:
                if( enter == true )
                {
                    Enter_die_alone();
                }

                if( update == true )
                {
                    Update_die_alone();
                }

                if( exit == true )
                {
                    Exit_die_alone();
                }
                break;
            case eAnimState.die_gas:
                if( enter == true )
                {
                    Enter_die_gas();
                }

                if( update == true )
                {
                    Update_die_gas();
                }

                if( exit == true )
                {
                    Exit_die_gas();
                }
                break;
            case eAnimState.die_electricity:
                if( enter == true )
                {
                    Enter_die_electricity();
                }

                if( update == true )
                {
                    Update_die_electricity();
                }

                if( exit == true )
                {
                    Exit_die_electricity();
                }
                break;
            case eAnimState.die_acid:
                if( enter == true )
                {
                    Enter_die_acid();
                }

                if( update == true )
                {
                    Update_die_acid();
                }

                if( exit == true )
                {
                    Exit_die_acid();
                }
                break;
            case eAnimState.jump_up:
                if( enter == true )
                {
                    Enter_jump_up();
                }

                if( update == true )
                {
                    Update_jump_up();
                }

                if( exit == true )
                {
                    Exit_jump_up();
                }
                break;
            case eAnimState.jump_down:
                if( enter == true )
                {
                    Enter_jump_down();
                }

                if( update == true )
                {
                    Update_jump_down();
                }

                if( exit == true )
                {
                    Exit_jump_down();
                }
                break;
            case eAnimState.jump_landing:
                if( enter == true )
                {
                    Enter_jump_landing();
                }

                if( update == true )
                {
                    Update_jump_landing();
                }

                if( exit == true )
                {
                    Exit_jump_landing();
                }
                break;
            case eAnimState.air_attack_light:
                if( enter == true )
                {
                    Enter_air_attack_light();
                }

                if( update == true )
                {
                    Update_air_attack_light();
                }

                if( exit == true )
                {
                    Exit_air_attack_light();
                }
                break;
            case eAnimState.air_attack_heavy:
                if( enter == true )
                {
                    Enter_air_attack_heavy();
                }

                if( update == true )
                {
                    Update_air_attack_heavy();
                }

                if( exit == true )
                {
                    Exit_air_attack_heavy();
                }
                break;
            case eAnimState.air_item_throw:
                if( enter == true )
                {
                    Enter_air_item_throw();
                }

                if( update == true )
                {
                    Update_air_item_throw();
                }

                if( exit == true )
                {
                    Exit_air_item_throw();
                }
                break;
            case eAnimState.air_knocked:
                if( enter == true )
                {
                    Enter_air_knocked();
                }

                if( update == true )
                {
                    Update_air_knocked();
                }

                if( exit == true )
                {
                    Exit_air_knocked();
                }
                break;
            case eAnimState.air_hit:
                if( enter == true )
                {
                    Enter_air_hit();
                }

                if( update == true )
                {
                    Update_air_hit();
                }

                if( exit == true )
                {
                    Exit_air_hit();
                }
                break;
            case eAnimState.air_break_away:
                if( enter == true )
                {
                    Enter_air_break_away();
                }

                if( update == true )
                {
                    Update_air_break_away();
                }

                if( exit == true )
                {
                    Exit_air_break_away();
                }
                break;
            case eAnimState.block:
                if( enter == true )
                {
                    Enter_block();
                }

                if( update == true )
                {
                    Update_block();
                }

                if( exit == true )
                {
                    Exit_block();
                }
                break;
            case eAnimState.block_hit:
                if( enter == true )
                {
                    Enter_block_hit();
                }

                if( update == true )
                {
                    Update_block_hit();
                }

                if( exit == true )
                {
                    Exit_block_hit();
                }
                break;
            case eAnimState.counter_attack:
                if( enter == true )
                {
                    Enter_counter_attack();
                }

                if( update == true )
                {
                    Update_counter_attack();
                }

                if( exit == true )
                {
                    Exit_counter_attack();
                }
                break;
            case eAnimState.cough:
                if( enter == true )
                {
                    Enter_cough();
                }

                if( update == true )
                {
                    Update_cough();
                }

                if( exit == true )
                {
                    Exit_cough();
                }
                break;
            case eAnimState.lie:
                if( enter == true )
                {
                    Enter_lie();
                }

                if( update == true )
                {
                    Update_lie();
                }

                if( exit == true )
                {
                    Exit_lie();
                }
                break;
            case eAnimState.lie_and_stand_up_automatically:
                if( enter == true )
                {
                    Enter_lie_and_stand_up_automatically();
                }

                if( update == true )
                {
                    Update_lie_and_stand_up_automatically();
                }

                if( exit == true )
                {
                    Exit_lie_and_stand_up_automatically();
                }
                break;
            case eAnimState.push:
                if( enter == true )
                {
                    Enter_push();
                }

                if( update == true )
                {
                    Update_push();
                }

                if( exit == true )
                {
                    Exit_push();
                }
                break;
            case eAnimState.pushed:
                if( enter == true )
                {
                    Enter_pushed();
                }

                if( update == true )
                {
                    Update_pushed();
                }

                if( exit == true )
                {
                    Exit_pushed();
                }
                break;
            case eAnimState.yx_attack:
                if( enter == true )
                {
                    Enter_yx_attack();
                }

                if( update == true )
                {
                    Update_yx_attack();
                }

                if( exit == true )
                {
                    Exit_yx_attack();
                }
                break;
            case eAnimState.yx_die:
                if( enter == true )
                {
                    Enter_yx_die();
                }

                if( update == true )
                {
                    Update_yx_die();
                }

                if( exit == true )
                {
                    Exit_yx_die();
                }
                break;
            case eAnimState.yx_hit_up:
                if( enter == true )
                {
                    Enter_yx_hit_up();
                }

                if( update == true )
                {
                    Update_yx_hit_up();
                }

                if( exit == true )
                {
                    Exit_yx_hit_up();
                }
                break;
            case eAnimState.yx_hit_down:
                if( enter == true )
                {
                    Enter_yx_hit_down();
                }

                if( update == true )
                {
                    Update_yx_hit_down();
                }

                if( exit == true )
                {
                    Exit_yx_hit_down();
                }
                break;
            case eAnimState.grab_enemy:
                if( enter == true )
                {
                    Enter_grab_enemy();
                }

                if( update == true )
                {
                    Update_grab_enemy();
                }

                if( exit == true )
                {
                    Exit_grab_enemy();
                }
                break;
            case eAnimState.grabbed:
                if( enter == true )
                {
                    Enter_grabbed();
                }

                if( update == true )
                {
                    Update_grabbed();
                }

                if( exit == true )
                {
                    Exit_grabbed();
                }
                break;
            case eAnimState.twirl_enemy:
                if( enter == true )
                {
                    Enter_twirl_enemy();
                }

                if( update == true )
                {
                    Update_twirl_enemy();
                }

                if( exit == true )
                {
                    Exit_twirl_enemy();
                }
                break;
            case eAnimState.twirled:
                if( enter == true )
                {
                    Enter_twirled();
                }

                if( update == true )
                {
                    Update_twirled();
                }

                if( exit == true )
                {
                    Exit_twirled();
                }
                break;
            case eAnimState.throw_enemy:
                if( enter == true )
                {
                    Enter_throw_enemy();
                }

                if( update == true )
                {
                    Update_throw_enemy();
                }

                if( exit == true )
                {
                    Exit_throw_enemy();
                }
                break;
            case eAnimState.throwed:
                if( enter == true )
                {
                    Enter_throwed();
                }

                if( update == true )
                {
                    Update_throwed();
                }

                if( exit == true )
                {
                    Exit_throwed();
                }
                break;
            case eAnimState.eat:
                if( enter == true )
                {
                    Enter_eat();
                }

                if( update == true )
                {
                    Update_eat();
                }

                if( exit == true )
                {
                    Exit_eat();
                }
                break;
            case eAnimState.drink:
                if( enter == true )
                {
                    Enter_drink();
                }

                if( update == true )
                {
                    Update_drink();
                }

                if( exit == true )
                {
                    Exit_drink();
                }
                break;
            case eAnimState.happy:
                if( enter == true )
                {
                    Enter_happy();
                }

                if( update == true )
                {
                    Update_happy();
                }

                if( exit == true )
                {
                    Exit_happy();
                }
                break;
            case eAnimState.create_spell:
                if( enter == true )
                {
                    Enter_create_spell();
                }

                if( update == true )
                {
                    Update_create_spell();
                }

                if( exit == true )
                {
                    Exit_create_spell();
                }
                break;
            case eAnimState.enraged:
                if( enter == true )
                {
                    Enter_enraged();
                }

                if( update == true )
                {
                    Update_enraged();
                }

                if( exit == true )
                {
                    Exit_enraged();
                }
                break;
            case eAnimState.dance:
                if( enter == true )
                {
                    Enter_dance();
                }

                if( update == true )
                {
                    Update_dance();
                }

                if( exit == true )
                {
                    Exit_dance();
                }
                break;
            case eAnimState.maul:
                if( enter == true )
                {
                    Enter_maul();
                }

                if( update == true )
                {
                    Update_maul();
                }

                if( exit == true )
                {
                    Exit_maul();
                }
                break;
            case eAnimState.hang_up:
                if( enter == true )
                {
                    Enter_hang_up();
                }

                if( update == true )
                {
                    Update_hang_up();
                }

                if( exit == true )
                {
                    Exit_hang_up();
                }
                break;
            case eAnimState.hang_down:
                if( enter == true )
                {
                    Enter_hang_down();
                }

                if( update == true )
                {
                    Update_hang_down();
                }

                if( exit == true )
                {
                    Exit_hang_down();
                }
                break;
            case eAnimState.hang_attack:
                if( enter == true )
                {
                    Enter_hang_attack();
                }

                if( update == true )
                {
                    Update_hang_attack();
                }

                if( exit == true )
                {
                    Exit_hang_attack();
                }
                break;
            case eAnimState.drone_call:
                if( enter == true )
                {
                    Enter_drone_call();
                }

                if( update == true )
                {
                    Update_drone_call();
                }

                if( exit == true )
                {
                    Exit_drone_call();
                }
                break;
            case eAnimState.drone_control:
                if( enter == true )
                {
                    Enter_drone_control();
                }

                if( update == true )
                {
                    Update_drone_control();
                }

                if( exit == true )
                {
                    Exit_drone_control();
                }
                break;
            case eAnimState.drone_hit:
                if( enter == true )
                {
                    Enter_drone_hit();
                }

                if( update == true )
                {
                    Update_drone_hit();
                }

                if( exit == true )
                {
                    Exit_drone_hit();
                }
                break;
            case eAnimState.special_weapon_deploy:
                if( enter == true )
                {
                    Enter_special_weapon_deploy();
                }

                if( update == true )
                {
                    Update_special_weapon_deploy();
                }

                if( exit == true )
                {
                    Exit_special_weapon_deploy();
                }
                break;
            case eAnimState.special_weapon_attack:
                if( enter == true )
                {
                    Enter_special_weapon_attack();
                }

                if( update == true )
                {
                    Update_special_weapon_attack();
                }

                if( exit == true )
                {
                    Exit_special_weapon_attack();
                }
                break;
            case eAnimState.special_weapon_hit:
                if( enter == true )
                {
                    Enter_special_weapon_hit();
                }

                if( update == true )
                {
                    Update_special_weapon_hit();
                }

                if( exit == true )
                {
                    Exit_special_weapon_hit();
                }
                break;
            case eAnimState.door_exit:
                if( enter == true )
                {
                    Enter_door_exit();
                }

                if( update == true )
                {
                    Update_door_exit();
                }

                if( exit == true )
                {
                    Exit_door_exit();
                }
                break;
            case eAnimState.door_enter:
                if( enter == true )
                {
                    Enter_door_enter();
                }

                if( update == true )
                {
                    Update_door_enter();
                }

                if( exit == true )
                {
                    Exit_door_enter();
                }
                break;
            case eAnimState.spawn_enter:
                if( enter == true )
                {
                    Enter_spawn_enter();
                }

                if( update == true )
                {
                    Update_spawn_enter();
                }

                if( exit == true )
                {
                    Exit_spawn_enter();
                }
                break;
            case eAnimState.prepare_to_run:
                if( enter == true )
                {
                    Enter_prepare_to_run();
                }

                if( update == true )
                {
                    Update_prepare_to_run();
                }

                if( exit == true )
                {
                    Exit_prepare_to_run();
                }
                break;
            case eAnimState.do_cpr:
                if(enter == true)
                {
                    Enter_do_cpr();
                }

                if(update == true)
                {
                    Update_do_cpr();
                }

                if(exit == true)
                {
                    Exit_do_cpr();
                }
                break;
            case eAnimState.frozen:
                if(enter == true)
                {
                    Enter_frozen();
                }

                if(update == true)
                {
                    Update_frozen();
                }

                if(exit == true)
                {
                    Exit_frozen();
                }
                break;
            case eAnimState.frozen_hit:
                if( enter == true )
                {
                    Enter_frozen_hit();
                }

                if( update == true )
                {
                    Update_frozen_hit();
                }

                if( exit == true )
                {
                    Exit_frozen_hit();
                }
                break;
            case eAnimState.frozen_hit_from_back:
                if( enter == true )
                {
                    Enter_frozen_hit_from_back();
                }

                if( update == true )
                {
                    Update_frozen_hit_from_back();
                }

                if( exit == true )
                {
                    Exit_frozen_hit_from_back();
                }
                break;
            case eAnimState.bear_trapped:
                if(enter == true)
                {
                    Enter_bear_trapped();
                }

                if(update == true)
                {
                    Update_bear_trapped();
                }

                if(exit == true)
                {
                    Exit_bear_trapped();
                }
                break;
            case eAnimState.comeback_attack_x:
                if(enter == true)
                {
                    Enter_comeback_attack_x();
                }

                if(update == true)
                {
                    Update_comeback_attack_x();
                }

                if(exit == true)
                {
                    Exit_comeback_attack_x();
                }
                break;
            case eAnimState.throw_unique_item:
                if(enter == true)
                {
                    Enter_throw_unique_item();
                }

                if(update == true)
                {
                    Update_throw_unique_item();
                }

                if(exit == true)
                {
                    Exit_throw_unique_item();
                }
                break;
            case eAnimState.teleport:
                if(enter == true)
                {
                    Enter_teleport();
                }

                if(update == true)
                {
                    Update_teleport();
                }

                if(exit == true)
                {
                    Exit_teleport();
                }
                break;
            case eAnimState.attack_charge:
                if(enter == true)
                {
                    Enter_attack_charge();
                }

                if(update == true)
                {
                    Update_attack_charge();
                }

                if(exit == true)
                {
                    Exit_attack_charge();
                }
                break;
            case eAnimState.attack_spin:
                if(enter == true)
                {
                    Enter_attack_spin();
                }

                if(update == true)
                {
                    Update_attack_spin();
                }

                if(exit == true)
                {
                    Exit_attack_spin();
                }
                break;
            case eAnimState.bladearm_grabbed:
                if(enter == true)
                {
                    Enter_bladearm_grabbed();
                }

                if(update == true)
                {
                    Update_bladearm_grabbed();
                }

                if(exit == true)
                {
                    Exit_bladearm_grabbed();
                }
                break;
            case eAnimState.use_inventory_item:
                if(enter == true)
                {
                    Enter_use_inventory_item();
                }

                if(update == true)
                {
                    Update_use_inventory_item();
                }

                if(exit == true)
                {
                    Exit_use_inventory_item();
                }
                break;
            case eAnimState.throw_inventory_item:
                if(enter == true)
                {
                    Enter_throw_inventory_item();
                }

                if(update == true)
                {
                    Update_throw_inventory_item();
                }

                if(exit == true)
                {
                    Exit_throw_inventory_item();
                }
                break;
            case eAnimState.deploy_inventory_item:
                if(enter == true)
                {
                    Enter_deploy_inventory_item();
                }

                if(update == true)
                {
                    Update_deploy_inventory_item();
                }

                if(exit == true)
                {
                    Exit_deploy_inventory_item();
                }
                break;
            case eAnimState.boss_start_idle:
                if(enter == true)
                {
                    Enter_boss_start_idle();
                }

                if(update == true)
                {
                    Update_boss_start_idle();
                }

                if(exit == true)
                {
                    Exit_boss_start_idle();
                }
                break;
            case eAnimState.boss_start:
                if(enter == true)
                {
                    Enter_boss_start();
                }

                if(update == true)
                {
                    Update_boss_start();
                }

                if(exit == true)
                {
                    Exit_boss_start();
                }
                break;
            case eAnimState.boss_attack_01:
                if(enter == true)
                {
                    Enter_boss_attack_01();
                }

                if(update == true)
                {
                    Update_boss_attack_01();
                }

                if(exit == true)
                {
                    Exit_boss_attack_01();
                }
                break;
            case eAnimState.boss_attack_02:
                if(enter == true)
                {
                    Enter_boss_attack_02();
                }

                if(update == true)
                {
                    Update_boss_attack_02();
                }

                if(exit == true)
                {
                    Exit_boss_attack_02();
                }
                break;
            case eAnimState.boss_attack_03:
                if(enter == true)
                {
                    Enter_boss_attack_03();
                }

                if(update == true)
                {
                    Update_boss_attack_03();
                }

                if(exit == true)
                {
                    Exit_boss_attack_03();
                }
                break;
            case eAnimState.boss_attack_04:
                if(enter == true)
                {
                    Enter_boss_attack_04();
                }

                if(update == true)
                {
                    Update_boss_attack_04();
                }

                if(exit == true)
                {
                    Exit_boss_attack_04();
                }
                break;
            case eAnimState.boss_attack_05:
                if(enter == true)
                {
                    Enter_boss_attack_05();
                }

                if(update == true)
                {
                    Update_boss_attack_05();
                }

                if(exit == true)
                {
                    Exit_boss_attack_05();
                }
                break;
            case eAnimState.boss_attack_06:
                if(enter == true)
                {
                    Enter_boss_attack_06();
                }

                if(update == true)
                {
                    Update_boss_attack_06();
                }

                if(exit == true)
                {
                    Exit_boss_attack_06();
                }
                break;
            case eAnimState.boss_phase_change:
                if(enter == true)
                {
                    Enter_boss_phase_change();
                }

                if(update == true)
                {
                    Update_boss_phase_change();
                }

                if(exit == true)
                {
                    Exit_boss_phase_change();
                }
                break;
        }
    }

    /// <summary>
    /// Commits a requested state change. When _AnimStateNew differs from _AnimState, the old state
    /// is saved as _AnimStatePrev, the new one becomes current, and true is returned so the caller
    /// runs its one-time setup. Once committed the two fields match, so later calls return false
    /// until a new request arrives. Example: with _AnimState idle and _AnimStateNew move, the first
    /// call yields prev idle, current move and true; a second call returns false.
    /// </summary>
    protected bool OnAnimStateEnter()
    {
        if( _AnimState != _AnimStateNew )
        {
            // _AnimStatePrev has to be saved before _AnimState is overwritten. Enter_move reads it
            // on its entry call to skip the start animation after door_enter or spawn_enter.
            _AnimStatePrev = _AnimState;
            _AnimState = _AnimStateNew;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reports, without changing anything, whether a requested state is still pending. Exit hooks
    /// use it so their cleanup runs only while leaving. After the commit in OnAnimStateEnter this
    /// returns false, so an Exit hook called at that point does nothing.
    /// </summary>
    protected bool OnAnimStateExit()
    {
        if( _AnimState != _AnimStateNew )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Records the committed state so that IsAnimStateChangedSinceLateUpdate can later report
    /// whether a commit happened after this point. Only _AnimState is copied; a request still
    /// pending in _AnimStateNew is not part of the snapshot.
    /// </summary>
    public void SetAnimStateInLateUpdate()
    {
        _AnimStateInLateUpdate = _AnimState;
    }

    /// <summary>
    /// Same test as OnAnimStateExit, but public: true while a requested state has not yet been
    /// committed by an Enter hook.
    /// </summary>
    public bool IsAnimStateChanging()
    {
        if( _AnimState != _AnimStateNew )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares the committed state with the snapshot taken by SetAnimStateInLateUpdate; true means
    /// a commit happened since then. Only values are compared, so leaving a state and returning to
    /// it between snapshots reads as no change.
    /// </summary>
    public bool IsAnimStateChangedSinceLateUpdate()
    {
        if( _AnimStateInLateUpdate != _AnimState )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets up the idle state once per transition. The guarded block runs only on the call where
    /// OnAnimStateEnter commits the change, so calling Enter_idle again while already idle does
    /// nothing.
    /// </summary>
    private void Enter_idle()
    {
        if( OnAnimStateEnter() == true )
        {
            // Turns on the block-and-roll input check. Exit_idle and Exit_move switch it off
            // again, so through these paired hooks the flag tracks being in idle or move.
            CheckPlayerInputBlockAndRollEnabled = true;

            // Sorting order is recomputed from the current depth (z) on entry, so draw order
            // matches the resting position.
            SetSortingOrder( transform.position.z );

            // Both air attacks are re-enabled each time idle is entered.
            AttackAirLightEnabled = true;
            AttackAirHeavyEnabled = true;
            // A weapon in hand supplies its own idle animation hash, so the pose matches the held
            // item; otherwise the character's own _Hash_idle is played. The same choice between
            // the weapon's hash and the character's own hash repeats for every animation in this
            // file.
            if( WeaponItemInHandEntity != null )
            {
                AnimatorPlay( WeaponItemInHandEntity.Get_CharacterAnim_Hash_idle(), 0, 0f );
            }
            else
            {
                AnimatorPlay( _Hash_idle, 0, 0f );
            }
            // Both door-exit areas are cleared on entering and on leaving idle and move, so no
            // area kept from before carries into or out of these states.
            DoorExitSmallArea = null;
            DoorExitBiggerArea = null;

            // The subclass hook runs last and inside the guard, so it fires once per transition
            // and sees the base setup already done.
            Enter_idle_OnAnimStateEnter();
        }
    }

    /// <summary>
    /// Empty by default; overrides add per-character setup for idle entry.
    /// </summary>
    protected virtual void Enter_idle_OnAnimStateEnter()
    {
    }

    /// <summary>
    /// Empty by default; idle needs no per-frame work at this level.
    /// </summary>
    protected virtual void Update_idle()
    {
    }

    /// <summary>
    /// Cleanup on leaving idle, run only while a new state is pending. Unlike Exit_move this is
    /// virtual, and an override that does not call this version skips the clearing below.
    /// </summary>
    protected virtual void Exit_idle()
    {
        if(OnAnimStateExit() == true)
        {
            DoorExitSmallArea = null;
            DoorExitBiggerArea = null;
            // Switching the check off here pairs with Enter_idle switching it on; Enter_move turns
            // it back on if move comes next.
            CheckPlayerInputBlockAndRollEnabled = false;
        }
    }

    /// <summary>
    /// Sets up the move state once per transition by choosing between walking and running. When not
    /// yet running, it sets walk speed, scales animator playback, plays or queues the start
    /// animation and, for players, schedules the switch to running. When already running, it goes
    /// straight to the run animation.
    /// </summary>
    protected void Enter_move()
    {
        if( OnAnimStateEnter() == true )
        {
            CheckPlayerInputBlockAndRollEnabled = true;

            // With back-walk mode on, any running is stopped before the walk/run choice below.
            if( MoveBackModeEnabled == true )
            {
                StopRunning();
            }

            // Walk branch. Speed comes from GetMoveSpeed here; Update_move_common later swaps in
            // GetRunSpeed once running has begun and RunSpeedCheck is set.
            if( Running == false )
            {
                _CurrentMoveSpeed = GetMoveSpeed();
                // Animator playback is scaled by Multiplier only in the walk case. Exit_move
                // resets it to 1 so the scale does not leak into the next state.
                SetAnimatorSpeed( Multiplier );

                // After door_enter or spawn_enter, entry neither sets the transition flags nor
                // plays a move animation. The test works on this call because OnAnimStateEnter has
                // just set _AnimStatePrev.
                if( _AnimStatePrev != eAnimState.door_enter && _AnimStatePrev != eAnimState.spawn_enter )
                {
                    // With transition animations allowed, nothing is played directly. Two flags
                    // request a start-to-move transition and mark none as running yet, leaving
                    // playback to code that reads them.
                    if( MoveTransitionAnimationsAllowed == true )
                    {
                        MoveTransitionAnimationStartToMoveNeeded = true;
                        MoveTransitionAnimationInProgress = false;
                    }
                    else if( WeaponItemInHandEntity != null )
                    {
                        AnimatorPlay( WeaponItemInHandEntity.Get_CharacterAnim_Hash_move(), 0, 0f );
                    }
                    else
                    {
                        AnimatorPlay( _Hash_move, 0, 0f );
                    }
                }

                // Only players get the timed switch to running. Invoke calls StartRunning by its
                // name after Constants.StartRunningWaitTime seconds, so renaming that method
                // breaks the call without a compile error.
                if( this is PlayerEntity )
                {
                    Invoke( "StartRunning", Constants.StartRunningWaitTime );
                }
            }
            else
            {
                // Already running on entry: the run animation is played directly, and
                // _CurrentMoveSpeed keeps its earlier value, since only the walk branch sets it.
                if( WeaponItemInHandEntity != null )
                {
                    AnimatorPlay( WeaponItemInHandEntity.Get_CharacterAnim_Hash_run(), 0, 0f );
                }
                else
                {
                    AnimatorPlay( _Hash_run, 0, 0f );
                }
            }

            // Each move entry starts out not backing: MovingBackNow is reset so Update_move_common
            // starts the back-walk animation afresh if input opposes the facing.
            MovingBackNow = false;
            DoorExitSmallArea = null;
            DoorExitBiggerArea = null;

            // The subclass hook runs last, once per transition, after speed and animation are
            // settled.
            Enter_move_OnAnimStateEnter();
        }
    }

    protected virtual void Enter_move_OnAnimStateEnter()
    {
    }

    protected virtual void Update_move()
    {
    }

    /// <summary>
    /// Undoes the move setup while a new state is pending. It is non-virtual, so every character
    /// gets the same move cleanup.
    /// </summary>
    protected void Exit_move()
    {
        if( OnAnimStateExit() == true )
        {
            // Restores the normal animator playback speed that Enter_move scaled by Multiplier.
            SetAnimatorSpeed( 1f );

            // Going straight into attack_run keeps running and the current speed, so the run
            // attack starts at run pace; every other next state stops running and zeroes the
            // speed. Example: if the next state is attack_run, speed and running are kept; if it
            // is idle, StopRunning is called and the speed becomes 0.
            if( _AnimStateNew != eAnimState.attack_run )
            {
                StopRunning();
                _CurrentMoveSpeed = 0f;
            }

            DoorExitSmallArea = null;
            DoorExitBiggerArea = null;
            // Clears the block-and-roll check that Enter_move switched on.
            CheckPlayerInputBlockAndRollEnabled = false;

            // Both transition flags are dropped so a pending start-to-move request cannot carry
            // into another state.
            MoveTransitionAnimationStartToMoveNeeded = false;
            MoveTransitionAnimationInProgress = false;
        }
    }

    /// <summary>
    /// Performs one frame of movement from two input axes, horizontal on x and depth on z. No input
    /// requests idle. Otherwise it builds a frame step from the current speed, steers around a
    /// blocked or high spot if needed, moves the transform, keeps the sorting order in line with
    /// depth and handles facing. It is virtual, so subclasses can replace the whole step.
    /// </summary>
    protected virtual void Update_move_common( float horizMoving, float vertMoving )
    {
        // Only an exact zero on both axes counts as no input; Mathf.Abs does not change that test.
        // Any tiny non-zero value, such as 0.01, still moves at full speed because the direction
        // is normalized below.
        if( Mathf.Abs( horizMoving ) == 0 && Mathf.Abs( vertMoving ) == 0 )
        {
            // On no input, requesting idle is the only action: the position and facing are not
            // changed this frame.
            SetAnimState( eAnimState.idle );
        }
        else
        {
            // One-shot switch from walk to run speed. Once running has started and RunSpeedCheck
            // is set, the speed becomes GetRunSpeed and the check is cleared, so the lookup is not
            // repeated every frame until RunSpeedCheck is set again.
            if( RunSpeedCheck == true && Running == true )
            {
                RunSpeedCheck = false;
                _CurrentMoveSpeed = GetRunSpeed();
            }

            _CurrentMovementDirection.Set( horizMoving, 0f, vertMoving );
            // The step is unit direction times speed times smoothed frame time, so diagonal input
            // is no faster than straight input. Example: input (1, 1), speed 5 and smoothDeltaTime
            // 0.02 give direction (0.707, 0, 0.707) and a step of about (0.0707, 0, 0.0707), of
            // length 0.1.
            _CurrentMovementDirection = _CurrentMovementDirection.normalized * _CurrentMoveSpeed * Time.smoothDeltaTime;

            _NextPlannedPos = transform.position + _CurrentMovementDirection;

            // FoundGoodMovePosition stays true when the straight step is clear; it is reset below
            // only when that step is blocked.
            FoundGoodMovePosition = true;
            // IsBlockOrHigh tests the path from the current position to the planned one with
            // GroundUnit. When it reports a block, the code tries rotated copies of the same step,
            // of the same length, before giving up.
            if( IsBlockOrHigh( transform.position, _NextPlannedPos, GroundUnit ) == true )
            {
                FoundGoodMovePosition = false;
                bool plus = true;
                Vector3 originalMoveDirection = _CurrentMovementDirection;
                // The loop tries angles in the order +10, -10, +20, -20 and so on up to +50, -50
                // degrees, ten tries at most. The angle grows only when plus flips back to true,
                // so both signs are tried at each size. After -50, plus becomes true, the angle
                // becomes 60 and the loop ends.
                for( int angle = 10; angle <= 50; )
                {
                    // Each try rotates originalMoveDirection about the vertical axis, so tries do
                    // not compound. Positive angles turn clockwise seen from above, because
                    // Unity's rotations are left-handed.
                    _CurrentMovementDirection = Quaternion.Euler( 0f, (plus == true) ? angle : -angle, 0f ) * originalMoveDirection;
                    _NextPlannedPos = transform.position + _CurrentMovementDirection;

                    // The first clear direction wins, so steering prefers small turns and, at
                    // equal size, the positive one.
                    if( IsBlockOrHigh( transform.position, _NextPlannedPos, GroundUnit ) == false )
                    {
                        FoundGoodMovePosition = true;
                        break;
                    }

                    plus = !plus;

                    if( plus == true )
                    {
                        angle += 10;
                    }
                }

                // Every rotation was blocked, so the character stays where it is this frame.
                // _CurrentMovementDirection is rebuilt as the unrotated step so it reflects the
                // input rather than the last failed try.
                if( FoundGoodMovePosition == false )
                {
                    _CurrentMovementDirection.Set( horizMoving, 0f, vertMoving );
                    _CurrentMovementDirection = _CurrentMovementDirection.normalized * _CurrentMoveSpeed * Time.smoothDeltaTime;
                    _NextPlannedPos = transform.position;
                }
            }

            // Sorting order is updated only when depth changes; purely horizontal moves and
            // blocked frames leave it unchanged.
            if( Mathf.Abs( _NextPlannedPos.z - transform.position.z ) > 0f )
            {
                SetSortingOrder( _NextPlannedPos.z );
            }

            // The transform is assigned even when no good position was found, but then
            // _NextPlannedPos equals the current position, so nothing moves.
            transform.position = _NextPlannedPos;

            // Facing is handled differently by state: in move it also swaps animations and
            // running; in any other state that runs this step it only flips.
            if( _AnimState == eAnimState.move )
            {
                // Input opposes facing when it points right while the character faces left, or
                // left while it faces right. Zero horizontal input never counts, so pure depth
                // movement keeps the current facing.
                if( (horizMoving > 0f && GetFacingRight() == false) || (horizMoving < 0f && GetFacingRight() == true) )
                {
                    // In back-walk mode the character keeps its facing and walks backward.
                    // MovingBackNow makes the back-walk animation start once when backing begins,
                    // instead of restarting each frame.
                    if( MoveBackModeEnabled == true )
                    {
                        if( MovingBackNow == false )
                        {
                            MovingBackNow = true;
                            if( WeaponItemInHandEntity != null )
                            {
                                AnimatorPlay( WeaponItemInHandEntity.Get_CharacterAnim_Hash_move_back(), 0, 0f );
                            }
                            else
                            {
                                AnimatorPlay( _Hash_move_back, 0, 0f );
                            }
                        }
                    }
                    else
                    {
                        // Without back-walk mode the character turns around: it flips, drops any
                        // run, reschedules the delayed StartRunning for players, and restarts the
                        // walk animation, so a reversal begins again from the walk animation.
                        Flip();
                        StopRunning();

                        if( this is PlayerEntity )
                        {
                            Invoke( "StartRunning", Constants.StartRunningWaitTime );
                        }

                        if( WeaponItemInHandEntity != null )
                        {
                            AnimatorPlay( WeaponItemInHandEntity.Get_CharacterAnim_Hash_move(), 0, 0f );
                        }
                        else
                        {
                            AnimatorPlay( _Hash_move, 0, 0f );
                        }
                    }
                }
                else if( MoveBackModeEnabled == true && MovingBackNow == true )
                {
                    // Reached in back-walk mode while still backing, once input no longer opposes
                    // the facing (same direction or no horizontal input): backing stops and the
                    // forward walk animation returns.
                    MovingBackNow = false;
                    if( WeaponItemInHandEntity != null )
                    {
                        AnimatorPlay( WeaponItemInHandEntity.Get_CharacterAnim_Hash_move(), 0, 0f );
                    }
                    else
                    {
                        AnimatorPlay( _Hash_move, 0, 0f );
                    }
                }
            }
            else if( (horizMoving > 0f && GetFacingRight() == false) || (horizMoving < 0f && GetFacingRight() == true) )
            {
                // Outside the move state, opposing horizontal input only flips the character;
                // animation and running are left as they are.
                Flip();
            }
        }
    }
}
