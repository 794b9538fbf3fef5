using System.Collections.Generic;
using UnityEngine;

public partial class PlayerEntity : CharacterEntity
{
    public override void Initialize()
    {
        // Initialize runs once per entity. Every later call returns here, so the panels, pointers
        // and starting items below are not created a second time.
        if (this._Initialized)
        {
            return;
        }
        base.Initialize();
        this.SetPlayerName();
        this.PlayerStuff = new GameObject(base.gameObject.name + "_stuff");
        this.PlayerStuff.transform.parent = base.transform.parent;
        if (this.Shadow)
        {
            this.Shadow.gameObject.transform.parent = this.PlayerStuff.transform;
        }
        // The player id is shifted by one and clamped at zero. An id of -1 and an id of 0 both
        // reach GetPlayerColor as 0 and 1 respectively, and any id below -1 also maps to 0.
        this._PlayerColor = GameManager._Instance.GetPlayerColor(Mathf.Max(0, this._PlayerId + 1));
        GameObject gameObject = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerTopPanelUIPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.nothing, base.MapData);
        gameObject.transform.parent = this.PlayerStuff.transform;
        this.PlayerTopPanel = gameObject.GetComponent<PlayerPanel>();
        GameObject gameObject2 = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerStatusPanelUIPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.nothing, base.MapData);
        gameObject2.transform.parent = this.PlayerStuff.transform;
        this.StatusPanel = gameObject2.GetComponent<PlayerStatusPanel>();
        this.StatusPanel.SetDefaults(this._PlayerId, this._PlayerStringID, this._PlayerControllerId);
        this.StatusPanel.SetPanelVisible(this.StatusPanelVisible);
        this.StatusPanel.SetItem(PlayerStatusPanel.eStatusPanel.weapon, null, LocalizationManager._Instance.GetLocalizedText("status_unarmed"), Constants.Color_ItemRarity_Common, string.Empty);
        // The trait is drawn from every value of eTrait, in declaration order.
        System.Array values = System.Enum.GetValues(typeof(Entity.eTrait));
        this.Traits = new List<Entity.eTrait>();
        // Random.Range(int, int) excludes its upper bound. The random pick therefore covers
        // indices 1 to Length-1 and never lands on the first enum value.
        Entity.eTrait eTrait = (Entity.eTrait)values.GetValue(Random.Range(1, values.Length));
        // A preset RandomTraitIdx replaces the random pick. Its modulo can land on index 0, which
        // the random pick never reaches. For example, with 6 values a preset of 12 gives index 0.
        if (this.RandomTraitIdx > -1)
        {
            eTrait = (Entity.eTrait)values.GetValue(this.RandomTraitIdx % values.Length);
        }
        // Traits is rebuilt here with exactly one entry, so Traits[0] below is always this trait.
        // TraitOriginal keeps a copy of it.
        this.Traits.Add(eTrait);
        this.TraitOriginal = eTrait;
        this.PlayerTopPanel.SetTraitIcon(GameManager._Instance.GetTraitIcon(this.Traits[0]));
        // The five slots are fixed by position: hp, unarmed_damage, critical, recharge, luck. Code
        // that indexes PrimaryStatisticsModifiers by number relies on this order.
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
        // Each base stat is computed from its *_Original value, never from its current value. That
        // makes the calculation repeatable, and ReCalculatePrimaryStatistics repeats the same five
        // lines.
        this._MaxHP = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.hp, this._MaxHP_Original);
        this._UnarmedBaseDamage = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.unarmed_damage, this._UnarmedBaseDamage_Original);
        this._CriticalDamagePercent = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.critical, this._CriticalDamagePercent_Original);
        this._SpellRechargeSpeed = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.recharge, this._SpellRechargeSpeed_Original);
        this._Luck = this.GetBasePrimaryStatistic(Entity.ePrimaryStatistic.luck, this._Luck_Original);
        // The UI pieces from here on are tilted by AnimRotationX and placed under PlayerStuff, not
        // under the player. They follow the player only through code that moves them, and they are
        // not destroyed with the player's own transform.
        GameObject gameObject3 = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerSpellPanelUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject3.transform.parent = this.PlayerStuff.transform;
        this.PlayerSpellPanel = gameObject3.GetComponent<PlayerPanel>();
        this.PlayerSpellPanel.SetSpellPanelVisible(false);
        this.PlayerSpellPanel.SetSpellPanelDefault(this._PlayerControllerId);
        GameObject gameObject4 = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerPointerUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject4.transform.parent = this.PlayerStuff.transform;
        this.PlayerPointer = gameObject4.GetComponent<PlayerPointer>();
        this.PlayerPointer.SetColor(this._PlayerColor);
        // PlayerPointerUIMultiPrefabs is indexed directly by _PlayerId. It needs one entry per
        // possible id, and _PlayerId must not be negative here.
        GameObject gameObject5 = GameManager._Instance.CreateGameObject(GameManager._Instance.PlayerPointerUIMultiPrefabs[this._PlayerId], base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject5.transform.parent = this.PlayerStuff.transform;
        this.PlayerPointerMulti = gameObject5.GetComponent<PlayerPointer>();
        this.PlayerPointerMulti.SetColor(this._PlayerColor);
        // Dividing y by AnimRotationXCos makes up for the tilted view, so the on-screen height
        // matches the authored offset. For example, y = 1 with a cosine of 0.8 becomes 1.25. This
        // runs only once because of the guard at the top; running it again would stretch y again.
        this.PlayerPointerDelta = new Vector3(this.PlayerPointerDelta.x, this.PlayerPointerDelta.y / Constants.AnimRotationXCos, this.PlayerPointerDelta.z);
        // The left-facing offset mirrors only x. It reuses the y that was already corrected above.
        this.PlayerPointerDeltaFacingLeft = new Vector3(-this.PlayerPointerDelta.x, this.PlayerPointerDelta.y, this.PlayerPointerDelta.z);
        // The buff/DOT icons share the pointer's horizontal offset and keep their own y and z.
        this.BuffDOTIconDelta.x = this.PlayerPointerDelta.x;
        GameObject gameObject6 = GameManager._Instance.CreateGameObject(GameManager._Instance.SpeechBubbleUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject6.transform.parent = this.PlayerStuff.transform;
        this.SpeechBubble = gameObject6.GetComponent<SpeechBubble>();
        GameObject gameObject7 = GameManager._Instance.CreateGameObject(GameManager._Instance.ButtonBarUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject7.transform.parent = this.PlayerStuff.transform;
        this.SpecialAttackButtonBar = gameObject7.GetComponent<ButtonBar>();
        this.SpecialAttackButtonBar.SetVisible(false);
        // The list is created lazily inside the loop. If there are no special-attack prefabs,
        // SpecialAttackButtonUIs stays null.
        for (int j = 0; j < GameManager._Instance._SpecialAttackButtonUIPrefabs.Length; j++)
        {
            if (this.SpecialAttackButtonUIs == null)
            {
                this.SpecialAttackButtonUIs = new List<Entity>();
            }
            GameObject gameObject8 = GameManager._Instance.CreateGameObject(GameManager._Instance._SpecialAttackButtonUIPrefabs[j], base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
            gameObject8.transform.parent = this.PlayerStuff.transform;
            this.SpecialAttackButtonUIs.Add(gameObject8.GetComponent<Entity>());
            this.SpecialAttackButtonUIs[j].SetVisible(false);
            this.SpecialAttackButtonUIs[j].SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        }
        GameObject gameObject9 = GameManager._Instance.CreateGameObject(GameManager._Instance.CPRSignUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject9.transform.parent = this.PlayerStuff.transform;
        this.CPRSignUI = gameObject9.GetComponent<Entity>();
        this.CPRSignUI.SetVisible(false);
        // The CPR sign's height gets the same tilt correction as the pointer. For example, a
        // CPRSignUIDeltaY of 2 with a cosine of 0.8 becomes 2.5.
        this.CPRSignUIDelta = new Vector3(0f, this.CPRSignUIDeltaY / Constants.AnimRotationXCos, 0f);
        GameObject gameObject10 = GameManager._Instance.CreateGameObject(GameManager._Instance.ButtonBarUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject10.transform.parent = this.PlayerStuff.transform;
        this.CPRButtonBar = gameObject10.GetComponent<ButtonBar>();
        this.CPRButtonBar.SetVisible(false);
        for (int k = 0; k < GameManager._Instance.CPRButtonUIPrefabs.Length; k++)
        {
            if (this.CPRButtonUIs == null)
            {
                this.CPRButtonUIs = new List<Entity>();
            }
            GameObject gameObject11 = GameManager._Instance.CreateGameObject(GameManager._Instance.CPRButtonUIPrefabs[k], base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
            gameObject11.transform.parent = this.PlayerStuff.transform;
            this.CPRButtonUIs.Add(gameObject11.GetComponent<Entity>());
            this.CPRButtonUIs[k].SetVisible(false);
            this.CPRButtonUIs[k].SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        }
        this.CPRButtonIdx = 2;
        // The CPR button offsets take only the x of the pointer offsets that were corrected above.
        // The right-facing and left-facing versions differ only in sign.
        this.CPRButtonUIDelta = new Vector3(this.PlayerPointerDelta.x, 0f, 0f);
        this.CPRButtonUIDeltaFacingLeft = new Vector3(this.PlayerPointerDeltaFacingLeft.x, 0f, 0f);
        // CPRReadyButtonUIs is created only when at least one prefab exists. The Count read below
        // needs at least one prefab.
        for (int l = 0; l < GameManager._Instance.CPRReadyButtonUIPrefabs.Length; l++)
        {
            if (this.CPRReadyButtonUIs == null)
            {
                this.CPRReadyButtonUIs = new List<Entity>();
            }
            GameObject gameObject12 = GameManager._Instance.CreateGameObject(GameManager._Instance.CPRReadyButtonUIPrefabs[l], base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
            gameObject12.transform.parent = this.PlayerStuff.transform;
            this.CPRReadyButtonUIs.Add(gameObject12.GetComponent<Entity>());
            this.CPRReadyButtonUIs[l].SetVisible(false);
            this.CPRReadyButtonUIs[l].SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        }
        // The ready button is chosen at random from those created. Count is excluded as an upper
        // bound, so the index is always valid when the list is not empty.
        this.CPRReadyButtonIdx = Random.Range(0, this.CPRReadyButtonUIs.Count);
        GameObject gameObject13 = GameManager._Instance.CreateGameObject(GameManager._Instance.CounterAttackButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject13.transform.parent = this.PlayerStuff.transform;
        this.CounterAttackButtonUI = gameObject13.GetComponent<Entity>();
        this.CounterAttackButtonUI.SetVisible(false);
        this.CounterAttackButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject gameObject14 = GameManager._Instance.CreateGameObject(GameManager._Instance.ButtonBarUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject14.transform.parent = this.PlayerStuff.transform;
        this.NPCTalkButtonBar = gameObject14.GetComponent<ButtonBar>();
        this.NPCTalkButtonBar.SetVisible(false);
        GameObject gameObject15 = GameManager._Instance.CreateGameObject(GameManager._Instance.NPCTalkButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject15.transform.parent = this.PlayerStuff.transform;
        this.NPCTalkButtonUI = gameObject15.GetComponent<Entity>();
        this.NPCTalkButtonUI.SetVisible(false);
        this.NPCTalkButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject gameObject16 = GameManager._Instance.CreateGameObject(GameManager._Instance.ButtonBarUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject16.transform.parent = this.PlayerStuff.transform;
        this.InventoryPickUpOrBuyButtonBar = gameObject16.GetComponent<ButtonBar>();
        this.InventoryPickUpOrBuyButtonBar.SetVisible(false);
        GameObject gameObject17 = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryPickUpButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject17.transform.parent = this.PlayerStuff.transform;
        this.InventoryPickUpButtonUI = gameObject17.GetComponent<Entity>();
        this.InventoryPickUpButtonUI.SetVisible(false);
        this.InventoryPickUpButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject gameObject18 = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryNotPickableSignUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject18.transform.parent = this.PlayerStuff.transform;
        this.InventoryNotPickableSignUI = gameObject18.GetComponent<Entity>();
        this.InventoryNotPickableSignUI.SetVisible(false);
        GameObject gameObject19 = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryPickUpBottomPanelUIPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.nothing, base.MapData);
        gameObject19.transform.parent = this.PlayerStuff.transform;
        this.InventoryPickUpBottomPanel = gameObject19.GetComponent<ItemBottomPanel>();
        this.InventoryPickUpBottomPanel.SetDefaults(this._PlayerId, this._PlayerColor, this._PlayerControllerId);
        this.InventoryPickUpBottomPanel.SetVisible(false);
        GameObject gameObject20 = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryBuyButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject20.transform.parent = this.PlayerStuff.transform;
        this.InventoryBuyButtonUI = gameObject20.GetComponent<Entity>();
        this.InventoryBuyButtonUI.SetVisible(false);
        this.InventoryBuyButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject gameObject21 = GameManager._Instance.CreateGameObject(GameManager._Instance.InventoryNotBuyableSignUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject21.transform.parent = this.PlayerStuff.transform;
        this.InventoryNotBuyableSignUI = gameObject21.GetComponent<Entity>();
        this.InventoryNotBuyableSignUI.SetVisible(false);
        GameObject gameObject22 = GameManager._Instance.CreateGameObject(GameManager._Instance.WeaponPickUpButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject22.transform.parent = this.PlayerStuff.transform;
        this.WeaponPickUpButtonUI = gameObject22.GetComponent<Entity>();
        this.WeaponPickUpButtonUI.SetVisible(false);
        this.WeaponPickUpButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        GameObject gameObject23 = GameManager._Instance.CreateGameObject(GameManager._Instance.ExecutionButtonUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.nothing, base.MapData);
        gameObject23.transform.parent = this.PlayerStuff.transform;
        this.ExecutionButtonUI = gameObject23.GetComponent<Entity>();
        this.ExecutionButtonUI.SetVisible(false);
        this.ExecutionButtonUI.SetControllerGlyphPlayerControllerID(this._PlayerControllerId);
        // Only the four listed character types get a starting item index. Any other type leaves
        // DefaultPlayerItemIdx unchanged.
        switch (this._PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                // The upper bound is excluded, so the index is always within the array. An empty
                // array would give 0 and fail when the array is indexed below.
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
        // A preset index overrides the random one and is wrapped into range. For example, with 3
        // guitars a preset of 7 gives index 1.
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
        // uiprefab stays null for types outside the four cases. CreateGameObject would then
        // receive null.
        GameObject uiprefab = null;
        switch (this._PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                uiprefab = GameManager._Instance._Items_guitar_level_1[this.DefaultPlayerItemIdx].GameObject;
                break;
            case PlayerEntity.ePlayerStringID.wheelchaired:
                uiprefab = GameManager._Instance._Items_wheelchair_level_1[this.DefaultPlayerItemIdx].GameObject;
                break;
            case PlayerEntity.ePlayerStringID.redneck:
                uiprefab = GameManager._Instance._Items_belt_level_1[this.DefaultPlayerItemIdx].GameObject;
                break;
            case PlayerEntity.ePlayerStringID.one_legged:
                uiprefab = GameManager._Instance._Items_crutch_level_1[this.DefaultPlayerItemIdx].GameObject;
                break;
        }
        // Starting items are parented to the map data and registered in its item list before they
        // go into the inventory. The counters in CharacterSelectionUIAlmostDeactivated assume the
        // same index and array were used.
        GameObject gameObject24 = GameManager._Instance.CreateGameObject(uiprefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);
        ItemEntity component = gameObject24.GetComponent<ItemEntity>();
        component.Initialize();
        base.MapData.GetItems().Add(component);
        this.AddInventoryItem(component);
        // The cloth index is first chosen from level-1 cloth, including the preset override. Two
        // character types then replace both the index and the array.
        this.DefaultClothIdx = Random.Range(0, GameManager._Instance._Items_cloth_level_1.Length);
        if (this.RandomDefaultClothIdx > -1)
        {
            this.DefaultClothIdx = this.RandomDefaultClothIdx % GameManager._Instance._Items_cloth_level_1.Length;
        }
        GameManager.ClothTypeProperty[] array = GameManager._Instance._Items_cloth_level_1;
        switch (this._PlayerStringID)
        {
            case PlayerEntity.ePlayerStringID.punk_girl:
                break;
            case PlayerEntity.ePlayerStringID.wheelchaired:
                break;
            // redneck always starts with the first level-2 cloth, and one_legged with the first
            // level-3 cloth. Both ignore the random and preset index chosen above.
            case PlayerEntity.ePlayerStringID.redneck:
                this.DefaultClothIdx = 0;
                array = GameManager._Instance._Items_cloth_level_2;
                break;
            case PlayerEntity.ePlayerStringID.one_legged:
                this.DefaultClothIdx = 0;
                array = GameManager._Instance._Items_cloth_level_3;
                break;
            default:
                break;
        }
        GameObject gameObject25 = GameManager._Instance.CreateGameObject(array[this.DefaultClothIdx].GameObject, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);
        ItemEntity component2 = gameObject25.GetComponent<ItemEntity>();
        component2.Initialize();
        base.MapData.GetItems().Add(component2);
        this.AddInventoryItem(component2);
        // The starting HP is set to the full modified maximum, after the cloth has been added.
        // This lets any modifiers it carries count.
        this._CurrentHP = this.GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, this._MaxHP);
        // HeadSpritesIdx must be a valid index into _HeadSprites.
        this.PlayerTopPanel.SetDefaults(this._PlayerId, this._HeadSprites[this.HeadSpritesIdx].UISprite, this._PlayerColor, this._PlayerControllerId);
        this.PlayerTopPanel.SetMaxHP(this.GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, this._MaxHP));
        this.PlayerTopPanel.SetXPLevel(this._XPLevel);
        this.PlayerTopPanel.SetBadgeNumber(this._BadgeMoney);
        this.PlayerTopPanel.SetEnergyCellNumber(this._EnergyCell);
        this.PlayerTopPanel.SetTopPanelVisible(GameManager._Instance.PlayerTopPanelVisible);
        this.SetTraitsPanel();
        this.SetStatisticsPanel();
    }

    /// <summary>
    /// Clears the spell icons on all three panels, then gives out 2 distinct level-1 spells, or 4
    /// of them with the spiritual-expert ability or the shaman trait.
    /// </summary>
    private void SetDefaultSpells()
    {
        this.PlayerTopPanel.ClearSelectedSpellIcons();
        this.PlayerSpellPanel.ClearSelectedSpellIcons();
        this.StatusPanel.ClearSelectedSpellIcons();
        GameManager.SpellTypeProperty[] items_spell_level_ = GameManager._Instance._Items_spell_level_1;
        // These flags mark spells already chosen in this call, so no spell is given twice.
        bool[] array = new bool[items_spell_level_.Length];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = false;
        }
        int num = 2;
        if (this.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_spiritual_expert) || this.GetTrait(Entity.eTrait.shaman))
        {
            num = 4;
        }
        this.DefaultSpellIndices = new List<int>();
        for (int j = 0; j < num; j++)
        {
            int num2 = Random.Range(0, items_spell_level_.Length);
            // The first spell is fixed by character type, and only later picks are random. The
            // fixed index needs the spell array to be long enough, at least 7 entries for
            // punk_girl.
            if (j == 0)
            {
                switch (this._PlayerStringID)
                {
                    case PlayerEntity.ePlayerStringID.punk_girl:
                        num2 = 6;
                        break;
                    case PlayerEntity.ePlayerStringID.wheelchaired:
                        num2 = 1;
                        break;
                    case PlayerEntity.ePlayerStringID.redneck:
                        num2 = 5;
                        break;
                    case PlayerEntity.ePlayerStringID.one_legged:
                        num2 = 0;
                        break;
                    default:
                        break;
                }
            }
            // A spell that was already taken is replaced by the next free one, wrapping to 0 after
            // the end. For example, with 5 spells and 3 taken, a hit on 4 moves to 0. The loop
            // ends only if a free spell remains, so the array needs at least as many spells as
            // picks.
            while (array[num2])
            {
                num2++;
                if (num2 >= array.Length)
                {
                    num2 = 0;
                }
            }
            array[num2] = true;
            // DefaultSpellIndices records the final indices after probing. The drop counters use
            // them later.
            this.DefaultSpellIndices.Add(num2);
            GameObject gameObject = GameManager._Instance.CreateGameObject(items_spell_level_[num2].GameObject, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);
            ItemEntity component = gameObject.GetComponent<ItemEntity>();
            component.Initialize();
            base.MapData.GetItems().Add(component);
            this.AddInventoryItem(component);
        }
    }

    /// <summary>
    /// Rebuilds every base stat from its original value, for example after the trait changes. It
    /// also resets current HP to the full modified maximum, so any damage already taken is lost.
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
    /// Completes the character's setup once selection is nearly closed. The order matters: the
    /// trait is settled first, then the stats, then the spells.
    /// </summary>
    public void CharacterSelectionUIAlmostDeactivated()
    {
        // Without traits enabled or the trait-modification ability, the character ends up with no
        // trait, whatever was picked in Initialize.
        if (!this.IsTraitsEnabled() && !this.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_trait_modification))
        {
            this.SetTraitDefault(Entity.eTrait.no_trait);
        }
        // The recalculation comes after the trait reset so the stats reflect the final trait.
        this.ReCalculatePrimaryStatistics();
        // The spells are given after the trait is settled, because the shaman trait raises the
        // number of spells.
        this.SetDefaultSpells();
        this.LoadBadgeAndCell(GameManager._Instance.GetPlayerProgress(this._PlayerId), true);
        // Each starting item counts as dropped in this run. The index and array must match the
        // ones chosen in Initialize.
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
        // This mirrors the cloth choice in Initialize: level 1 for punk_girl and wheelchaired,
        // level 2 for redneck, and level 3 for one_legged.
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
        // Each default spell counts once, and the indices are distinct because of the probing in
        // SetDefaultSpells.
        for (int i = 0; i < this.DefaultSpellIndices.Count; i++)
        {
            GameManager._Instance._Items_spell_level_1[this.DefaultSpellIndices[i]].NumDroppedInThisRun++;
        }
        // The default active item is created here and not in Initialize, and it is not counted as
        // dropped.
        GameObject gameObject = GameManager._Instance.CreateGameObject(this.DefaultActiveItemPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);
        ItemEntity component = gameObject.GetComponent<ItemEntity>();
        component.Initialize();
        base.MapData.GetItems().Add(component);
        this.AddInventoryItem(component);
    }
}
