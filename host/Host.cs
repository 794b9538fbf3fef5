// The host's loop and typed commands: `<action>[+<action>...] [player] [seconds]`, `wait <seconds>`, `screen`, `quit`.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game without a renderer. Start destroys whatever an earlier start left loaded, resets
/// the engine loop, prefs, input and quit flag, loads the first scene and runs one frame. Execute
/// then turns each typed line into a quit, a screen dump, a wait or held actions, and moves time on
/// through Run at 60 frames per second. Ended is the shared stop flag: quit sets it, and Run copies
/// Application.HasQuit into it after every frame and runs no frames once it is set. Screen reads
/// the loaded scenes back as indented text.
/// </summary>
public static class Host
{
    /// <summary>
    /// Once true, every later Run, and so every wait or action, runs no frames; Program's read loop
    /// also stops on it.
    /// </summary>
    public static bool Ended;

    public static void Start(string firstScene = "boot")
    {
        // A start in the same process (tests): the earlier world goes, so the managers' _Instance fields read null.
        foreach (Scene scene in SceneManager.GetAllLoadedScenes())
        {
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                // DestroyImmediate removes the old roots before the resets and the new load, not
                // at the end of a frame.
                UnityEngine.Object.DestroyImmediate(root);
            }
        }
        EngineLoop.Reset();
        PlayerPrefs.Reload();
        ReInput.Reset();
        // Cleared along with Ended: Run copies HasQuit into Ended after each frame, so a quit left
        // over from before would end the new run after one frame.
        Application.HasQuit = false;
        Ended = false;
        Animator.LoadAnimationData(Path.Combine(AppContext.BaseDirectory, "animations.json"));
        Scenes.Register();
        SceneManager.LoadScene(firstScene);
        // One frame runs before any command is read.
        Run(1);
    }

    public static void Run(int frames)
    {
        // Checked before each frame, so a quit during frame k leaves the rest of the count unrun.
        for (int i = 0; i < frames && !Ended; i++)
        {
            EngineLoop.RunFrame();
            Ended = Application.HasQuit;
        }
    }

    public static void Wait(float seconds) => Run(Frames(seconds));

    /// <summary>
    /// Rounded at 60 per second and never under one: 0.5 s gives 30 frames, 0.01 s rounds 0.6 up to
    /// 1, and 0 or a negative time gives 1.
    /// </summary>
    static int Frames(float seconds) => Math.Max(1, (int)Math.Round(seconds * 60f));

    public static string Execute(string line)
    {
        // A null separator list splits on any whitespace; with empty entries removed, extra spaces
        // are harmless and a blank line returns nothing.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        switch (words[0])
        {
            case "quit":
                Ended = true;
                return "";
            case "screen":
                return Screen();
            case "wait":
                // Parsed in the invariant culture, so the decimal mark is '.' whatever the
                // machine's locale; words after the number are ignored.
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    return "usage: wait <seconds>\n";
                }
                Wait(seconds);
                return Ended ? "the game has quit\n" : "";
        }
        // The player is typed from 1 and reaches Press as player - 1; held defaults to 0, which
        // Frames still turns into one frame.
        int player = 1;
        float held = 0f;
        if ((words.Length > 1 && !int.TryParse(words[1], out player)) ||
            (words.Length > 2 && !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out held)))
        {
            return "usage: <action>[+<action>...] [player] [seconds]\n";
        }
        // Actions joined by '+' are held together, as two keys of a keyboard; none is pressed if one is unknown.
        string[] actions = words[0].Split('+', StringSplitOptions.RemoveEmptyEntries);
        // A trailing '-' is dropped only to look the action up, and Press gets the word as typed.
        // A Press that returns false gives the same reply as an unknown name.
        if (actions.Length == 0 || Array.Exists(actions, a => ReInput.mapping.GetAction(a.TrimEnd('-')) == null) ||
            !Array.TrueForAll(actions, a => ReInput.Press(a, player - 1, held)))
        {
            return "unknown action or player: " + line.Trim() + "\n";
        }
        // Then one frame released, so that the next press is a new one (as a key let go between two presses).
        Run(Frames(held) + 1);
        return Ended ? "the game has quit\n" : "";
    }

    // What a renderer would show: active texts, the selected UI object, images and sprites with their positions,
    // animator states, the camera's colour LUT, the AudioSources that play, and the audio mixers' snapshots.
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        foreach (Scene scene in SceneManager.GetAllLoadedScenes())
        {
            sb.Append("scene ").Append(scene.name).Append('\n');
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                Describe(root.transform, 1, sb);
            }
        }
        // The audio mixers' snapshots (paused/unpaused, reverb blend) as the last transition set them.
        if (SoundManager._Instance != null)
        {
            foreach (AudioMixer mixer in new[] { SoundManager._Instance.MasterMixer, SoundManager._Instance.SfxMixer })
            {
                if (mixer != null && mixer.LastSnapshots != null)
                {
                    sb.Append("mixer ").Append(mixer.name).Append(" snapshot");
                    // Pairs print up to the shorter of the two arrays; a weight formats as 0.##,
                    // so 1 prints 1 and 0.333 prints 0.33.
                    for (int i = 0; i < mixer.LastSnapshots.Length && i < mixer.LastWeights.Length; i++)
                    {
                        sb.Append(' ').Append(mixer.LastSnapshots[i].name).Append(' ').Append(mixer.LastWeights[i].ToString("0.##", CultureInfo.InvariantCulture));
                    }
                    sb.Append('\n');
                }
            }
        }
        // A selection under an inactive parent is not printed.
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null &&
            EventSystem.current.currentSelectedGameObject.activeInHierarchy)
        {
            sb.Append("selected: ").Append(EventSystem.current.currentSelectedGameObject.name).Append('\n');
        }
        return sb.ToString();
    }

    static void Describe(Transform t, int depth, StringBuilder sb)
    {
        GameObject go = t.gameObject;
        // activeSelf is enough here: an inactive parent returns at this point before its children
        // are reached, so their own flags are never read.
        if (!go.activeSelf)
        {
            return;
        }
        StringBuilder line = new StringBuilder();
        foreach (Component c in go.GetComponents<Component>())
        {
            Behaviour b = c as Behaviour;
            if (b != null && !b.enabled)
            {
                continue;
            }
            // What the game hides by its colour's or its material's alpha is not drawn.
            if ((c is Image faded && faded.color.a <= 0f) ||
                (c is SpriteRenderer hidden && (hidden.color.a <= 0f || (hidden.sharedMaterial != null && hidden.sharedMaterial.color.a <= 0f))))
            {
                continue;
            }
            // The first matching branch wins, so a component adds at most one entry; an empty Text
            // adds none, and newlines are escaped to keep each object on one line.
            if (c is Text text && text.text.Length > 0)
            {
                line.Append(" text \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            }
            else if (c is Image image && image.sprite != null)
            {
                line.Append(" image ").Append(image.sprite.name);
                if (image.fillAmount < 1f)
                {
                    line.Append(" fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                }
            }
            else if (c is SpriteRenderer sprite && sprite.sprite != null)
            {
                line.Append(" sprite ").Append(sprite.sprite.name);
            }
            else if (c is Animator animator && animator.CurrentStateName.Length > 0)
            {
                line.Append(" state ").Append(animator.CurrentStateName);
            }
            else if (c is AmplifyColorEffect lut && lut.LutTexture != null)
            {
                line.Append(" lut ").Append(lut.LutTexture.name);
            }
            else if (c is AudioSource audio && audio.isPlaying)
            {
                line.Append(" plays ").Append(audio.clip != null ? audio.clip.name : "one-shot");
            }
        }
        int mark = sb.Length;
        sb.Append(' ', depth * 2).Append(go.name);
        if (line.Length > 0)
        {
            // The world position prints only for an object that shows something, for example (1.5,
            // 0, -2).
            Vector3 p = t.position;
            sb.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z)).Append(line);
        }
        sb.Append('\n');
        int before = sb.Length;
        for (int i = 0; i < t.childCount; i++)
        {
            Describe(t.GetChild(i), depth + 1, sb);
        }
        // When nothing shows here and the children wrote nothing, the output is cut back to mark.
        // An object that shows nothing but has a shown descendant keeps its bare name line as part
        // of the path.
        if (line.Length == 0 && sb.Length == before)
        {
            sb.Length = mark;
        }
    }
}
