/*
 * Chooses the sprite that shows which input is bound to a named Rewired action on a player's
 * active controller, and puts it on this object's Image or, if there is none, its SpriteRenderer.
 * Glyphs are refreshed in three cases: on enable when the active controller or the global icon
 * type has changed, every frame while the global manager's refresh flag is set, and whenever the
 * player controller ID is set. ShowGlyphs resolves the controller and the action, then
 * ShowGlyphHelp picks among several sources: joystick glyphs found by hardware GUID or through the
 * controller template, keyboard glyphs, mouse fallback glyphs, and unknown placeholders.
 * Initialize runs lazily from ShowGlyphs, so OnEnable, which Unity calls before Start, still finds
 * its components and lists ready.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Rewired;

public class ShowControllerGlyph : MonoBehaviour
{
    public enum eForcedGlyphType
    {
        nothing,
        controller,
        keyboard_or_mouse,
    }


    /// <summary>
    /// Looked up with ReInput.mapping.GetAction; if it is empty or names no action, ShowGlyphs
    /// returns without touching the sprite.
    /// </summary>
    public string RewiredActionID;
    /// <summary>
    /// Passed to every glyph lookup and used to pick GlyphInverse over Glyph for the unknown
    /// placeholders.
    /// </summary>
    public bool InverseSprite;
    public eForcedGlyphType ForcedGlyphType = eForcedGlyphType.nothing;
    /// <summary>
    /// When set, the element map at index 1 wins over the first one; if only one map ends up
    /// selected, a mouse binding is preferred instead.
    /// </summary>
    public bool Show2ndGlyph = false;
    /// <summary>
    /// When set, element maps whose element name contains "Stick" win over the first map found.
    /// </summary>
    public bool NeedStickGlyph = false;

    /// <summary>
    /// The Image takes precedence; the SpriteRenderer is only looked up when there is no Image, and
    /// if neither exists the glyph is computed but never shown.
    /// </summary>
    private Image ControllerGlyphImage;
    private SpriteRenderer ControllerGlyphSpriteRenderer;

    /// <summary>
    /// Defaults to 1 until SetPlayerControllerID changes it; passed to GetActiveController along
    /// with ForcedGlyphType.
    /// </summary>
    private int PlayerControllerID = 1;

    /// <summary>
    /// Remembered by OnEnable so that re-enabling with the same controller and icon type skips the
    /// refresh.
    /// </summary>
    private Controller _LastController = null;
    private GlobalManager.eControllerIconType LastControllerIconType;

    /// <summary>
    /// Created in Initialize and cleared before each fill, so one list is reused on every refresh.
    /// </summary>
    private List<ActionElementMap> ActionElementMaps;
    /// <summary>
    /// Reused buffer for template element targets; it is cleared before each GetElementTargets
    /// call.
    /// </summary>
    private List<ControllerTemplateElementTarget> TemplateElementTargets = new List<Rewired.ControllerTemplateElementTarget>();

    //--------------------------------------------------------------------------------------------------------------
    void Awake()
    {
        
    }

    // Use this for initialization
    void Start ()
    {
        Initialize ();
    }

    //--------------------------------------------------------------------------------------------------------------
    protected bool _Initialized;

    /// <summary>
    /// Guarded by _Initialized, so repeated calls from Start and ShowGlyphs do the setup only once.
    /// </summary>
    public virtual void Initialize()
    {
        if (_Initialized) {
            return;
        }

        _Initialized = true;

        ActionElementMaps = new List<ActionElementMap>();
        ControllerGlyphImage = GetComponent<Image> ();

        if (ControllerGlyphImage == null) {

            ControllerGlyphSpriteRenderer = GetComponent<SpriteRenderer> ();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if( GlobalManager._Instance.RefreshControllerGlyphs ) {

            ShowGlyphs();
        }
	}

    //--------------------------------------------------------------------------------------------------------------
    void OnEnable()
    {
        //get active controller
        Player p = null;

        // The player output is not needed here; only the controller is compared.
        Controller c = GlobalManager._Instance.GetActiveController( PlayerControllerID, ForcedGlyphType, out p );

        // A different active controller always forces a refresh; otherwise only a change of the
        // global icon type does.
        if (_LastController == null || _LastController != c ) {

            _LastController = c;
            ShowGlyphs ();

        } else {

            //is icon type changed?
            if (LastControllerIconType != GlobalManager._Instance.ControllerIconType ) {

                LastControllerIconType = GlobalManager._Instance.ControllerIconType;
                ShowGlyphs ();
            }
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public void SetPlayerControllerID( int id )
    {
        PlayerControllerID = id;
        // Refreshes at once so the new player's bindings show up without waiting for the global
        // refresh flag.
        ShowGlyphs ();
    }

    //--------------------------------------------------------------------------------------------------------------
    void ShowGlyphs()
    {
        //are components initialized
        Initialize ();

        //get active controller
        Player p = null;

        Controller c = GlobalManager._Instance.GetActiveController( PlayerControllerID, ForcedGlyphType, out p );

        // With no active controller the previous sprite is left in place.
        if (c == null) {
            return;
        }

        //get id
        if (!string.IsNullOrEmpty (RewiredActionID)) {

            //get action
            InputAction action = ReInput.mapping.GetAction (RewiredActionID);

            //is action correct
            if (action != null) {

                ShowGlyphHelp (p, c, action);
            }
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    void ShowGlyphHelp( Player p, Controller controller, InputAction action )
    {
        //get glyph sprite
        Sprite glyph = null;

        // Marks that the chosen element map came from the mouse, so the mouse glyph table is used
        // instead of the joystick or keyboard tables.
        bool Is2ndPriorityControll = false;

        //check
        if (p == null ||
            controller == null ||
            action == null) {

            //emtpy
            glyph = InverseSprite ? GlobalManager._Instance.UnknownKeyboardGlyph.GlyphInverse : GlobalManager._Instance.UnknownKeyboardGlyph.Glyph;

        } else {

            ActionElementMap actionElementMap = null;

            // Only these modes need every map for the action; otherwise the first map on the
            // controller is enough.
            if (NeedStickGlyph || Show2ndGlyph) {

                //clear
                ActionElementMaps.Clear();

                //get all
                p.controllers.maps.GetElementMapsWithAction( controller, action.id, true, ActionElementMaps );

                // Counts how many times the selection was replaced, which shows whether a second
                // candidate was found.
                int currentCount = 0;

                for (int i = 0; i < ActionElementMaps.Count; i++) {

                    //is action correct
                    if (ActionElementMaps[i] != null) {

                        // The first non-null map is always taken, and later ones overwrite it on a
                        // stick match or at index 1. Example: maps [ButtonA, LeftStickX] with
                        // NeedStickGlyph take ButtonA and then LeftStickX, so the count is 2 and
                        // the stick is shown.
                        if (actionElementMap == null ||
                            (NeedStickGlyph && ActionElementMaps[i].elementIdentifierName.Contains("Stick") ) ||
                            (Show2ndGlyph && i == 1 ) ) {

                            actionElementMap = ActionElementMaps[i];

                            currentCount++;
                        }
                    }
                }

                //check for 2nd priority controller
                if (Show2ndGlyph && currentCount == 1) {

                    // Only one binding was found on this controller, so a mouse binding for the
                    // same action is used as the second glyph if one exists.
                    ActionElementMap otherActionElementMap = p.controllers.maps.GetFirstElementMapWithAction ( p.controllers.Mouse, action.id, true );

                    if (otherActionElementMap != null) {

                        Is2ndPriorityControll = true;
                        actionElementMap = otherActionElementMap;
                    }
                }

            } else {

                //get first element
                actionElementMap = p.controllers.maps.GetFirstElementMapWithAction( controller, action.id, true );
            }
                
            // No binding on the controller, so the mouse binding for the action is tried as a
            // fallback.
            if (actionElementMap == null) {

                //get backup first element
                actionElementMap = p.controllers.maps.GetFirstElementMapWithAction( p.controllers.Mouse, action.id, true );

                if (actionElementMap != null) {

                    Is2ndPriorityControll = true;
                }
            }

            //is action correct
            if (actionElementMap == null) {

                // The placeholder matches the controller kind: the controller icon for joysticks
                // and the keyboard icon for everything else.
                if (controller.type == ControllerType.Joystick) {

                    glyph = InverseSprite ? GlobalManager._Instance.UnknownControllerGlyph.GlyphInverse : GlobalManager._Instance.UnknownControllerGlyph.Glyph;

                } else {

                    glyph = InverseSprite ? GlobalManager._Instance.UnknownKeyboardGlyph.GlyphInverse : GlobalManager._Instance.UnknownKeyboardGlyph.Glyph;
                }
                

            } else {

                //check is 2nd priority controller
                if (Is2ndPriorityControll) {

                    // The mouse glyph is looked up by element name; if none is found, the keyboard
                    // placeholder is used.
                    glyph = GlobalManager._Instance.GetMouseGlyph( actionElementMap.elementIdentifierName, InverseSprite );

                    if (glyph == null) {

                        //error
                        glyph = InverseSprite ? GlobalManager._Instance.UnknownKeyboardGlyph.GlyphInverse : GlobalManager._Instance.UnknownKeyboardGlyph.Glyph;
                    }

                } else {

                    if (controller.type == ControllerType.Joystick) {

                        GlobalManager.GlyphEntry.eAxisRange axisRange;

                        // Converts Rewired's AxisRange to the glyph table's range, so a single
                        // stick axis can show as full, positive or negative; any other value maps
                        // to not_important.
                        switch (actionElementMap.axisRange) {

                        case AxisRange.Full:
                            axisRange = GlobalManager.GlyphEntry.eAxisRange.full;
                            break;

                        case AxisRange.Positive:
                            axisRange = GlobalManager.GlyphEntry.eAxisRange.positive;
                            break;

                        case AxisRange.Negative:
                            axisRange = GlobalManager.GlyphEntry.eAxisRange.negative;
                            break;

                        default:
                            axisRange = GlobalManager.GlyphEntry.eAxisRange.not_important;
                            break;
                        }

                        // In autodetected mode, glyphs made for this exact hardware GUID win;
                        // otherwise the element is translated through the controller template and
                        // drawn with the Xbox 360 glyph set.
                        if (GlobalManager._Instance.ControllerIconType == GlobalManager.eControllerIconType.autodetected) {

                            //find out, do we have glyph set for this controller, if no, then use by controller template

                            if( GlobalManager._Instance.HaveGlyphsForThisController( (controller as Joystick).hardwareTypeGuid ) ) {

                                //use hardware glyps
                                glyph = GlobalManager._Instance.GetGlyphByElementIdentifierName( (controller as Joystick).hardwareTypeGuid, actionElementMap.elementIdentifierName, InverseSprite, axisRange);

                            } else {

                                //use templates
                                System.Guid controllerTargetType = GlobalManager._Instance.Joystick_MicrosoftXbox360.Guid;

                                //get glyph set
                                if (controller.templateCount > 0) {

                                    //only one template per controller
                                    IControllerTemplate tmp = (IControllerTemplate)controller.Templates[0];

                                    //get element
                                    TemplateElementTargets.Clear();

                                    // Only the first template and its first matching target
                                    // element are used; its descriptive name is the key into the
                                    // target glyph set.
                                    if (tmp.GetElementTargets ((ControllerElementTarget)actionElementMap, TemplateElementTargets ) > 0) {

                                        ControllerTemplateElementTarget targetElement = TemplateElementTargets[0];

                                        //get glyph element
                                        glyph = GlobalManager._Instance.GetGlyphByControllerTemplateDescriptiveName( controllerTargetType, targetElement.element.descriptiveName, InverseSprite, axisRange);
                                    }
                                }
                            }

                        } else {

                            //based on current controller type show appropriate glyphset
                            System.Guid controllerTargetType = GlobalManager._Instance.Joystick_MicrosoftXbox360.Guid;

                            // Icon types not listed here, including any Xbox type, keep the Xbox
                            // 360 GUID set just above.
                            switch (GlobalManager._Instance.ControllerIconType) {

                            case GlobalManager.eControllerIconType.nintendo_switch_pro:
                                controllerTargetType = GlobalManager._Instance.Joystick_NintendoSwitchProController.Guid;
                                break;

                            case GlobalManager.eControllerIconType.nintendo_switch_joycon_dual:
                                controllerTargetType = GlobalManager._Instance.Joystick_NintendoSwitchJoyCon_Dual.Guid;
                                break;

                            case GlobalManager.eControllerIconType.nintendo_switch_joycon_left:
                                controllerTargetType = GlobalManager._Instance.Joystick_NintendoSwitchJoyCon_Left.Guid;
                                break;

                            case GlobalManager.eControllerIconType.nintendo_switch_joycon_right:
                                controllerTargetType = GlobalManager._Instance.Joystick_NintendoSwitchJoyCon_Right.Guid;
                                break;

                            case GlobalManager.eControllerIconType.sony_ps4:
                                controllerTargetType = GlobalManager._Instance.Joystick_SonyDualShock4.Guid;
                                break;
                            }

                            //get glyph set
                            if (controller.templateCount > 0) {

                                //only one template per controller
                                IControllerTemplate tmp = (IControllerTemplate)controller.Templates[0];

                                //get element
                                TemplateElementTargets.Clear();

                                // Same template translation as in the autodetected path, but here
                                // the glyph set is the one the user picked.
                                if ( tmp.GetElementTargets( ( ControllerElementTarget ) actionElementMap, TemplateElementTargets) > 0) {

                                    ControllerTemplateElementTarget targetElement = TemplateElementTargets[0];

                                    //get glyph element
                                    glyph = GlobalManager._Instance.GetGlyphByControllerTemplateDescriptiveName( controllerTargetType, targetElement.element.descriptiveName, InverseSprite, axisRange);
                                }
                            }
                        }

                        //are glyphs OK
                        if (glyph == null) {

                            //we did not find, show default controller icon
                            glyph = InverseSprite ? GlobalManager._Instance.UnknownControllerGlyph.GlyphInverse : GlobalManager._Instance.UnknownControllerGlyph.Glyph;
                        }

                    } else {
						    
                        //keyboard
                        glyph = GlobalManager._Instance.GetKeyboardGlyph(actionElementMap.elementIdentifierName, InverseSprite);

                        // Keyboard element names with no glyph fall back to the unknown keyboard
                        // sprite.
                        if (glyph == null) {

                            //error
                            glyph = InverseSprite ? GlobalManager._Instance.UnknownKeyboardGlyph.GlyphInverse : GlobalManager._Instance.UnknownKeyboardGlyph.Glyph;
                        }
                    }
                }
            }
        }

        //was this input defined
        if (glyph) {

            // If every lookup, placeholders included, gave null, the current sprite stays
            // unchanged.
            if (ControllerGlyphImage) {
               
                ControllerGlyphImage.sprite = glyph;

            } else if (ControllerGlyphSpriteRenderer) {
               
                ControllerGlyphSpriteRenderer.sprite = glyph;
            }
        }
    }
}
