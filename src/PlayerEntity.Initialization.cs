/*
 * Sets up a player character in two stages. Initialize builds the per-player UI objects under a
 * sibling container, rolls a trait, computes the base statistics and equips a default character
 * item and cloth. CharacterSelectionUIAlmostDeactivated later finishes the setup: it settles the
 * trait, recomputes the statistics, grants the default spells and an active item, and counts the
 * default items as dropped in this run. Initialize must run first, because the later stage reads
 * DefaultPlayerItemIdx, DefaultClothIdx and the panels that Initialize sets. The trait, default
 * item and cloth picks are random unless the matching Random*Idx field is 0 or more, in which case
 * it is wrapped by modulo into its table.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{
    /// <summary>
    /// Sets the entity up in a fixed order: base setup, then UI objects, trait, statistics and
    /// default equipment. Later steps read values set by earlier ones. For example, the top panel
    /// must exist before SetTraitIcon, and PlayerPointerDelta must be scaled before the CPR button
    /// deltas copy its x.
    /// </summary>
    public override void Initialize()
    {
        // Returning early whenever the flag is already set stops a second call from spawning a
        // second set of UI objects and from dividing PlayerPointerDelta.y again.
        if (this._Initialized)
        {
            return;
        }
        base.Initialize();
        this.SetPlayerName();
        // The container takes the player's own parent rather than the player itself. The UI
        // objects below are therefore siblings of the player and do not follow its transform
        // automatically. The container's name is the player's name plus "_stuff".
        this.PlayerStuff = new GameObject(base.gameObject.name + "_stuff");
        this.PlayerStuff.transform.parent = base.transform.parent;
        // Unity's object truth test is false for a missing or destroyed Shadow, so the reparent is
        // skipped in that case.
        if (this.Shadow)
        {
            this.Shadow.gameObject.transform.parent = this.PlayerStuff.transform;
        }
        // The clamp maps any _PlayerId of -1 or less to color slot 0; otherwise the slot is the id
        // plus one. For example, id 0 uses slot 1 and id 2 uses slot 3.
        this._PlayerColor = GameManager._Instance.GetPlayerColor(Mathf.Max(0, this._PlayerId + 1));
        // Each UI prefab is created with eParentType.nothing and then moved under PlayerStuff. The
        // transform.parent setter keeps the world position it was created at.
        GameObject topPanelObject = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerTopPanelUIPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.nothing, base.MapData);
        topPanelObject.transform.parent = this.PlayerStuff.transform;
        this.PlayerTopPanel = topPanelObject.GetComponent<PlayerPanel>();
        GameObject statusPanelObject = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerStatusPanelUIPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.nothing, base.MapData);
        statusPanelObject.transform.parent = this.PlayerStuff.transform;
        this.StatusPanel = statusPanelObject.GetComponent<PlayerStatusPanel>();
        // The status panel gets the player's id, type and controller before it is shown or hidden
        // according to this entity's own StatusPanelVisible flag.
        this.StatusPanel.SetDefaults(this._PlayerId, this._PlayerStringID, this._PlayerControllerId);
        this.StatusPanel.SetPanelVisible(this.StatusPanelVisible);
        // The weapon slot starts with the localized unarmed text and the common rarity color; no
        // item is passed.
        this.StatusPanel.SetItem(PlayerStatusPanel.eStatusPanel.weapon, null, LocalizationManager._Instance.GetLocalizedText("status_unarmed"), Constants.Color_ItemRarity_Common, string.Empty);
        System.Array values = System.Enum.GetValues(typeof(Entity.eTrait));
        this.Traits = new List<Entity.eTrait>();
        // Random.Range with ints excludes its upper bound, so the random pick covers enum
        // positions 1 to Length-1 and never position 0; with 5 values it yields 1 to 4. A
        // RandomTraitIdx of 0 or more overrides the roll and wraps by modulo, e.g. 7 % 5 = 2. A
        // multiple of Length does reach position 0.
        Entity.eTrait trait = (Entity.eTrait)values.GetValue(Random.Range(1, values.Length));
        if (this.RandomTraitIdx > -1)
        {
            trait = (Entity.eTrait)values.GetValue(this.RandomTraitIdx % values.Length);
        }
        this.Traits.Add(trait);
        // After Initialize, Traits holds exactly this one trait and TraitOriginal keeps a copy of
        // it. The top panel icon reads Traits[0].
        this.TraitOriginal = trait;
        this.PlayerTopPanel.SetTraitIcon(GameManager._Instance.GetTraitIcon(this.Traits[0]));
        // Five modifier slots, one per primary statistic, in the fixed order hp, unarmed_damage,
        // critical, recharge, luck. The index assignments below need the array length to stay
        // five. The slots are created and given IDs before the base statistics are computed.
        this.PrimaryStatisticsModifiers = new ItemEntity.PrimaryStatisticsModifierWithValue[5];
        for (int i = 0; i < this.PrimaryStatisticsModifiers.Length; i++)
        {
            this.PrimaryStatisticsModifiers[i] = new ItemEntity.PrimaryStatisticsModifierWithValue();
        }
        this.PrimaryStatisticsModifiers[0].ID = Entity.ePrimaryStatistic.hp;
        this.PrimaryStatisticsModifiers[1].ID = Entity.ePrimaryStatistic.unarmed_damage;
        this.PrimaryStatisticsModifiers[2].ID = Entity.ePrimaryStatistic.critical;
        this.PrimaryStatisticsModifiers[3].ID = Entity.ePrimaryStatistic.recharge;
        this.PrimaryStatisticsModifiers[4].ID = Entity.ePrimaryStatistic.luck;
        // Each working statistic is rebuilt from its _Original value rather than from its current
        // value. Repeated calls, as in ReCalculatePrimaryStatistics, therefore do not compound.
        this._MaxHP = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.hp, this._MaxHP_Original);
        this._UnarmedBaseDamage = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.unarmed_damage, this._UnarmedBaseDamage_Original);
        this._CriticalDamagePercent = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.critical, this._CriticalDamagePercent_Original);
        this._SpellRechargeSpeed = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.recharge, this._SpellRechargeSpeed_Original);
        this._Luck = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.luck, this._Luck_Original);
        // The spell panel, pointers, speech bubble, signs and buttons spawn at the player's
        // position, rotated by AnimRotationX about the x axis. The top, status and bottom panels
        // spawn at the origin with no rotation.
        GameObject spellPanelObject = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerSpellPanelUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        spellPanelObject.transform.parent = this.PlayerStuff.transform;
        this.PlayerSpellPanel = spellPanelObject.GetComponent<PlayerPanel>();
        // The spell panel starts hidden and is tied to this player's controller.
        this.PlayerSpellPanel.SetSpellPanelVisible(false);
        this.PlayerSpellPanel.SetSpellPanelDefault(this._PlayerControllerId);
        GameObject pointerObject = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerPointerUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        pointerObject.transform.parent = this.PlayerStuff.transform;
        this.PlayerPointer = pointerObject.GetComponent<PlayerPointer>();
        this.PlayerPointer.SetColor(this._PlayerColor);
        // Unlike the color lookup, the multi-pointer prefab is indexed by _PlayerId directly, so
        // _PlayerId must lie within PlayerPointerUIMultiPrefabs.
        GameObject pointerMultiObject = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerPointerUIMultiPrefabs[this._PlayerId], base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        pointerMultiObject.transform.parent = this.PlayerStuff.transform;
        this.PlayerPointerMulti = pointerMultiObject.GetComponent<PlayerPointer>();
        this.PlayerPointerMulti.SetColor(this._PlayerColor);
        // Only y is divided by AnimRotationXCos, and the result is written back to the field. For
        // example, y 1.0 with a cosine of 0.5 becomes 2.0; x and z are kept.
        this.PlayerPointerDelta = new Vector3(this.PlayerPointerDelta.x, this.PlayerPointerDelta.y / Constants.AnimRotationXCos, this.PlayerPointerDelta.z);
        // The left-facing offset negates x only and reuses the already scaled y, so it must come
        // after the line above. BuffDOTIconDelta and both CPR button deltas copy x values from
        // these offsets.
        this.PlayerPointerDeltaFacingLeft = new Vector3(-this.PlayerPointerDelta.x, this.PlayerPointerDelta.y, this.PlayerPointerDelta.z);
        this.BuffDOTIconDelta.x = this.PlayerPointerDelta.x;
        GameObject speechBubbleObject = GameManager._Instance.CreateGameObject(GameManager._Instance.SpeechBubbleUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        speechBubbleObject.transform.parent = this.PlayerStuff.transform;
        this.SpeechBubble = speechBubbleObject.GetComponent<SpeechBubble>();
        GameObject specialAttackButtonBarObject = GameManager._Instance.CreateGameObject(GameManager._Instance.ButtonBarUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        specialAttackButtonBarObject.transform.parent = this.PlayerStuff.transform;
        this.SpecialAttackButtonBar = specialAttackButtonBarObject.GetComponent<ButtonBar>();
        this.SpecialAttackButtonBar.SetVisible(false);
        // SpecialAttackButtonUIs is created lazily inside the loop, so with no prefabs it keeps
        // its previous value. Indexing by j right after Add assumes the list was null or empty on
        // entry. Each button starts hidden and shows glyphs for this player's controller.
        for (int j = 0; j < GameManager._Instance._SpecialAttackButtonUIPrefabs.Length; j++)
        {
            if (this.SpecialAttackButtonUIs == null)
            {
                this.SpecialAttackButtonUIs = new List<Entity>();
            }
            GameObject specialAttackButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance._SpecialAttackButtonUIPrefabs[j], base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
            specialAttackButtonObject.transform.parent = this.PlayerStuff.transform;
            this.SpecialAttackButtonUIs.Add(specialAttackButtonObject.GetComponent<Entity>());
            this.SpecialAttackButtonUIs[j].SetVisible(false);
            this.SpecialAttackButtonUIs[j].SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        }
        GameObject cprSignObject = GameManager._Instance.CreateGameObject(GameManager._Instance.CPRSignUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        cprSignObject.transform.parent = this.PlayerStuff.transform;
        this.CPRSignUI = cprSignObject.GetComponent<Entity>();
        this.CPRSignUI.SetVisible(false);
        // As with the pointer delta, the CPR sign's y offset is divided by AnimRotationXCos; its x
        // and z are zero.
        this.CPRSignUIDelta = new Vector3(0f, this.CPRSignUIDeltaY / Constants.AnimRotationXCos, 0f);
        GameObject cprButtonBarObject = GameManager._Instance.CreateGameObject(GameManager._Instance.ButtonBarUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        cprButtonBarObject.transform.parent = this.PlayerStuff.transform;
        this.CPRButtonBar = cprButtonBarObject.GetComponent<ButtonBar>();
        this.CPRButtonBar.SetVisible(false);
        // The CPR and CPR-ready button loops follow the same lazy-list and index-by-counter
        // pattern as the special attack buttons.
        for (int k = 0; k < GameManager._Instance.CPRButtonUIPrefabs.Length; k++)
        {
            if (this.CPRButtonUIs == null)
            {
                this.CPRButtonUIs = new List<Entity>();
            }
            GameObject cprButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance.CPRButtonUIPrefabs[k], base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
            cprButtonObject.transform.parent = this.PlayerStuff.transform;
            this.CPRButtonUIs.Add(cprButtonObject.GetComponent<Entity>());
            this.CPRButtonUIs[k].SetVisible(false);
            this.CPRButtonUIs[k].SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        }
        this.CPRButtonIdx = 2;
        // The CPR buttons reuse the pointer's horizontal offset for each facing, with y and z set
        // to zero.
        this.CPRButtonUIDelta = new Vector3(this.PlayerPointerDelta.x, 0f, 0f);
        this.CPRButtonUIDeltaFacingLeft = new Vector3(this.PlayerPointerDeltaFacingLeft.x, 0f, 0f);
        for (int l = 0; l < GameManager._Instance.CPRReadyButtonUIPrefabs.Length; l++)
        {
            if (this.CPRReadyButtonUIs == null)
            {
                this.CPRReadyButtonUIs = new List<Entity>();
            }
            GameObject cprReadyButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance.CPRReadyButtonUIPrefabs[l], base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
            cprReadyButtonObject.transform.parent = this.PlayerStuff.transform;
            this.CPRReadyButtonUIs.Add(cprReadyButtonObject.GetComponent<Entity>());
            this.CPRReadyButtonUIs[l].SetVisible(false);
            this.CPRReadyButtonUIs[l].SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        }
        // CPRReadyButtonUIs exists only if the loop above ran, so at least one
        // CPRReadyButtonUIPrefabs entry is needed here. The pick is uniform over 0 to Count-1.
        this.CPRReadyButtonIdx = Random.Range(0, this.CPRReadyButtonUIs.Count);
        GameObject counterAttackButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance.CounterAttackButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        counterAttackButtonObject.transform.parent = this.PlayerStuff.transform;
        this.CounterAttackButtonUI = counterAttackButtonObject.GetComponent<Entity>();
        this.CounterAttackButtonUI.SetVisible(false);
        this.CounterAttackButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        // Each interaction prompt pairs a hidden ButtonBar with hidden button or sign entities.
        // Buttons get this player's controller ID for their glyphs; the not-pickable and
        // not-buyable signs do not.
        GameObject npcTalkButtonBarObject = GameManager._Instance.CreateGameObject(GameManager._Instance.ButtonBarUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        npcTalkButtonBarObject.transform.parent = this.PlayerStuff.transform;
        this.NPCTalkButtonBar = npcTalkButtonBarObject.GetComponent<ButtonBar>();
        this.NPCTalkButtonBar.SetVisible(false);
        GameObject npcTalkButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance.NPCTalkButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        npcTalkButtonObject.transform.parent = this.PlayerStuff.transform;
        this.NPCTalkButtonUI = npcTalkButtonObject.GetComponent<Entity>();
        this.NPCTalkButtonUI.SetVisible(false);
        this.NPCTalkButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject pickUpOrBuyButtonBarObject = GameManager._Instance.CreateGameObject(GameManager._Instance.ButtonBarUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        pickUpOrBuyButtonBarObject.transform.parent = this.PlayerStuff.transform;
        this.InventoryPickUpOrBuyButtonBar = pickUpOrBuyButtonBarObject.GetComponent<ButtonBar>();
        this.InventoryPickUpOrBuyButtonBar.SetVisible(false);
        GameObject pickUpButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryPickUpButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        pickUpButtonObject.transform.parent = this.PlayerStuff.transform;
        this.InventoryPickUpButtonUI = pickUpButtonObject.GetComponent<Entity>();
        this.InventoryPickUpButtonUI.SetVisible(false);
        this.InventoryPickUpButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject notPickableSignObject = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryNotPickableSignUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        notPickableSignObject.transform.parent = this.PlayerStuff.transform;
        this.InventoryNotPickableSignUI = notPickableSignObject.GetComponent<Entity>();
        this.InventoryNotPickableSignUI.SetVisible(false);
        GameObject pickUpBottomPanelObject = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryPickUpBottomPanelUIPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.nothing, base.MapData);
        pickUpBottomPanelObject.transform.parent = this.PlayerStuff.transform;
        this.InventoryPickUpBottomPanel = pickUpBottomPanelObject.GetComponent<ItemBottomPanel>();
        // The pick-up bottom panel receives the player's id, color and controller, then starts
        // hidden.
        this.InventoryPickUpBottomPanel.SetDefaults(this._PlayerId, this._PlayerColor, this._PlayerControllerId);
        this.InventoryPickUpBottomPanel.SetVisible(false);
        GameObject buyButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryBuyButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        buyButtonObject.transform.parent = this.PlayerStuff.transform;
        this.InventoryBuyButtonUI = buyButtonObject.GetComponent<Entity>();
        this.InventoryBuyButtonUI.SetVisible(false);
        this.InventoryBuyButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject notBuyableSignObject = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryNotBuyableSignUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        notBuyableSignObject.transform.parent = this.PlayerStuff.transform;
        this.InventoryNotBuyableSignUI = notBuyableSignObject.GetComponent<Entity>();
        this.InventoryNotBuyableSignUI.SetVisible(false);
        GameObject weaponPickUpButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance.WeaponPickUpButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        weaponPickUpButtonObject.transform.parent = this.PlayerStuff.transform;
        this.WeaponPickUpButtonUI = weaponPickUpButtonObject.GetComponent<Entity>();
        this.WeaponPickUpButtonUI.SetVisible(false);
        this.WeaponPickUpButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject executionButtonObject = GameManager._Instance.CreateGameObject(GameManager._Instance.ExecutionButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        executionButtonObject.transform.parent = this.PlayerStuff.transform;
        this.ExecutionButtonUI = executionButtonObject.GetComponent<Entity>();
        this.ExecutionButtonUI.SetVisible(false);
        this.ExecutionButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        // Only the four named player types get a default item index, each rolled against its own
        // level 1 table. For any other type, DefaultPlayerItemIdx keeps whatever it held.
        switch (this._PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                this.DefaultPlayerItemIdx = Random.Range(0, GameManager._Instance._Items_guitar_level_1.Length);
                break;
            case PlayerEntity.ePlayerStringID.wheelchaired:
                this.DefaultPlayerItemIdx = Random.Range(0, GameManager._Instance._Items_wheelchair_level_1.Length);
                break;
            case PlayerEntity.ePlayerStringID.redneck:
                this.DefaultPlayerItemIdx = Random.Range(0, GameManager._Instance._Items_belt_level_1.Length);
                break;
            case PlayerEntity.ePlayerStringID.one_legged:
                this.DefaultPlayerItemIdx = Random.Range(0, GameManager._Instance._Items_crutch_level_1.Length);
                break;
        }
        // A RandomDefaultPlayerItemIdx of 0 or more replaces the roll, wrapped into the same
        // table. For example, 7 with a table of 3 items gives 1.
        if (this.RandomDefaultPlayerItemIdx > -1)
        {
            switch (this._PlayerStringID)
            {
                case PlayerEntity.ePlayerStringID.punk_girl:
                    this.DefaultPlayerItemIdx = this.RandomDefaultPlayerItemIdx % GameManager._Instance._Items_guitar_level_1.Length;
                    break;
                case PlayerEntity.ePlayerStringID.wheelchaired:
                    this.DefaultPlayerItemIdx = this.RandomDefaultPlayerItemIdx % GameManager._Instance._Items_wheelchair_level_1.Length;
                    break;
                case PlayerEntity.ePlayerStringID.redneck:
                    this.DefaultPlayerItemIdx = this.RandomDefaultPlayerItemIdx % GameManager._Instance._Items_belt_level_1.Length;
                    break;
                case PlayerEntity.ePlayerStringID.one_legged:
                    this.DefaultPlayerItemIdx = this.RandomDefaultPlayerItemIdx % GameManager._Instance._Items_crutch_level_1.Length;
                    break;
            }
        }
        // defaultPlayerItemPrefab stays null for types outside the four cases. CreateGameObject would then
        // receive null.
        GameObject defaultPlayerItemPrefab = null;
        switch (this._PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                defaultPlayerItemPrefab = GameManager._Instance._Items_guitar_level_1[this.DefaultPlayerItemIdx].GameObject;
                break;
            case PlayerEntity.ePlayerStringID.wheelchaired:
                defaultPlayerItemPrefab = GameManager._Instance._Items_wheelchair_level_1[this.DefaultPlayerItemIdx].GameObject;
                break;
            case PlayerEntity.ePlayerStringID.redneck:
                defaultPlayerItemPrefab = GameManager._Instance._Items_belt_level_1[this.DefaultPlayerItemIdx].GameObject;
                break;
            case PlayerEntity.ePlayerStringID.one_legged:
                defaultPlayerItemPrefab = GameManager._Instance._Items_crutch_level_1[this.DefaultPlayerItemIdx].GameObject;
                break;
        }
        // The item is created under map data, initialized, registered in the map's item list and
        // then added to the inventory. The cloth and spells below follow the same sequence.
        GameObject defaultPlayerItemObject = GameManager._Instance.CreateGameObject(defaultPlayerItemPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);
        ItemEntity defaultPlayerItem = defaultPlayerItemObject.GetComponent<ItemEntity>();
        defaultPlayerItem.Initialize();
        base.MapData.GetItems().Add(defaultPlayerItem);
        this.AddInventoryItem(defaultPlayerItem);
        // The cloth index is rolled against the level 1 table and can be pinned by
        // RandomDefaultClothIdx, e.g. 5 with 4 cloths gives 1. For redneck and one_legged, the
        // switch below discards that value and uses index 0 of the level 2 or level 3 table.
        this.DefaultClothIdx = Random.Range(0, GameManager._Instance._Items_cloth_level_1.Length);
        if (this.RandomDefaultClothIdx > -1)
        {
            this.DefaultClothIdx = this.RandomDefaultClothIdx % GameManager._Instance._Items_cloth_level_1.Length;
        }
        GameManager.ClothTypeProperty[] clothTable = GameManager._Instance._Items_cloth_level_1;
        switch (this._PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                break;
            case PlayerEntity.ePlayerStringID.wheelchaired:
                break;
            case PlayerEntity.ePlayerStringID.redneck:
                this.DefaultClothIdx = 0;
                clothTable = GameManager._Instance._Items_cloth_level_2;
                break;
            case PlayerEntity.ePlayerStringID.one_legged:
                this.DefaultClothIdx = 0;
                clothTable = GameManager._Instance._Items_cloth_level_3;
                break;
            default:
                break;
        }
        GameObject defaultClothObject = GameManager._Instance.CreateGameObject(clothTable[this.DefaultClothIdx].GameObject, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);
        ItemEntity defaultCloth = defaultClothObject.GetComponent<ItemEntity>();
        defaultCloth.Initialize();
        base.MapData.GetItems().Add(defaultCloth);
        this.AddInventoryItem(defaultCloth);
        // Current HP starts full, at the modified max HP. It is computed only after both default
        // items are in the inventory.
        this._CurrentHP = this.GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, this._MaxHP);
        // _HeadSprites must hold an entry at HeadSpritesIdx. Its UISprite becomes the top panel's
        // head image, shown alongside the player's color.
        this.PlayerTopPanel.SetDefaults(this._PlayerId, this._HeadSprites[this.HeadSpritesIdx].UISprite, this._PlayerColor, this._PlayerControllerId);
        this.PlayerTopPanel.SetMaxHP(this.GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, this._MaxHP));
        this.PlayerTopPanel.SetXPLevel(this._XPLevel);
        this.PlayerTopPanel.SetBadgeNumber(this._BadgeMoney);
        this.PlayerTopPanel.SetEnergyCellNumber(this._EnergyCell);
        // Top panel visibility follows the global GameManager flag, whereas the status panel
        // followed this entity's own flag.
        this.PlayerTopPanel.SetTopPanelVisible(GameManager._Instance.PlayerTopPanelVisible);
        this.SetTraitsPanel();
        this.SetStatisticsPanel();
    }

    /// <summary>
    /// Gives the player two level 1 spells, or four when ability_spiritual_expert is unlocked or
    /// the shaman trait is held, with no index repeated within one call. The selected spell icons
    /// on all three panels are cleared first. DefaultSpellIndices is replaced on each call and is
    /// later used to count the spells as dropped.
    /// </summary>
    private void SetDefaultSpells()
    {
        this.PlayerTopPanel.ClearSelectedSpellIcons();
        this.PlayerSpellPanel.ClearSelectedSpellIcons();
        this.StatusPanel.ClearSelectedSpellIcons();
        GameManager.SpellTypeProperty[] level1Spells = GameManager._Instance._Items_spell_level_1;
        bool[] spellTaken = new bool[level1Spells.Length];
        for (int i = 0; i < spellTaken.Length; i++)
        {
            spellTaken[i] = false;
        }
        int numDefaultSpells = 2;
        if (this.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_spiritual_expert) || this.GetTrait(Entity.eTrait.shaman))
        {
            numDefaultSpells = 4;
        }
        this.DefaultSpellIndices = new List<int>();
        for (int j = 0; j < numDefaultSpells; j++)
        {
            // The first spell is fixed per player type (6, 1, 5 or 0). Later spells, and the first
            // spell for any other type, are rolled at random. The fixed index must exist in the
            // level 1 table.
            int spellIdx = Random.Range(0, level1Spells.Length);
            if (j == 0)
            {
                switch (this._PlayerStringID)
                {
                    case PlayerEntity.ePlayerStringID.punk_girl:
                        spellIdx = 6;
                        break;
                    case PlayerEntity.ePlayerStringID.wheelchaired:
                        spellIdx = 1;
                        break;
                    case PlayerEntity.ePlayerStringID.redneck:
                        spellIdx = 5;
                        break;
                    case PlayerEntity.ePlayerStringID.one_legged:
                        spellIdx = 0;
                        break;
                    default:
                        break;
                }
            }
            // A collision moves to the next index and wraps to 0 at the end. For example, with 8
            // spells and index 7 taken, a roll of 7 becomes 0 if 0 is free. The loop ends only
            // while a free slot remains, so numDefaultSpells must not exceed the table length.
            while (spellTaken[spellIdx])
            {
                spellIdx++;
                if (spellIdx >= spellTaken.Length)
                {
                    spellIdx = 0;
                }
            }
            spellTaken[spellIdx] = true;
            this.DefaultSpellIndices.Add(spellIdx);
            GameObject spellObject = GameManager._Instance.CreateGameObject(level1Spells[spellIdx].GameObject, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);
            ItemEntity spellItem = spellObject.GetComponent<ItemEntity>();
            spellItem.Initialize();
            base.MapData.GetItems().Add(spellItem);
            this.AddInventoryItem(spellItem);
        }
    }

    /// <summary>
    /// Rebuilds the five working statistics from their _Original values and refills current HP to
    /// the modified max, so HP lost before this call is restored. It then refreshes the max HP and
    /// statistics display.
    /// </summary>
    public void ReCalculatePrimaryStatistics()
    {
        this._MaxHP = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.hp, this._MaxHP_Original);
        this._UnarmedBaseDamage = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.unarmed_damage, this._UnarmedBaseDamage_Original);
        this._CriticalDamagePercent = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.critical, this._CriticalDamagePercent_Original);
        this._SpellRechargeSpeed = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.recharge, this._SpellRechargeSpeed_Original);
        this._Luck = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.luck, this._Luck_Original);
        this._CurrentHP = this.GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, this._MaxHP);
        this.RefreshMaxHPAndStatisticsPanel();
    }

    /// <summary>
    /// Finishes character setup after Initialize. The trait is settled first, so the statistic
    /// recomputation and the GetTrait(shaman) check inside SetDefaultSpells both see its outcome.
    /// </summary>
    public void CharacterSelectionUIAlmostDeactivated()
    {
        // The trait falls back to no_trait only when traits are disabled and
        // ability_trait_modification is not unlocked.
        if (!this.IsTraitsEnabled() && !this.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_trait_modification))
        {
            this.SetTraitDefault(Entity.eTrait.no_trait);
        }
        this.ReCalculatePrimaryStatistics();
        this.SetDefaultSpells();
        // Badges and energy cells are loaded from the progress stored for this _PlayerId.
        this.LoadBadgeAndCell(GameManager._Instance.GetPlayerProgress(this._PlayerId), true);
        // Counting the default item and cloth as dropped reuses the indices from Initialize and
        // must pick the same tables: level 1 cloth for punk_girl and wheelchaired, level 2 for
        // redneck and level 3 for one_legged. Other player types count neither.
        switch (this._PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                GameManager._Instance._Items_guitar_level_1[this.DefaultPlayerItemIdx].NumDroppedInThisRun++;
                break;
            case PlayerEntity.ePlayerStringID.wheelchaired:
                GameManager._Instance._Items_wheelchair_level_1[this.DefaultPlayerItemIdx].NumDroppedInThisRun++;
                break;
            case PlayerEntity.ePlayerStringID.redneck:
                GameManager._Instance._Items_belt_level_1[this.DefaultPlayerItemIdx].NumDroppedInThisRun++;
                break;
            case PlayerEntity.ePlayerStringID.one_legged:
                GameManager._Instance._Items_crutch_level_1[this.DefaultPlayerItemIdx].NumDroppedInThisRun++;
                break;
            default:
                break;
        }
        switch (this._PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                GameManager._Instance._Items_cloth_level_1[this.DefaultClothIdx].NumDroppedInThisRun++;
                break;
            case PlayerEntity.ePlayerStringID.wheelchaired:
                GameManager._Instance._Items_cloth_level_1[this.DefaultClothIdx].NumDroppedInThisRun++;
                break;
            case PlayerEntity.ePlayerStringID.redneck:
                GameManager._Instance._Items_cloth_level_2[this.DefaultClothIdx].NumDroppedInThisRun++;
                break;
            case PlayerEntity.ePlayerStringID.one_legged:
                GameManager._Instance._Items_cloth_level_3[this.DefaultClothIdx].NumDroppedInThisRun++;
                break;
            default:
                break;
        }
        // Each default spell index is counted once; SetDefaultSpells marks every index it picks as
        // taken, so the list holds no repeats.
        for (int i = 0; i < this.DefaultSpellIndices.Count; i++)
        {
            GameManager._Instance._Items_spell_level_1[this.DefaultSpellIndices[i]].NumDroppedInThisRun++;
        }
        // The active item is granted last, through the same create, initialize, register and add
        // sequence. DefaultActiveItemPrefab must be set.
        GameObject activeItemObject = GameManager._Instance.CreateGameObject(this.DefaultActiveItemPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);
        ItemEntity activeItem = activeItemObject.GetComponent<ItemEntity>();
        activeItem.Initialize();
        base.MapData.GetItems().Add(activeItem);
        this.AddInventoryItem(activeItem);
    }
}
