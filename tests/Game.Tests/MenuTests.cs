/*
 * Drives a fresh start from the splash screens into the main menu, opens the page one step below
 * Play and backs out of it, then quits through the confirm popup, checking the screen text after
 * each step.
 */
using UnityEngine;
using Xunit;
using static TestSetup;

public class MenuTests
{
    // Splash screens to the menu (its labels localized, a missing id marked), a page opened and closed, a harmless
    // mistake, then exit.
    [Fact]
    public void BootToMenuOpenAPageAndExit()
    {
        FreshDataFolder();
        Host.Start();
        Type("wait 7");
        Assert.Contains("press_a_button_menu", Host.Screen());
        // A cancel on the prompt screen is answered with an empty reply, so it is accepted without
        // any error text.
        Assert.Equal("", Host.Execute("UI_Cancel"));
        Type("UI_Submit", "wait 1");
        string screen = Host.Screen();
        Assert.Contains("text \"Early-Access build (06-May-2019) - v.0.6.0506\"", screen);
        Assert.Contains("text \"Play\"", screen);
        // An id with no localized text comes back as the id itself with a *** prefix.
        Assert.Equal("***no_such_id", LocalizationManager._Instance.GetLocalizedText("no_such_id"));
        Assert.Contains("selected: play_button", screen);
        Assert.Contains("plays music_menu", screen);

        Type("UI_Vertical-", "UI_Submit", "wait 1");
        Assert.Contains("multiplayer_menu", Host.Screen());
        Type("UI_Cancel", "wait 1");
        Assert.Contains("selected: play_button", Host.Screen());
        // An action name the host does not know is answered with text that starts with "unknown
        // action".
        Assert.StartsWith("unknown action", Host.Execute("jump_around"));

        Type("UI_Cancel", "wait 1");
        Assert.Contains("text \"Quit the game?\"", Host.Screen());
        Type("UI_Submit");
        // The quit shows in the reply to the next wait command and then in Host.Ended.
        Assert.Equal("the game has quit\n", Host.Execute("wait 1"));
        Assert.True(Host.Ended);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
