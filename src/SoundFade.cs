/*
 * Fades the stop sound toward 0 percent on each tick, then stops and drops it, while the start
 * sound rises to 100 percent and is then released. SetFadeSec must run before Tick, because each
 * step divides by FadeSec.
 */
using UnityEngine;

public class SoundFade
{
	public SoundData StopSound = null;
	public SoundData StartSound = null;

	public float StopVolume = 0;
	public float StartVolume = 0;

	float FadeSec;
	bool CrossFade = false;

	public SoundFade ()
	{

	}

	public void SetFadeSec (float sec)
	{
		FadeSec = sec;
	}

	public void Tick ()
	{
		if (StopSound != null && StopVolume > 0) {
			float dVolume = 100.0f / Constants.SoundTickFPS / FadeSec;

			if (StopVolume < 10) {
				dVolume = dVolume / 5.0f;
			} else if (StopVolume > 50) {
				dVolume = dVolume * 5.0f;
			}

			StopVolume = StopVolume - dVolume;
			if (StopVolume < 0)
				StopVolume = 0;

			StopSound.SetVolumeInPercent (StopVolume);

			if (StopVolume == 0) {
				StopSound.Stop ();
				StopSound = null;
			}
		}

		if (StartSound != null) {
			// Without CrossFade, the start fade waits until StopVolume reaches 0, so a nonzero
			// StopVolume with no StopSound keeps it waiting.
			if (CrossFade || StopVolume == 0) {
				float dVolume = 100.0f / Constants.SoundTickFPS / FadeSec;
				StartVolume = StartVolume + dVolume;
				if (StartVolume > 100)
					StartVolume = 100;

				StartSound.SetVolumeInPercent (StartVolume);

				if (StartVolume == 100) {
					StartSound = null;
				}
			}
		}
	}
}
