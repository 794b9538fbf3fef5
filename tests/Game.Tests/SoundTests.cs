using System;
using UnityEngine;
using Xunit;
using static TestSetup;

public class SoundTests
{
    // The one AudioSource of that object that plays.
    static AudioSource Playing(GameObject owner) => Array.Find(owner.GetComponents<AudioSource>(), a => a.isPlaying);

    // When the track ends, its AudioSource is destroyed and the next track starts on a new one.
    [Fact]
    public void ATrackThatEndsIsFollowedByAnother()
    {
        FreshDataFolder();
        Host.Start();
        Type("wait 7");
        AudioSource first = Playing(SoundManager._Instance.gameObject);
        Assert.Equal("music_menu", first.clip.name);
        Type("wait 31");
        Assert.True(first == null);
        AudioSource next = Playing(SoundManager._Instance.gameObject);
        Assert.Equal("music_menu", next.clip.name);
        Assert.Single(SoundManager._Instance.GetComponents<AudioSource>());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // In the mission a track plays on the camera; a new one (picked at random) follows when it ends, in the pause menu too.
    [Fact]
    public void TheMissionPlaysATrackAndAnotherWhenItEnds()
    {
        Camp();
        GameObject camera = GameManager._Instance._CameraScript.gameObject;
        AudioSource first = Playing(camera);
        Assert.StartsWith("music_", first.clip.name);
        Assert.Contains("main_camera", Host.Screen());
        Type("IngameMenu", "wait 31");
        Assert.False(first.isPlaying);
        Assert.StartsWith("music_", Playing(camera).clip.name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A light attack plays an unarmed attack sfx on the player; the finished AudioSource is removed.
    [Fact]
    public void AnAttackPlaysAnEffect()
    {
        Camp();
        GameObject player = GameManager._Instance.GetActiveMapData()._Players[0].gameObject;
        Type("LightAttack");
        AudioSource attack = Playing(player);
        Assert.StartsWith("unarmed_attack_", attack.clip.name);
        Assert.Contains("plays unarmed_attack_", Host.Screen());
        Type("wait 1");
        Assert.True(attack == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A rain room plays its ambient loop, shows its lightning and sounds its thunder.
    [Fact]
    public void ARainRoomHasLightningAndThunder()
    {
        FreshDataFolder();
        UnityEngine.Random.InitState(2);
        Camp(true);
        string screen = "";
        for (int i = 0; i < 70 && !screen.Contains("plays thunder_outdoor_0"); i++)
        {
            Type("wait 0.5");
            screen = Host.Screen();
        }
        Assert.Matches(@"sub_camera \([^)]*\) state lightning_\d lut outside_day_rain_lut", screen);
        Assert.Contains("plays ambient_outside_day_rain", screen);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
