using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays background music and effects. The manager makes its own object on first use and keeps
/// it across scenes. A sound with no clip under Resources/Sound/ is skipped.
/// </summary>
public class SoundManager : MonoBehaviour
{
    static SoundManager m_instance;

    AudioSource m_BGMSource;
    AudioSource m_EffectSource;
    Coroutine m_BGMCoroutine;

    static SoundManager I
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("SoundManager");
                Object.DontDestroyOnLoad(go);
                m_instance = go.AddComponent<SoundManager>();
                m_instance.m_BGMSource = go.AddComponent<AudioSource>();
                m_instance.m_EffectSource = go.AddComponent<AudioSource>();
            }
            return m_instance;
        }
    }

    static AudioClip LoadClip(SoundList sound)
    {
        return Resources.Load<AudioClip>("Sound/" + sound.ToString());
    }

    /// <summary>
    /// Plays an effect. With overlap, it plays on top of the effects already sounding; without,
    /// it replaces the current effect.
    /// </summary>
    public static void PlayEffectSound(SoundList sound, bool overlap = true)
    {
        AudioClip clip = LoadClip(sound);
        if (clip == null)
        {
            return;
        }

        if (overlap)
        {
            I.m_EffectSource.PlayOneShot(clip);
        }
        else
        {
            I.m_EffectSource.Stop();
            I.m_EffectSource.clip = clip;
            I.m_EffectSource.Play();
        }
    }

    /// <summary>
    /// Plays the list of background tracks one after another, starting again after the last.
    /// </summary>
    public static void PlayBGMs(List<SoundList> list)
    {
        SoundManager manager = I;
        if (manager.m_BGMCoroutine != null)
        {
            manager.StopCoroutine(manager.m_BGMCoroutine);
        }
        manager.m_BGMSource.Stop();
        manager.m_BGMCoroutine = manager.StartCoroutine(manager.PlayBGMs_Coroutine(new List<SoundList>(list)));
    }

    IEnumerator PlayBGMs_Coroutine(List<SoundList> list)
    {
        while (true)
        {
            bool anyPlayed = false;
            for (int i = 0; i < list.Count; i++)
            {
                AudioClip clip = LoadClip(list[i]);
                if (clip == null)
                {
                    continue;
                }

                anyPlayed = true;
                m_BGMSource.clip = clip;
                m_BGMSource.Play();
                yield return null;

                while (m_BGMSource.isPlaying)
                {
                    yield return null;
                }
            }

            // No track has a clip: nothing to play.
            if (anyPlayed == false)
            {
                m_BGMCoroutine = null;
                yield break;
            }
        }
    }
}
