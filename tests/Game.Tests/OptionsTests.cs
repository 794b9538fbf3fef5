/*
 * Tests the options menu through the host. OpenOptionsPage walks from the splash screens to the
 * options list and opens one of its pages. The first test changes three settings, reads them from
 * the PlayerPrefs JSON file and checks that a second Host.Start applies them. The second test
 * opens and closes the control mapper.
 */
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;
using static TestSetup;

public class OptionsTests
{
    /// <summary>
    /// downs counts the steps below the first entry of the options list: 0 opens the first page,
    /// and 1 opens the controls page.
    /// </summary>
    static void OpenOptionsPage(int downs)
    {
        // Submit passes the prompt screen, and two steps down from Play reach the entry that leads
        // to the options list.
        Type("wait 7", "UI_Submit", "wait 1", "UI_Vertical-", "UI_Vertical-", "UI_Submit", "wait 1");
        for (int i = 0; i < downs; i++)
        {
            Type("UI_Vertical-");
        }
        Type("UI_Submit", "wait 1");
    }

    // A changed camera shake, display mode and main volume are shown, stored in PlayerPrefs and read back at the next start.
    [Fact]
    public void ChangedOptionsLastToTheNextStart()
    {
        FreshDataFolder();
        Host.Start();
        OpenOptionsPage(0);
        // One step down on the first page, Submit and one Horizontal change the camera shake
        // setting, which is stored as 0; two cancels go back to the options list.
        Type("UI_Vertical-", "UI_Submit", "UI_Horizontal", "UI_Cancel", "UI_Cancel", "wait 1");
        // Two Horizontal steps on the display page move the display mode on to the 1600x900
        // window, which is stored as display_mode 2.
        Type("UI_Vertical-", "UI_Vertical-", "UI_Submit", "wait 1", "UI_Submit", "UI_Horizontal", "UI_Horizontal");
        Assert.Contains("text \"Window 1600x900\"", Host.Screen());
        Type("UI_Cancel", "UI_Cancel", "wait 1", "UI_Vertical-", "UI_Vertical-", "UI_Vertical-", "UI_Submit", "wait 1");
        // Two Horizontal- steps bring the main volume to 80%, which is stored as 0.8.
        Type("UI_Vertical-", "UI_Submit", "UI_Horizontal-", "UI_Horizontal-");
        Assert.Contains("main_volume_setting_text (300, 90, 0) text \"80%\"", Host.Screen());
        JsonElement prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"))).RootElement;
        Assert.Equal(0, prefs.GetProperty("Ints").GetProperty("camera_shake").GetInt32());
        Assert.Equal(2, prefs.GetProperty("Ints").GetProperty("display_mode").GetInt32());
        Assert.Equal(0.8f, prefs.GetProperty("Floats").GetProperty("main_volume").GetSingle(), 4);

        // A different full-screen resolution is set before the restart, so the checks below show
        // that the stored display mode was applied again.
        Screen.SetResolution(1920, 1080, true);
        Host.Start();
        Type("wait 7");
        Assert.Equal(1600, Screen.width);
        Assert.False(Screen.fullScreen);
        Assert.False(GlobalManager._Instance.GetCameraShake(false));
        SoundManager._Instance.MasterMixer.GetFloat("main_volume", out float dB);
        // At 80% the formula takes 81, giving 40·log10(81) − 80 ≈ 76.34 − 80 ≈ −3.66 dB on the
        // mixer.
        Assert.Equal(40f * Mathf.Log10(81f) - 80f, dB, 3);
        OpenOptionsPage(0);
        Assert.Contains("camera_shake_setting_text (300, 90, 0) text \"Off\"", Host.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The controls page opens Rewired's control mapper; UI_Cancel closes it and goes back to the options page.
    [Fact]
    public void ControlsPageOpensAndClosesTheControlMapper()
    {
        FreshDataFolder();
        Host.Start();
        OpenOptionsPage(1);
        // The mapper is looked up in the scene after the controls page opens it.
        Rewired.UI.ControlMapper.ControlMapper mapper = Object.FindObjectOfType(typeof(Rewired.UI.ControlMapper.ControlMapper)) as Rewired.UI.ControlMapper.ControlMapper;
        Assert.True(mapper.isOpen);
        Assert.Contains("Control mapper", Host.Screen());
        Type("UI_Cancel", "wait 1");
        Assert.False(mapper.isOpen);
        Assert.DoesNotContain("Control mapper", Host.Screen());
        Assert.Contains("selected: gameplay_button", Host.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
