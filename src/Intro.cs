using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class Intro : MonoBehaviour
{
    protected bool EventsEnabled;
    /// <summary>
    /// Every sound started by an animation event is recorded so that skipping the intro can stop
    /// them all.
    /// </summary>
    private List<string> _SoundEffextIDs;

    void Awake()
    {
        _SoundEffextIDs = new List<string>();
    }

    void Start()
    {
        EventsEnabled = true;
    }

    void Update()
    {
        // OnIntroEnd clears this, so further cancel presses cannot start the scene load again.
        if (EventsEnabled == false)
        {
            return;
        }

        if (IsCancelPressed())
        {
            OnIntroEnd();
        }
    }

    protected bool IsSubmitPressed()
    {
        for (int i = 0; i < ReInput.players.playerCount; ++i)
        {
            if (ReInput.players.GetPlayer(i).GetButtonDown(3))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A button-down on action 4 by any player in this frame counts.
    /// </summary>
    protected bool IsCancelPressed()
    {
        for (int i = 0; i < ReInput.players.playerCount; ++i)
        {
            if (ReInput.players.GetPlayer(i).GetButtonDown(4))
            {
                return true;
            }
        }
        return false;
    }

    public void OnSoundString(AnimationEvent animationEvent)
    {
        _SoundEffextIDs.Add(animationEvent.stringParameter);
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, animationEvent.stringParameter, false, false, false);
    }

    private void OnIntroEnd()
    {
        EventsEnabled = false;

        for (int i = 0; i < _SoundEffextIDs.Count; i++)
        {
            // An ID recorded twice is stopped once per recording.
            SoundManager._Instance.StopSfx(gameObject, _SoundEffextIDs[i], true);
        }
        // Loads the "mission" scene asynchronously behind the loading screen.
        LoadingScreen._Instance.Show(SceneManager.LoadSceneAsync("mission"));
    }
}
