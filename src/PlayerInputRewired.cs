/*
 * Reads one Rewired player's input once per call and turns it into flags and signed movement
 * values, and separately holds serializable save-progress data. UpdatePlayerInput saves the old
 * hold state of each axis-driven action, wipes every field with Clear, then reads buttons and axes
 * again. An axis action reports a fresh press only when its hold flag was false on the previous
 * call, so the same instance must be updated once per frame. PlayerProgressData is a flat record
 * with per-category blueprint lists, and its Clear resets the scalars and empties the lists
 * without creating them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player input based on Rewired input system.
/// </summary>
class PlayerInputRewired
{
    /// <summary>
    /// Fetched once in the constructor by id; every button, axis and controller query in this class
    /// goes through it.
    /// </summary>
    Rewired.Player RewiredPlayer;
    public int RewiredPlayerId;

    /// <summary>
    /// Each "Pressed" field is true only on the update where the press began, and each
    /// "PressedAndHold" field is true on every update while the input stays active. For button
    /// actions Rewired supplies the edge; for axis actions UpdatePlayerInput works it out from the
    /// previous hold flag.
    /// </summary>
    public bool UI_SubmitPressed;
    public bool UI_SubmitPressedAndHold;
    public bool UI_CancelPressed;
    public bool UI_XPressed;
    public bool UI_YPressed;
    public bool UI_Horizontal_LPressed;
    public bool UI_Horizontal_RPressed;
    public bool UI_Horizontal_LPressedAndHold;
    public bool UI_Horizontal_RPressedAndHold;    
    public bool UI_Vertical_UpPressed;
    public bool UI_Vertical_DownPressed;
    public bool UI_Vertical_UpPressedAndHold;
    public bool UI_Vertical_DownPressedAndHold;


    /// <summary>
    /// Signed result of two one-sided axes: negative means left, positive means right, and 0 when
    /// neither axis is positive. VerticalMovement follows the same rule, with positive meaning up.
    /// </summary>
    public float HorizontalMovement;
    public float VerticalMovement;
    public bool BlockAndRollPressed;
    public bool BlockAndRollPressedAndHold;
    public bool LightAttackButtonPressed;
    public bool LightAttackButtonPressedAndHold;
    public bool BuyItemButtonPressed;
    public bool BuyItemButtonPressedAndHold;
    public bool HeavyAttackButtonPressed;
    public bool JumpButtonPressed;
    public bool PickUpItemButtonPressed;
    public bool PickUpItemButtonPressedAndHold;
    public bool NPCTalkButtonPressed;
    public bool NPCTalkButtonPressedAndHold;
    public bool UseItemButtonPressed;
    public bool DiscardItemButtonPressed;
    public bool PrevItemPressed;
    public bool NextItemPressed;
    public bool PrevPagePressed;
    public bool NextPagePressed;
    public bool PrevPagePressedAndHold;
    public bool NextPagePressedAndHold;
    public bool SkillPanelPressed;
    public bool SkillPanelPressedAndHold;
    public bool SkillButton1Pressed;
    public bool SkillButton2Pressed;
    public bool SkillButton3Pressed;
    public bool SkillButton4Pressed;
    
    public bool StatusPanelButtonPressed;
    public bool IngameMenuButtonPressed;


    /// <summary>
    /// Sets up the input for one Rewired player id and also changes keyboard and mouse assignment
    /// for other players.
    /// </summary>
    public PlayerInputRewired(int rewiredPlayerId)
    {
         // Starts with every hold flag false, so an axis already held on the first update is
         // reported as a new press.
         Clear();

         RewiredPlayerId = rewiredPlayerId;
         RewiredPlayer = Rewired.ReInput.players.GetPlayer(rewiredPlayerId);         

        // Runs for every entry in the Players list except the last, because the bound is Count -
        // 1. Each of those players gets keyboard and mouse only when the game is single player.
        // Each new instance repeats this for all of those players, not just its own.
        for( int i=0; i<Rewired.ReInput.players.Players.Count - 1; i++)
        {
            //PC
            Rewired.ReInput.players.Players[i].controllers.hasKeyboard = GlobalManager._Instance.SinglePlayer;
            Rewired.ReInput.players.Players[i].controllers.hasMouse = GlobalManager._Instance.SinglePlayer;
        }



    }
    /// <summary>
    /// Resets every flag to false and both movement values to 0. UpdatePlayerInput calls it first,
    /// so any action not seen in the current update reads as inactive.
    /// </summary>
    public void Clear()
    {
        HorizontalMovement = 0;
        VerticalMovement = 0;
        BlockAndRollPressed = false;
        BlockAndRollPressedAndHold = false;
        SkillPanelPressed = false;
        SkillPanelPressedAndHold = false;

        UI_SubmitPressed = false;
        UI_SubmitPressedAndHold = false;
        UI_CancelPressed = false;
        UI_XPressed = false;
        UI_YPressed = false;
        UI_Horizontal_LPressed = false;
        UI_Horizontal_RPressed = false;
        UI_Horizontal_LPressedAndHold = false;
        UI_Horizontal_RPressedAndHold = false;
        UI_Vertical_UpPressed = false;
        UI_Vertical_DownPressed = false;
        UI_Vertical_UpPressedAndHold = false;
        UI_Vertical_DownPressedAndHold = false;

        LightAttackButtonPressed = false;
        LightAttackButtonPressedAndHold = false;
        BuyItemButtonPressed = false;
        BuyItemButtonPressedAndHold = false;
        HeavyAttackButtonPressed = false;
        JumpButtonPressed = false;
        PickUpItemButtonPressed = false;
        PickUpItemButtonPressedAndHold = false;
        NPCTalkButtonPressed = false;
        NPCTalkButtonPressedAndHold = false;
        UseItemButtonPressed = false;
        DiscardItemButtonPressed = false;
        PrevItemPressed = false;
        NextItemPressed = false;
        PrevPagePressed = false;
        NextPagePressed = false;
        PrevPagePressedAndHold = false;
        NextPagePressedAndHold = false;
        StatusPanelButtonPressed = false;
        IngameMenuButtonPressed = false;

        SkillButton1Pressed = false;
        SkillButton2Pressed = false;
        SkillButton3Pressed = false;
        SkillButton4Pressed = false;
    }
    /// <summary>
    /// Returns true for any non-zero value. For example, -0.3 and 0.01 both count as moving, and 0
    /// does not.
    /// </summary>
    public bool IsHorizontalMoving()
    {
        if (Mathf.Abs(HorizontalMovement) > 0)
            return true;
        else
            return false;
    }
    public bool IsVerticalMoving()
    {
        if (Mathf.Abs(VerticalMovement) > 0)
            return true;
        else
            return false;
    }
    public void UpdatePlayerInput()
    {
        // These copies must be taken before Clear, which wipes the hold flags. Example: the axis
        // reads 0.8 on two updates in a row. On the first, the saved flag is false, so both
        // Pressed and PressedAndHold are set. On the second, the saved flag is true, so only
        // PressedAndHold is set. Without the copies, every held frame would count as a new press.
        bool bPrevBlockAndRollPressedAndHold = BlockAndRollPressedAndHold;
        bool bPrevSkillPanelPressedAndHold = SkillPanelPressedAndHold;
        bool bPrevPrevPagePressedAndHold = PrevPagePressedAndHold;
        bool bPrevNextPagePressedAndHold = NextPagePressedAndHold;
        bool bPrevUI_Horizontal_LPressedAndHold = UI_Horizontal_LPressedAndHold ;
        bool bPrev_UI_Horizontal_RPressedAndHold = UI_Horizontal_RPressedAndHold ;
        bool bPrevUI_Vertical_UpPressedAndHold = UI_Vertical_UpPressedAndHold    ;
        bool bPrevUI_Vertical_DownPressedAndHold = UI_Vertical_DownPressedAndHold ;

        Clear();

        if (RewiredPlayer.GetButtonDown("UI_Submit"))
        {
            UI_SubmitPressed = true;
        }
        if (RewiredPlayer.GetButton("UI_Submit"))
        {
            UI_SubmitPressedAndHold = true;
        }
        if (RewiredPlayer.GetButtonDown("UI_Cancel"))
        {
            UI_CancelPressed = true;
        }
        if (RewiredPlayer.GetButtonDown("UI_X"))
        {
            UI_XPressed = true;
        }
        if (RewiredPlayer.GetButtonDown("UI_Y"))
        {
            UI_YPressed = true;
        }

        // One UI axis is split by sign into a left action and a right action. Only one of the two
        // tests can pass on a given update, so left and right are never both set.
        if (RewiredPlayer.GetAxis("UI_Horizontal") < 0) //some device can return this value all the time
        {
            UI_Horizontal_LPressedAndHold = true;
            if(!bPrevUI_Horizontal_LPressedAndHold)
                UI_Horizontal_LPressed = true;
        }
        if (RewiredPlayer.GetAxis("UI_Horizontal") > 0)
        {
            UI_Horizontal_RPressedAndHold = true;
            if (!bPrev_UI_Horizontal_RPressedAndHold)
                UI_Horizontal_RPressed = true;
        }
        // For the vertical UI axis, positive means up and negative means down, each with its own
        // edge taken from the saved hold flag.
        if (RewiredPlayer.GetAxis("UI_Vertical") > 0)
        {
            UI_Vertical_UpPressedAndHold = true;
            if (!bPrevUI_Vertical_UpPressedAndHold)
                UI_Vertical_UpPressed = true;
        }
        if (RewiredPlayer.GetAxis("UI_Vertical") < 0)
        {
            UI_Vertical_DownPressedAndHold = true;
            if (!bPrevUI_Vertical_DownPressedAndHold)
                UI_Vertical_DownPressed = true;
        }
        if (RewiredPlayer.GetAxis("PrevPage") > 0) //some device can return this value all the time
                                                   //Rewired.Player.GetButton() returns Axis.Value > 0.5f, so it does not return true all the time
                                                   //GetAxis() return a float value in [-1,1]. The Ps4 trigger gird return 0 to 1 by light trigger state, but not 100% sure if some joystick returns -1 when light enough
        {

            // Any value above zero counts as held, so even a light trigger pull sets the hold flag
            // and, on its first update, the press flag.
            PrevPagePressedAndHold = true;
            if (!bPrevPrevPagePressedAndHold)
                PrevPagePressed = true;
        }
        if (RewiredPlayer.GetAxis("NextPage") > 0) //some device can return this value all the time
        {

            NextPagePressedAndHold = true;
            if (!bPrevNextPagePressedAndHold)
                NextPagePressed = true;
        }


        // Block-and-roll and the skill panel are read as axes with the same edge logic, so any
        // positive value, however small, activates them.
        if (RewiredPlayer.GetAxis("BlockAndRoll") > 0)
        {
            BlockAndRollPressedAndHold = true;

            if (!bPrevBlockAndRollPressedAndHold)
               BlockAndRollPressed = true;
        }

        if (RewiredPlayer.GetAxis("SkillPanel") > 0)
        {
            SkillPanelPressedAndHold = true;

            if (!bPrevSkillPanelPressedAndHold)
                SkillPanelPressed = true;
        }

        // For these button actions, GetButtonDown gives the press edge and GetButton gives the
        // held state. Some actions, such as HeavyAttack, Jump, UseItem and the skill buttons, only
        // read the edge and have no hold field.
        if (RewiredPlayer.GetButtonDown("LightAttack"))
        {
            LightAttackButtonPressed = true;
        }
        if (RewiredPlayer.GetButton("LightAttack"))
        {
            LightAttackButtonPressedAndHold = true;
        }
        if (RewiredPlayer.GetButtonDown("BuyItem"))
        {
            BuyItemButtonPressed = true;
        }

        if (RewiredPlayer.GetButton("BuyItem"))
        {
            BuyItemButtonPressedAndHold = true;
        }
        if (RewiredPlayer.GetButtonDown("HeavyAttack"))
        {
            HeavyAttackButtonPressed = true;
        }
        if (RewiredPlayer.GetButtonDown("Jump"))
        {
            JumpButtonPressed = true;
        }
        if (RewiredPlayer.GetButtonDown("PickUpItem"))
        {
            PickUpItemButtonPressed = true;
        }
        if (RewiredPlayer.GetButton("PickUpItem"))
        {
            PickUpItemButtonPressedAndHold = true;
        }


        if (RewiredPlayer.GetButtonDown("NPCTalk"))
        {
            NPCTalkButtonPressed = true;
        }
        if (RewiredPlayer.GetButton("NPCTalk"))
        {
            NPCTalkButtonPressedAndHold = true;
        }

        if (RewiredPlayer.GetButtonDown("UseItem"))
        {
            UseItemButtonPressed = true;
        }


        if (RewiredPlayer.GetButtonDown("DiscardItem"))
        {
            DiscardItemButtonPressed = true;
        }

        if (RewiredPlayer.GetButtonDown("PrevItem"))
        {
            PrevItemPressed = true;
        }
        if (RewiredPlayer.GetButtonDown("NextItem"))
        {
            NextItemPressed = true;
        }
        if (RewiredPlayer.GetButtonDown("StatusPanel"))
        {
            StatusPanelButtonPressed = true;
        }

        if (RewiredPlayer.GetButtonDown("IngameMenu"))
        {
            IngameMenuButtonPressed = true;
        }

        if (RewiredPlayer.GetButtonDown("SkillButton1"))
        {
            SkillButton1Pressed = true;
        }

        if (RewiredPlayer.GetButtonDown("SkillButton2"))
        {
            SkillButton2Pressed = true;
        }

        if (RewiredPlayer.GetButtonDown("SkillButton3"))
        {
            SkillButton3Pressed = true;
        }

        if (RewiredPlayer.GetButtonDown("SkillButton4"))
        {
            SkillButton4Pressed = true;
        }



        // The left axis is checked first and its value is negated. If both axes are positive, left
        // wins: for example, L = 0.6 and R = 0.4 give -0.6. If neither is positive, the value
        // stays at 0 from Clear.
        if (RewiredPlayer.GetAxis("HorizontalMove_L") > 0)
        {
            HorizontalMovement = -RewiredPlayer.GetAxis("HorizontalMove_L");
        }
        else if (RewiredPlayer.GetAxis("HorizontalMove_R") > 0)   //PC는 keyboard를 누르고 있을 경우, 양수를 갖는 R에만 값이 들어가더라. 
        {
            HorizontalMovement = RewiredPlayer.GetAxis("HorizontalMove_R");
        }

        // Up is checked first and keeps its sign, and Down is negated. With Up = 0 and Down = 0.5
        // the result is -0.5.
        if (RewiredPlayer.GetAxis("VerticalMove_Up") > 0)
        {
            VerticalMovement = RewiredPlayer.GetAxis("VerticalMove_Up");
        }
        else if (RewiredPlayer.GetAxis("VerticalMove_Down") > 0)
        {
            VerticalMovement = -RewiredPlayer.GetAxis("VerticalMove_Down");
        }
    }





    /// <summary>
    /// Returns false only when the last active controller is a joystick. If no controller has been
    /// active yet, the result is null and counts as keyboard. Any controller type other than
    /// joystick also returns true.
    /// </summary>
    public bool IsControllerKeyboard()
    {
        Rewired.Controller LastActiveController = RewiredPlayer.controllers.GetLastActiveController();
        if( (LastActiveController != null) && (LastActiveController.type == Rewired.ControllerType.Joystick) )
        {
            return false;
        }
        else
        {
            return true;
        }
    }


    /// <summary>
    /// Changes keyboard and mouse assignment for this instance's player only, unlike the
    /// constructor's loop over the player list.
    /// </summary>
    public void EnableKeyboardAndMouse(bool enable)
    {
        RewiredPlayer.controllers.hasKeyboard = enable; 
        RewiredPlayer.controllers.hasMouse = enable;
    }


}

/// <summary>
/// 플레이어 진행도 관련 데이터. 저장파일로부터 가져옴... 
/// </summary>
[System.Serializable]
public class PlayerProgressData 
{
    
    /// <summary>
    /// Set to an empty string by Clear.
    /// </summary>
    public string Version;

    /// <summary>
    /// Tracks one blueprint: its type, its current phase, and how many energy cells have been spent
    /// in that phase.
    /// </summary>
    [System.Serializable]
    public class BluePrintProgressProperty
    {
        public ItemEntity.eBluePrintType Type;
        public GameManager.BluePrintProperty.eBluePrintPhase Phase;
        public int NumCellsSpentInThisPhase;
       

        /// <summary>
        /// Does not call Clear, so a new entry keeps each field's type default until Clear is
        /// called.
        /// </summary>
        public BluePrintProgressProperty()
        {

        }

        /// <summary>
        /// Sets the invalid type, the not_known phase and a zero cell count.
        /// </summary>
        public void Clear()
        {
            Type = ItemEntity.eBluePrintType.invalid;
            Phase = GameManager.BluePrintProperty.eBluePrintPhase.not_known;
            NumCellsSpentInThisPhase = 0;
        }
    };


    /// <summary>
    /// Set to DateTime.MinValue by Clear.
    /// </summary>
    public DateTime Date;
    public int NumRuns = 0; //Number of Playthrough
    public int BadgeMoney = 0;
    public int EnergyCell = 0;

    
    public bool SavedPerson_gunsmith = false;
    public bool SavedPerson_medic = false;
    public bool SavedPerson_supply_specialist = false;
    public bool SavedPerson_vr_specialist = false;
    public bool SavedPerson_camp_trader = false;
    public bool BossDefeated = false;

    /// <summary>
    /// Returns every scalar field to its empty or zero value. The blueprint lists are emptied only
    /// when they exist; Clear never allocates them, so a null list stays null afterward.
    /// </summary>
    public void Clear()
    {
        Version = string.Empty;
        Date = DateTime.MinValue;
        NumRuns = 0;
        BadgeMoney = 0;
        EnergyCell = 0;
        SavedPerson_gunsmith = false;
        SavedPerson_medic = false;
        SavedPerson_supply_specialist = false;
        SavedPerson_vr_specialist = false;
        SavedPerson_camp_trader = false;
        BossDefeated = false;
        _placeholder_bool_01 = false;
        _placeholder_bool_02 = false;
        _placeholder_bool_03 = false;
        _placeholder_bool_04 = false;
        _placeholder_bool_05 = false;
        _placeholder_int_01 = 0;
        _placeholder_int_02 = 0;
        _placeholder_int_03 = 0;
        _placeholder_int_04 = 0;
        _placeholder_int_05 = 0;
        _placeholder_float_01 = 0;
        _placeholder_float_02 = 0;
        _placeholder_float_03 = 0;
        _placeholder_float_04 = 0;
        _placeholder_float_05 = 0;
        _placeholder_string_01 = string.Empty;
        _placeholder_string_02 = string.Empty;
        _placeholder_string_03 = string.Empty;
        _placeholder_string_04 = string.Empty;
        _placeholder_string_05 = string.Empty;

        if(BluePrintProgressAbilities!=null)
            BluePrintProgressAbilities.Clear();
        
        if (BluePrintProgressWeapons != null)
            BluePrintProgressWeapons.Clear();

        if (BluePrintProgressClothes != null)
            BluePrintProgressClothes.Clear();

        if (BluePrintProgressSpells != null)
            BluePrintProgressSpells.Clear();

        if (BluePrintProgressRelics != null)
            BluePrintProgressRelics.Clear();
    }

    /// <summary>
    /// One list per blueprint category. These fields have no initializer in this class, so code
    /// that reads them must handle null.
    /// </summary>
    public List<BluePrintProgressProperty> BluePrintProgressAbilities;
    public List<BluePrintProgressProperty> BluePrintProgressWeapons;
    public List<BluePrintProgressProperty> BluePrintProgressClothes;
    public List<BluePrintProgressProperty> BluePrintProgressSpells;
    public List<BluePrintProgressProperty> BluePrintProgressRelics;


    public string _placeholder_string_01 = string.Empty;
    public string _placeholder_string_02 = string.Empty;
    public string _placeholder_string_03 = string.Empty;
    public string _placeholder_string_04 = string.Empty;
    public string _placeholder_string_05 = string.Empty;

    public bool _placeholder_bool_01 = false;
    public bool _placeholder_bool_02 = false;
    public bool _placeholder_bool_03 = false;
    public bool _placeholder_bool_04 = false;
    public bool _placeholder_bool_05 = false;

    public int _placeholder_int_01 = 0;
    public int _placeholder_int_02 = 0;
    public int _placeholder_int_03 = 0;
    public int _placeholder_int_04 = 0;
    public int _placeholder_int_05 = 0;

    public float _placeholder_float_01 = 0;
    public float _placeholder_float_02 = 0;
    public float _placeholder_float_03 = 0;
    public float _placeholder_float_04 = 0;
    public float _placeholder_float_05 = 0;
}
