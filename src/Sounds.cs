/*
 * Plays one-shot sounds and up to two looping background tracks from the Resources/Sounds folder.
 * One-shot clips are cached by path in audioClips, while the background players load their clip
 * again on every change. Each background channel keeps its own AudioSource on an object that
 * survives scene loads, and remembers its current track name so that a repeated request does
 * nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Helper class used for playing sounds.
/// These public constants are mapped to the sounds which are in the
/// Resources/Sounds folder.
/// </summary>

public class Sounds
{
    /// <summary>
    /// A static initializer can read the constants declared below because const values are fixed at
    /// compile time.
    /// </summary>
    public static string[] TRACKS = { AUDIO_BACK2, AUDIO_BACK3 };

    public const string
        AUDIO_WIN = "cheer",
        AUDIO_LOSE = "boo",
        AUDIO_BACK1 = "menu",
        AUDIO_BACK2 = "music_track1",
        AUDIO_BACK3 = "music_track2",

        AUDIO_SHORE = "shore_sound",
        AUDIO_COUNTDOWN = "timersound"
        ;

    static readonly Dictionary<string, AudioClip> audioClips =
        new Dictionary<string, AudioClip>();

    public static AudioClip LoadAudio(string name)
    {
        // The prefix is added before the cache lookup, so keys are full resource paths such as
        // Sounds/cheer.
        name = "Sounds/" + name;
        if (!audioClips.ContainsKey(name))
        {
            audioClips[name] = Resources.Load<AudioClip>(name);
        }
        return audioClips[name];
    }

    /// <summary>
    /// Plays a sound just once.
    /// </summary>
    /// <param name="name">One of public constants declared in this class</param>
    public static void PlaySound(string name)
    {
        if (name == string.Empty)
            return;

        float volume = 1.0f;
        // Every listed case sets the same 1.0 as the default, so all names end up at volume 1.0.
        switch (name)
        {
            case AUDIO_WIN:
                volume = 1.0f;
                break;
            case AUDIO_LOSE:
                volume = 1.0f;
                break;
        }

        // When the game is paused (time scale 0), the scale is raised to 0.01 only around the
        // PlayClipAtPoint call and then set back to 0, so the pause is still in place afterwards.
        bool pausedTime = Time.timeScale == 0;
        if (pausedTime)
        {
            Time.timeScale = 0.01f;
        }
        AudioSource.PlayClipAtPoint(LoadAudio(name), Vector3.zero, volume);
        if (pausedTime)
        {
            Time.timeScale = 0;
        }
    }

    static string currentBackground = string.Empty;
    static string currentBackground2 = string.Empty;
    static AudioSource backgroundMusic;
    static AudioSource backgroundMusic2;

    public static void PlayInBackground(string name, float volume = 0.7f)
    {
        // Asking for the track that is already playing returns early, so it does not restart from
        // the beginning.
        if (currentBackground == name)
            return;
        currentBackground = name;

        // The player object is made once, on first use, and DontDestroyOnLoad keeps it through
        // scene changes.
        if (backgroundMusic == null)
        {
            var o = new GameObject();
            Object.DontDestroyOnLoad(o);
            backgroundMusic = o.AddComponent<AudioSource>();
            backgroundMusic.loop = true;
        }

        backgroundMusic.volume = volume;
        backgroundMusic.clip = Resources.Load<AudioClip>("Sounds/" + name);
        backgroundMusic.Play();
    }

    public static void PlayInBackground2(string name, float volume = 0.7f)
    {
        if (currentBackground2 == name)
            return;
        currentBackground2 = name;

        if (backgroundMusic2 == null)
        {
            var o = new GameObject();
            Object.DontDestroyOnLoad(o);
            backgroundMusic2 = o.AddComponent<AudioSource>();
            backgroundMusic2.loop = true;
        }

        backgroundMusic2.volume = volume;
        backgroundMusic2.clip = Resources.Load<AudioClip>("Sounds/" + name);
        backgroundMusic2.Play();
    }
    /// <summary>
    /// Valid only after PlayInBackground has created the player.
    /// </summary>
    public static AudioSource GetBackgroudAudio()
    {
        return backgroundMusic.GetComponent<AudioSource>();
    }

    public static AudioSource GetBackgroudAudio2()
    {
        return backgroundMusic2.GetComponent<AudioSource>();
    }
    
    public static void StopBackground2() {
        if (backgroundMusic2 == null)
            return;

        backgroundMusic2.Stop();
        // Clearing the name lets a later PlayInBackground2 call with the same track start it
        // again.
        currentBackground2 = string.Empty;
    }
}
