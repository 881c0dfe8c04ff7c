// Stand-in for the AudioToolkit plug-in: keeps track of what plays and prints each sound and music track
// started; no sound is made. Not the plug-in; enough for the game's scripts to run.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A playing music track.
/// </summary>
public class AudioObject
{
    private string id;
    private AudioSource source;

    internal AudioObject(string id, AudioSource source)
    {
        this.id = id;
        this.source = source;
    }

    public string audioID
    {
        get { return id; }
    }

    /// <summary>
    /// The engine source the track plays on; its volume and pitch may be changed while it plays.
    /// </summary>
    public AudioSource primaryAudioSource
    {
        get { return source; }
    }
}

public static class AudioController
{
    private static float globalVolume = 1f;
    private static AudioObject music = null;

    public static void Play(string audioID)
    {
        Debug.Log("[Audio] sound " + audioID + VolumeNote());
    }

    /// <summary>
    /// Starts the track on a new hidden source, in place of the one playing.
    /// </summary>
    public static void PlayMusic(string audioID)
    {
        StopMusic(0f);

        GameObject holder = new GameObject("AudioController " + audioID);
        holder.hideFlags = HideFlags.HideInHierarchy;
        AudioSource source = holder.AddComponent<AudioSource>();
        source.volume = globalVolume;
        music = new AudioObject(audioID, source);

        Debug.Log("[Audio] music " + audioID + VolumeNote());
    }

    /// <summary>
    /// Stops the sound with this name; sounds are not kept, so only the music can be stopped.
    /// </summary>
    public static void Stop(string audioID)
    {
        if (GetCurrentMusic() != null && music.audioID == audioID)
        {
            StopMusic(0f);
        }
    }

    /// <summary>
    /// Stops the music at once (the fade is not played).
    /// </summary>
    public static void StopMusic(float fadeOut)
    {
        if (music != null && music.primaryAudioSource != null)
        {
            UnityEngine.Object.Destroy(music.primaryAudioSource.gameObject);
        }
        music = null;
    }

    public static void SetGlobalVolume(float volume)
    {
        globalVolume = volume;
        if (GetCurrentMusic() != null)
        {
            music.primaryAudioSource.volume = volume;
        }
    }

    /// <summary>
    /// The playing music, or null when none plays (or its source was destroyed with the scene).
    /// </summary>
    public static AudioObject GetCurrentMusic()
    {
        if (music != null && music.primaryAudioSource == null)
        {
            music = null;
        }
        return music;
    }

    private static string VolumeNote()
    {
        if (globalVolume <= 0f)
        {
            return " (muted)";
        }
        return " (volume " + globalVolume.ToString("0.##", CultureInfo.InvariantCulture) + ")";
    }
}
