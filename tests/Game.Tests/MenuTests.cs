using UnityEngine;
using Xunit;

public class MenuTests
{
    // Splash screens to the menu, a page opened and closed, a harmless mistake, then exit.
    [Fact]
    public void BootToMenuOpenAPageAndExit()
    {
        TestSetup.FreshDataFolder();
        Host.Start();
        Host.Execute("wait 7");
        Assert.Contains("press_a_button_menu", Host.Screen());
        Assert.Equal("", Host.Execute("UI_Cancel"));
        Host.Execute("UI_Submit");
        Host.Execute("wait 1");
        string screen = Host.Screen();
        Assert.Contains("text \"Early-Access build (06-May-2019) - v.0.6.0506\"", screen);
        Assert.Contains("text \"Play\"", screen);
        Assert.Contains("selected: play_button", screen);
        Assert.Contains("plays music_menu", screen);

        Host.Execute("UI_Vertical-");
        Host.Execute("UI_Submit");
        Host.Execute("wait 1");
        Assert.Contains("multiplayer_menu", Host.Screen());
        Host.Execute("UI_Cancel");
        Host.Execute("wait 1");
        Assert.Contains("selected: play_button", Host.Screen());
        Assert.StartsWith("unknown action", Host.Execute("jump_around"));

        Host.Execute("UI_Cancel");
        Host.Execute("wait 1");
        Assert.Contains("text \"Quit the game?\"", Host.Screen());
        Host.Execute("UI_Submit");
        Assert.Equal("the game has quit\n", Host.Execute("wait 1"));
        Assert.True(Host.Ended);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
