/*
 * Plays clips loaded from Resources under Packager.AudioPath through one AudioSource on the
 * persistent singleton, adding that source if the object lacks one.
 */
using UnityEngine;

/// <summary>
/// 音效管理器
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    private AudioSource audioSource;

    protected override void Awake()
    {
        base.Awake();
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    public void PlaySound(Audio_Type_Enum type, bool loop = false)
    {
        if (type == Audio_Type_Enum.Audio_Type_None)
            return;
        AudioClip clip = Resources.Load<AudioClip>(Packager.AudioPath + type.ToString());
        Play(clip, loop);
    }

    /// <summary>
    /// 播放恐龙叫声，dinosaurId 为恐龙卡牌下标（从0开始）
    /// </summary>
    public void PlaySound(int dinosaurId)
    {
        // Ids are shifted to one-based and padded to two digits: id 0 loads dinosaur_01, and id 9
        // loads dinosaur_10.
        AudioClip clip = Resources.Load<AudioClip>(Packager.AudioPath + "dinosaur_" + (dinosaurId + 1).ToString("00"));
        Play(clip, false);
    }

    private void Play(AudioClip clip, bool loop)
    {
        if (clip == null)
            return;
        // Looping replaces the source's clip, while one-shots overlap whatever is playing. A
        // missing clip is ignored.
        if (loop)
        {
            audioSource.clip = clip;
            audioSource.loop = true;
            audioSource.Play();
        }
        else
        {
            audioSource.PlayOneShot(clip);
        }
    }
}
