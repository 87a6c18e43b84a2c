using System.Collections.Generic;
using DG.Tweening;
using FullInspector;
using UnityEngine;
using System.Linq;

/// <summary>
/// Plays clips through a pool of AudioSources on this GameObject, grown on demand up to maxSources.
/// </summary>
public class AudioManager : BaseBehavior
{
    public static AudioManager Instance;

    [ShowInInspector, SerializeField]
    private List<AudioClip> clips;

    private List<AudioSource> audioSources;
    private List<string> loadedClipPaths;

    [SerializeField]
    private int maxSources = 10;

    private void Start()
    {
        // Only the first manager to start becomes Instance; later ones leave it unchanged.
        if (Instance == null)
        {
            Instance = this;
        }

        // AudioSources already on the GameObject seed the pool and count toward maxSources.
        audioSources = GetComponents<AudioSource>().ToList();
        loadedClipPaths = new List<string>();
    }

    /// <summary>
    /// Attempt to play an audio clip
    /// </summary>
    /// <param name="clip">The AudioClip to play.</param>
    /// <param name="volume">The volume of the sound.</param>
    /// <param name="loop">Whether the sound should loop.</param>
    /// <param name="pitch">The pitch of the sound.</param>
    public AudioSource Play(AudioClip clip, float volume = 1, bool loop = false, float pitch = 1)
    {
        AudioSource aSource = null;

        // The first idle source is reused; a looping source stays playing and is not reused until
        // stopped.
        foreach (var source in audioSources)
        {
            if (!source.isPlaying)
            {
                aSource = source;
                break;
            }
        }

        if (aSource == null)
        {
            // With maxSources 10 and ten busy sources the sound is dropped and null returned, so
            // callers must handle null.
            if (audioSources.Count < maxSources)
            {
                //Create a new audio source
                var s = gameObject.AddComponent<AudioSource>();
                // Keeps a new source from playing on its own before a clip is set.
                s.playOnAwake = false;
                audioSources.Add(s);
                aSource = s;
            }
            else
            {
                return null;
            }
        }

        aSource.volume = volume;
        aSource.clip = clip;
        aSource.loop = loop;
        aSource.pitch = pitch;
        aSource.Play();

        return aSource;
    }

    /// <summary>
    /// Attempt to play an audio clip
    /// </summary>
    /// <param name="clip">The name of the sound to play. This name must have been set in the inspector or added using AddClip.</param>
    /// <param name="volume">The volume of the sound.</param>
    /// <param name="loop">Whether the sound should loop.</param>
    /// <param name="pitch">The pitch of the sound.</param>
    public AudioSource Play(string clip, float volume = 1, bool loop = false, float pitch = 1)
    {
        // Matches by asset name; null entries are skipped and the first match wins.
        foreach (var cl in clips)
        {
            if (cl != null)
            {
                if (cl.name == clip)
                {
                    return Play(cl, volume, loop, pitch);
                }
            }
        }

        Debug.Log("The clip name was not found. You may need to use AddClip first.");
        return null;
    }

    /// <summary>
    /// Add an AudioClip from the res folder. This method will cache the AudioClip.
    /// </summary>
    /// <param name="path">The path to the sound file relative to the res folder.</param>
    /// <returns>True if the clip was successfully added, otherwise false.</returns>
    public bool AddClip(string path)
    {
        // A path is remembered only after a successful add, so a path that failed can be tried
        // again.
        if (loadedClipPaths.Contains(path))
        {
            Debug.Log("The requested clip was previously loaded.");
            return false;
        }

        // The path is relative to a Resources folder, without file extension.
        var clip = Resources.Load(path) as AudioClip;
        if (clip == null || !AddClip(clip))
        {
            return false;
        }
        else
        {
            loadedClipPaths.Add(path);
            return true;
        }
    }

    /// <summary>
    /// Add a an AudioClip. This clip must have been loaded already.
    /// </summary>
    /// <param name="clip">The AudioClip to add.</param>
    /// <returns>True if the clip was successfully added, otherwise false.</returns>
    public bool AddClip(AudioClip clip)
    {
        // Duplicates are detected by reference, not by name.
        if (!clips.Contains(clip))
        {
            clips.Add(clip);
            return true;
        }
        else
        {
            Debug.Log("The requested clip already exists.");
            return false;
        }
    }

    /// <summary>
    /// Stops all sounds that are currently playing.
    /// </summary>
    public void StopAllSounds()
    {
        foreach (var source in audioSources)
        {
            if (source.isPlaying)
            {
                // Stop all
                source.Stop();
            }
        }
    }
}
