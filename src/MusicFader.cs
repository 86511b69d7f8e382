/*
 * Fades the sibling AudioSource in and out with coroutines. Awake caches the source, and Start
 * disables the component if there is none. Play starts playback at volume zero and ramps up to
 * maximumVolume. Stop ramps from the current volume down to zero and then stops the source. Both
 * fades are started and stopped by name, so Stop cancels a running fade-in before fading out.
 */
using UnityEngine;
using System.Collections;

public class MusicFader : MonoBehaviour {
    AudioSource controlledAudioSource;
    public float maximumVolume = 1.0f;

	// Use this for initialization
    public void Awake() {
        controlledAudioSource = GetComponent<AudioSource>();
    }

	public void Start () {
        if (controlledAudioSource == null)
        {
            enabled = false;
            return;
        }
	}

    /// <summary>
    /// Returns true if the controlled audio source is playing.
    /// Returns false if there is no controlled audio source attached.
    /// </summary>
    public bool IsPlaying()
    {
        return (controlledAudioSource != null) ? controlledAudioSource.isPlaying : false;
    }

    public void Play(float fadeDuration)
    {
        // A fade-in only starts from silence, so calling Play while already playing leaves the
        // volume and any running fade untouched.
        if (controlledAudioSource.isPlaying)
        {
            // already playing, ignore
            return;
        }

        // set volume to 0 and start playing
        controlledAudioSource.volume = 0.0f;
        controlledAudioSource.Play();

        // Stopping by the same name first means only one fade-in runs at a time.
        StopCoroutine("FadeInWorker");
        StartCoroutine("FadeInWorker", fadeDuration);
    }

    public void Stop(float fadeDuration)
    {
        StopCoroutine("FadeInWorker");
        StopCoroutine("FadeOutWorker");
        StartCoroutine("FadeOutWorker", fadeDuration);
    }

    public void SetVolume(float newValue) {
        float newVolume = newValue;
        // Only the upper bound is clamped here.
        if (newVolume > maximumVolume) {
            newVolume = maximumVolume;
        }

        controlledAudioSource.volume = newVolume;
    }

    private IEnumerator FadeInWorker(float duration)
    {
        float elapsed = 0.0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Example: with duration 2 and elapsed 0.5 this gives 0.25, so volume is a quarter of
            // maximumVolume; Lerp clamps values past 1.
            float percentComplete = (elapsed / duration);
            float volume = Mathf.Lerp(0.0f, maximumVolume, percentComplete);
            controlledAudioSource.volume = volume;

            yield return null;
        }
   
    }

    private IEnumerator FadeOutWorker(float duration)
    {
        // The fade-out starts from the volume at call time, so interrupting a half-done fade-in
        // fades down from that level.
        float actualVolume = controlledAudioSource.volume;

        float elapsed = 0.0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = (elapsed / duration);
            float volume = Mathf.Lerp(actualVolume, 0.0f, percentComplete);
            controlledAudioSource.volume = volume;

            yield return null;
        }

        controlledAudioSource.Stop();
    }
}
