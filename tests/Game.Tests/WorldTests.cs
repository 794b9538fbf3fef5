using UnityEngine;
using Xunit;
using static TestSetup;

public class WorldTests
{
    // A blueprint picked up shows BluePrintAcquired and is written to the book; in the next run the chief opens the
    // book, where cells unlock it, and the unlock is saved when the book closes.
    [Fact]
    public void BlueprintFoundIsUnlockedWithTheChiefAndSaved()
    {
        Camp();
        NPCEntity chief = Room._NPCs.Find(n => n.name == "chief");
        WalkTo(-4f, 1f);
        chief.CreateItemAndDrop(GameManager._Instance.GetBluePrintPrefab(ItemEntity.eBluePrintCategory.abilities, ItemEntity.eBluePrintType.ability_steal_soul_1));
        Type("wait 2");
        ItemEntity blueprint = Room.GetItems().Find(i => i._ItemType == ItemEntity.eItemType.blueprint_item);
        WalkTo(blueprint.transform.position.x - Room.transform.position.x, blueprint.transform.position.z);
        Type("PickUpItem 1 0.3", "wait 0.5");
        Assert.Contains("item_title (0, 0, 0) text \"Blueprint acquired\"", Host.Screen());

        Camp(true);
        Player.AddEnergyCell(12);
        WalkTo(-4f, 2f);
        Type("NPCTalk 1 0.5", "wait 1.5");
        Assert.Contains("popup_header (0, 100, 0) text \"New ability blueprint\"", Host.Screen());
        Type("UI_X", "wait 1");
        for (int i = 0; i < 10; i++)
        {
            Type("UI_Submit");
        }
        Type("wait 1");
        Assert.Contains("popup_header (0, 100, 0) text \"Ability unlocked\"", Host.Screen());
        Type("UI_X", "wait 1", "UI_Cancel", "wait 2");

        Camp(true);
        Assert.Equal(GameManager.BluePrintProperty.eBluePrintPhase.unlocked,
            GameManager._Instance.GetPlayerProgress(Player._PlayerId).GetBluePrintPhase(ItemEntity.eBluePrintCategory.abilities, ItemEntity.eBluePrintType.ability_steal_soul_1));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A pet picked up comes out and follows its owner about the room.
    [Fact]
    public void PetFollowsItsOwner()
    {
        Camp();
        WalkTo(-4f, 1f);
        NPCEntity chief = Room._NPCs.Find(n => n.name == "chief");
        chief.CreateItemAndDrop(GameManager._Instance.GetPetPrefab(PetEntity.ePetType.cat));
        Type("wait 2");
        ItemEntity cat = Room.GetItems().Find(i => i._ItemType == ItemEntity.eItemType.pet_item);
        WalkTo(cat.transform.position.x - Room.transform.position.x, cat.transform.position.z);
        Type("PickUpItem 1 0.3", "wait 1");
        PetEntity pet = (PetEntity)UnityEngine.Object.FindObjectOfType(typeof(PetEntity));
        Assert.NotNull(pet);
        WalkTo(5f, -2f);
        Type("wait 2");
        Assert.InRange(pet.transform.position.x - Player.transform.position.x, -2f, 2f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // As a user in the camp and its shop: with no badges a stand's weapon is marked too dear and holding buy leaves it
    // there; broken pots and the chest drop badges (taken by walking by) and items to pick up; the chief says his line;
    // back in the shop the weapon is bought for its price; with the black market unlocked the trader there restocks the
    // stands for 100 badges.
    [Fact]
    public void BuyBreakPickUpAndTalkInTheCamp()
    {
        Camp();
        WalkTo(-8f, 2.6f);
        WalkTo(5f, 2.6f);
        Type("VerticalMove_Up 1 1", "wait 3");
        Assert.Equal("camp_main_shop", Player.gameObject.scene.name);
        ItemEntity weapon = Room.GetItems().Find(i => i.IsWeaponItem() && i.GetPrice() > 0);
        WalkTo(weapon.transform.position.x - Room.transform.position.x, weapon.transform.position.z - 0.1f);
        Type("BuyItem 1 0.5");
        Assert.Contains("cannot_buy_1_text (0, 0, 0) text \"Not enough\"", Host.Screen());
        Assert.Equal(0, Player._BadgeMoney);
        Assert.False(weapon.IsItemInUse());

        WalkTo(2f, -2f);
        WalkTo(0f, -2f);
        Type("VerticalMove_Down 1 1", "wait 3");
        Assert.Equal("camp_main", Player.gameObject.scene.name);
        // Seeded: the chest drops an item beside the badges.
        UnityEngine.Random.InitState(2);
        SmashableEntity chest = (SmashableEntity)Room.GetDamageableEntities().Find(e => e.name == "chest_camp");
        WalkTo(Player.transform.position.x, -2f);
        WalkTo(-5.2f, -2f);
        for (int i = 0; i < 8 && chest._CurrentHP > 0; i++)
        {
            Type("LightAttack", "wait 0.3");
        }
        foreach (float z in new[] { -2.4f, 2.4f })
        {
            WalkTo(-8f, z);
            for (int i = 0; i < 4; i++)
            {
                Type("LightAttack", "wait 0.3");
            }
        }
        Type("wait 2");
        Assert.True(chest._CurrentHP <= 0);
        Assert.True(Player._BadgeMoney > 0);
        ItemEntity drop = Room.GetItems().Find(i => i.IsInventoryItem() && !i.IsItemInUse() && i.GetPrice() == 0);
        WalkTo(drop.transform.position.x - Room.transform.position.x, drop.transform.position.z);
        Type("PickUpItem 1 0.3", "wait 1");
        Assert.True(drop.IsItemInUse());

        WalkTo(-4f, 2f);
        Type("NPCTalk 1 0.5", "wait 0.5");
        Assert.Contains("speech_text (-3, 100.72, 2) text \"The infected have taken everything beyond these walls.\"", Host.Screen());

        float badges = Player._BadgeMoney;
        WalkTo(5f, 2.6f);
        Type("VerticalMove_Up 1 1", "wait 3");
        weapon = Room.GetItems().Find(i => i.IsWeaponItem() && i.GetPrice() > 0 && i.GetPrice() <= badges);
        int price = weapon.GetPrice();
        WalkTo(weapon.transform.position.x - Room.transform.position.x, weapon.transform.position.z - 0.1f);
        Type("BuyItem 1 0.5", "wait 1");
        Assert.Equal(badges - price, Player._BadgeMoney);
        Assert.True(weapon.GetPrice() == 0 && weapon.IsItemInUse());

        GameManager._Instance.GetPlayerProgress(0).SetBluePrintPhase(ItemEntity.eBluePrintCategory.abilities, ItemEntity.eBluePrintType.ability_black_market,
            GameManager.BluePrintProperty.eBluePrintPhase.unlocked);
        Player.AddBadgeMoney(100);
        ItemEntity offer = Room.GetItems().Find(i => i.GetPrice() > 0);
        WalkTo(1f, 2f);
        Type("NPCTalk 1 0.5", "wait 1");
        Assert.Equal(badges - price, Player._BadgeMoney);
        Assert.True(offer == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A prisoner freed from the cage in the room outside (its enemies beaten) is saved at once; in the next run the
    // rescued person lives in the camp, whose place of them is repaired.
    [Fact]
    public void RescuedPrisonerIsSavedAndLivesInTheCamp()
    {
        Camp();
        ThroughRightDoor();
        ThroughRightDoor();
        Room.KillAllRemainingEnemies();
        Type("wait 3");
        NPCEntity prisoner = Room._NPCs.Find(n => n.StillPrisoner());
        CampObject.eType person = prisoner.GetComponent<CampObject>().Type;
        string name = prisoner.name;
        WalkTo(-8f, 2f);
        WalkTo(1.9f, 2f);
        for (int i = 0; i < 10 && prisoner.StillPrisoner(); i++)
        {
            Type("LightAttack", "wait 0.3");
        }
        Type("wait 0.5");
        Assert.Contains("text \"Thank you! See you back at the camp.\"", Host.Screen());
        Assert.True(GameManager._Instance.IsPersonSaved(person));

        Camp(true);
        string screen = Host.Screen();
        Assert.Contains("  " + name + " (", screen);
        Assert.Contains(person + "_structure (", screen);
        Assert.DoesNotContain(person + "_structure_damaged (", screen);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
