using System.Text.RegularExpressions;
using Rewired;
using UnityEngine;
using Xunit;
using static TestSetup;

public class HudTests
{
    // The in-game menu button pauses the game on the pause menu (time stands, paused snapshot); resume lets it go on;
    // exit and yes lead back to the menu scene.
    [Fact]
    public void PauseResumeAndExitToTheMenu()
    {
        PlayerEntity player = Camp();
        Type("IngameMenu", "wait 0.5");
        string screen = Host.Screen();
        Assert.Contains("title (0, 300, 0) text \"Paused\"", screen);
        Assert.Contains("selected: resume_button", screen);
        Assert.Contains("mixer MasterMixer snapshot Paused 1", screen);
        Assert.Equal(0f, Time.timeScale);
        Vector3 at = player.transform.position;
        Type("HorizontalMove_R 1 1");
        Assert.Equal(at, player.transform.position);

        Type("UI_Submit", "wait 0.5");
        Assert.Contains("mixer MasterMixer snapshot Unpaused 1", Host.Screen());
        Assert.Equal(1f, Time.timeScale);
        Type("HorizontalMove_R 1 1");
        Assert.True(player.transform.position.x > at.x + 0.5f);

        Type("IngameMenu", "wait 0.5", "UI_Vertical-", "UI_Vertical-", "UI_Submit", "wait 0.5");
        Assert.Contains("title (0, 300, 0) text \"Exit to the main menu?\"", Host.Screen());
        Type("UI_Submit", "wait 3");
        Assert.StartsWith("scene menu", Host.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The HP bar falls with a hit, the badges rise with a coin picked up; a dropped food tells its heal, the held item
    // shows its icon; the status panel's cloth tab tells the cloth's extra statistic, on its spells tab a skill button
    // with an attack attacks not; the spell panel shows the skill buttons' keys; the default active item heals; a knock
    // shakes the camera.
    [Fact]
    public void TheHudShowsThePlayersState()
    {
        PlayerEntity player = Camp();
        player.CreateItemAndDrop(GameManager._Instance._Items_food_small_hp[0], 0f);
        Assert.Contains("hp_bar_strip (0, 0, 0) image hp_bar_strip", Host.Screen());
        Assert.Contains("badge_number (0, 0, 0) text \"0\"", Host.Screen());

        DamageableEntity.DoDamageParameters hit = new DamageableEntity.DoDamageParameters();
        hit.Clear();
        hit.damage1.Damage = 40f;
        hit.damageAnimType = DamageableEntity.eDamageAnimType.hit;
        player.DoDamage(hit, false);
        player.CreateItemAndDrop(GameManager._Instance._Items_autopick_money[0]);
        Type("wait 3");
        string screen = Host.Screen();
        Assert.Contains("text \"A small snack that heals 10 HP.\"", screen);
        Assert.Contains("item_2_icon (0, 0, 0) image active_item_punk_girl", screen);
        Match bar = Regex.Match(screen, @"hp_bar_strip \((-[\d.]+), 0, 0\)");
        Assert.True(bar.Success && Mathf.Abs(float.Parse(bar.Groups[1].Value) - (player._CurrentHP - 100f)) < 0.01f);
        Assert.Contains("hp_number (0, 0, 0) text \"" + Mathf.RoundToInt(player._CurrentHP) + "/100\"", screen);
        Assert.Contains("badge_number (0, 0, 0) text \"1\"", screen);

        Type("StatusPanel");
        Assert.Contains("title (0, 0, 0) text \"Inventory items\"", Host.Screen());
        Type("PrevPage");
        Assert.Contains("title (0, 0, 0) text \"Cloth\"", Host.Screen());
        Assert.Matches("row_0_id \\(0, 0, 0\\) text \"[^\"@]*\\d", Host.Screen());
        Type("NextPage", "NextPage", "NextPage", "NextPage", "NextPage", "SkillButton1+LightAttack");
        Assert.Contains("title (0, 0, 0) text \"Spells\"", Host.Screen());
        Assert.Equal("idle", State(player));
        Type("StatusPanel");
        Assert.DoesNotContain("Spells", Host.Screen());

        ReInput.Press("SkillPanel", 0, 1f);
        Host.Run(30);
        screen = Host.Screen();
        Assert.Matches(@"spell_left \([^)]*\) state on", screen);
        Assert.Contains("image glyph_key_1", screen);
        Type("UseItem", "wait 3");
        Assert.Equal(100f, player._CurrentHP, 1);
        hit.damageAnimType = DamageableEntity.eDamageAnimType.knock;
        player.DoDamage(hit, false);
        Host.Run(2);
        Assert.Equal("knocked", State(GameManager._Instance._CameraScript));

        // An execution's zoom asked for while the knocked animation still plays draws the camera in.
        Camera camera = GameManager._Instance._CameraScript.GetComponent<Camera>();
        float size = camera.orthographicSize;
        GameManager._Instance.DoCameraAnimation(player, CameraScript.eCameraAnimationPriority.execution, "execute_melee1h_e1", player.transform.position);
        Host.Run(10);
        Assert.True(camera.orthographicSize < size - 0.5f);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
