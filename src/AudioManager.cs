using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Plays one-shot cues at a random pitch and volume, and the looping background music.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public class Bgm
    {
        public AudioSource Source;
    }

    public Bgm CurrentBgm { get; private set; }

    private AudioSource _cueSource;
    private Tween _fade;

    private void Awake()
    {
        CurrentBgm = new Bgm { Source = gameObject.AddComponent<AudioSource>() };
        CurrentBgm.Source.loop = true;
        _cueSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlayCue(AudioClip clip, float minPitch, float maxPitch, float minVolume, float maxVolume)
    {
        if (clip == null)
        {
            return;
        }

        _cueSource.pitch = Random.Range(minPitch, maxPitch);
        _cueSource.PlayOneShot(clip, Random.Range(minVolume, maxVolume));
    }

    public void PlayCue(List<AudioClip> clips, float minPitch, float maxPitch, float minVolume, float maxVolume)
    {
        if (clips == null || clips.Count == 0)
        {
            return;
        }

        PlayCue(clips[Random.Range(0, clips.Count)], minPitch, maxPitch, minVolume, maxVolume);
    }

    /// <summary>
    /// Switches the music to clip from startTime, fading in to volume; a null clip stops it.
    /// </summary>
    public void ChangeBgm(AudioClip clip, float fadeSeconds, float volume = 1, float startTime = 0)
    {
        _fade?.Kill();
        var source = CurrentBgm.Source;
        if (clip == null)
        {
            source.Stop();
            return;
        }

        source.clip = clip;
        source.Play();
        source.time = startTime;
        _fade = DOTween.To(x => source.volume = x, 0, volume, fadeSeconds);
    }
}
