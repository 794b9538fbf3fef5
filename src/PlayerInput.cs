/*
 * Turns one controller's Unity Input Manager axes and buttons into per-call flags and movement
 * values for a player. UpdatePlayerInput copies the previous hold flags, wipes every field with
 * Clear, then reads each axis under a name ending in the controller number. An axis off zero sets
 * its hold flag, and sets the matching pressed flag only when that hold flag was false before, so
 * a press lasts one update. Buttons use Unity's own down and held queries instead. The hold flags
 * are the only state carried between calls, so updates must run in sequence on the same instance.
 */
using UnityEngine;

class PlayerInput
{
    /// <summary>
    /// Left stick values taken from GetAxisRaw, written last in each update and read through
    /// IsHorizontalMoving and IsVerticalMoving.
    /// </summary>
    public float HorizontalMovement;
    public float VerticalMovement;
    /// <summary>
    /// Each Pressed flag is true only on the update where its input goes from not held to held.
    /// Each AndHold flag stays true on every update the input remains held.
    /// </summary>
    public bool LTPressed;
    public bool RTPressed;
    public bool LTPressedAndHold;
    public bool RTPressedAndHold;
    public bool Horizontal_Ls_LPressed;
    public bool Horizontal_Ls_RPressed;
    public bool Horizontal_Ls_LPressedAndHold;
    public bool Horizontal_Ls_RPressedAndHold;
    public bool Vertical_Ls_UpPressed;
    public bool Vertical_Ls_DownPressed;
    public bool Vertical_Ls_UpPressedAndHold;
    public bool Vertical_Ls_DownPressedAndHold;
    public bool Horizontal_Rs_LPressed;
    public bool Horizontal_Rs_RPressed;
    public bool Horizontal_Rs_LPressedAndHold;
    public bool Horizontal_Rs_RPressedAndHold;
    public bool Vertical_Rs_UpPressed;
    public bool Vertical_Rs_DownPressed;
    public bool Vertical_Rs_UpPressedAndHold;
    public bool Vertical_Rs_DownPressedAndHold;
    public bool Horizontal_Directional_Pad_LPressed;
    public bool Horizontal_Directional_Pad_RPressed;
    public bool Horizontal_Directional_Pad_LPressedAndHold;
    public bool Horizontal_Directional_Pad_RPressedAndHold;
    public bool Vertical_Directional_Pad_UpPressed;
    public bool Vertical_Directional_Pad_DownPressed;
    public bool Vertical_Directional_Pad_UpPressedAndHold;
    public bool Vertical_Directional_Pad_DownPressedAndHold;
    /// <summary>
    /// Button flags come straight from GetButtonDown or GetButton, so they keep no state of their
    /// own between updates.
    /// </summary>
    public bool LightAttackButtonPressed;
    public bool HeavyAttackButtonPressed;
    public bool JumpButtonPressed;
    public bool AButtonPressed;
    public bool BButtonPressed;
    public bool BackButtonPressed;
    public bool AButtonHold;
    public bool LightAttackButtonHold;
    public bool LBumperPressed;
    public bool RBumperPressed;
    public bool LStickButtonPressed;
    public bool RStickButtonPressed;

    /// <summary>
    /// Starting cleared means the first update treats any stick, pad or trigger already held as a
    /// new press.
    /// </summary>
    public PlayerInput()
    {
        Clear();
    }

    /// <summary>
    /// Resets the hold flags as well as the pressed ones. Calling it between two updates makes an
    /// input that is still held report as a fresh press on the next update, because the copied hold
    /// flag will read false.
    /// </summary>
    public void Clear()
    {
        HorizontalMovement = 0;
        VerticalMovement = 0;
        LTPressed = false;
        RTPressed = false;
        LTPressedAndHold = false;
        RTPressedAndHold = false;
        Horizontal_Ls_LPressed = false;
        Horizontal_Ls_RPressed = false;
        Horizontal_Ls_LPressedAndHold = false;
        Horizontal_Ls_RPressedAndHold = false;
        Vertical_Ls_UpPressed = false;
        Vertical_Ls_DownPressed = false;
        Vertical_Ls_UpPressedAndHold = false;
        Vertical_Ls_DownPressedAndHold = false;
        Horizontal_Rs_LPressed = false;
        Horizontal_Rs_RPressed = false;
        Horizontal_Rs_LPressedAndHold = false;
        Horizontal_Rs_RPressedAndHold = false;
        Vertical_Rs_UpPressed = false;
        Vertical_Rs_DownPressed = false;
        Vertical_Rs_UpPressedAndHold = false;
        Vertical_Rs_DownPressedAndHold = false;
        Horizontal_Directional_Pad_LPressed = false;
        Horizontal_Directional_Pad_RPressed = false;
        Horizontal_Directional_Pad_LPressedAndHold = false;
        Horizontal_Directional_Pad_RPressedAndHold = false;
        Vertical_Directional_Pad_UpPressed = false;
        Vertical_Directional_Pad_DownPressed = false;
        Vertical_Directional_Pad_UpPressedAndHold = false;
        Vertical_Directional_Pad_DownPressedAndHold = false;
        LightAttackButtonPressed = false;
        HeavyAttackButtonPressed = false;
        JumpButtonPressed = false;
        AButtonPressed = false;
        AButtonHold = false;
        LightAttackButtonHold = false;
        BButtonPressed = false;
        BackButtonPressed = false;
        LBumperPressed = false;
        RBumperPressed = false;
        LStickButtonPressed = false;
        RStickButtonPressed = false;
    }

    /// <summary>
    /// True for any non-zero value of either sign: -0.2 and 0.2 both count, and only exactly 0 does
    /// not.
    /// </summary>
    public bool IsHorizontalMoving()
    {
        return Mathf.Abs(HorizontalMovement) > 0.0f;
    }

    public bool IsVerticalMoving()
    {
        return Mathf.Abs(VerticalMovement) > 0.0f;
    }

    /// <summary>
    /// controllerId is appended to every axis and button name, so 2 reads Horizontal_P2, Jump_P2
    /// and so on. Each of those names must be set up in the Input Manager.
    /// </summary>
    public void UpdatePlayerInput(int controllerId)
    {
        // The previous hold flags must be copied before Clear wipes them, because they are what
        // tells a new press from a continued hold.
        bool PreLTPressed = LTPressedAndHold;
        bool PreRTPressed = RTPressedAndHold;
        bool PreHorizontal_Ls_LPressed = Horizontal_Ls_LPressedAndHold;
        bool PreHorizontal_Ls_RPressed = Horizontal_Ls_RPressedAndHold;
        bool PreVertical_Ls_UpPressed = Vertical_Ls_UpPressedAndHold;
        bool PreVertical_Ls_DownPressed = Vertical_Ls_DownPressedAndHold;
        bool PreHorizontal_Rs_LPressed = Horizontal_Rs_LPressedAndHold;
        bool PreHorizontal_Rs_RPressed = Horizontal_Rs_RPressedAndHold;
        bool PreVertical_Rs_UpPressed = Vertical_Rs_UpPressedAndHold;
        bool PreVertical_Rs_DownPressed = Vertical_Rs_DownPressedAndHold;
        bool PreHorizontal_Directional_Pad_LPressed = Horizontal_Directional_Pad_LPressedAndHold;
        bool PreHorizontal_Directional_Pad_RPressed = Horizontal_Directional_Pad_RPressedAndHold;
        bool PreVertical_Directional_Pad_UpPressed = Vertical_Directional_Pad_UpPressedAndHold;
        bool PreVertical_Directional_Pad_DownPressed = Vertical_Directional_Pad_DownPressedAndHold;

        Clear();

        // Trace for the left stick pushed left: values -0.5, -0.8 and 0 on three updates give
        // pressed and hold both true, then pressed false with hold true, then both false. Any
        // value below zero counts, however small.
        if (Input.GetAxis("Horizontal_P" + controllerId) < 0)
        {
            Horizontal_Ls_LPressedAndHold = true;

            if (!PreHorizontal_Ls_LPressed)
            {
                Horizontal_Ls_LPressed = true;
            }
        }

        if (Input.GetAxis("Horizontal_P" + controllerId) > 0)
        {
            Horizontal_Ls_RPressedAndHold = true;

            if (!PreHorizontal_Ls_RPressed)
            {
                Horizontal_Ls_RPressed = true;
            }
        }

        // On the left and right sticks, a positive vertical value sets Up and a negative one sets
        // Down.
        if (Input.GetAxis("Vertical_P" + controllerId) > 0)
        {
            Vertical_Ls_UpPressedAndHold = true;

            if (!PreVertical_Ls_UpPressed)
            {
                Vertical_Ls_UpPressed = true;
            }
        }

        if (Input.GetAxis("Vertical_P" + controllerId) < 0)
        {
            Vertical_Ls_DownPressedAndHold = true;

            if (!PreVertical_Ls_DownPressed)
            {
                Vertical_Ls_DownPressed = true;
            }
        }

        if (Input.GetAxis("Horizontal_Rs_P" + controllerId) < 0)
        {
            Horizontal_Rs_LPressedAndHold = true;

            if (!PreHorizontal_Rs_LPressed)
            {
                Horizontal_Rs_LPressed = true;
            }
        }

        if (Input.GetAxis("Horizontal_Rs_P" + controllerId) > 0)
        {
            Horizontal_Rs_RPressedAndHold = true;

            if (!PreHorizontal_Rs_RPressed)
            {
                Horizontal_Rs_RPressed = true;
            }
        }

        if (Input.GetAxis("Vertical_Rs_P" + controllerId) > 0)
        {
            Vertical_Rs_UpPressedAndHold = true;

            if (!PreVertical_Rs_UpPressed)
            {
                Vertical_Rs_UpPressed = true;
            }
        }

        if (Input.GetAxis("Vertical_Rs_P" + controllerId) < 0)
        {
            Vertical_Rs_DownPressedAndHold = true;

            if (!PreVertical_Rs_DownPressed)
            {
                Vertical_Rs_DownPressed = true;
            }
        }

        if (Input.GetAxis("Horizontal_Directional_Pad_P" + controllerId) < 0)
        {
            Horizontal_Directional_Pad_LPressedAndHold = true;

            if (!PreHorizontal_Directional_Pad_LPressed)
            {
                Horizontal_Directional_Pad_LPressed = true;
            }
        }

        if (Input.GetAxis("Horizontal_Directional_Pad_P" + controllerId) > 0)
        {
            Horizontal_Directional_Pad_RPressedAndHold = true;

            if (!PreHorizontal_Directional_Pad_RPressed)
            {
                Horizontal_Directional_Pad_RPressed = true;
            }
        }

        // On the directional pad the signs are the other way round from the sticks: a negative
        // vertical value sets Up and a positive one sets Down.
        if (Input.GetAxis("Vertical_Directional_Pad_P" + controllerId) < 0)
        {
            Vertical_Directional_Pad_UpPressedAndHold = true;

            if (!PreVertical_Directional_Pad_UpPressed)
            {
                Vertical_Directional_Pad_UpPressed = true;
            }
        }

        if (Input.GetAxis("Vertical_Directional_Pad_P" + controllerId) > 0)
        {
            Vertical_Directional_Pad_DownPressedAndHold = true;

            if (!PreVertical_Directional_Pad_DownPressed)
            {
                Vertical_Directional_Pad_DownPressed = true;
            }
        }

        // Triggers are read as axes, so only values above zero register. A trigger axis that reads
        // zero or below sets neither flag.
        if (Input.GetAxis("L_Trigger_P" + controllerId) > 0)
        {
            LTPressedAndHold = true;

            if (!PreLTPressed)
            {
                LTPressed = true;
            }
        }

        if (Input.GetAxis("R_Trigger_P" + controllerId) > 0)
        {
            RTPressedAndHold = true;

            if (!PreRTPressed)
            {
                RTPressed = true;
            }
        }

        // GetButtonDown gives the one-update press and GetButton the held state. Only light attack
        // and A get hold flags, so the other buttons report presses only.
        if (Input.GetButtonDown("LightAttack_P" + controllerId)) LightAttackButtonPressed = true;
        if (Input.GetButton("LightAttack_P" + controllerId)) LightAttackButtonHold = true;
        if (Input.GetButtonDown("HeavyAttack_P" + controllerId)) HeavyAttackButtonPressed = true;
        if (Input.GetButtonDown("Jump_P" + controllerId)) JumpButtonPressed = true;
        if (Input.GetButtonDown("A_P" + controllerId)) AButtonPressed = true;
        if (Input.GetButton("A_P" + controllerId)) AButtonHold = true;
        if (Input.GetButtonDown("B_P" + controllerId)) BButtonPressed = true;
        if (Input.GetButtonDown("Back_P" + controllerId)) BackButtonPressed = true;
        if (Input.GetButtonDown("L_Bumper_P" + controllerId)) LBumperPressed = true;
        if (Input.GetButtonDown("R_Bumper_P" + controllerId)) RBumperPressed = true;
        if (Input.GetButtonDown("L_Stick_Button_P" + controllerId)) LStickButtonPressed = true;
        if (Input.GetButtonDown("R_Stick_Button_P" + controllerId)) RStickButtonPressed = true;

        // Movement reads the same left stick axes as the edge flags, but through GetAxisRaw, which
        // skips the smoothing GetAxis can apply. The two reads can therefore differ, and it is
        // written here after Clear has zeroed it.
        HorizontalMovement = Input.GetAxisRaw("Horizontal_P" + controllerId);
        VerticalMovement = Input.GetAxisRaw("Vertical_P" + controllerId);
    }
}
