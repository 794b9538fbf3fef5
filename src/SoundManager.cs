/*
 * Keeps background music going, plays music, ambient and effect sounds through their mixer groups,
 * and sets mixer volumes and snapshots. Play calls find a SoundProto by ID, add a fresh
 * AudioSource to the owner object, wrap it in a SoundData and store it in one of three lists.
 * Update ticks these lists at a fixed rate and destroys the sources of finished entries. Stop and
 * IsPlaying calls find entries by ID plus owner object. PlaySfxAtPosition skips the lists and uses
 * a temporary object that is destroyed after the clip's length.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; any later instance destroys its own object in Awake.
	/// </summary>
	public static SoundManager _Instance = null;

	const float MusicFadeSec = 3.0f;
	const float AmbientFadeSec = 3.0f;
	const float SfxFadeSec = 1.5f;

	/// <summary>
	/// Random volume factor range; in PlaySfx, 0.7 to 1.0 becomes 70 to 100 percent.
	/// </summary>
	const float LowVolumeRange = 0.7f;
	const float HighVolumeRange = 1.0f;

	const float LowPitchRange = 0.9f;
	const float HighPitchRange = 1.1f;

	public AudioMixer MasterMixer;
	public AudioMixer SfxMixer;

	public AudioMixerGroup MusicMixerGroup;
	public AudioMixerGroup AmbientMixerGroup;
	public AudioMixerGroup CharacterSfxMixerGroup;
	public AudioMixerGroup PlayerVoiceSfxMixerGroup;
	public AudioMixerGroup EnemyVoiceSfxMixerGroup;
	public AudioMixerGroup OtherSfxMixerGroup;

	public SoundProto[] MusicSoundProtos;
	public SoundProto[] AmbientSoundProtos;
	public SoundProto[] CharacterSfxSoundProtos;
	public SoundProto[] OtherSfxSoundProtos;

	public AudioMixerSnapshot PausedSnapshot;
	public AudioMixerSnapshot UnpausedSnapshot;

	/// <summary>
	/// Blended by BlendSfxMixerSnapshots and paired by index with the two entries of
	/// SfxMixerSnapshotWeights.
	/// </summary>
	public AudioMixerSnapshot[] SfxMixerSnapshots;

	/// <summary>
	/// Live sounds of each kind; an entry stays until its Tick leaves it finished, then
	/// UpdateSoundTick destroys its source and removes it.
	/// </summary>
	List<SoundData> Musics = null;
	List<SoundData> Ambients = null;
	List<SoundData> Sfxs = null;

	/// <summary>
	/// Zero means no tick has run yet, which forces the first tick at once.
	/// </summary>
	float LastSoundTickTime = 0.0f;

	/// <summary>
	/// The track Update replaces whenever it is null or finished, so music keeps cycling.
	/// </summary>
	SoundData ActualMusicSoundData = null;

	/// <summary>
	/// While true, OnPaused does nothing; only DoUnpausedSnapshot(true) clears it.
	/// </summary>
	bool ForcePausedSnapshot = false;
	bool WarningEnabled = true;

	float[] SfxMixerSnapshotWeights = new float[2];

	float SoundTickFrequencyInSec = 1.0f / Constants.SoundTickFPS;

	//
	// Awake
	//
	void Awake ()
	{
		// The return keeps a duplicate from building its lists before its object is destroyed.
		if (_Instance == null) {
			_Instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (_Instance != this) {
			Destroy (gameObject);
			return;
		}

		Musics = new List<SoundData> ();
		Ambients = new List<SoundData> ();
		Sfxs = new List<SoundData> ();
	}

	void Start ()
	{
		GlobalManager._Instance.LoadAudioOptionValuesFromPlayerPrefs ();
	}

	//
	// Update
	//
	void Update ()
	{
		// In a game, the boss UI forces the first music proto and otherwise any proto is picked at
		// random; the menu uses the last one. An unknown ID makes PlayMusic return null, so the
		// choice is retried next frame.
		if (ActualMusicSoundData == null || ActualMusicSoundData.IsFinished ()) {
			if (GameManager._Instance != null) {
                if (GameManager._Instance.GetActiveMapData()
                    && GameManager._Instance.GetActiveMapData().BossUIInProgress)
                {
                    ActualMusicSoundData = PlayMusic(GameManager._Instance._CameraScript.gameObject, MusicSoundProtos[0].SoundID, false);
                }
                else {
					ActualMusicSoundData = PlayMusic (GameManager._Instance._CameraScript.gameObject, MusicSoundProtos [Random.Range (0, MusicSoundProtos.Length)].SoundID, false);
				}
			} else if (MenuManager._Instance != null) {
				ActualMusicSoundData = PlayMusic (gameObject, MusicSoundProtos [MusicSoundProtos.Length - 1].SoundID, false);
			}
		}

		UpdateSoundTickIfTimeIsUp ();
	}

	void UpdateSoundTickIfTimeIsUp ()
	{
		// Time.time is scaled game time, so ticks stop while timeScale is 0; a tick runs once more
		// than SoundTickFrequencyInSec has passed since the last one.
		float resentTime = Time.time;

		if (LastSoundTickTime == 0.0f) {
			UpdateSoundTick (resentTime);
		} else if ((resentTime - LastSoundTickTime) > (SoundTickFrequencyInSec)) {
			UpdateSoundTick (resentTime);
		}
	}

	void UpdateSoundTick (float soundTickTime)
	{
		LastSoundTickTime = soundTickTime;

		// Walking backward lets RemoveAt drop an entry without skipping the next one; the same
		// pattern repeats for ambients and effects.
		for (int i = Musics.Count - 1; i >= 0; --i) {
			SoundData musicData = Musics [i];
			musicData.Tick ();

			if (musicData.IsFinished ()) {
				musicData.DestroyAudioSource ();
				musicData = null;
				Musics.RemoveAt (i);
			}
		}

		for (int i = Ambients.Count - 1; i >= 0; --i) {
			SoundData ambientData = Ambients [i];
			ambientData.Tick ();

			if (ambientData.IsFinished ()) {
				ambientData.DestroyAudioSource ();
				ambientData = null;
				Ambients.RemoveAt (i);
			}
		}

		for (int i = Sfxs.Count - 1; i >= 0; --i) {
			SoundData sfxData = Sfxs [i];
			sfxData.Tick ();

			if (sfxData.IsFinished ()) {
				sfxData.DestroyAudioSource ();
				sfxData = null;
				Sfxs.RemoveAt (i);
			}
		}
	}

	//
	// Global Control
	//
	public void OnPaused (bool paused)
	{
		// Pause state only switches the snapshot, with a 0.2 second transition, unless a forced
		// pause holds it.
		if (ForcePausedSnapshot)
			return;
		
		if (paused) {
			PausedSnapshot.TransitionTo (0.2f);
		} else {
			UnpausedSnapshot.TransitionTo (0.2f);
		}
	}

	public void DoPausedSnapshot (bool useForce)
	{
        // A forced pause locks out OnPaused; an unforced call switches the snapshot but leaves the
        // lock as it is.
        if (useForce)
        {
            ForcePausedSnapshot = true;
        }

        PausedSnapshot.TransitionTo (0.2f);
	}

	public void DoUnpausedSnapshot (bool useForce)
	{
        // Without force the lock stays, so a later OnPaused still does nothing.
        if (useForce)
        {
            ForcePausedSnapshot = false;
        }

		UnpausedSnapshot.TransitionTo (0.2f);
	}

	float ReCalculateLevel (float level)
	{
		// Maps a 0 to 1 slider value to decibels on a log curve: 0 gives log10(1)=0, so -80 dB;
		// 0.5 gives log10(51)*40-80, about -11.7 dB; 1 gives about +0.17 dB, which is clamped to
		// 0.
		level = level * 100.0f;
		level = Mathf.Log10 (level + 1.0f);
		level = level * 40.0f - 80.0f;
		level = Mathf.Clamp (level, -80.0f, 0.0f);

		return level;
	}

	public void SetMasterMixerVolume (string id, float level)
	{
		level = ReCalculateLevel (level);
		Debug.Log ("SetVolume " + id + ": " + level + " dB");
		// id must name a parameter exposed on the mixer.
		MasterMixer.SetFloat (id, level);
	}

	public void SetSfxMixerVolume (string id, float level)
	{
		level = ReCalculateLevel (level);
		Debug.Log ("SetVolume " + id + ": " + level + " dB");
		SfxMixer.SetFloat (id, level);
	}

	public void ClearVolume ()
	{
		// Clearing hands these parameters back to the mixer's snapshot values.
		MasterMixer.ClearFloat ("mainVol");
		MasterMixer.ClearFloat ("sfxVol");
		MasterMixer.ClearFloat ("musicVol");
	}

	public enum eSfxMixerSnapshots
	{
		snapshot_default = 0,
		reverb_indoor = 1,
		reverb_dungeon_1 = 2,
		reverb_dungeon_2 = 3
	}

	public void BlendSfxMixerSnapshots (int sfxMixerSnapshotWeightVariation)
	{
		// Case 0 plays only the first snapshot; cases 1 to 3 shift weight to the second, at 0.75,
		// 0.9 and 0.95, over one second. Any other value changes nothing.
		switch (sfxMixerSnapshotWeightVariation) {
		case 0:
			SfxMixerSnapshotWeights [0] = 1.0f;
			SfxMixerSnapshotWeights [1] = 0.0f;
			SfxMixer.TransitionToSnapshots (SfxMixerSnapshots, SfxMixerSnapshotWeights, 1.0f);
			break;
		case 1:
			SfxMixerSnapshotWeights [0] = 0.25f;
			SfxMixerSnapshotWeights [1] = 0.75f;
			SfxMixer.TransitionToSnapshots (SfxMixerSnapshots, SfxMixerSnapshotWeights, 1.0f);
			break;
		case 2:
			SfxMixerSnapshotWeights [0] = 0.1f;
			SfxMixerSnapshotWeights [1] = 0.9f;
			SfxMixer.TransitionToSnapshots (SfxMixerSnapshots, SfxMixerSnapshotWeights, 1.0f);
			break;
		case 3:
			SfxMixerSnapshotWeights [0] = 0.05f;
			SfxMixerSnapshotWeights [1] = 0.95f;
			SfxMixer.TransitionToSnapshots (SfxMixerSnapshots, SfxMixerSnapshotWeights, 1.0f);
			break;
		}
	}

	/// <summary>
	/// Character, player voice and enemy voice all draw from CharacterSfxSoundProtos and differ
	/// only in mixer group; other and any unlisted value use OtherSfxSoundProtos.
	/// </summary>
	public enum eSfxCategory
	{
		other = 0,
		character = 1000,
		player_voice = 2000,
		enemy_voice = 3000
	}

	//
	// Music
	//
	public SoundData PlayMusic (GameObject audioOwnerGameObject, string id, bool fade)
	{
		// The first proto with a matching ID wins when IDs repeat.
		int soundIdx = -1;
		for (int i = 0; i < MusicSoundProtos.Length; ++i) {
			if (MusicSoundProtos [i].SoundID == id) {
				soundIdx = i;
				break;
			}
		}

		if (soundIdx < 0) {
			if (WarningEnabled) {
				Debug.LogWarning ("Music ID: " + id + " not found!");
			}
			return null;
		}

		// Each call adds a new AudioSource, even for a track already playing on this owner, and it
		// stays until the entry finishes. A spatial blend of 0 makes music 2D.
		AudioSource audioSource = audioOwnerGameObject.AddComponent <AudioSource> ();
		audioSource.playOnAwake = false;
		audioSource.outputAudioMixerGroup = MusicMixerGroup;
		audioSource.priority = 30;
		audioSource.spatialBlend = 0.0f;

		SoundData newSD = new SoundData ();
		newSD.Proto = MusicSoundProtos [soundIdx];
		newSD.SetAudioSource (audioSource);
		// A fade starts silent and ramps in over MusicFadeSec.
		if (!fade) {
			newSD.SetVolumeInPercent (100);
		} else {
			newSD.SetVolumeInPercent (0.0f);
			newSD.StartFadeIn (MusicFadeSec);
		}
		newSD.Play ();

		Musics.Add (newSD);

		return newSD;
	}

	public void StopAllMusic (bool fade)
    {
        // Each pass stops the first live, non-fading entry with that entry's ID and owner, which
        // is not always the entry itself when pairs repeat.
        foreach (SoundData sdData in Musics)
        {
            StopMusic(sdData.GetAudioOwnerGameObject(), sdData.Proto.SoundID, fade);
        }
    }

    public void StopMusic (GameObject audioOwnerGameObject, string id, bool fade)
	{
		SoundData targetSD = null;

		foreach (SoundData sdData in Musics) {
            if (sdData.Proto.SoundID == id
                && sdData.GetAudioOwnerGameObject() == audioOwnerGameObject)
            {
				// Finished and fading entries are passed over, so a repeat call leaves an existing
				// fade alone and targets the next matching entry.
				if (sdData.IsFinished ())
					continue;

				if (sdData.IsFadingOut ())
					continue;
				
				targetSD = sdData;
				break;
			}
		}

		if (targetSD == null)
			return;

		if (!fade) {
			targetSD.Stop ();
		} else {
			targetSD.StartFadeOut (MusicFadeSec);
		}
	}

    public bool IsMusicPlaying(GameObject audioOwnerGameObject, string id)
    {
        // Only the first entry with this ID and owner is examined, whether finished or not.
        SoundData targetSD = null;

        foreach (SoundData sdData in Musics)
        {
            if (sdData.Proto.SoundID == id
                && sdData.GetAudioOwnerGameObject() == audioOwnerGameObject)
            {
                targetSD = sdData;
                break;
            }
        }

        if (targetSD == null)
            return (false);

        if (!targetSD.IsFinished())
            return (true);

        return (false);
    }

    //
    // Ambient
    //
    public SoundData PlayAmbient (GameObject audioOwnerGameObject, string id, bool fade = false)
	{
		// Same flow as PlayMusic, but with the ambient protos and group and priority 40; play
		// defaults to no fade, while StopAmbient defaults to fading.
		int soundIdx = -1;
		for (int i = 0; i < AmbientSoundProtos.Length; ++i) {
			if (AmbientSoundProtos [i].SoundID == id) {
				soundIdx = i;
				break;
			}
		}

		if (soundIdx < 0) {
			if (WarningEnabled) {
				Debug.LogWarning ("Ambient ID: " + id + " not found!");
			}
			return null;
		}

		AudioSource audioSource = audioOwnerGameObject.AddComponent <AudioSource> ();
		audioSource.playOnAwake = false;
		audioSource.outputAudioMixerGroup = AmbientMixerGroup;
		audioSource.priority = 40;
		audioSource.spatialBlend = 0.0f;

		SoundData newSD = new SoundData ();
		newSD.Proto = AmbientSoundProtos [soundIdx];
		newSD.SetAudioSource (audioSource);
		if (!fade) {
			newSD.SetVolumeInPercent (100);
		} else {
			newSD.SetVolumeInPercent (0.0f);
			newSD.StartFadeIn (AmbientFadeSec);
		}
		newSD.Play ();

		Ambients.Add (newSD);

		return newSD;
	}

	public void StopAmbient (GameObject audioOwnerGameObject, string id, bool fade = true)
	{
		SoundData targetSD = null;

		foreach (SoundData sdData in Ambients) {
            if (sdData.Proto.SoundID == id
                && sdData.GetAudioOwnerGameObject() == audioOwnerGameObject)
            {
				if (sdData.IsFinished ())
					continue;

				if (sdData.IsFadingOut ())
					continue;
				
				targetSD = sdData;
				break;
			}
		}

		if (targetSD == null)
			return;

		if (!fade) {
			targetSD.Stop ();
		} else {
			targetSD.StartFadeOut (AmbientFadeSec);
		}
	}

    public bool IsAmbientPlaying(GameObject audioOwnerGameObject, string id)
    {
        SoundData targetSD = null;

        foreach (SoundData sdData in Ambients)
        {
            if (sdData.Proto.SoundID == id
                && sdData.GetAudioOwnerGameObject() == audioOwnerGameObject)
            {
                targetSD = sdData;
                break;
            }
        }

        if (targetSD == null)
            return (false);

        if (!targetSD.IsFinished())
            return (true);

        return (false);
    }

    //
    // Sfx
    //
    public SoundData PlaySfx(GameObject audioOwnerGameObject, eSfxCategory sfxCategory, string id, bool randomVolume = false, bool randomPitch = false, bool fade = false)
	{
		// GetSfxProtoIdx and the switch below group categories the same way, so the index is valid
		// for the array picked here.
		int soundIdx = GetSfxProtoIdx (sfxCategory, id);

		if (soundIdx < 0) {
			if (WarningEnabled) {
				Debug.LogWarning ("Sfx ID: " + id + " not found!");
			}
			return null;
		}

		SoundData sd = new SoundData ();

		AudioSource audioSource = audioOwnerGameObject.AddComponent <AudioSource> ();
		audioSource.playOnAwake = false;
		audioSource.priority = 100;
		// Fully 3D; owners outside the active scene get the other max distance, and with no
		// GameManager the active-scene distance is used. Linear rolloff reaches silence at
		// maxDistance.
		audioSource.spatialBlend = 1.0f;
        if (GameManager._Instance == null 
            || audioOwnerGameObject.scene == GameManager._Instance.GetActiveScene())
        {
            audioSource.maxDistance = Constants.AudioSource_MaxDistance_ActiveScene_Sfx;
        }
        else {
            audioSource.maxDistance = Constants.AudioSource_MaxDistance_InactiveScene_Sfx;
        }
        audioSource.rolloffMode = AudioRolloffMode.Linear;
		sd.SetAudioSource (audioSource);

		switch (sfxCategory) {
		case eSfxCategory.character:
			audioSource.outputAudioMixerGroup = CharacterSfxMixerGroup;
			sd.Proto = CharacterSfxSoundProtos [soundIdx];
			break;
		case eSfxCategory.player_voice:
			audioSource.outputAudioMixerGroup = PlayerVoiceSfxMixerGroup;
			sd.Proto = CharacterSfxSoundProtos [soundIdx];
			break;
		case eSfxCategory.enemy_voice:
			audioSource.outputAudioMixerGroup = EnemyVoiceSfxMixerGroup;
			sd.Proto = CharacterSfxSoundProtos [soundIdx];
			break;
		default:
			audioSource.outputAudioMixerGroup = OtherSfxMixerGroup;
			sd.Proto = OtherSfxSoundProtos [soundIdx];
			break;
		}

		if (randomPitch) {
			audioSource.pitch = Random.Range (LowPitchRange, HighPitchRange);
		} else {
			audioSource.pitch = 1.0f;
		}

		// A fade starts from 0 and ignores randomVolume; otherwise the random factor of 0.7 to 1.0
		// becomes 70 to 100 percent.
		if (!fade) {
			if (randomVolume) {
				sd.SetVolumeInPercent (Random.Range (LowVolumeRange, HighVolumeRange) * 100.0f);
			} else {
				sd.SetVolumeInPercent (100.0f);
			}
		} else {
			sd.SetVolumeInPercent (0.0f);
			sd.StartFadeIn (SfxFadeSec);
		}
		sd.Play ();

		Sfxs.Add (sd);

		return sd;
	}

	/// <summary>
	/// Searches all effects regardless of category, so equal IDs in the two proto arrays are
	/// matched alike.
	/// </summary>
	public void StopSfx (GameObject audioOwnerGameObject, string id, bool fade = true)
	{
		SoundData targetSD = null;

		foreach (SoundData sdData in Sfxs) {
            if (sdData.Proto.SoundID == id
                && sdData.GetAudioOwnerGameObject() == audioOwnerGameObject)
            {
				if (sdData.IsFinished ())
					continue;

				if (sdData.IsFadingOut ())
					continue;
				
				targetSD = sdData;
				break;
			}
		}

		if (targetSD == null)
			return;

		if (!fade) {
			targetSD.Stop ();
		} else {
			targetSD.StartFadeOut (SfxFadeSec);
		}
	}

    public bool IsSfxPlaying(GameObject audioOwnerGameObject, string id)
    {
        SoundData targetSD = null;

        foreach (SoundData sdData in Sfxs)
        {
            if (sdData.Proto.SoundID == id
                && sdData.GetAudioOwnerGameObject() == audioOwnerGameObject)
            {
                targetSD = sdData;
                break;
            }
        }

        if (targetSD == null)
            return (false);

        if (!targetSD.IsFinished())
            return (true);

        return (false);
    }

    /// <summary>
    /// Not added to Sfxs, so it cannot be stopped, queried or updated by OnActiveSceneChanged.
    /// </summary>
    public void PlaySfxAtPosition (eSfxCategory sfxCategory, string id, Vector3 position, bool randomVolume = false, bool randomPitch = false)
	{
		int soundIdx = GetSfxProtoIdx (sfxCategory, id);

		if (soundIdx < 0) {
			if (WarningEnabled) {
				Debug.LogWarning ("Sfx ID: " + id + " not found!");
			}
			return;
		}

		GameObject go = new GameObject ("sfx_" + id + "_" + position.x + "_" + position.y + "_" + position.z);
		go.transform.position = position;

		AudioSource audioSource = go.AddComponent <AudioSource> ();

		SoundProto sp;
		switch (sfxCategory) {
		case eSfxCategory.character:
			audioSource.outputAudioMixerGroup = CharacterSfxMixerGroup;
			sp = CharacterSfxSoundProtos [soundIdx];
			break;
		case eSfxCategory.player_voice:
			audioSource.outputAudioMixerGroup = PlayerVoiceSfxMixerGroup;
			sp = CharacterSfxSoundProtos [soundIdx];
			break;
		case eSfxCategory.enemy_voice:
			audioSource.outputAudioMixerGroup = EnemyVoiceSfxMixerGroup;
			sp = CharacterSfxSoundProtos [soundIdx];
			break;
		default:
			audioSource.outputAudioMixerGroup = OtherSfxMixerGroup;
			sp = OtherSfxSoundProtos [soundIdx];
			break;
		}

		if (randomVolume) {
			// Volume comes straight from the proto: VolumeInPercent 80 with factor 0.7 gives 0.7 *
			// 80 * 0.01 = 0.56.
			audioSource.volume = Random.Range (LowVolumeRange, HighVolumeRange) * sp.VolumeInPercent * 0.01f;
		} else {
			audioSource.volume = sp.VolumeInPercent * 0.01f;
		}

		if (randomPitch) {
			audioSource.pitch = Random.Range (LowPitchRange, HighPitchRange);
		} else {
			audioSource.pitch = 1.0f;
		}

		audioSource.playOnAwake = false;
		audioSource.priority = 150;
		audioSource.spatialBlend = 1.0f;

        if (GameManager._Instance == null
           || go.scene == GameManager._Instance.GetActiveScene())
        {
            audioSource.maxDistance = Constants.AudioSource_MaxDistance_ActiveScene_Sfx;
        }
        else {
            audioSource.maxDistance = Constants.AudioSource_MaxDistance_InactiveScene_Sfx;
        }

        audioSource.rolloffMode = AudioRolloffMode.Linear;
		// PlayOneShot ignores the proto's Loop flag, and Destroy removes the object after the
		// clip's length in seconds.
		audioSource.PlayOneShot (sp.SoundClip);

		Destroy (go, sp.SoundClip.length);
	}

	/// <summary>
	/// Returns an index into CharacterSfxSoundProtos for the three character kinds, otherwise into
	/// OtherSfxSoundProtos, or -1 when no ID matches.
	/// </summary>
	int GetSfxProtoIdx (eSfxCategory sfxCategory, string id)
	{
		switch (sfxCategory) {
		case eSfxCategory.character:
		case eSfxCategory.player_voice:
		case eSfxCategory.enemy_voice:
			for (int i = 0; i < CharacterSfxSoundProtos.Length; ++i) {
				if (CharacterSfxSoundProtos [i].SoundID == id)
					return i;
			}
			break;
		default:
			for (int i = 0; i < OtherSfxSoundProtos.Length; ++i) {
				if (OtherSfxSoundProtos [i].SoundID == id)
					return i;
			}
			break;
		}

		return -1;
	}

	public void OnActiveSceneChanged ()
	{
		// Reassigns the target max distance to each tracked effect according to its owner's scene;
		// GameManager._Instance must exist here.
		for (int i = Sfxs.Count - 1; i >= 0; --i) {
			SoundData sd = Sfxs [i];

			if(sd.GetAudioOwnerGameObject().scene == GameManager._Instance.GetActiveScene())
            {
                sd.StartChangeMaxDistance(Constants.AudioSource_MaxDistance_ActiveScene_Sfx);
            }
            else {
                sd.StartChangeMaxDistance(Constants.AudioSource_MaxDistance_InactiveScene_Sfx);
            }
		}
	}
}

/// <summary>
/// Serializable so the proto arrays can be filled in the Unity inspector; in SoundManager,
/// VolumeInPercent is read only by PlaySfxAtPosition.
/// </summary>
[System.Serializable]
public class SoundProto
{
	public AudioClip SoundClip;
	public bool Loop;
	public string SoundID = string.Empty;
	public float VolumeInPercent = 100.0f;
}
