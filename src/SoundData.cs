/*
 * Wraps a Unity AudioSource for one SoundProto: Play applies its clip, combined volume and loop,
 * and each Tick advances any attached SoundFade, then steps the source's maxDistance toward a
 * requested target. Fades work through a shared SoundFade that refers to this sound as StartSound
 * (fading in) or StopSound (fading out). SetAudioSource must come before Play, because Play does
 * not check for a null source.
 */
using UnityEngine;

public class SoundData
{
	
	public SoundProto Proto;
	protected AudioSource AudioSource;
	
	public SoundFade SoundFade;
	private float ChangeMaxDistance;
	private float ChangeMaxDistanceSec = 0.1f;
	protected float VolumeInPercent = 100f;
	
	public SoundData()
	{

	}
	
	public void Tick()
	{
		if(SoundFade != null)
			SoundFade.Tick();
		
		if(IsFinished())
			return;
		
		// Zero means no change is pending, and it is reset to zero once the target is reached, so
		// a target of 0 cannot be requested.
		if(ChangeMaxDistance != 0)
		{
			if(AudioSource.maxDistance != ChangeMaxDistance)
			{
				// The step covers the span from the inactive to the active distance in
				// ChangeMaxDistanceSec; with a span of 10 at 50 ticks per second, the step is
				// 10/50/0.1 = 2 per tick.
				float speed = (Constants.AudioSource_MaxDistance_ActiveScene_Sfx - Constants.AudioSource_MaxDistance_InactiveScene_Sfx) / Constants.SoundTickFPS / ChangeMaxDistanceSec;
				float newMax = 0;
				if(ChangeMaxDistance < AudioSource.maxDistance)
					newMax = Mathf.Max(Constants.AudioSource_MaxDistance_InactiveScene_Sfx, AudioSource.maxDistance - speed);
				else 
					newMax = Mathf.Min(Constants.AudioSource_MaxDistance_ActiveScene_Sfx, AudioSource.maxDistance + speed);

				AudioSource.maxDistance = newMax;
			}else
				ChangeMaxDistance = 0;
		}

	}
	
	public bool IsFinished()
	{
		if(AudioSource == null)
			return true;
		
		return (AudioSource.isPlaying == false);
	}
	
	public void Play()
	{
		AudioSource.clip = this.Proto.SoundClip;
		// Both percentages multiply: 50 and 80 give 0.5 × 0.8 = 0.4.
		AudioSource.volume = 0.01f * VolumeInPercent * 0.01f * this.Proto.VolumeInPercent;
		AudioSource.loop = this.Proto.Loop;
		AudioSource.Play();
	}
	
	public void Stop()
	{
		if(AudioSource == null)
			return;
		AudioSource.Stop();
	}
	
	public void SetAudioSource( AudioSource audioSource)
	{
		this.AudioSource = audioSource;
	}
	
	public void DestroyAudioSource()
	{
		if(AudioSource == null)
			return;
		// The component is destroyed after 0.01 s, but this field still holds the reference.
		Object.Destroy(AudioSource, 0.01f);
	}
	
	public GameObject GetAudioOwnerGameObject()
	{
		if(AudioSource == null)
			return null;
		
		return AudioSource.gameObject;
	}
	
	public void SetVolumeInPercent(float percent)
	{
		VolumeInPercent = percent;
		
		if(AudioSource != null)
			AudioSource.volume = 0.01f * VolumeInPercent * 0.01f * this.Proto.VolumeInPercent;
	}
	
	public void StartFadeIn(float fadeSec)
	{
		SoundFade = new SoundFade();
		SoundFade.SetFadeSec(fadeSec);
		SoundFade.StartSound = this;
		SoundFade.StartVolume = 0;
	}
	
	public void StartFadeOut(float fadeSec)
	{
		if(SoundFade == null)
			SoundFade = new SoundFade();
		
		// A running fade-in or fade-out hands over its volume, so the new fade-out continues from
		// that value instead of 100.
		float startVolume = 100;
		if(SoundFade.StartSound != null)
		{
			startVolume = SoundFade.StartVolume;
			SoundFade.StartSound = null;
		}
		
		if(SoundFade.StopSound != null)
		{
			startVolume = SoundFade.StopVolume;
			SoundFade.StopSound = null;
			SoundFade.StopVolume = 0;
		}
					
		SoundFade.SetFadeSec(fadeSec);
		SoundFade.StopSound = this;
		SoundFade.StopVolume = startVolume;
	}
	
	public bool IsFadingOut()
	{
		return SoundFade != null && SoundFade.StopSound != null;
	}
	
	public void StartChangeMaxDistance(float distance)
	{
		ChangeMaxDistance = distance;
	}
}
