/*
 * A lazily created singleton that plays sound effects and music through AudioSource components it
 * adds to one holder GameObject, and tracks each playing clip as an AudioSourceStruct entry in a
 * list. Every PlaySound overload funnels into Play with music false, and every PlayMusic overload
 * into Play with music true, so both share the restart, delay and volume rules. The class is not a
 * MonoBehaviour, so delayed starts, fade-outs and changes to the volume settings take effect only
 * when a caller runs Update. SoundSamples values map to clips that are loaded from Resources on
 * first use and then cached.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseAudioSystem
{
    public enum SoundSamples
    {
        Click, MenuClick, Achievment, Baza, BazaStart, GoldIncome, HouseBroken, HouseSimple, Impossible,
        Marketplace, Masterwork, Mine, Peskohod, Shipyard, Hammer, Saw, Shovel, Pickaxe
    }

    /// <summary>
    /// One tracked playback. Update multiplies Volume by the current setting each frame, and
    /// PlayTime is the timeSinceLevelLoad at which a delayed source starts. FadeTime 0 means no
    /// fade; otherwise the fade runs from FadeStart for FadeTime seconds.
    /// </summary>
    public struct AudioSourceStruct
    {
        public AudioSource Source;
        public bool Music;
        public bool Loop;
        public float Volume;
        public bool Started;
        public float PlayTime;
        public float FadeStart;
        public float FadeTime;
    }

    private static BaseAudioSystem instance;

    public static BaseAudioSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BaseAudioSystem();
            }
            return instance;
        }
    }

    public float mainMenuMusicStartPos;
    private GameObject holder;
    /// <summary>
    /// Play drops any entry for the same clip before adding a new one, so each clip has at most one
    /// entry, matched by its source's clip.
    /// </summary>
    private List<AudioSourceStruct> sources = new List<AudioSourceStruct>();
    private Dictionary<SoundSamples, AudioClip> clips = new Dictionary<SoundSamples, AudioClip>();

    public void PlaySound(SoundSamples sample)
    {
        PlaySound(sample, true);
    }

    public void PlaySound(SoundSamples sample, bool restart)
    {
        PlaySound(sample, restart, false);
    }

    public void PlaySound(SoundSamples sample, bool restart, bool loop)
    {
        PlaySound(sample, restart, loop, 0);
    }

    // delay is in samples at 44100 Hz, as Unity's AudioSource.Play(delay)
    public void PlaySound(SoundSamples sample, bool restart, bool loop, uint delay)
    {
        // The sample is resolved through the clip cache and played at a volume factor of 1.
        PlaySound(GetClip(sample), restart, loop, delay, 1f);
    }

    public void PlaySound(AudioClip clip, bool restart)
    {
        PlaySound(clip, restart, false, 0, 1f);
    }

    public void PlaySound(AudioClip clip, bool restart, bool loop, uint delay, float volume)
    {
        Play(clip, restart, loop, delay, volume, false, 0f);
    }

    public void PlayMusic(AudioClip clip, bool loop)
    {
        PlayMusic(clip, loop, 0, BaseGameSettings.Instance.VolumeMusic, true, 0f);
    }

    public void PlayMusic(AudioClip clip, bool loop, int delay, float volume, bool restart, float startPos)
    {
        Play(clip, restart, loop, (uint)delay, volume, true, startPos);
    }

    // A clip already playing (or waiting for its delay) is started again only when restart is set.
    private void Play(AudioClip clip, bool restart, bool loop, uint delay, float volume, bool music, float startPos)
    {
        int i = IndexOf(clip);
        if (i >= 0)
        {
            // Even without restart, an entry that is fading out, or whose started source has
            // stopped, is replaced rather than kept.
            if (!restart && sources[i].FadeTime == 0f && (!sources[i].Started || sources[i].Source.isPlaying))
            {
                return;
            }
            // Drop destroys the old AudioSource component, so the new one starts from the
            // beginning.
            Drop(i);
        }
        // The holder is recreated after a scene load destroys it; IndexOf has already cleared the
        // list in that case.
        if (holder == null)
        {
            holder = new GameObject();
            holder.name = "BaseAudioSystem";
        }
        AudioSourceStruct s = new AudioSourceStruct();
        s.Source = holder.AddComponent<AudioSource>();
        s.Source.clip = clip;
        s.Source.loop = loop;
        s.Source.volume = music ? volume : volume * BaseGameSettings.Instance.VolumeSound;
        s.Music = music;
        s.Loop = loop;
        // Music stores 1, so from the next Update its level is VolumeMusic alone; a sound keeps
        // its own factor, e.g. 0.5 with VolumeSound 0.8 gives 0.4.
        s.Volume = music ? 1f : volume;
        // The delay is converted to seconds: 44100 starts the source 1 s from now, and 22050
        // starts it after 0.5 s.
        s.PlayTime = Time.timeSinceLevelLoad + delay / 44100f;
        // Only a zero delay plays at once; otherwise Update calls Play once timeSinceLevelLoad
        // reaches PlayTime.
        if (delay == 0)
        {
            s.Source.Play();
            s.Started = true;
        }
        // startPos is applied after Play, so an immediate source seeks to it; a delayed source has
        // it set before its playback begins.
        s.Source.time = startPos;
        sources.Add(s);
    }

    /// <summary>
    /// An untracked clip, or one already fading, is left alone. A source still waiting for its
    /// delay, or a duration of zero or less, is dropped at once; otherwise the fade start is
    /// recorded and Update lowers the volume linearly to zero.
    /// </summary>
    public void Fadeout(SoundSamples sample, float seconds)
    {
        int i = IndexOf(GetClip(sample));
        if (i < 0 || sources[i].FadeTime > 0f)
        {
            return;
        }
        // The struct is a copy; the fade only sticks because it is written back into the list at
        // the end.
        AudioSourceStruct s = sources[i];
        if (!s.Started || seconds <= 0f)
        {
            Drop(i);
            return;
        }
        s.FadeStart = Time.timeSinceLevelLoad;
        s.FadeTime = seconds;
        sources[i] = s;
    }

    public AudioSourceStruct GetAudioSourceStructByClip(AudioClip clip)
    {
        int i = IndexOf(clip);
        // An untracked clip gives a default struct whose Source is null and whose flags are false.
        return i < 0 ? new AudioSourceStruct() : sources[i];
    }

    public void Restart()
    {
        for (int i = sources.Count - 1; i >= 0; i--)
        {
            Drop(i);
        }
        mainMenuMusicStartPos = 0f;
    }

    public void Update()
    {
        float now = Time.timeSinceLevelLoad;
        // The loop runs backwards because Drop and RemoveAt shorten the list while it iterates.
        for (int i = sources.Count - 1; i >= 0; i--)
        {
            AudioSourceStruct s = sources[i];
            // A source destroyed outside this class is simply forgotten.
            if (s.Source == null)
            {
                sources.RemoveAt(i);
                continue;
            }
            // This is recomputed every frame, so a changed sound or music setting reaches sources
            // that are already playing.
            float volume = s.Volume * (s.Music ? BaseGameSettings.Instance.VolumeMusic : BaseGameSettings.Instance.VolumeSound);
            if (s.FadeTime > 0f)
            {
                // This is the fraction of the fade left: with FadeTime 2 and 0.5 s passed, left is
                // 0.75; at 2 s or later it is 0 or less and the entry is dropped.
                float left = 1f - (now - s.FadeStart) / s.FadeTime;
                if (left <= 0f)
                {
                    Drop(i);
                    continue;
                }
                volume *= left;
            }
            s.Source.volume = volume;
            // Started must be written back because s is a copy; otherwise Play would be called
            // again next frame.
            if (!s.Started && now >= s.PlayTime)
            {
                s.Source.Play();
                s.Started = true;
                sources[i] = s;
            }
        }
    }

    // Scene loads destroy the holder with its sources; what they played is gone with them.
    private int IndexOf(AudioClip clip)
    {
        if (holder == null)
        {
            sources.Clear();
        }
        return sources.FindIndex(s => s.Source.clip == clip);
    }

    private void Drop(int i)
    {
        // The component may already be destroyed; the entry is removed either way.
        if (sources[i].Source != null)
        {
            Object.Destroy(sources[i].Source);
        }
        sources.RemoveAt(i);
    }

    private AudioClip GetClip(SoundSamples sample)
    {
        if (!clips.ContainsKey(sample))
        {
            // This looks up a resource named after the enum value, e.g. sounds/Click for
            // SoundSamples.Click.
            AudioClip clip = Resources.Load("sounds/" + sample) as AudioClip;
            if (clip == null)
            {
                // A missing resource becomes an empty clip named after the sample and is cached
                // like a real one, so the load is not retried.
                clip = new AudioClip();
                clip.name = sample.ToString();
            }
            clips[sample] = clip;
        }
        return clips[sample];
    }
}
