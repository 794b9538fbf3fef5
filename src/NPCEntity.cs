/*
 * Drives a talking NPC whose speech bubble opens when a living player walks within
 * SpeechBubbleRadius and closes when all leave. Initialize spawns the bubble under the map data,
 * and Update places it, lazily runs InitSpeechIdx once the NPC's map becomes active, and toggles
 * it. Player interaction goes through DoNPCInteraction, which mostly advances SpeechIdx via
 * ShowNextSpeechText; SetSpeechTextID then turns the index into a localisation key. Behaviour is
 * chosen by the GameObject's name, and BePrisoner/Rescue switch the NPC to a separate prisoner key
 * scheme and radius.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCEntity : EnemyEntity
{
    [HideInInspector]
    public SpeechBubble SpeechBubble;
    /// <summary>
    /// True while the bubble is shown; Update uses it to act only on the transitions between in
    /// range and out of range.
    /// </summary>
    private bool SpeechBubbleActive = false;
    /// <summary>
    /// A distance in world units, compared squared in IsSpeechBubbleActivatedByPlayer.
    /// InitSpeechIdx and the chief branch of ShowNextSpeechText reset it.
    /// </summary>
    private float SpeechBubbleRadius = 1.5f;
    /// <summary>
    /// The number of speech lines this NPC has; 0 disables speech, interaction and the bubble
    /// logic.
    /// </summary>
    public int SpeechNum = 0;
    /// <summary>
    /// -1 means not initialised yet; Update calls InitSpeechIdx while it stays negative and the map
    /// is active.
    /// </summary>
    private int SpeechIdx = -1;
    private bool Prisoner = false;
    private bool PrisonerRescued = false;
    private bool ChiefDroppedHealingItems = false;
    private string SpeechTextID = string.Empty;
    /// <summary>
    /// 0 means no guitar clip is tracked; 1 to 3 selects the "campfire_girl_guitar_N" clip
    /// currently playing.
    /// </summary>
    private int CampfireGirlGuitarPlayingIdx = 0;

    private static Dictionary<string, int> ds;

    private static Dictionary<string, int> dt;

    public override void Initialize()
    {
        if (_Initialized)
        {
            return;
        }
        base.Initialize();

        // The bubble is a separate object parented to the map data rather than to this NPC, so
        // OnDestroy must destroy it explicitly.
        GameObject go = GameManager._Instance.CreateGameObject(GameManager._Instance.SpeechBubbleUIPrefab, transform.position, Quaternion.Euler(Constants.AnimRotationX, 0, 0),
            GameManager.eParentType.mapdata, MapData);

        SpeechBubble = go.GetComponent<SpeechBubble>();

        _EnemyCategory = EnemyEntity.eEnemyCategory.npc;        

        SetAIState(CharacterEntity.eAIState.no_ai);

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        //--------------------------
        // Destroy  SpeechBubble
        //--------------------------
        if (SpeechBubble != null)
        {
            GameObject.Destroy(SpeechBubble.gameObject);
        }
    }

    protected override void ChooseAIState()
    {        
        SetAIState(CharacterEntity.eAIState.no_ai);
    }

    protected override void Update()
    {
        if (Time.timeScale == 0) return;

        base.Update();

        // Initialisation waits for the active map so the player list and camp state that
        // InitSpeechIdx reads belong to the map being played.
        if (SpeechIdx < 0 && MapData == GameManager._Instance.GetActiveMapData())
        {
            InitSpeechIdx();
        }


        //---------------------
        // Set the speech Bubble Position
        //---------------------
        SpeechBubble.transform.position = transform.position + SpeechBubbleDelta;

        //--------------------------
        // Speech bubble for npcs
        //--------------------------
        if (SpeechNum > 0 && PrisonerRescued == false)
        {
            // Opening sets the text once; the chief's item drop and key selection do not repeat
            // while the player stays in range.
            if (SpeechBubbleActive == false)
            {
                //-------------------
                // Activate speech bubble
                //-------------------
                if (IsSpeechBubbleActivatedByPlayer())
                {
                    SpeechBubbleActive = true;

                    SetSpeechTextID();
  

                    SpeechBubble.SetText(SpeechTextID);
                   

                    //-------------------
                    // For chief
                    //-------------------
                    if (ChiefDroppedHealingItems == false && 
                        GameManager._Instance.IsMissionRoomMiddleOrEndCamp())
                    {                        
                        // The flag is set before dropping, so the chief drops the camp healing
                        // items at most once per NPC instance.
                        switch (gameObject.name)
                        {
                            case "chief":
                                {
                                    ChiefDroppedHealingItems = true;

                                    List<GameObject> lgo = GameManager._Instance.GetItemDropByChiefAtCamp();
                                    foreach (GameObject prefab in lgo)
                                    {
                                        CreateItemAndDrop(prefab, 1.5f, true);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                // Leaving range stops any guitar clip started by the campfire girl and restores
                // the unpaused snapshot set at 401.
                if (IsSpeechBubbleActivatedByPlayer() == false)
                {
                    //--------------
                    // Deactivate speechbubble
                    //--------------

                    if (CampfireGirlGuitarPlayingIdx > 0)
                    {
                        // stop the guitar sfx on the issuer
                        switch (gameObject.name)
                        {
                            case "campfire_girl":
                                SoundManager._Instance.StopSfx(gameObject, "campfire_girl_guitar_" + CampfireGirlGuitarPlayingIdx, true);

                                CampfireGirlGuitarPlayingIdx = 0;

                                SoundManager._Instance.DoUnpausedSnapshot(true);
                                break;
                        }
                    }

                    SpeechBubbleActive = false;
                    SpeechBubble.Hide();
                }
            }
        }

        //--------------
        // End the playing of guitar sfx
        //--------------
        if (CampfireGirlGuitarPlayingIdx > 0)
        {
            // Polls for the natural end of the clip so the unpaused snapshot is restored even if
            // the player stays in range.
            bool bsfx_playing = SoundManager._Instance.IsSfxPlaying(gameObject, "campfire_girl_guitar_" + CampfireGirlGuitarPlayingIdx);
            if (bsfx_playing == false)
            {
                CampfireGirlGuitarPlayingIdx = 0;
                SoundManager._Instance.DoUnpausedSnapshot(true);
            }
        }
    }

    public string GetLocalizedNPCName()
    {
        if (Prisoner)
        {
            return LocalizationManager._Instance.GetLocalizedText("prisoner_name");
        }

        return LocalizationManager._Instance.GetLocalizedText(gameObject.name);
    }

    public string GetLocalizedNPCDescription()
    {
        if (Prisoner)
        {
            switch (gameObject.name)
            {
                // Prisoner descriptions are chosen by name, using the "she" text for these two
                // names and the "he" text for all others.
                case "doctor":                
                case "camp_trader":
                    return LocalizationManager._Instance.GetLocalizedText("prisoner_description_she");
                default:
                    return LocalizationManager._Instance.GetLocalizedText("prisoner_description_he");                
            }
        }

        switch (gameObject.name)
        {
            case "trader":            
            case "camp_trader":
                //------------------
                // For black market
                //------------------                
                foreach (PlayerEntity pe in MapData._Players)
                {
                    if (pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_black_market))
                    {
                        return LocalizationManager._Instance.GetLocalizedText(gameObject.name + "_description_black_market");
                    }
                }
                break;                
            case "gate_guard":
                if (GameManager._Instance.IsMissionRoomMainCamp())
                {
                    if (GameManager._Instance.NeedTutorial)
                    {
                        return LocalizationManager._Instance.GetLocalizedText("gate_guard_description_tutorial");
                    }
                    else
                    {
                        return LocalizationManager._Instance.GetLocalizedText("gate_guard_description_no_tutorial");
                    }
                }
                break;
        }

        // The fallback key is the object name plus "_description", for example
        // "doctor_description".
        return LocalizationManager._Instance.GetLocalizedText(gameObject.name + "_description");
        
    }
    
    public void DoNPCInteraction(PlayerEntity playerEntityWhoInteract)
    {
        if (SpeechNum == 0) return;
        // A rescued prisoner no longer reacts to interaction.
        if (PrisonerRescued) return;

        if (Prisoner)
        {
            ShowNextSpeechText();
            return;
        }

        //-------------------
        // Do interaction, according to npc type
        //-------------------
        switch (gameObject.name)
        {
            case "chief":
                // Speech indices 5 and above mean the chief's intro is over, so interacting opens
                // the blueprint UI instead of talking.
                if (SpeechIdx >= 5)
                {
                    SpeechBubble.Hide();
                    GameManager._Instance.ActivateBluePrintUI();
                }
                else
                {
                    ShowNextSpeechText();
                }
                break;

            case "doctor":
            case "veteran":  
            case "weapon_expert":
            case "rc_gamer":
            case "campfire_guy":
            case "campfire_guy_02":
                ShowNextSpeechText();
                break;

            case "gate_guard":
                if (GameManager._Instance.IsMissionRoomMainCamp())
                {
                    // Toggles tutorial mode first, so the following ShowNextSpeechText picks the
                    // tutorial or no-tutorial key from the new value.
                    GameManager._Instance.NeedTutorial = !GameManager._Instance.NeedTutorial;
                }
                ShowNextSpeechText();
                break;

            case "trader":
            case "camp_trader":
                ShowNextSpeechText();

                // Checks whether any player has the black-market ability, but charges only the
                // interacting player. The break after the first match limits the charge to 100 per
                // interaction. Below 100 badge money, the stands are not refreshed.
                foreach(PlayerEntity pe in  MapData._Players)
                {
                    if (pe.IsAbilityUnlocked (ItemEntity.eBluePrintType.ability_black_market))
                    {
                        if (playerEntityWhoInteract._BadgeMoney >= 100)
                        {
                            playerEntityWhoInteract.DecreaseBadgeMondey(100);
                            GameManager._Instance.GetActiveMapData().RefreshItemsOnMoneyStands();
                            GameManager._Instance.GetActiveMapData().RefreshItemsOnWeaponStands();
                        }
                        break;
                    }
                }
                break;

            case "campfire_girl":
                ShowNextSpeechText();

                bool bsfx_playing = false;
                
                if (CampfireGirlGuitarPlayingIdx > 0)
                {
                    // check sfx is playing
                    bsfx_playing = SoundManager._Instance.IsSfxPlaying(gameObject, "campfire_girl_guitar_" + CampfireGirlGuitarPlayingIdx);
                }

                // A new clip starts only when none is playing; Random.Range with int bounds (1, 4)
                // yields 1, 2 or 3.
                if (bsfx_playing == false)
                {
                    SoundManager._Instance.DoPausedSnapshot(true);

                    CampfireGirlGuitarPlayingIdx = UnityEngine.Random.Range(1, 4);

                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "campfire_girl_guitar_" + CampfireGirlGuitarPlayingIdx, false, false, false);

                }
                break;
         
        }

    }

    /// <summary>
    /// Uses the player's nearest x to this NPC together with the player's own y and z. Dead players
    /// are skipped, and with radius 1.5 a squared distance below 2.25 counts as in range.
    /// </summary>
    private bool IsSpeechBubbleActivatedByPlayer()
    {
        foreach (PlayerEntity pe in MapData._Players)
        {
            if (pe._CurrentHP <= 0) continue; // skip dead player

            Vector3 v = new Vector3(pe.GetNearestX(transform.position.x), pe.transform.position.y, pe.transform.position.z);
            bool bInRange = (v - transform.position).sqrMagnitude < SpeechBubbleRadius * SpeechBubbleRadius;
            if (bInRange)
            {
                return true;
            }
        }

        return false;
    }

    public void ShowNextSpeechText()
    {
        if (SpeechNum == 0) return;

        switch (gameObject.name)
        {
            case "chief":
                {
                    SpeechBubbleRadius = 1.5f;

                    if (SpeechIdx < 5)
                    {
                        ++SpeechIdx;
                        if (SpeechIdx > 4)
                        {
                            SpeechIdx = 3;
                        }
                    }
                    else
                    {
                        if (GameManager._Instance.IsMissionRoomMainCamp())
                        {
                            if (UnityEngine.Random.value < 0.5f)
                            {
                                SpeechIdx = 7;
                            }
                            else
                            {
                                SpeechIdx = 8;
                            }
                        }
                        else
                        {
                            if (UnityEngine.Random.value < 0.5)
                            {
                                SpeechIdx = 7;
                            }
                            else
                            {
                                SpeechIdx = 8;
                            }
                        }
                    }
                }
                break;
            default:
                {
                    // Prisoners cycle 0, 1, 2, matching the range InitSpeechIdx draws from. Others
                    // wrap at SpeechNum; for example, SpeechNum 3 gives 0, 1, 2, 0.
                    ++SpeechIdx;
                    if (Prisoner)
                    {
                        if (SpeechIdx > 2)
                        {
                            SpeechIdx = 0;
                        }
                    }
                    else
                    {
                        if (SpeechIdx >= SpeechNum)
                        {
                            SpeechIdx = 0;
                        }
                    }
                }
                break;
        }

        // Marks the bubble as open so Update will not re-run its opening branch and will close it
        // only when players leave.
        SpeechBubbleActive = true;

        SetSpeechTextID();

        SpeechBubble.SetText(SpeechTextID);


    }

    /// <summary>
    /// Builds the localisation key from the name and SpeechIdx, for example "doctor_speech_1",
    /// "black_market_speech_0" or "prisoner_speech_help_2". The gate guard in the main camp ignores
    /// the index entirely.
    /// </summary>
    private void SetSpeechTextID()
    {
        if (Prisoner)
        {
            if (PrisonerRescued)
            {
                SpeechTextID = "prisoner_speech_rescued";
            }
            else
            {
                SpeechTextID = "prisoner_speech_help_" + SpeechIdx;
            }

            return;
        }

        string spid = gameObject.name;

        switch (gameObject.name)
        {
            case "trader":
            case "camp_trader":
                //------------------
                // For black market
                //------------------                
                foreach (PlayerEntity pe in MapData._Players)
                {
                    if (pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_black_market))
                    {
                        spid = "black_market";
                        break;
                    }
                }
                break;
            case "gate_guard":
                if (GameManager._Instance.IsMissionRoomMainCamp())
                {
                    if (GameManager._Instance.NeedTutorial)
                    {
                        SpeechTextID = "gate_guard_speech_tutorial";                    
                    }
                    else
                    {
                        SpeechTextID = "gate_guard_speech_no_tutorial";
                    }
                    return;
                }
                break;
        }

        SpeechTextID = spid + "_speech_" + SpeechIdx;
    }

    public void InitSpeechIdx()
    {
        if (Prisoner)
        {
            SpeechBubbleRadius = 3.0f;
            SpeechIdx = UnityEngine.Random.Range(0, 3);

            return;
        }
        
        SpeechIdx = 0;
        SpeechBubbleRadius = 1.5f;

        switch (gameObject.name)
        {
            case "chief":
                {
                    if (GameManager._Instance.IsMissionRoomMainCamp())
                    {
                        //----------------------
                        // 처음 캠프 도착하면 
                        //----------------------
                        bool bFirstTimeCamp = true;
                        // A first arrival in the camp is when no player on this map has any
                        // progress showing a found blueprint; players without progress data do not
                        // count.
                        foreach (PlayerEntity pe in this.MapData._Players)
                        {
                            PlayerProgress pp = GameManager._Instance.GetPlayerProgress(pe._PlayerId);
                            if (pp != null && pp.GetNumFoundBluePrints() > 0)
                            {
                                bFirstTimeCamp = false;
                                break;
                            }
                        }
                        if (bFirstTimeCamp)
                        {
                            SpeechIdx = 0;
                            SpeechBubbleRadius = 3.0f;
                        }
                        else
                        {
                            SpeechIdx = 5;

                            if (GameManager._Instance.IsPersonSaved(CampObject.eType.gunsmith))
                            {
                                SpeechBubbleRadius = 2.0f;
                            }
                            else
                            {
                                SpeechBubbleRadius = 3.0f;
                            }
                        }
                    }
                    else
                    {
                        // Outside the main camp the chief starts at 6, which is also at least 5,
                        // so it behaves like the post-intro state.
                        SpeechIdx = 6;
                        SpeechBubbleRadius = 3.0f;
                    } 
                                                           
                }
                break;
            case "doctor":
            case "rc_gamer":
            case "campfire_guy_02":
                if (SpeechNum > 0)
                {
                    // Random.Range(0, 2) with ints gives a random first line, 0 or 1.
                    SpeechIdx = UnityEngine.Random.Range(0, 2);
                }
                break;
            case "trader":
            case "camp_trader":
                if (SpeechNum > 0)
                {
                    SpeechIdx = UnityEngine.Random.Range(0, 2);
                }
                break;
            case "campfire_girl":
            case "veteran":
                if (SpeechNum > 0)
                {
                    // The starting line is random over all SpeechNum lines; this branch is skipped
                    // when SpeechNum is 0.
                    SpeechIdx = UnityEngine.Random.Range(0, SpeechNum);
                }
                break;
        }
    }

    public void BePrisoner()
    {
        this.Prisoner = true;

        _Animator.Play("prisoned");

        // Re-runs initialisation through the prisoner branch: a random help line from 0 to 2 and a
        // wider 3.0 radius.
        InitSpeechIdx();
    }

    public void Rescue()
    {
        MapData.RemoveNPCEntity(this);
        
        // Once set, Update's bubble logic and DoNPCInteraction skip this NPC, so the rescue text
        // stays until RescueSpeechBubbleEnd hides it.
        PrisonerRescued = true;
        SetAnimatorSpeed(1.0f);

        _Animator.Play("rescued");
        UseGravity(false);
        // The NPC is removed 15 seconds later, leaving time for the rescued animation and speech.
        DestroyEntity(15.0f);

        //-----------------------
        // Save person
        //-----------------------
        CampObject campObject = this.GetComponent<CampObject>();
        if (campObject != null)
        {
            GameManager._Instance.SavePerson(campObject.Type);                     
            
            // Saving progress only when a CampObject is present persists the saved person.
            GameManager._Instance.SavePlayerProgresses(false);
        }
        
        //------------------------
        // Open the Cage
        //------------------------
        MapData.OpenTheDoors();

        //------------------------
        // Speech
        //------------------------
        SetSpeechTextID();
        SpeechBubble.SetText(SpeechTextID);

        // Invoke looks the method up by its name string, so renaming RescueSpeechBubbleEnd without
        // updating this string silently stops the bubble from hiding.
        Invoke("RescueSpeechBubbleEnd", 5.0f);
    }


    private void RescueSpeechBubbleEnd()
    {
        SpeechBubbleActive = false;

        SpeechBubble.Hide();
    }

    public bool StillPrisoner()
    {
        return (Prisoner && !PrisonerRescued);
    }

    /// <summary>
    /// Reports no blocking or height obstacle between any two positions for this entity.
    /// </summary>
    protected override bool IsBlockOrHigh(Vector3 fromPos, Vector3 toPos, bool groundUnit)
    {
        return false;
    }

    public ItemBottomPanel.ePickupTextStyle GetPickupTextStyle()
    {
        
        return ItemBottomPanel.ePickupTextStyle.npc;
    }
}
