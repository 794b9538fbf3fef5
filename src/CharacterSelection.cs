/*
 * Runs a four-panel screen where each player joins, picks a save slot, browses characters and
 * locks in a choice. Update runs a per-panel state machine keyed on ePlayerStatus. Awake builds
 * the panels and the per-character randomizers and finds every UI element by GameObject name.
 * Update does nothing until ActivateWithoutPlayers enables input. Panel animations are started
 * directly and finished by coroutines that wait for the clip to end before switching state. Save
 * slots claimed by one panel show as reserved on all panels, and characters are spawned lazily per
 * grid cell through CreatePlayer. When every panel past the join step is locked, timed Invoke
 * calls play the end clips, hand the chosen characters to GameManager and deactivate the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Awake looks up character_selection_menu and character_selection_characters among this object's
/// top-level children by exact name, so both must exist in the scene.
/// </summary>
public class CharacterSelection : MonoBehaviour
{
    /// <summary>
    /// Panel states stored in PlayerStatus. Update's switch handles only pressjoin, save_selection,
    /// character_selection and locked, so a panel in nothing or transition ignores input until a
    /// coroutine or animation helper moves it on. The numbers are not in flow order (save_selection
    /// is 35, character_selection 30), and the code only compares them for equality.
    /// </summary>
    public enum ePlayerStatus
    {
        /// <summary>
        /// Default for a new panel. In single player only panel 0 leaves this state, and
        /// IsAllPlayersInPressJoinState and CheckIfAllPlayerLocked skip panels that are still in
        /// it.
        /// </summary>
        nothing,
        pressjoin = 10,
        /// <summary>
        /// Held while a canvas animation runs between screens; the coroutine that started the
        /// animation replaces it with the target state.
        /// </summary>
        transition = 20,
        save_selection = 35,
        character_selection = 30,
        locked = 40,
    }

    /// <summary>
    /// Holds the state and UI references for one of the four panels: the bound controller, the save
    /// slot being viewed, the current status, and a grid of spawned characters indexed by
    /// CharacterCameraCoordY * 3 + CharacterCameraCoordX. Its animation helpers set PlayerStatus
    /// together with the canvas state so the two stay in step.
    /// </summary>
    private class PlayerPropertyPanel
    {
        public PlayerInputRewired _PlayerInput;        // human player input ( keyboard / controller )

        /// <summary>
        /// 0 means no controller is bound; otherwise the value is the Rewired player id plus 1. The
        /// join loop in Update compares against this value so one controller cannot join two
        /// panels.
        /// </summary>
        public int ControllerID;
        /// <summary>
        /// The save slot shown or chosen on this panel. The Up/Down handling keeps it between 0 and
        /// 7 to match the eight slot widgets, and Awake starts it at the panel index.
        /// </summary>
        public int PlayerProgressDataID;
        /// <summary>
        /// When true, this panel has claimed its slot, and IsSaveSlotReserved reports that slot as
        /// taken to every panel, this one included.
        /// </summary>
        public bool PlayerProgressDataIDLocked;
        public PlayerProgress PlayerProgress;

        public ePlayerStatus PlayerStatus;

        public GameObject CanvasObject;
        public Animator CanvasAnimator;
        public Animator CharacterCameraAnimator;

        /// <summary>
        /// Column of the current character variant, from 0 to 2. Together with
        /// CharacterCameraCoordY, the character row, it gives the grid index Y * 3 + X, so the
        /// starting cell (X 1, Y 0) is index 1.
        /// </summary>
        public int CharacterCameraCoordX = 1;
        public int CharacterCameraCoordY = 0;
        public GameObject Arrows;
        public Animator ArrowUpAnimator;
        public Animator ArrowDownAnimator;
        public Animator ArrowLeftAnimator;
        public Animator ArrowRightAnimator;

        /// <summary>
        /// Gates character-selection input. It is cleared while the camera animates between
        /// characters and set again by CharacterCameraAnimator_idle or
        /// CanvasAnimatorPlay_character.
        /// </summary>
        public bool CharacterChangeEnabled = false;
        public Text PlayerName;
        public Text PlayerClass;
        public Image PointerColor;
        public Image TraitIcon;
        public Text TraitsDisabled;
        public GameObject TraitLTRTButtons;
        public GameObject NaInThisBuild;
        public GameObject PressToReady;

        /// <summary>
        /// Sized at three entries per playable character. Because the field initialiser reads
        /// GameManager._Instance, that instance must exist whenever a panel is constructed. Awake
        /// fills the array from objects named p{panel}_0{character}_0{variant}.
        /// </summary>
        public GameObject[] CharacterPositionObjects = new GameObject[GameManager._Instance._PlayableCharacters.Length * 3];     // 3x each character (GameObjects are stored)
        /// <summary>
        /// Filled lazily by CreatePlayer. A null entry means that grid cell has not been spawned
        /// yet, and every loop over this array skips nulls.
        /// </summary>
        public PlayerEntity[] Players = new PlayerEntity[GameManager._Instance._PlayableCharacters.Length * 3];                 // 3x each character

        /// <summary>
        /// Pairs a camp person type with its icon so ShowCurrentSaveDetails can switch the icon on
        /// or off from PlayerProgress.IsPersonSaved.
        /// </summary>
        [System.Serializable]
        public class SavedPeopleProperty
        {
            public CampObject.eType Type;
            public GameObject GameObject;
        }

        /// <summary>
        /// Five label/value rows for character statistics, written by ShowPanelStatistics from
        /// PlayerEntity.StatisticsID and StatisticsValue.
        /// </summary>
        public Text[] ComplexItem2FieldDescription = new Text[5];
        public Text[] ComplexItem2FieldValue = new Text[5];
        public Text[] ComplexItem1FieldDescription = new Text[2];

        public GameObject SaveBottom;
        public GameObject SaveDuplicate;

        public GameObject SavePopupWindow;
        public bool SavePopupWindowVisible = false;

        /// <summary>
        /// Eight widgets per slot, indexed 0 to 7. Awake finds them under 1-based names such as
        /// selected_save_1.
        /// </summary>
        public GameObject[] SaveSlotSelected = new GameObject[8];
        public Text[] SaveSlotText = new Text[8];
        public GameObject[] SaveLock = new GameObject[8];

        public Text[] Save2FieldDescription = new Text[5];
        public Text[] Save2FieldValue = new Text[5];
        /// <summary>
        /// Five fixed entries in the order Awake assigns them: medic, vr_specialist,
        /// supply_specialist, gunsmith, camp_trader.
        /// </summary>
        public SavedPeopleProperty[] SavedPeople = new SavedPeopleProperty[5];

        /// <summary>
        /// True while a coroutine is playing a transition into pressjoin. Update will not advance
        /// the panel, and the back-button check treats the panel as busy.
        /// </summary>
        public bool PressjoinTransitionInProgress;

        /// <summary>
        /// When false, joining skips the save screen and goes straight to character selection,
        /// using the slot that ActivateWithoutPlayers restored from LastSelected_PlayerProgress.
        /// </summary>
        public bool ShowSaveSelectionUI = true;
        /// <summary>
        /// Trait choices from 1 to Traits.Length - 1 for this panel, consumed by GetRandomTraitIdx.
        /// </summary>
        public List<ReservedIdx> TraitIndices;

        /// <summary>
        /// Puts the panel into pressjoin at once and hides the character-only widgets. The matching
        /// coroutine below later switches to the steady pressjoin state once this clip ends.
        /// </summary>
        public void CanvasAnimatorPlay_nothing_to_pressjoin()
        {
            PlayerStatus = ePlayerStatus.pressjoin;
            CanvasAnimator.Play("nothing_to_pressjoin");

            Arrows.SetActive(false);
            PressToReady.SetActive(false);
            PointerColor.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Waits 20 frames' worth at 60 fps (about 0.33 s), then polls layer 0 until the current
        /// state has played through once (normalizedTime reaches 1). Only then does it switch to
        /// the steady pressjoin state. PressjoinTransitionInProgress stays true for the whole wait.
        /// </summary>
        public IEnumerator CanvasAnimatorPlay_nothing_to_pressjoin_IEnumerator()
        {
            PressjoinTransitionInProgress = true;

            yield return new WaitForSeconds(20.0f / 60.0f);

            while (CanvasAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                yield return null;

            PressjoinTransitionInProgress = false;
            PlayerStatus = ePlayerStatus.pressjoin;
            CanvasAnimator.Play("pressjoin");
        }

        /// <summary>
        /// Update starts CanvasAnimatorPlay_pressjoin_IEnumerator right after this call, so the
        /// panel settles into the steady pressjoin state once save_to_pressjoin ends.
        /// </summary>
        public void CanvasAnimatorPlay_save_to_pressjoin()
        {
            PlayerStatus = ePlayerStatus.pressjoin;
            CanvasAnimator.Play("save_to_pressjoin");
        }

        /// <summary>
        /// Leaves character selection for pressjoin. It hides the arrows, the ready prompt and the
        /// pointer colour frame, which is the parent of the pointer image.
        /// </summary>
        public void CanvasAnimatorPlay_character_to_pressjoin()
        {
            PlayerStatus = ePlayerStatus.pressjoin;
            CanvasAnimator.Play("character_to_pressjoin");

            Arrows.SetActive(false);
            PressToReady.SetActive(false);
            PointerColor.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets transition rather than save_selection, so Update ignores the panel until
        /// CanvasAnimatorPlay_character_to_save_IEnumerator finishes the clip.
        /// </summary>
        public void CanvasAnimatorPlay_character_to_save()
        {
            PlayerStatus = ePlayerStatus.transition;
            CanvasAnimator.Play("character_to_save");

            Arrows.SetActive(false);
            PressToReady.SetActive(false);
            PointerColor.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Works like the nothing_to_pressjoin coroutine but waits 25 frames (about 0.42 s) first.
        /// Used after save_to_pressjoin and character_to_pressjoin.
        /// </summary>
        public IEnumerator CanvasAnimatorPlay_pressjoin_IEnumerator()
        {
            PressjoinTransitionInProgress = true;

            yield return new WaitForSeconds(25.0f / 60.0f);

            while (CanvasAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                yield return null;

            PressjoinTransitionInProgress = false;
            PlayerStatus = ePlayerStatus.pressjoin;
            CanvasAnimator.Play("pressjoin");
        }

        /// <summary>
        /// Completes pressjoin_to_save: after about 0.42 s and the end of the clip, the panel
        /// enters save_selection and its steady animation state.
        /// </summary>
        public IEnumerator CanvasAnimatorPlay_pressjoin_to_save_IEnumerator()
        {
            yield return new WaitForSeconds(25.0f / 60.0f);

            while (CanvasAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                yield return null;

            PlayerStatus = ePlayerStatus.save_selection;
            CanvasAnimator.Play("save");
        }

        /// <summary>
        /// Completes pressjoin_to_character by calling CanvasAnimatorPlay_character, which also
        /// re-enables character changes and the arrows.
        /// </summary>
        public IEnumerator CanvasAnimatorPlay_pressjoin_to_character_IEnumerator()
        {
            yield return new WaitForSeconds(25.0f / 60.0f);

            while (CanvasAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                yield return null;

            CanvasAnimatorPlay_character();
        }

        /// <summary>
        /// The 40-frame wait (about 0.67 s) matches the longer character_to_save clip; the
        /// coroutine ends in save_selection.
        /// </summary>
        public IEnumerator CanvasAnimatorPlay_character_to_save_IEnumerator()
        {
            yield return new WaitForSeconds(40.0f / 60.0f);

            while (CanvasAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                yield return null;

            PlayerStatus = ePlayerStatus.save_selection;
            CanvasAnimator.Play("save");
        }

        /// <summary>
        /// Completes save_to_character after about 0.67 s plus the end of the clip.
        /// </summary>
        public IEnumerator CanvasAnimatorPlay_save_to_character_IEnumerator()
        {
            yield return new WaitForSeconds(40.0f / 60.0f);

            while (CanvasAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                yield return null;

            CanvasAnimatorPlay_character();
        }

        /// <summary>
        /// The steady character-selection state, also used to leave locked. It redraws the
        /// statistics and arrow states for the current grid cell, so the PlayerEntity for that cell
        /// must already exist through CreatePlayer.
        /// </summary>
        public void CanvasAnimatorPlay_character()
        {
            PlayerStatus = ePlayerStatus.character_selection;
            CanvasAnimator.Play("character");
            CharacterChangeEnabled = true;
            ShowPanelStatistics();
            Arrows.SetActive(true);
            SetArrows();

            PressToReady.SetActive(false);
            PointerColor.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Locks the choice while leaving the pointer colour visible. Whether the game starts is
        /// decided separately by CheckIfAllPlayerLocked.
        /// </summary>
        public void CanvasAnimatorPlay_locked()
        {
            PlayerStatus = ePlayerStatus.locked;
            CanvasAnimator.Play("locked");

            Arrows.SetActive(false);
            PressToReady.SetActive(false);
        }

        /// <summary>
        /// Redraws the panel text and arrows 7 frames (about 0.12 s) after a camera move starts, so
        /// the text changes partway through the move.
        /// </summary>
        public IEnumerator CharacterCameraAnimator_ShowPanelStatistics()
        {
            yield return new WaitForSeconds(7.0f / 60.0f);
            ShowPanelStatistics();
            SetArrows();
        }

        /// <summary>
        /// Waits at least 14 frames and then for the camera clip to finish before returning to idle
        /// and allowing the next move, so camera moves cannot overlap.
        /// </summary>
        public IEnumerator CharacterCameraAnimator_idle()
        {
            yield return new WaitForSeconds(14.0f / 60.0f);

            while (CharacterCameraAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                yield return null;

            CharacterCameraAnimator.Play("idle");
            CharacterChangeEnabled = true;
        }

        /// <summary>
        /// Called every frame from Update. Outside character selection, both prompts are hidden.
        /// Inside it, the current character's string id chooses between the ready prompt and the
        /// unavailable notice; ids not listed in the switch leave both prompts as they were.
        /// </summary>
        public void ShowNaInThisBuild()
        {
            if (PlayerStatus != ePlayerStatus.character_selection)
            {
                NaInThisBuild.SetActive(false);
                PressToReady.SetActive(false);
                return;
            }

            // Example: CoordY 1 and CoordX 2 read Players[5], the third variant of the second
            // character.
            switch (Players[CharacterCameraCoordY * 3 + CharacterCameraCoordX]._PlayerStringID)
            {
                case PlayerEntity.ePlayerStringID.punk_girl:
                case PlayerEntity.ePlayerStringID.wheelchaired:
                    NaInThisBuild.SetActive(false);
                    PressToReady.SetActive(true);
                    break;

                case PlayerEntity.ePlayerStringID.redneck:
                case PlayerEntity.ePlayerStringID.one_legged:
                    NaInThisBuild.SetActive(true);
                    PressToReady.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Uses the same test as the LT/RT buttons in ShowPanelStatistics: traits must be enabled
        /// or the trait-modification ability unlocked. The panel is then redrawn so the trait icon
        /// matches the new trait.
        /// </summary>
        public void SetTraitPrev()
        {
            PlayerEntity playerEntity = Players[CharacterCameraCoordY * 3 + CharacterCameraCoordX];

            if (playerEntity.IsTraitsEnabled() || playerEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_trait_modification))
            {
                playerEntity.SetTraitPrev();
                ShowPanelStatistics();
            }
        }

        /// <summary>
        /// Mirror of SetTraitPrev that steps the trait the other way under the same condition.
        /// </summary>
        public void SetTraitNext()
        {
            PlayerEntity playerEntity = Players[CharacterCameraCoordY * 3 + CharacterCameraCoordX];

            if (playerEntity.IsTraitsEnabled() || playerEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_trait_modification))
            {
                playerEntity.SetTraitNext();
                ShowPanelStatistics();
            }
        }


        /// <summary>
        /// Draws the slot in PlayerProgressDataID from the PlayerProgress already initialised for
        /// it: the slot marker, five counters with localized labels, and the saved-person icons.
        /// Callers pass the result of IsSaveSlotReserved as isSaveSlotReserved.
        /// </summary>
        public void ShowCurrentSaveDetails(bool isSaveSlotReserved)
        {
            // save sign
            for (int i = 0; i < SaveSlotSelected.Length; ++i)
                SaveSlotSelected[i].SetActive(PlayerProgressDataID == i);

            // Row order is fixed: runs, found blueprints, unlocked blueprints, badge money, energy
            // cells.
            Save2FieldDescription[0].text = LocalizationManager._Instance.GetLocalizedText("character_selection_save_number_of_runs");
            Save2FieldValue[0].text = PlayerProgress.GetNumRuns().ToString();

            Save2FieldDescription[1].text = LocalizationManager._Instance.GetLocalizedText("character_selection_save_blueprints_found");
            Save2FieldValue[1].text = PlayerProgress.GetNumFoundBluePrints().ToString();

            Save2FieldDescription[2].text = LocalizationManager._Instance.GetLocalizedText("character_selection_save_blueprints_unlocked");
            Save2FieldValue[2].text = PlayerProgress.GetNumUnlockedBluePrints().ToString();

            Save2FieldDescription[3].text = LocalizationManager._Instance.GetLocalizedText("character_selection_save_golden_badges");
            Save2FieldValue[3].text = PlayerProgress.GetBadgeMoney().ToString();

            Save2FieldDescription[4].text = LocalizationManager._Instance.GetLocalizedText("character_selection_save_infection_samples");
            Save2FieldValue[4].text = PlayerProgress.GetEnergyCell().ToString();

            // Expects all five SavedPeople entries to have been filled by Awake; an icon name
            // missing from the scene leaves a null entry here.
            for (int i = 0; i < SavedPeople.Length; ++i)
                SavedPeople[i].GameObject.SetActive(PlayerProgress.IsPersonSaved(SavedPeople[i].Type));

            // The bottom bar is hidden for a slot that is reserved or empty (an empty date
            // string). Any open delete popup is closed at the same time, so it cannot act on such
            // a slot.
            if (isSaveSlotReserved || PlayerProgress.GetDateString().Length == 0)
            {
                SaveBottom.SetActive(false);
                SavePopupWindowVisible = false;
                SavePopupWindow.SetActive(false);
            }
            else
                SaveBottom.SetActive(true);
        }

        /// <summary>
        /// Fills the name, class, trait and statistic rows for the character at the current grid
        /// cell. SetBaseStatisticsStrings runs first so StatisticsID, StatisticsValue and
        /// StatisticsColor are up to date.
        /// </summary>
        public void ShowPanelStatistics()
        {
            PlayerEntity playerEntity = Players[CharacterCameraCoordY * 3 + CharacterCameraCoordX];

            playerEntity.SetBaseStatisticsStrings();
            PlayerName.text = playerEntity.PlayerName;
            PlayerClass.text = playerEntity.GetPlayerClass();

            // With traits enabled, the first trait is shown along with the LT/RT buttons. With
            // traits disabled, the no_trait icon and the disabled text are shown instead. An
            // unlocked trait-modification ability overrides this and brings back the real trait
            // and the buttons.
            Entity.eTrait traitToShow = playerEntity.Traits[0];

            TraitsDisabled.gameObject.SetActive(!playerEntity.IsTraitsEnabled());
            if (!playerEntity.IsTraitsEnabled())
                traitToShow = Entity.eTrait.no_trait;

            if (playerEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_trait_modification))
            {
                traitToShow = playerEntity.Traits[0];
                TraitsDisabled.gameObject.SetActive(false);
                TraitLTRTButtons.SetActive(true);
            }
            else
                TraitLTRTButtons.SetActive(playerEntity.IsTraitsEnabled());

            TraitIcon.sprite = GameManager._Instance.GetTraitIcon(traitToShow);

            int i = 0;
            int j = 0;
            // Copies rows until the first empty id. Only five UI rows exist, so StatisticsID needs
            // an empty entry at index 5 or earlier, or no more than five entries.
            for (; i < playerEntity.StatisticsID.Length; ++i)
            {
                if (playerEntity.StatisticsID[i] == string.Empty)
                    break;

                ComplexItem2FieldDescription[i].text = playerEntity.StatisticsID[i] + ":";
                ComplexItem2FieldValue[i].text = playerEntity.StatisticsValue[i];
                ComplexItem2FieldDescription[i].color = Constants.Color_PrimaryStatisticsModifiers;
                ComplexItem2FieldValue[i].color = playerEntity.StatisticsColor[i];
            }

            // Only row 0 of the one-field rows is written, with the trait's text from GetIDString.
            ComplexItem1FieldDescription[j].text = playerEntity.GetIDString(traitToShow);
            ++j;
        }

        /// <summary>
        /// Greys out the arrow at each edge of the grid, where X runs from 0 to 2 and Y from 0 to
        /// PlayableCharacters.Length - 1. At X = 1 both horizontal arrows stay normal.
        /// </summary>
        public void SetArrows()
        {
            if (CharacterCameraCoordX == 0)
            {
                ArrowLeftAnimator.Play("disabled");
                ArrowRightAnimator.Play("normal");
            }
            else
                if (CharacterCameraCoordX == 2)
                {
                    ArrowLeftAnimator.Play("normal");
                    ArrowRightAnimator.Play("disabled");
                }
                else
                {
                    ArrowLeftAnimator.Play("normal");
                    ArrowRightAnimator.Play("normal");
                }

            if (CharacterCameraCoordY == 0)
            {
                ArrowUpAnimator.Play("disabled");
                ArrowDownAnimator.Play("normal");
            }
            else
                if (CharacterCameraCoordY == GameManager._Instance._PlayableCharacters.Length - 1)
                {
                    ArrowUpAnimator.Play("normal");
                    ArrowDownAnimator.Play("disabled");
                }
                else
                {
                    ArrowUpAnimator.Play("normal");
                    ArrowDownAnimator.Play("normal");
                }
        }

        public void SetColor(Color color)
        {
            PointerColor.color = color;
        }

        /// <summary>
        /// Picks a trait index this panel has not handed out yet. Reserved entries are counted
        /// first; once every entry is reserved, all are released so picks cycle. A random start
        /// then probes forward, wrapping to 0, to the first free entry, which is reserved and
        /// returned. Example: four entries with 1 and 2 reserved and a random start of 1 probe 1,
        /// then 2, and return entry 3's Idx. The list must not be empty, since Random.Range(0, 0)
        /// returns 0 and indexing an empty list throws.
        /// </summary>
        public int GetRandomTraitIdx()
        {
            // count reserved ones
            int numReserved = 0;
            for (int i = 0; i < TraitIndices.Count; ++i) if (TraitIndices[i].Reserved)
                    ++numReserved;

            // if all reserved than free up
            if (numReserved == TraitIndices.Count)
                for (int i = 0; i < TraitIndices.Count; ++i)
                    TraitIndices[i].Reserved = false;

            // get random, but not reserved idx
            int result = Random.Range(0, TraitIndices.Count);
            // The loop ends because the release step above leaves at least one free entry.
            while (TraitIndices[result].Reserved)
            {
                ++result;

                if (result >= TraitIndices.Count)
                    result = 0;
            }

            TraitIndices[result].Reserved = true;

            return TraitIndices[result].Idx;
        }
    };

    /// <summary>
    /// An index value plus a flag showing it has been handed out in the current cycle; used by both
    /// the trait picker and the loadout randomizer.
    /// </summary>
    public class ReservedIdx
    {
        public int Idx;
        public bool Reserved;
    };

    /// <summary>
    /// One instance per playable character, shared by all four panels. Two panels spawning the same
    /// character therefore get different heads, cloths and items until a list runs out and is
    /// released.
    /// </summary>
    private class PlayerRandomizerData
    {
        public List<ReservedIdx> PlayerHeadIndices;
        public List<ReservedIdx> DefaultClothIndices;
        public List<ReservedIdx> DefaultPlayerItemIndices;

        /// <summary>
        /// Uses the same reserve-and-probe scheme as GetRandomTraitIdx, over the head list of 12
        /// entries built in Awake.
        /// </summary>
        public int GetRandomHeadIdx()
        {
            // count reserved ones
            int numReserved = 0;
            for (int i = 0; i < PlayerHeadIndices.Count; ++i) if (PlayerHeadIndices[i].Reserved)
                    ++numReserved;

            // if all reserved than free up
            if (numReserved == PlayerHeadIndices.Count)
                for (int i = 0; i < PlayerHeadIndices.Count; ++i)
                    PlayerHeadIndices[i].Reserved = false;

            // get random, but not reserved idx
            int result = Random.Range(0, PlayerHeadIndices.Count);
            while (PlayerHeadIndices[result].Reserved)
            {
                ++result;

                if (result >= PlayerHeadIndices.Count)
                    result = 0;
            }

            PlayerHeadIndices[result].Reserved = true;

            return PlayerHeadIndices[result].Idx;
        }

        /// <summary>
        /// Same scheme over cloth indices, one per entry of _Items_cloth_level_1.
        /// </summary>
        public int GetRandomDefaultClothIdx()
        {
            // count reserved ones
            int numReserved = 0;
            for (int i = 0; i < DefaultClothIndices.Count; ++i) if (DefaultClothIndices[i].Reserved)
                    ++numReserved;

            // if all reserved than free up
            if (numReserved == DefaultClothIndices.Count)
                for (int i = 0; i < DefaultClothIndices.Count; ++i)
                    DefaultClothIndices[i].Reserved = false;

            // get random, but not reserved idx
            int result = Random.Range(0, DefaultClothIndices.Count);
            while (DefaultClothIndices[result].Reserved)
            {
                ++result;

                if (result >= DefaultClothIndices.Count)
                    result = 0;
            }

            DefaultClothIndices[result].Reserved = true;

            return DefaultClothIndices[result].Idx;
        }

        /// <summary>
        /// Same scheme over item indices, one per entry of _Items_guitar_level_1.
        /// </summary>
        public int GetRandomDefaultPlayerItemIdx()
        {
            // count reserved ones
            int numReserved = 0;
            for (int i = 0; i < DefaultPlayerItemIndices.Count; ++i) if (DefaultPlayerItemIndices[i].Reserved)
                    ++numReserved;

            // if all reserved than free up
            if (numReserved == DefaultPlayerItemIndices.Count)
                for (int i = 0; i < DefaultPlayerItemIndices.Count; ++i)
                    DefaultPlayerItemIndices[i].Reserved = false;

            // get random, but not reserved idx
            int result = Random.Range(0, DefaultPlayerItemIndices.Count);
            while (DefaultPlayerItemIndices[result].Reserved)
            {
                ++result;

                if (result >= DefaultPlayerItemIndices.Count)
                    result = 0;
            }

            DefaultPlayerItemIndices[result].Reserved = true;

            return DefaultPlayerItemIndices[result].Idx;
        }
    }
    /// <summary>
    /// The full_screen_canvas object. Start configures its Canvas, and its Animator plays the
    /// screen's start and end clips.
    /// </summary>
    private GameObject _UIGfx;
    /// <summary>
    /// Shows controller glyphs for panel 0's controller only.
    /// </summary>
    private GameObject InfoBar;

    /// <summary>
    /// Update does nothing while this is false. Only ActivateWithoutPlayers sets it true; backing
    /// out or locking all players clears it before the exit animations.
    /// </summary>
    private bool PlayerInputEnabled = false;

    /// <summary>
    /// Holds four panels after Awake, in p1 to p4 order.
    /// </summary>
    private List<PlayerPropertyPanel> PlayerPropertyPanels;

    private GameObject CharactersObject;

    /// <summary>
    /// Indexed by playable character, parallel to GameManager._PlayableCharacters.
    /// </summary>
    private List<PlayerRandomizerData> PlayersRandomizer;

    // inicializalja a random objektumokat
    private void Awake()
    {
        // init players randomizer vars (for random loadouts)
        PlayersRandomizer = new List<PlayerRandomizerData>();
        // Each cosmetic list stores its own position as Idx, so every pick is a plain index into
        // the matching GameManager array.
        for (int i = 0; i < GameManager._Instance._PlayableCharacters.Length; ++i)
        {
            PlayerRandomizerData prd = new PlayerRandomizerData();

            // PlayerHeadIndices
            prd.PlayerHeadIndices = new List<ReservedIdx>();
            for (int j = 0; j < 12; ++j)
            {
                ReservedIdx ri = new ReservedIdx();
                ri.Idx = j;
                ri.Reserved = false;
                prd.PlayerHeadIndices.Add(ri);
            }

            // DefaultClothIndices
            prd.DefaultClothIndices = new List<ReservedIdx>();
            for (int j = 0; j < GameManager._Instance._Items_cloth_level_1.Length; ++j)
            {
                ReservedIdx ri = new ReservedIdx();
                ri.Idx = j;
                ri.Reserved = false;
                prd.DefaultClothIndices.Add(ri);
            }

            // DefaultPlayerItemIndices
            prd.DefaultPlayerItemIndices = new List<ReservedIdx>();
            for (int j = 0; j < GameManager._Instance._Items_guitar_level_1.Length; ++j)
            {
                ReservedIdx ri = new ReservedIdx();
                ri.Idx = j;
                ri.Reserved = false;
                prd.DefaultPlayerItemIndices.Add(ri);
            }

            PlayersRandomizer.Add(prd);
        }

        //-------------

        // create player input rewired interfaces
        PlayerPropertyPanels = new List<PlayerPropertyPanel>();
        // Builds four panels. Each starts with input from Rewired player i and save slot i;
        // joining later replaces the input with that of whichever controller joined.
        for (int i = 0; i < 4; ++i)
        {
            // prepare only PlayerPropertyPanels
            {
                PlayerPropertyPanel ppp = new PlayerPropertyPanel();
                ppp._PlayerInput = new PlayerInputRewired(i);
                ppp.PlayerProgressDataID = i;
                PlayerPropertyPanels.Add(ppp);

                ppp.TraitIndices = new List<ReservedIdx>();
                // Starts at 1, so entry 0 of GameManager.Traits is never offered as a random
                // trait.
                for (int j = 1; j < GameManager._Instance.Traits.Length; ++j)
                {
                    ReservedIdx ri = new ReservedIdx();
                    ri.Idx = j;
                    ri.Reserved = false;
                    ppp.TraitIndices.Add(ri);
                }
            }
        }

        // objectek referenciáinak inicializálása, mindegyik Awake-ben
        Transform[] children = Utils.GetTopLevelChildren(transform);
        // Every lookup below matches GameObject names exactly, so renaming any of these objects in
        // the scene leaves the matching reference null.
        GameObject characterselectionmenu = null;
        foreach (var child in children)
        {
            if (child.gameObject.name == "character_selection_menu")
                characterselectionmenu = child.gameObject;
            else
                if (child.gameObject.name == "character_selection_characters")
                    CharactersObject = child.gameObject;
                else
                {
                }
        }

        // character_selection_menu must be among the top-level children, otherwise its transform
        // is read from a null reference here.
        children = Utils.GetTopLevelChildren(characterselectionmenu.transform);
        foreach (var child in children)
        {
            if (child.gameObject.name == "full_screen_canvas")
                _UIGfx = child.gameObject;
        }

        // Panel canvases are matched as p1_canvas to p4_canvas. A missing canvas leaves its
        // CanvasObject null, and that panel is skipped by the recursive search below.
        children = Utils.GetTopLevelChildren(_UIGfx.transform);
        foreach (var child in children)
        {
            if (child.gameObject.name == "p1_canvas")
                PlayerPropertyPanels[0].CanvasObject = child.gameObject;
            else
                if (child.gameObject.name == "p2_canvas")
                    PlayerPropertyPanels[1].CanvasObject = child.gameObject;
                else
                    if (child.gameObject.name == "p3_canvas")
                        PlayerPropertyPanels[2].CanvasObject = child.gameObject;
                    else
                        if (child.gameObject.name == "p4_canvas")
                            PlayerPropertyPanels[3].CanvasObject = child.gameObject;
                        else if (child.gameObject.name == "info_bar")
                            InfoBar = child.gameObject;
                        else
                        {
                        }
        }

        // recursive inicialization
        for (int c = 0; c < PlayerPropertyPanels.Count; ++c)
        {
            if (PlayerPropertyPanels[c].CanvasObject == null)
                continue;

            PlayerPropertyPanels[c].CanvasAnimator = PlayerPropertyPanels[c].CanvasObject.GetComponent<Animator>();

            // recursive
            Component[] savemenuRecursive = PlayerPropertyPanels[c].CanvasObject.GetComponentsInChildren(typeof(Transform), true);
            // The search includes inactive objects, so hidden widgets are still found. Substring
            // tests send a name to a loop that matches the exact numbered name. The 2field and
            // 1field rows use 0-based suffixes, while the save widgets use 1-based ones, so
            // save_slot_1 goes to index 0.
            foreach (var child in savemenuRecursive)
            {
                if (child.gameObject.name.Contains("2field_complex_item"))
                    for (int j = 0; j < PlayerPropertyPanels[c].ComplexItem2FieldDescription.Length; ++j)
                    {
                        if (child.gameObject.name == "2field_complex_item_description_" + j)
                        {
                            PlayerPropertyPanels[c].ComplexItem2FieldDescription[j] = child.gameObject.GetComponent<Text>();
                            break;
                        }
                        else
                            if (child.gameObject.name == "2field_complex_item_value_" + j)
                            {
                                PlayerPropertyPanels[c].ComplexItem2FieldValue[j] = child.gameObject.GetComponent<Text>();
                                break;
                            }
                    }
                else
                    if (child.gameObject.name.Contains("1field_complex_item"))
                        for (int j = 0; j < PlayerPropertyPanels[c].ComplexItem1FieldDescription.Length; ++j)
                        {
                            if (child.gameObject.name == "1field_complex_item_description_" + j)
                            {
                                PlayerPropertyPanels[c].ComplexItem1FieldDescription[j] = child.gameObject.GetComponent<Text>();
                                break;
                            }
                        }
                    else
                        if (child.gameObject.name == "arrows")
                            PlayerPropertyPanels[c].Arrows = child.gameObject;
                        else
                            if (child.gameObject.name == "arrow_up")
                                PlayerPropertyPanels[c].ArrowUpAnimator = child.gameObject.GetComponent<Animator>();
                            else
                                if (child.gameObject.name == "arrow_down")
                                    PlayerPropertyPanels[c].ArrowDownAnimator = child.gameObject.GetComponent<Animator>();
                                else
                                    if (child.gameObject.name == "arrow_left")
                                        PlayerPropertyPanels[c].ArrowLeftAnimator = child.gameObject.GetComponent<Animator>();
                                    else
                                        if (child.gameObject.name == "arrow_right")
                                            PlayerPropertyPanels[c].ArrowRightAnimator = child.gameObject.GetComponent<Animator>();
                                        else
                                            if (child.gameObject.name == "class_name")
                                                PlayerPropertyPanels[c].PlayerClass = child.gameObject.GetComponent<Text>();
                                            else
                                                if (child.gameObject.name == "character_name")
                                                    PlayerPropertyPanels[c].PlayerName = child.gameObject.GetComponent<Text>();
                                                else
                                                    if (child.gameObject.name == "pointer_color")
                                                        PlayerPropertyPanels[c].PointerColor = child.gameObject.GetComponent<Image>();
                                                    else
                                                        if (child.gameObject.name == "trait_icon")
                                                            PlayerPropertyPanels[c].TraitIcon = child.gameObject.GetComponent<Image>();
                                                        else
                                                            if (child.gameObject.name == "traits_disabled_text")
                                                                PlayerPropertyPanels[c].TraitsDisabled = child.gameObject.GetComponent<Text>();
                                                            else
                                                                if (child.gameObject.name == "trait_lr_lt_buttons")
                                                                    PlayerPropertyPanels[c].TraitLTRTButtons = child.gameObject;
                                                                else
                                                                    if (child.gameObject.name == "na_in_this_build")
                                                                        PlayerPropertyPanels[c].NaInThisBuild = child.gameObject;
                                                                    else
                                                                        if (child.gameObject.name == "press_to_ready")
                                                                            PlayerPropertyPanels[c].PressToReady = child.gameObject;
                                                                        else
                                                                            if (child.gameObject.name == "save_popup_window")
                                                                                PlayerPropertyPanels[c].SavePopupWindow = child.gameObject;
                                                                            else if (child.gameObject.name.Contains("selected_save_"))
                                                                                for (int j = 0; j < PlayerPropertyPanels[c].SaveSlotSelected.Length; ++j)
                                                                                {
                                                                                    // selected_save_ is tested before save_slot_ and
                                                                                    // save_lock_; none of the three prefixes contains
                                                                                    // another.
                                                                                    if (child.gameObject.name == "selected_save_" + (1 + j))
                                                                                    {
                                                                                        PlayerPropertyPanels[c].SaveSlotSelected[j] = child.gameObject;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            else if (child.gameObject.name.Contains("save_slot_"))
                                                                                    for (int j = 0; j < PlayerPropertyPanels[c].SaveSlotText.Length; ++j)
                                                                                    {
                                                                                        if (child.gameObject.name == "save_slot_" + (1 + j))
                                                                                        {
                                                                                            PlayerPropertyPanels[c].SaveSlotText[j] = child.gameObject.GetComponent<Text>();
                                                                                            break;
                                                                                        }
                                                                                    }
                                                                                else if (child.gameObject.name.Contains("save_lock_"))
                                                                                        for (int j = 0; j < PlayerPropertyPanels[c].SaveLock.Length; ++j)
                                                                                        {
                                                                                            if (child.gameObject.name == "save_lock_" + (1 + j))
                                                                                            {
                                                                                                PlayerPropertyPanels[c].SaveLock[j] = child.gameObject;
                                                                                                break;
                                                                                            }
                                                                                        }
                                                                                    else if (child.gameObject.name.Contains("save_2field"))
                                                                                            for (int j = 0; j < PlayerPropertyPanels[c].Save2FieldDescription.Length; ++j)
                                                                                            {
                                                                                                if (child.gameObject.name == "save_2field_description_" + j)
                                                                                                {
                                                                                                    PlayerPropertyPanels[c].Save2FieldDescription[j] = child.gameObject.GetComponent<Text>();
                                                                                                    break;
                                                                                                }
                                                                                                else
                                                                                                    if (child.gameObject.name == "save_2field_value_" + j)
                                                                                                    {
                                                                                                        PlayerPropertyPanels[c].Save2FieldValue[j] = child.gameObject.GetComponent<Text>();
                                                                                                        break;
                                                                                                    }
                                                                                            }
                                                                                        else if (child.gameObject.name == "doctor_icon")
                                                                                            {
                                                                                                // Each icon name fills a fixed SavedPeople slot and
                                                                                                // camp type, and ShowCurrentSaveDetails walks the
                                                                                                // entries in that same order.
                                                                                                PlayerPropertyPanel.SavedPeopleProperty spp = new PlayerPropertyPanel.SavedPeopleProperty();
                                                                                                spp.Type = CampObject.eType.medic;
                                                                                                spp.GameObject = child.gameObject;
                                                                                                PlayerPropertyPanels[c].SavedPeople[0] = spp;
                                                                                            }
                                                                                            else if (child.gameObject.name == "gamer_icon")
                                                                                                {
                                                                                                    PlayerPropertyPanel.SavedPeopleProperty spp = new PlayerPropertyPanel.SavedPeopleProperty();
                                                                                                    spp.Type = CampObject.eType.vr_specialist;
                                                                                                    spp.GameObject = child.gameObject;
                                                                                                    PlayerPropertyPanels[c].SavedPeople[1] = spp;
                                                                                                }
                                                                                                else if (child.gameObject.name == "veteran_icon")
                                                                                                    {
                                                                                                        PlayerPropertyPanel.SavedPeopleProperty spp = new PlayerPropertyPanel.SavedPeopleProperty();
                                                                                                        spp.Type = CampObject.eType.supply_specialist;
                                                                                                        spp.GameObject = child.gameObject;
                                                                                                        PlayerPropertyPanels[c].SavedPeople[2] = spp;
                                                                                                    }
                                                                                                    else if (child.gameObject.name == "weapon_expert_icon")
                                                                                                        {
                                                                                                            PlayerPropertyPanel.SavedPeopleProperty spp = new PlayerPropertyPanel.SavedPeopleProperty();
                                                                                                            spp.Type = CampObject.eType.gunsmith;
                                                                                                            spp.GameObject = child.gameObject;
                                                                                                            PlayerPropertyPanels[c].SavedPeople[3] = spp;
                                                                                                        }
                                                                                                        else if (child.gameObject.name == "trader_icon")
                                                                                                            {
                                                                                                                PlayerPropertyPanel.SavedPeopleProperty spp = new PlayerPropertyPanel.SavedPeopleProperty();
                                                                                                                spp.Type = CampObject.eType.camp_trader;
                                                                                                                spp.GameObject = child.gameObject;
                                                                                                                PlayerPropertyPanels[c].SavedPeople[4] = spp;
                                                                                                            }
                                                                                                            else if (child.gameObject.name == "researcher_icon")
                                                                                                                child.gameObject.SetActive(false);
                                                                                                            else
                                                                                                                if (child.gameObject.name == "save_bottom")
                                                                                                                    PlayerPropertyPanels[c].SaveBottom = child.gameObject;
                                                                                                                else if (child.gameObject.name == "save_duplicate_text")
                                                                                                                    {
                                                                                                                        PlayerPropertyPanels[c].SaveDuplicate = child.gameObject;
                                                                                                                        // The duplicate-save text is found and hidden at
                                                                                                                        // startup.
                                                                                                                        PlayerPropertyPanels[c].SaveDuplicate.SetActive(false);
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                    }
            }
        }

        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
        {
            // Scans every descendant of character_selection_characters once per panel, looking for
            // that panel's camera and its three position markers per character.
            Component[] components = CharactersObject.transform.GetComponentsInChildren(typeof(Transform), true);
            foreach (var child in components)
            {
                // Example: panel index 1 looks for p2_camera.
                if (child.gameObject.name == "p" + (i + 1) + "_camera")
                    PlayerPropertyPanels[i].CharacterCameraAnimator = child.gameObject.GetComponent<Animator>();

                for (int j = 0; j < GameManager._Instance._PlayableCharacters.Length; ++j)
                    for (int k = 0; k < 3; ++k)
                        if (child.gameObject.name == "p" + (i + 1) + "_0" + (j + 1) + "_0" + (k + 1))
                        {
                            PlayerPropertyPanels[i].CharacterPositionObjects[j * 3 + k] = child.gameObject;
                        }
            }
        }
    }

    // csak itt lehet változtatni. - rendbe tesz pár dolgot, mielõtt megjelenne a screen.
    private void Start()
    {
        // Renders the canvas in camera space on GameManager's camera, on the UI sorting layer at
        // order 100.
        _UIGfx.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        _UIGfx.GetComponent<Canvas>().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera>();
        _UIGfx.GetComponent<Canvas>().sortingLayerName = "UI";
        _UIGfx.GetComponent<Canvas>().sortingOrder = 100;
    }

    // ezt hívja a game manager, ha újra be akarja rakni a screene-t (mert ugye nem kapcsolhatjuk ki-bekapcsolgatni)
    public void ActivateWithoutPlayers()
    {
        // ------ animations --------
        Activate();
        // Restarts the start clip from time 0 on layer 0 each time the screen opens.
        _UIGfx.GetComponent<Animator>().Play("start", 0, 0);

        // Stays true only while every panel so far had a remembered slot; the first panel without
        // one turns it off for all later panels.
        bool show_save = true;

        // singleplayer scene uses always the 1. saveslot of the 1. panel
        int numPanels = GlobalManager._Instance.SinglePlayer ? 1 : PlayerPropertyPanels.Count;
        for (int i = 0; i < numPanels; ++i)
        {
            PlayerPropertyPanel ppp = PlayerPropertyPanels[i];

            // Sets pressjoin at once and starts the coroutine that switches to the steady
            // pressjoin clip after the intro.
            ppp.CanvasAnimatorPlay_nothing_to_pressjoin();
            StartCoroutine(ppp.CanvasAnimatorPlay_nothing_to_pressjoin_IEnumerator());

            // Example: LastSelected_PlayerProgress = {2, -1, 5, 0} gives panel 0 slot 2 without
            // the save screen. Panels 1 to 3 keep their current ShowSaveSelectionUI, because
            // show_save is already false when panel 2 is reached.
            if (show_save && GameManager._Instance.LastSelected_PlayerProgress[i] >= 0)
            {
                ppp.ShowSaveSelectionUI = false;
                ppp.PlayerProgressDataID = GameManager._Instance.LastSelected_PlayerProgress[i];
            }
            else
                show_save = false;

            // A panel that will show the save screen drops any claim on its slot, so the slot can
            // be chosen again.
            if (ppp.ShowSaveSelectionUI)
                ppp.PlayerProgressDataIDLocked = false;

            // In single player the slot's progress is loaded now, so camp objects reflect the
            // saved characters before any controller joins.
            if (GlobalManager._Instance.SinglePlayer)
            {
                // try to load progress
                ppp.PlayerProgress = GameManager._Instance.GetPlayerProgress(i);
                ppp.PlayerProgress.Initialize(ppp.PlayerProgressDataID);

                // reinit camp - because of saved characters
                GameManager._Instance.RefreshCampObjects(true);
            }
        }

        // Redraws every panel's lock icons now that the slot claims above may have changed.
        RefreshSaveLocks();

        PlayerInputEnabled = true;
    }

    private void Activate()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Invoked at the end of the all-locked sequence; it notifies GameManager before hiding the
    /// screen.
    /// </summary>
    public void Deactivate()
    {
        GameManager._Instance.CharacterSelectionUIDeactivated();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Invoked by OnClick_BackButton; it asks GameManager to return to the menu, then hides the
    /// screen.
    /// </summary>
    public void DeactivateAndExitMenu()
    {
        GameManager._Instance.ExitToMenu();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads input once per frame for all panels, then runs each panel's state machine. Last, it
    /// offers a way back to the menu while every active panel is still waiting to join.
    /// </summary>
    void Update()
    {
        if (!PlayerInputEnabled)
            return;

        // update all PlayerInput objects
        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
            if (PlayerPropertyPanels[i]._PlayerInput != null)
                PlayerPropertyPanels[i]._PlayerInput.UpdatePlayerInput();

        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
        {
            PlayerPropertyPanel ppp = PlayerPropertyPanels[i];

            // Runs before the switch so the ready prompt's visibility is current when the
            // character_selection case tests PressToReady.activeSelf.
            ppp.ShowNaInThisBuild();

            switch (ppp.PlayerStatus)
            {
                // activate the panel via rewired player input
                // it also creates the necessary input object
                case ePlayerStatus.pressjoin:
                    {
                        // A nonzero ControllerID means a controller is already bound, so the panel
                        // advances without a join press as soon as its pressjoin transition ends.
                        if (ppp.ControllerID > 0)
                        {
                            // This returns from Update itself, so later panels and the back-button
                            // check are not processed this frame.
                            if (ppp.PressjoinTransitionInProgress)
                                return;

                            // Initialises panel i's progress from the panel's slot, shows it and
                            // refreshes the camp before choosing which screen comes next.
                            ppp.PlayerProgress = GameManager._Instance.GetPlayerProgress(i);
                            ppp.PlayerProgress.Initialize(ppp.PlayerProgressDataID);
                            ppp.ShowCurrentSaveDetails(IsSaveSlotReserved(ppp.PlayerProgressDataID));

                            // reinit camp - because of saved characters
                            GameManager._Instance.RefreshCampObjects(true);

                            RefreshSaveSlotTexts();

                            // With ShowSaveSelectionUI set, the save screen follows. Otherwise the
                            // remembered slot is kept, and the character at the current
                            // coordinates is spawned and shown straight away.
                            if (ppp.ShowSaveSelectionUI)
                            {
                                ppp.PlayerStatus = ePlayerStatus.transition;
                                ppp.CanvasAnimator.Play("pressjoin_to_save");

                                StartCoroutine(ppp.CanvasAnimatorPlay_pressjoin_to_save_IEnumerator());
                            }
                            else
                            {
                                CreatePlayer(i, ppp.CharacterCameraCoordY, ppp.CharacterCameraCoordX);
                                ppp.PlayerStatus = ePlayerStatus.transition;
                                ppp.CanvasAnimator.Play("pressjoin_to_character");
                                ppp.SetColor(GameManager._Instance.GetPlayerColor(i + 1));
                                ppp.ShowPanelStatistics();

                                StartCoroutine(ppp.CanvasAnimatorPlay_pressjoin_to_character_IEnumerator());
                            }
                        }
                        else
                        {
                            // Looks for a join press on any Rewired player not already bound to a
                            // panel. Binding stores id + 1, so Rewired player 0 becomes
                            // ControllerID 1.
                            for (int j = 0; j < Rewired.ReInput.players.playerCount; ++j)
                            {
                                bool alreadyUsed = false;
                                for (int I = 0; I < PlayerPropertyPanels.Count; ++I)
                                    if (PlayerPropertyPanels[I].ControllerID == j + 1)
                                        alreadyUsed = true;
                                    else
                                    {
                                    }

                                if (alreadyUsed)
                                    continue;

                                // Button action 3 is the one that joins. The just-bound controller
                                // counts as used for later panels in the same frame, so one press
                                // joins only one panel.
                                if (Rewired.ReInput.players.GetPlayer(j).GetButtonDown(3))
                                {
                                    ppp._PlayerInput = new PlayerInputRewired(j);
                                    ppp.ControllerID = ppp._PlayerInput.RewiredPlayerId + 1;

                                    // The panel's controller glyphs follow the new controller; the
                                    // shared info bar follows panel 0 only.
                                    Utils.SetControllerGlyphPlayerControllerID(ppp.CanvasObject, ppp.ControllerID);
                                    if (i == 0)
                                        Utils.SetControllerGlyphPlayerControllerID(InfoBar, ppp.ControllerID);

                                    // Characters this panel spawned earlier are bound to the new
                                    // controller too.
                                    for (int k = 0; k < ppp.Players.Length; ++k)
                                    {
                                        PlayerEntity pEP = ppp.Players[k];

                                        if (pEP == null)
                                            continue;

                                        pEP.SetPlayerControllerId(ppp.ControllerID);
                                    }

                                    ppp.PlayerProgress = GameManager._Instance.GetPlayerProgress(i);
                                    ppp.PlayerProgress.Initialize(ppp.PlayerProgressDataID);
                                    ppp.ShowCurrentSaveDetails(IsSaveSlotReserved(ppp.PlayerProgressDataID));

                                    // reinit camp - because of saved characters
                                    GameManager._Instance.RefreshCampObjects(true);

                                    RefreshSaveSlotTexts();

                                    if (ppp.ShowSaveSelectionUI)
                                    {
                                        ppp.PlayerStatus = ePlayerStatus.transition;
                                        ppp.CanvasAnimator.Play("pressjoin_to_save");

                                        StartCoroutine(ppp.CanvasAnimatorPlay_pressjoin_to_save_IEnumerator());
                                    }
                                    else
                                    {
                                        CreatePlayer(i, ppp.CharacterCameraCoordY, ppp.CharacterCameraCoordX);
                                        ppp.PlayerStatus = ePlayerStatus.transition;
                                        ppp.CanvasAnimator.Play("pressjoin_to_character");
                                        ppp.SetColor(GameManager._Instance.GetPlayerColor(i + 1));
                                        ppp.ShowPanelStatistics();

                                        StartCoroutine(ppp.CanvasAnimatorPlay_pressjoin_to_character_IEnumerator());
                                    }

                                    // Stops after the first join, so this panel binds exactly one
                                    // controller.
                                    break;
                                }
                            }
                        }
                    }
                    break;

                case ePlayerStatus.save_selection:
                    {
                        // While the delete popup is open, only cancel and submit are read.
                        if (ppp.SavePopupWindowVisible)
                        {
                            // cancel
                            if (ppp._PlayerInput.UI_CancelPressed)
                            {
                                ppp.SavePopupWindowVisible = false;
                                ppp.SavePopupWindow.SetActive(false);
                            }
                            else
                                // decide
                                if (ppp._PlayerInput.UI_SubmitPressed)
                            {
                                // Submit deletes the viewed save unless a panel holds it. It then
                                // reinitialises every panel that has progress, so all details, the
                                // camp and the slot labels reflect the deletion.
                                if (!IsSaveSlotReserved(ppp.PlayerProgressDataID))
                                {
                                    ppp.PlayerProgress.DeleteProgress();

                                    for (int j = 0; j < PlayerPropertyPanels.Count; ++j)
                                        if (PlayerPropertyPanels[j].PlayerProgress != null)
                                        {
                                            PlayerPropertyPanels[j].PlayerProgress.Initialize(PlayerPropertyPanels[j].PlayerProgressDataID);
                                            PlayerPropertyPanels[j].ShowCurrentSaveDetails(IsSaveSlotReserved(ppp.PlayerProgressDataID));
                                        }

                                    // reinit camp - because of saved characters
                                    GameManager._Instance.RefreshCampObjects(true);

                                    RefreshSaveSlotTexts();
                                }

                                ppp.SavePopupWindowVisible = false;
                                ppp.SavePopupWindow.SetActive(false);
                            }
                        }
                        else
                            if (ppp._PlayerInput.UI_CancelPressed)
                        {
                            // Cancel on the save screen unbinds the controller (ControllerID 0),
                            // drops the loaded progress, returns to pressjoin and detaches any
                            // spawned characters from the controller. CheckIfAllPlayerLocked runs
                            // because this panel no longer counts, which can leave only locked
                            // panels and start the game.
                            GameManager._Instance.GetPlayerProgress(i).UnInitialize();

                            // reinit camp - because of saved characters
                            GameManager._Instance.RefreshCampObjects(true);

                            ppp.ControllerID = 0;
                            ppp.CanvasAnimatorPlay_save_to_pressjoin();

                            StartCoroutine(ppp.CanvasAnimatorPlay_pressjoin_IEnumerator());

                            for (int k = 0; k < ppp.Players.Length; ++k)
                            {
                                PlayerEntity pEP = ppp.Players[k];

                                if (pEP == null)
                                    continue;

                                pEP.SetPlayerControllerId(0);
                            }

                            CheckIfAllPlayerLocked();
                        }
                        else
                            // decide
                            if (ppp._PlayerInput.UI_SubmitPressed)
                        {
                            // Choosing a slot that a panel holds is ignored. Otherwise the
                            // character is spawned and the panel animates to character selection.
                            // The slot is then claimed so the other panels show it locked.
                            if (!IsSaveSlotReserved(ppp.PlayerProgressDataID))
                            {
                                CreatePlayer(i, ppp.CharacterCameraCoordY, ppp.CharacterCameraCoordX);
                                ppp.PlayerStatus = ePlayerStatus.transition;
                                ppp.CanvasAnimator.Play("save_to_character");
                                ppp.SetColor(GameManager._Instance.GetPlayerColor(i + 1));
                                ppp.ShowPanelStatistics();

                                StartCoroutine(ppp.CanvasAnimatorPlay_save_to_character_IEnumerator());

                                ppp.PlayerProgressDataIDLocked = true;
                                RefreshSaveLocks();
                                RefreshSaveSlotTexts();
                            }
                        }
                        else
                            if (ppp._PlayerInput.UI_Vertical_UpPressed)
                        {
                            // Moves one slot up, stopping at 0, and reloads that slot's progress
                            // into the panel's PlayerProgress.
                            --ppp.PlayerProgressDataID;
                            if (ppp.PlayerProgressDataID < 0)
                                ppp.PlayerProgressDataID = 0;

                            ppp.PlayerProgress.Initialize(ppp.PlayerProgressDataID);
                            ppp.ShowCurrentSaveDetails(IsSaveSlotReserved(ppp.PlayerProgressDataID));

                            // reinit camp - because of saved characters
                            GameManager._Instance.RefreshCampObjects(true);
                        }
                        else
                            if (ppp._PlayerInput.UI_Vertical_DownPressed)
                        {
                            // Moves one slot down, stopping at 7, the last of the eight slots.
                            ++ppp.PlayerProgressDataID;
                            if (ppp.PlayerProgressDataID > 7)
                                ppp.PlayerProgressDataID = 7;

                            ppp.PlayerProgress.Initialize(ppp.PlayerProgressDataID);
                            ppp.ShowCurrentSaveDetails(IsSaveSlotReserved(ppp.PlayerProgressDataID));

                            // reinit camp - because of saved characters
                            GameManager._Instance.RefreshCampObjects(true);
                        }
                        else
                            if (ppp._PlayerInput.UI_YPressed)
                        {
                            // Opens the delete confirmation only for an existing save (non-empty
                            // date string) that no panel holds.
                            if (!IsSaveSlotReserved(ppp.PlayerProgressDataID) && ppp.PlayerProgress.GetDateString().Length > 0)
                            {
                                ppp.SavePopupWindowVisible = true;
                                ppp.SavePopupWindow.SetActive(true);
                            }
                        }
                        else
                            if (ppp._PlayerInput.UI_XPressed)
                        {
                            if (!IsSaveSlotReserved(ppp.PlayerProgressDataID) && ppp.PlayerProgress.GetDateString().Length > 0)
                            {
                            }
                        }
                    }
                    break;

                case ePlayerStatus.character_selection:
                    {
                        // Input is ignored while the camera is moving between characters.
                        if (ppp.CharacterChangeEnabled)
                        {
                            if (ppp._PlayerInput.UI_CancelPressed)
                            {
                                // Cancel returns to the save screen and releases this panel's slot
                                // claim, so other panels may take that slot.
                                ppp.ShowSaveSelectionUI = true;

                                if (ppp.ShowSaveSelectionUI)
                                {
                                    ppp.CanvasAnimatorPlay_character_to_save();

                                    StartCoroutine(ppp.CanvasAnimatorPlay_character_to_save_IEnumerator());

                                    ppp.PlayerProgressDataIDLocked = false;
                                    RefreshSaveLocks();
                                }
                                else
                                {
                                    GameManager._Instance.GetPlayerProgress(i).UnInitialize();

                                    // reinit camp - because of saved characters
                                    GameManager._Instance.RefreshCampObjects(true);

                                    ppp.ControllerID = 0;
                                    ppp.CanvasAnimatorPlay_character_to_pressjoin();

                                    StartCoroutine(ppp.CanvasAnimatorPlay_pressjoin_IEnumerator());

                                    for (int k = 0; k < ppp.Players.Length; ++k)
                                    {
                                        PlayerEntity pEP = ppp.Players[k];

                                        if (pEP == null)
                                            continue;

                                        pEP.SetPlayerControllerId(0);
                                    }

                                    CheckIfAllPlayerLocked();
                                }
                            }
                            else
                                if (ppp._PlayerInput.UI_SubmitPressed && ppp.PressToReady.activeSelf)
                            {
                                PlayerPropertyPanels[i].CanvasAnimatorPlay_locked();

                                CheckIfAllPlayerLocked();
                            }
                            else
                                if (ppp._PlayerInput.UI_Vertical_UpPressed)
                                OnClick_ArrowUpButton(i);
                            else
                                    if (ppp._PlayerInput.UI_Vertical_DownPressed)
                                OnClick_ArrowDownButton(i);
                            else
                                        if (ppp._PlayerInput.UI_Horizontal_LPressed)
                                OnClick_ArrowLeftButton(i);
                            else
                                            if (ppp._PlayerInput.UI_Horizontal_RPressed)
                                OnClick_ArrowRightButton(i);
                            else
                                                if (ppp._PlayerInput.PrevPagePressed)
                            {
                                // LT/RT input cycles the character's trait when SetTraitPrev or
                                // SetTraitNext allow it.
                                ppp.SetTraitPrev();
                            }
                            else
                                                    if (ppp._PlayerInput.NextPagePressed)
                            {
                                ppp.SetTraitNext();
                            }
                        }
                    }
                    break;

                case ePlayerStatus.locked:
                    {
                        // Cancel from locked goes straight back to character selection with the
                        // same character and slot.
                        if (ppp._PlayerInput.UI_CancelPressed)
                            ppp.CanvasAnimatorPlay_character();
                    }
                    break;
            }
        }

        // singleplayer - only 1 pressjoin step input is needed at top panel
        //                so we check here

        if (IsAllPlayersInPressJoinState())
        {
            // Returns to the menu when any panel in pressjoin presses cancel. This only happens
            // when no panel has moved beyond pressjoin and none is still in its join transition.
            for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
            {
                PlayerPropertyPanel ppp = PlayerPropertyPanels[i];

                if (ppp.PlayerStatus != ePlayerStatus.pressjoin)
                    continue;

                if (ppp._PlayerInput.UI_CancelPressed)
                {
                    OnClick_BackButton();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Spawns the character for grid cell (playableCharactersIdx, k) on panel i, once per cell;
    /// later calls for that cell return at once. The character is placed at the panel's position
    /// marker under the active map data and bound to the panel's controller. It gets PlayerId i,
    /// random head, cloth, item and trait picks, and badge and cell data from panel i's progress.
    /// It is then frozen in place with gravity off and its in-game pointers and top panel hidden.
    /// </summary>
    private void CreatePlayer(int i, int playableCharactersIdx, int k)
    {
        if (PlayerPropertyPanels[i].Players[playableCharactersIdx * 3 + k] != null)
            return;

        Vector3 coord = PlayerPropertyPanels[i].CharacterPositionObjects[playableCharactersIdx * 3 + k].transform.position;
        GameObject g = GameManager._Instance.CreateGameObject(GameManager._Instance._PlayableCharacters[playableCharactersIdx],
                                                              coord,
                                                              Quaternion.identity,
                                                              GameManager.eParentType.mapdata,
                                                              GameManager._Instance.GetActiveMapData());

        PlayerEntity playerEntity = g.GetComponent<PlayerEntity>();

        // May be 0 if no controller has joined yet; the join code later updates every spawned
        // character.
        playerEntity.SetPlayerControllerId(PlayerPropertyPanels[i].ControllerID);

        playerEntity._PlayerId = i;
        playerEntity.RandomHeadIdx = PlayersRandomizer[playableCharactersIdx].GetRandomHeadIdx();
        playerEntity.RandomDefaultClothIdx = PlayersRandomizer[playableCharactersIdx].GetRandomDefaultClothIdx();
        playerEntity.RandomDefaultPlayerItemIdx = PlayersRandomizer[playableCharactersIdx].GetRandomDefaultPlayerItemIdx();
        // Cosmetics come from the per-character randomizer shared across panels, while the trait
        // comes from this panel's own list.
        playerEntity.RandomTraitIdx = PlayerPropertyPanels[i].GetRandomTraitIdx();

        // Reads panel i's progress, which every caller has already initialised for the panel's
        // slot.
        playerEntity.LoadBadgeAndCell(GameManager._Instance.GetPlayerProgress(playerEntity._PlayerId), false);
        playerEntity.Initialize();

        playerEntity.Position_After_Update = playerEntity.transform.position;
        playerEntity.UseGravity(false);

        playerEntity.PlayerPointer.gameObject.SetActive(false);
        playerEntity.PlayerPointerMulti.gameObject.SetActive(false);
        playerEntity.PlayerTopPanel.gameObject.SetActive(false);

        // Caching the character here is what makes the early return work, and it lets
        // MovePlayersToGameManager hand over or hide every spawned character.
        PlayerPropertyPanels[i].Players[playableCharactersIdx * 3 + k] = playerEntity;
    }

    /// <summary>
    /// Moves the panel's camera one character row up unless it is at row 0. The target cell is
    /// spawned before the camera animation starts. The two coroutines redraw the text partway
    /// through the move and re-enable input when the clip ends.
    /// </summary>
    public void OnClick_ArrowUpButton(int playerPropertyIdx)
    {
        PlayerPropertyPanel ppp = PlayerPropertyPanels[playerPropertyIdx];

        if (ppp.CharacterCameraCoordY == 0)
            return;

        --ppp.CharacterCameraCoordY;

        CreatePlayer(playerPropertyIdx, ppp.CharacterCameraCoordY, ppp.CharacterCameraCoordX);
        ppp.CharacterCameraAnimator.Play("up");
        ppp.CharacterChangeEnabled = false;

        StartCoroutine(ppp.CharacterCameraAnimator_ShowPanelStatistics());

        StartCoroutine(ppp.CharacterCameraAnimator_idle());
    }

    /// <summary>
    /// Same as the up move, bounded by the last playable character row.
    /// </summary>
    public void OnClick_ArrowDownButton(int playerPropertyIdx)
    {
        PlayerPropertyPanel ppp = PlayerPropertyPanels[playerPropertyIdx];

        if (ppp.CharacterCameraCoordY == GameManager._Instance._PlayableCharacters.Length - 1)
            return;

        ++ppp.CharacterCameraCoordY;

        CreatePlayer(playerPropertyIdx, ppp.CharacterCameraCoordY, ppp.CharacterCameraCoordX);
        ppp.CharacterCameraAnimator.Play("down");
        ppp.CharacterChangeEnabled = false;

        StartCoroutine(ppp.CharacterCameraAnimator_ShowPanelStatistics());

        StartCoroutine(ppp.CharacterCameraAnimator_idle());
    }

    /// <summary>
    /// Moves to the previous variant column, stopping at 0.
    /// </summary>
    public void OnClick_ArrowLeftButton(int playerPropertyIdx)
    {
        PlayerPropertyPanel ppp = PlayerPropertyPanels[playerPropertyIdx];

        if (ppp.CharacterCameraCoordX == 0)
            return;

        --ppp.CharacterCameraCoordX;

        CreatePlayer(playerPropertyIdx, ppp.CharacterCameraCoordY, ppp.CharacterCameraCoordX);
        ppp.CharacterCameraAnimator.Play("left");
        ppp.CharacterChangeEnabled = false;

        StartCoroutine(ppp.CharacterCameraAnimator_ShowPanelStatistics());

        StartCoroutine(ppp.CharacterCameraAnimator_idle());
    }

    /// <summary>
    /// Moves to the next variant column, stopping at 2, the third variant.
    /// </summary>
    public void OnClick_ArrowRightButton(int playerPropertyIdx)
    {
        PlayerPropertyPanel ppp = PlayerPropertyPanels[playerPropertyIdx];

        if (ppp.CharacterCameraCoordX == 2)
            return;

        ++ppp.CharacterCameraCoordX;

        CreatePlayer(playerPropertyIdx, ppp.CharacterCameraCoordY, ppp.CharacterCameraCoordX);
        ppp.CharacterCameraAnimator.Play("right");
        ppp.CharacterChangeEnabled = false;

        StartCoroutine(ppp.CharacterCameraAnimator_ShowPanelStatistics());

        StartCoroutine(ppp.CharacterCameraAnimator_idle());
    }

    /// <summary>
    /// Freezes all panels and input, plays the end clips, then leaves for the menu after 25 frames
    /// (about 0.42 s) via Invoke.
    /// </summary>
    public void OnClick_BackButton()
    {
        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
            PlayerPropertyPanels[i].CharacterChangeEnabled = false;

        PlayerInputEnabled = false;

        DoEndAnim();

        Invoke("DeactivateAndExitMenu", 25.0f / 60.0f);
    }

    /// <summary>
    /// True when every panel that has left nothing is in pressjoin with no transition running. It
    /// is also true when every panel is still in nothing.
    /// </summary>
    public bool IsAllPlayersInPressJoinState()
    {
        bool everyone_in_pressjoin = true;

        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
        {
            if (PlayerPropertyPanels[i].PlayerStatus == ePlayerStatus.nothing)
                continue;

            // disable any pressed key (teleports his char) 
            if (PlayerPropertyPanels[i].PlayerStatus != ePlayerStatus.pressjoin)
            {
                everyone_in_pressjoin = false;
                break;
            }

            if (PlayerPropertyPanels[i].PressjoinTransitionInProgress)
            {
                everyone_in_pressjoin = false;
                break;
            }
        }

        return everyone_in_pressjoin;
    }

    /// <summary>
    /// Starts the game when every panel past the join step is locked and at least one is. Panels in
    /// nothing or pressjoin are ignored, while transition, save_selection and character_selection
    /// all block the start. Example: {locked, pressjoin, nothing, nothing} proceeds and {locked,
    /// character_selection, nothing, nothing} does not. If all panels are in pressjoin, nothing
    /// happens because have_a_locked stays false.
    /// </summary>
    public void CheckIfAllPlayerLocked()
    {
        bool all_locked = true;
        bool have_a_locked = false;

        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
        {
            if (PlayerPropertyPanels[i].PlayerStatus == ePlayerStatus.nothing)
                continue;

            // don't take care of btnJoins
            if (PlayerPropertyPanels[i].PlayerStatus == ePlayerStatus.pressjoin)
                continue;

            if (PlayerPropertyPanels[i].PlayerStatus == ePlayerStatus.locked)
                have_a_locked = true;

            if (PlayerPropertyPanels[i].PlayerStatus != ePlayerStatus.locked)
            {
                all_locked = false;
                break;
            }
        }

        if (!all_locked)
            return;

        if (!have_a_locked)
            return;

        // Input stops at once. The end clips then run at 0.5 s, the chosen characters move to
        // GameManager at about 0.67 s, and the screen deactivates at about 0.92 s, so the handover
        // comes before Deactivate.
        PlayerInputEnabled = false;

        Invoke("DoEndAnim", 25.0f / 50.0f);
        Invoke("MovePlayersToGameManager", 40.0f / 60.0f);
        Invoke("Deactivate", 55.0f / 60.0f);
    }

    /// <summary>
    /// Plays the screen's end clip from the start, plus an end clip for each locked or pressjoin
    /// panel; panels in other states get none. Called directly by the back button and by Invoke
    /// when all players are locked.
    /// </summary>
    protected virtual void DoEndAnim()
    {
        if (_UIGfx != null)
        {
            _UIGfx.GetComponent<Animator>().Play("end", 0, 0);
        }

        // end anims for pressjoin panels
        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
        {
            PlayerPropertyPanel ppp = PlayerPropertyPanels[i];

            if (ppp.PlayerStatus == ePlayerStatus.locked)
                ppp.CanvasAnimator.Play("locked_end");
            else
                if (ppp.PlayerStatus == ePlayerStatus.pressjoin)
                    ppp.CanvasAnimator.Play("pressjoin_end");
        }
    }

    /// <summary>
    /// Hands each locked panel's character at its current grid cell to GameManager and deactivates
    /// every other spawned character. It records each panel's slot (or -1 if not locked) and its
    /// row. It also requests the tutorial when any panel's progress has an empty date string,
    /// meaning an empty save.
    /// </summary>
    private void MovePlayersToGameManager()
    {
        GameManager._Instance.NeedTutorial = false;

        for (int j = 0; j < PlayerPropertyPanels.Count; ++j)
        {
            PlayerPropertyPanel ppp = PlayerPropertyPanels[j];

            if (ppp.PlayerProgress != null)
                if (ppp.PlayerProgress.GetDateString().Length == 0)
                    GameManager._Instance.NeedTutorial = true;

            for (int i = 0; i < ppp.Players.Length; ++i)
            {
                var player = ppp.Players[i];

                if (player == null)
                    continue;

                if (ppp.PlayerStatus == ePlayerStatus.locked && i == ppp.CharacterCameraCoordY * 3 + ppp.CharacterCameraCoordX)
                    GameManager._Instance.AddPlayer(player);
                else
                    player.SetAllActive(false);
            }

            // These values feed the show_save logic in ActivateWithoutPlayers the next time the
            // screen opens.
            GameManager._Instance.LastSelected_PlayerProgress[j] = ppp.PlayerStatus == ePlayerStatus.locked ? ppp.PlayerProgressDataID : -1;
            GameManager._Instance.LastSelected_CharacterCameraCoordY[j] = ppp.CharacterCameraCoordY;
        }

        // launch denevere
        GameManager._Instance.CharacterSelectionUIAlmostDeactivated();
    }

    /// <summary>
    /// A slot counts as reserved when any panel, the caller's own included, has claimed it with
    /// PlayerProgressDataIDLocked.
    /// </summary>
    private bool IsSaveSlotReserved(int idx)
    {
        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
        {
            PlayerPropertyPanel ppp = PlayerPropertyPanels[i];

            if (ppp.PlayerProgressDataIDLocked && ppp.PlayerProgressDataID == idx)
                return true;
        }

        return false;
    }

    /// <summary>
    /// For every panel, shows a lock icon on each of the eight slots claimed by any panel, then
    /// redraws the current slot's details if progress is loaded.
    /// </summary>
    private void RefreshSaveLocks()
    {
        for (int i = 0; i < PlayerPropertyPanels.Count; ++i)
        {
            PlayerPropertyPanel ppp = PlayerPropertyPanels[i];

            for (int j = 0; j < ppp.SaveLock.Length; ++j)
                ppp.SaveLock[j].SetActive(IsSaveSlotReserved(j));

            if (PlayerPropertyPanels[i].PlayerProgress != null)
                PlayerPropertyPanels[i].ShowCurrentSaveDetails(IsSaveSlotReserved(ppp.PlayerProgressDataID));
        }
    }

    /// <summary>
    /// Relabels all eight slots on every panel by loading each slot into a temporary
    /// PlayerProgress, which makes 32 loads for four panels. Labels are 1-based: slot index 2 with
    /// no date reads "3: " followed by the localized new-save text, otherwise "3: " and the date.
    /// </summary>
    private void RefreshSaveSlotTexts()
    {
        for (int j = 0; j < PlayerPropertyPanels.Count; ++j)
        {
            PlayerPropertyPanel ppp = PlayerPropertyPanels[j];

            for (int i = 0; i < ppp.SaveSlotText.Length; ++i)
            {
                PlayerProgress pp = new PlayerProgress();

                pp.Initialize(i);

                string dateString = pp.GetDateString();

                if (dateString.Length == 0)
                    ppp.SaveSlotText[i].text = (1 + i) + ": " + LocalizationManager._Instance.GetLocalizedText("character_selection_save_new_save_file");
                else
                    ppp.SaveSlotText[i].text = (1 + i) + ": " + dateString;
            }
        }
    }
}
