/*
 * Plays the visual blood, particle and camera effects for two execution variants of a wheelchaired
 * target, choosing them by the executing item's type. Each public entry point switches on the item
 * type, fires its immediate effects on this entity, on map ground spots through
 * GameManager._Instance, and on the camera. Many branches also schedule a second wave through
 * MonoBehaviour.Invoke, which calls a parameterless method on this same entity after a fixed
 * delay. Both waves read transform.position and GetFacingRight() when they run, so the second wave
 * follows wherever the entity stands at that later moment.
 */
using UnityEngine;

using eItemType = ItemEntity.eItemType;

public partial class DamageableEntity : Entity
{
    /// <summary>
    /// Immediate effects for the first wheelchaired execution; the delay passed to each Invoke sets
    /// when the second wave fires, in scaled game-time seconds. Any eItemType value not listed
    /// below matches no case, and nothing plays.
    /// </summary>
    public void PlayExecuteEffects_wheelchaired_e1( eItemType itemType )
    {
        // Stacked case labels share one body, so adding a new item type to an existing group gives
        // it that group's effects and follow-up with no other change.
        switch(itemType)
        {
            // Light and heavy throwables use the same effects as the one-handed melee.
            case eItemType.throwable_light :
            case eItemType.throwable_heavy :
            case eItemType.melee_1handed   :
            {
                // Every PlayEffect here passes the current facing so the spread is drawn toward
                // the matching side; the trailing true is the same for all calls in this file.
                PlayEffect("execute_knee_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_knee_fore_bloodspread",GetFacingRight(),true);          
                // The ground spot is half a unit behind the facing. Facing right at x = 4 gives 4
                // + (-1 × 0.5) = 3.5; facing left gives 4.5. The follow-up flips this sign, so its
                // blood lands half a unit ahead instead.
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*0.5f,transform.position.y,transform.position.z);
                // Medium ground blood is passed the integer pair 1, 3 and is placed at the offset
                // spot rather than under the entity.
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,pos);
                // Small ground blood always goes with the extra 1.5f and 2 arguments, here and in
                // every other branch, so the small splatter stays consistent across item types.
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2);
                // The camera effect stays anchored at the entity's own position even when the
                // ground blood is offset.
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);  

                // Invoke looks the method up by its string name at run time. Renaming the target
                // without updating this string gives no compile error, and the second wave
                // silently stops playing.
                Invoke("StartEnemyExecutionEffect_wheelchaired_melee1h_e1",0.67f);          
                break;
            }

            // Same first wave as the melee group. Only the scheduled follow-up differs, and that
            // follow-up adds fire.
            case eItemType.molotov :
            {
                PlayEffect("execute_knee_back_bloodspread",GetFacingRight(),true);         
                PlayEffect("execute_knee_fore_bloodspread",GetFacingRight(),true);          
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*0.5f,transform.position.y,transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,pos);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);  

                // Uses the same 0.67 second delay as the melee group, so both reach their head-up
                // second wave at the same moment.
                Invoke("StartEnemyExecutionEffect_wheelchaired_molotov_e1",0.67f);          
                break;
            }

            // Unlike the melee group, the knee spreads here drop their ground blood directly under
            // the entity, with no offset.
            case eItemType.frag_grenade :
            {
                PlayEffect("execute_knee_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_knee_fore_bloodspread",GetFacingRight(),true);         
                // No offset here: ground blood uses transform.position directly.
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);

                // A longer 0.76 second wait before the explosion follow-up.
                Invoke("StartEnemyExecutionEffect_wheelchaired_frag_grenade_e1",0.76f);
                break;
            }

            // One upward neck spread replaces the knee pair, and the camera uses the upward blood
            // variant instead of the plain one.
            case eItemType.melee_2handed :
            {
                PlayEffect("execute_neck_up_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);  

                // The shortest delay in this method. Its follow-up adds ground blood only, with no
                // new spread or camera effect.
                Invoke("StartEnemyExecutionEffect_wheelchaired_melee2h_e1",0.60f);
                break;
            }

            // The chainsaw uses its own spread and camera effects.
            case eItemType.chainsaw :
            {
                PlayEffect("execute_chainsaw_bloodspread",GetFacingRight(),true);   
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_chainsaw_blood",transform.position);  

                // 1.1 seconds later the follow-up drops two large stains at two separate spots.
                Invoke("StartEnemyExecutionEffect_wheelchaired_chainsaw_e1",1.1f);
                break;
            }         

            // The sword reuses the chainsaw spread but switches to big ground blood and the strong
            // camera effect. It schedules nothing, so the whole sword execution plays in this
            // single wave.
            case eItemType.sword :
            {
                PlayEffect("execute_chainsaw_bloodspread",GetFacingRight(),true);   
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2); 
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_strong_blood",transform.position);
                break;
            }

            // The RPG plays full-body back and fore spreads (not the knee or head ones) with the
            // strong camera effect.
            case eItemType.rpg :
            {
                PlayEffect("execute_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_fore_bloodspread",GetFacingRight(),true);          
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2); 
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_strong_blood",transform.position);  

                // 1.73 seconds is the second-longest delay in this method, after the acid bottle's
                // 1.8.
                Invoke("StartEnemyExecutionEffect_wheelchaired_rpg_e1",1.73f);    
                break;
            }

            // The pistol plays head back and fore spreads, and its ground blood is pushed a full
            // unit behind the facing.
            case eItemType.pistol : 
            {  
                PlayEffect("execute_head_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_head_fore_bloodspread",GetFacingRight(),true);
                // No 0.5 factor here, so the offset is ±1: facing right at x = 4 gives 3.
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f),transform.position.y,transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,pos);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2); 
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_strong_blood",transform.position);  
                
                // After 1.33 seconds the follow-up adds big ground blood under the entity.
                Invoke("StartEnemyExecutionEffect_wheelchaired_pistol_e1",1.33f);    
                break;
            }   

            // The flare gun adds fire to the head spreads and has no follow-up, so everything
            // plays at once.
            case eItemType.flare_gun : 
            {  
                PlayEffect("execute_head_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_head_fore_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_fire",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2); 
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_strong_blood",transform.position);  
                break;
            }  

            // The shock gun is the lightest branch: electricity plus small ground blood, with no
            // spread, medium blood, camera effect or follow-up.
            case eItemType.shock_gun : 
            {  
                // This PlayEffect call is the only use of the electricity effect in this method.
                PlayEffect("execute_electricity",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2); 
                break;
            }  
                      
            // Unarmed, shotgun and flamethrower all share this body, including the unarmed
            // follow-up, so changing that follow-up also changes the shotgun and the flamethrower.
            case eItemType.unarmed :
            case eItemType.shotgun :
            case eItemType.flamethrower :
            {
                PlayEffect("execute_head_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_head_fore_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_strong_blood",transform.position); 

                // The scheduled name is the unarmed one, even when the shotgun or flamethrower
                // took this branch.
                Invoke("StartEnemyExecutionEffect_wheelchaired_unarmed_e1",0.76f);                   
                break;
            }  

            // The assault rifle's knee first wave matches the frag grenade's first wave except for
            // the follow-up and its delay.
            case eItemType.assault_rifle :
            {
                PlayEffect("execute_knee_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_knee_fore_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);  

                // After one second, the follow-up adds a head-up spread with its blood one unit
                // behind the facing.
                Invoke("StartEnemyExecutionEffect_wheelchaired_assault_rifle_e1",1.0f);
                break;
            }

            // The crossbow plays the same knee wave as the assault rifle plus fire. Its follow-up
            // swaps the head spread for a neck one.
            case eItemType.crossbow :
            {
                PlayEffect("execute_knee_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_knee_fore_bloodspread",GetFacingRight(),true);     
                PlayEffect("execute_fire",GetFacingRight(),true);               
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);  

                // The crossbow has the same one-second delay as the assault rifle.
                Invoke("StartEnemyExecutionEffect_wheelchaired_crossbow_e1",1.0f);
                break;
            }

            // Gas and acid both use the un-prefixed head_back_bloodspread effect name and push all
            // ground blood 1.5 units behind the facing.
            case eItemType.gas_grenade :
            {
                PlayEffect("head_back_bloodspread",GetFacingRight(),true);   
                PlayEffect("execute_gas",GetFacingRight(),true);                       
                // Facing right at x = 4 gives 4 − 1.5 = 2.5; facing left gives 5.5.
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*1.5f,transform.position.y,transform.position.z);
                // Two medium-blood calls with the equal pairs 1, 1 and 2, 2 each receive a fixed
                // pair instead of the 1-to-3 spread used elsewhere. Both share the 0.3f and 1
                // extra arguments.
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,1,pos,0.3f,1);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",2,2,pos,0.3f,1);

                
                // Small blood is still placed at the offset spot, so the whole puddle sits behind
                // the entity.
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2);           
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);  
                break;
            }  

            // Like the gas branch but with acid, a single medium-blood call over 1 to 3, and a
            // delayed second wave.
            case eItemType.acid_bottle :
            {
                PlayEffect("head_back_bloodspread",GetFacingRight(),true);      
                PlayEffect("execute_acid",GetFacingRight(),true);      

                // The offset is the same 1.5 units behind the facing as in the gas branch.
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*1.5f,transform.position.y,transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,pos,0.3f,1);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2);           
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);  

                // The 1.8 second delay is the longest in this method; the follow-up adds only
                // ground blood under the entity.
                Invoke("StartEnemyExecutionEffect_wheelchaired_acid_bottle_e1",1.8f);  
                break;
            }             
        }
    }
    /// <summary>
    /// Second wave for the melee and throwable group. Its ground blood lands half a unit ahead of
    /// the facing, on the side opposite the first wave's stain.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_melee1h_e1()
    {         
        PlayEffect("execute_head_up_bloodspread",GetFacingRight(),true);
        // The extra minus flips the sign: facing right at x = 4 gives 4 + (-1 × -0.5) = 4.5.
        Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*-0.5f,transform.position.y,transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,pos);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2); 
        GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);  
    }  
    /// <summary>
    /// Same as the melee second wave, plus fire.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_molotov_e1()
    {
        PlayEffect("execute_head_up_bloodspread",GetFacingRight(),true);
        PlayEffect("execute_fire",GetFacingRight(),true);         
        Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*-0.5f,transform.position.y,transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,pos);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2); 
        GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);    
    }     
    /// <summary>
    /// Adds the explosion effect and big ground blood under the entity's position at the time it
    /// runs.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_frag_grenade_e1()
    {
        PlayEffect("execute_explosion",GetFacingRight(),true);         
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
        GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);   
    }      
    /// <summary>
    /// Ground blood only, under the entity, with no spread or camera effect.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_acid_bottle_e1()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
    }         
    /// <summary>
    /// Adds big and small ground blood under the entity, with no new spread or camera effect.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_melee2h_e1()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
    }            
    /// <summary>
    /// Two big stains: one pinned to pair 1, 1 a unit behind the facing, one pinned to pair 2, 2
    /// under the entity.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_chainsaw_e1()
    {
        // The multiplier is ±1: facing left at x = 4 gives 5.
        Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f),transform.position.y,transform.position.z);
        // Only this call uses the offset position; the next one uses the entity's own position.
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,1,pos);
        // Passing transform.position here leaves the two stains one unit apart.
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",2,2,transform.position);
    }          
    /// <summary>
    /// Ground blood only, read from the entity's position when the call runs.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_rpg_e1()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);  
    }   
    /// <summary>
    /// Ground blood under the entity. Unlike the pistol's first wave, it uses no offset.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_pistol_e1()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);       
    } 

    /// <summary>
    /// This runs for unarmed, shotgun and flamethrower executions alike, since all three schedule
    /// this name.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_unarmed_e1()
    {
        PlayEffect("execute_head_up_bloodspread",GetFacingRight(),true);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);      
        GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);      
    }   

    /// <summary>
    /// The `* 1.0f` keeps the full one-unit offset behind the facing for both big and small blood.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_assault_rifle_e1()
    {
        PlayEffect("execute_head_up_bloodspread",GetFacingRight(),true);
        // Facing right at x = 4 gives 3.
        Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*1.0f,transform.position.y,transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,pos);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2);             
        GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);  
    }
    /// <summary>
    /// Same layout as the assault rifle second wave, with a neck spread instead of a head one.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_crossbow_e1()
    {
        PlayEffect("execute_neck_up_bloodspread",GetFacingRight(),true);       
        Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*1.0f,transform.position.y,transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,pos);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2); 
        GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);        
    }        

    // ==== WHEELCHAIRED EXECUTION 2==========
    public void PlayExecuteEffects_wheelchaired_e2( eItemType itemType )
    {
        // Immediate effects for the second execution variant; as before, item types not listed
        // here play nothing. The follow-ups use the e2 names, so the e1 follow-ups never run from
        // here.
        switch(itemType)
        {
            // Here the two-handed melee joins this group, unlike the first execution, where it has
            // its own branch.
            case eItemType.throwable_light :
            case eItemType.throwable_heavy :
            case eItemType.melee_2handed   :
            case eItemType.melee_1handed   :
            {
                // This group has no Invoke, so all of these effects play in this single wave.
                PlayEffect("execute_head_up_bloodspread",GetFacingRight(),true);  
                // Half a unit ahead of the facing, the same placement the first execution used for
                // its delayed melee wave.
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*-0.5f,transform.position.y,transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,pos);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2); 
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);      
                break;
            }
            
            // The molotov matches the melee group here but adds fire.
            case eItemType.molotov :
            {
                PlayEffect("execute_head_up_bloodspread",GetFacingRight(),true);         
                PlayEffect("execute_fire",GetFacingRight(),true);              
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*-0.5f,transform.position.y,transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,pos);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2); 
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);      
                break;
            }


            // The frag grenade plays its neck spread and explosion together at once, rather than
            // split across two waves as in the first execution.
            case eItemType.frag_grenade :
            {
                PlayEffect("execute_neck_up_bloodspread",GetFacingRight(),true);         
                PlayEffect("execute_explosion",GetFacingRight(),true);         
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);     
                break;
            }

            // Arm and shoulder spreads with medium ground blood, then one big stain 1.26 seconds
            // later.
            case eItemType.chainsaw :
            {
                PlayEffect("execute_arm_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_shoulder_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_chainsaw_blood",transform.position);      
                // Invoke is resolved by name, so this string must match the follow-up method's
                // name exactly.
                Invoke("StartEnemyExecutionEffect_wheelchaired_chainsaw_e2",1.26f);

                break;
            }        

            // The RPG uses the un-prefixed head spread names here and the plain camera effect.
            case eItemType.rpg :
            {
                PlayEffect("head_back_bloodspread",GetFacingRight(),true);
                PlayEffect("head_fore_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);     
                // The follow-up 0.73 seconds later adds a neck spread and big ground blood.
                Invoke("StartEnemyExecutionEffect_wheelchaired_rpg_e2",0.73f);

                break;
            }

            // The pistol, flare gun and shock gun share an identical knee first wave and the same
            // 0.81 second delay; they differ only in the method they schedule.
            case eItemType.pistol : 
            {  
                PlayEffect("execute_knee_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_knee_fore_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position); 

                // The follow-up puts big blood half a unit ahead of the facing and triggers the
                // strong camera effect.
                Invoke("StartEnemyExecutionEffect_wheelchaired_pistol_e2",0.81f);    
                break;
            }   

            // This first wave is the same as the pistol's.
            case eItemType.flare_gun:
            {
                PlayEffect("execute_knee_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_knee_fore_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position); 
                // This follow-up has its own name, so it can differ from the pistol's even though
                // the delay is the same.
                Invoke("StartEnemyExecutionEffect_wheelchaired_flare_gun_e2",0.81f);
                break;
            }

            // The shock gun has the same first wave and delay as the pistol and the flare gun.
            case eItemType.shock_gun:
            {
                PlayEffect("execute_knee_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_knee_fore_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position); 
                // Only the scheduled method name separates this branch from the flare gun branch.
                Invoke("StartEnemyExecutionEffect_wheelchaired_shock_gun_e2",0.81f);
                break;
            }

            // The shotgun uses head spreads with the plain camera effect and waits 1.33 seconds
            // for its follow-up.
            case eItemType.shotgun :  
            {
                PlayEffect("head_back_bloodspread",GetFacingRight(),true);
                PlayEffect("head_fore_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position); 

                // The shotgun now has its own second wave instead of sharing the unarmed one as in
                // the first execution.
                Invoke("StartEnemyExecutionEffect_wheelchaired_shotgun_e2",1.33f);       
                break;
            }             

            // The flamethrower plays full-body spreads plus fire and schedules nothing.
            case eItemType.flamethrower :  
            {
                PlayEffect("back_bloodspread",GetFacingRight(),true);
                PlayEffect("fore_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_fire",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);      
                break;
            }              

            // The assault rifle uses full-body back and fore spreads; the crossbow below repeats
            // them with fire added.
            case eItemType.assault_rifle :
            {
                PlayEffect("back_bloodspread",GetFacingRight(),true);
                PlayEffect("fore_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position); 
                // The delay is 0.84 seconds, shared with the crossbow.
                Invoke("StartEnemyExecutionEffect_wheelchaired_assault_rifle_e2",0.84f);
                break;
            }

            // The crossbow matches the assault rifle with fire added.
            case eItemType.crossbow :
            {
                PlayEffect("back_bloodspread",GetFacingRight(),true);
                PlayEffect("fore_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_fire",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);   
                // The crossbow has its own follow-up at the same 0.84 second delay.
                Invoke("StartEnemyExecutionEffect_wheelchaired_crossbow_e2",0.84f);
                break;
            }

            // Unarmed plays nothing immediately; both of its waves are scheduled.
            case eItemType.unarmed :     
            {
                // The first scheduled wave fires at 1.06 seconds.
                Invoke("StartEnemyExecutionEffect_wheelchaired_unarmed_e2_t1",1.06f);                   
                // The second fires at 2.26 seconds, 1.2 seconds after the first. Both are queued
                // at once, so their timing does not depend on the first one running.
                Invoke("StartEnemyExecutionEffect_wheelchaired_unarmed_e2_t2",2.26f);                           
                break;
            }          
            

            // This repeats the first execution's gas branch except for the medium-blood pairs.
            case eItemType.gas_grenade :
            {
                PlayEffect("head_back_bloodspread",GetFacingRight(),true);
                PlayEffect("execute_gas",GetFacingRight(),true);  
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*1.5f,transform.position.y,transform.position.z);
                // The fixed pairs are 2, 2 and 3, 3 here, where the first execution used 1, 1 and
                // 2, 2.
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",2,2,pos,0.3f,1);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",3,3,pos,0.3f,1);

                
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2);           
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);  

                break;
            }  

            // The acid branch is identical to the first execution's, but it schedules the e2
            // follow-up name.
            case eItemType.acid_bottle :
            {     
                PlayEffect("head_back_bloodspread",GetFacingRight(),true);     
                PlayEffect("execute_acid",GetFacingRight(),true);    
  
                Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*1.5f,transform.position.y,transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,pos,0.3f,1);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2);           
                GameManager._Instance.DoCameraPlayEffect(this,"camera_blood",transform.position);  

                // As in the first execution, the acid follow-up waits 1.8 seconds.
                Invoke("StartEnemyExecutionEffect_wheelchaired_acid_bottle_e2",1.8f);  
                break;
            }             

            // The sword plays a belly spread now and its second wave after 2.06 seconds, the
            // longest single delay in this method.
            case eItemType.sword :
            {
                PlayEffect("execute_belly_up_bloodspread",GetFacingRight(),true);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_medium_",1,3,transform.position);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
                GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_up_blood",transform.position);   
                // The follow-up is bound by name, like the other Invoke calls.
                Invoke("StartEnemyExecutionEffect_wheelchaired_sword_e2",2.06f);        
                break;
            }                 
        }
    }   

    /// <summary>
    /// A single big stain with the pinned pair 1, 1 under the entity, and nothing else.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_chainsaw_e2()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,1,transform.position);
    }   
    /// <summary>
    /// Adds a neck spread plus big and small ground blood under the entity's current position.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_rpg_e2()
    {
        PlayEffect("execute_neck_up_bloodspread",GetFacingRight(),true);          
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,transform.position);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,transform.position,1.5f,2);
    }
    /// <summary>
    /// A head back spread, with ground blood half a unit ahead of the facing and the strong camera
    /// effect.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_pistol_e2()
    {
        PlayEffect("execute_head_back_bloodspread",GetFacingRight(),true);
        // Facing left at x = 4 gives 4 + (1 × -0.5) = 3.5, on the side the entity faces.
        Vector3 pos = new Vector3(transform.position.x+(GetFacingRight()?-1.0f:1.0f)*-0.5f,transform.position.y,transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_big_",1,3,pos);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData,"ground_blood_small_",1,9,pos,1.5f,2); 
        GameManager._Instance.DoCameraPlayEffect(this,"camera_execute_strong_blood",transform.position);      
    }       
}
