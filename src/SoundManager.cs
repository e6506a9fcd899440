/*
 * Plays named sound effects through a pool of AudioSources and manages music volume and a saved
 * mute flag. Start makes the first instance the shared one, maps each clip by its asset name,
 * creates three pooled sources and loads the saved settings. PlaySound takes a source, creating
 * one if the pool is empty, plays the clip once and returns the source after the clip's length.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public static class SoundTypes
    {
        public const string CAT_NEW = "New cat";
    }
    public List<AudioClip> Clips = new List<AudioClip>();
    Dictionary<string, AudioClip> ClipsPairs = new Dictionary<string, AudioClip>();
    Stack<AudioSource> Sources = new Stack<AudioSource>();

    public AudioSource MusicSource;
    public AudioListener output;

    public bool Muted = false;
    private bool DataLoaded = false;

    void Start()
    {
        if (instance == null)
            instance = this;
        InitializeAudioDictionary();
        CreateSource();
        CreateSource();
        CreateSource();

        if (PlayerPrefs.HasKey("MUTED"))
        {
            // Any nonzero saved value means muted.
            Muted = PlayerPrefs.GetInt("MUTED") == 0 ? false : true;
        }
        InitMusic();
        DataLoaded = true;
    }

    public void InitMusic()
    {
        if (!PlayerPrefs.HasKey("MUSIC_LEVEL"))
        {
            MusicSource.Play();
        }
        else
        {
            MusicSource.volume = PlayerPrefs.GetFloat("MUSIC_LEVEL");
            MusicSource.Play();
        }
    }

    public void SaveNewMusicVolume()
    {
        if (MusicSource != null)
        {
            PlayerPrefs.SetFloat("MUSIC_LEVEL", MusicSource.volume);
        }
    }

    public void SetNewMusicVolume(float VolumeValue)
    {
        MusicSource.volume = VolumeValue;
        // A volume of zero stops the music, and any positive volume restarts it if it had stopped.
        if (MusicSource.volume > 0)
        {
            if (!MusicSource.isPlaying)
            {
                MusicSource.Play();
            }
        }
        else
        {
            MusicSource.Stop();
        }
    }

    void OnDestroy()
    {
        // The volume is only written back if Start finished, so an object destroyed before Start
        // cannot overwrite the saved level.
        if (DataLoaded)
        {
            SaveNewMusicVolume();
        }
    }

    void InitializeAudioDictionary()
    {
        for (int i = 0; i < Clips.Count; i++)
        {
            // Two clips with the same name make Add throw, which ends Start before the sources are
            // created.
            ClipsPairs.Add(Clips[i].name, Clips[i]);
        }
    }

    void CreateSource()
    {
        AudioSource NewSource = gameObject.AddComponent<AudioSource>();
        NewSource.loop = false;
        NewSource.playOnAwake = false;
        NewSource.Stop();
        Sources.Push(NewSource);
    }

    AudioSource GetSource()
    {
        if (Sources.Count <= 0)
        {
            CreateSource();
        }

        return Sources.Pop();
    }

    public void MuteSound()
    {
        Muted = true;
        PlayerPrefs.SetInt("MUTED", 1);
    }

    public void UnMuteSound()
    {
        Muted = false;
        PlayerPrefs.SetInt("MUTED", 0);
    }

    public void PlaySound(string ID)
    {
        if (Muted)
            return;
        AudioSource TempSource = GetSource();
        // An ID with no matching clip throws KeyNotFoundException.
        StartCoroutine(PlayClipOnSource(TempSource, ClipsPairs[ID]));
    }

    IEnumerator PlayClipOnSource(AudioSource iSource, AudioClip clip)
    {
        float clipLength = clip.length;
        iSource.PlayOneShot(clip);
        // The source stays out of the pool until its clip ends, so overlapping sounds get separate
        // sources.
        yield return new WaitForSeconds(clipLength);
        iSource.Stop();
        Sources.Push(iSource);
    }
}
