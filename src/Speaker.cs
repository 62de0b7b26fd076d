/*
 * Plays the game's sound effects through one shared AudioSource, as a singleton other code reaches
 * via Singleton<Speaker>.Instance. Each Play method reads the sound setting from DataSetting on
 * every call, so muting takes effect at once, and then fires its clip with PlayOneShot so that
 * effects can overlap.
 */
using UnityEngine;
using UnityEngine.UI;

public class Speaker : Singleton<Speaker>
{
    /// <summary>
    /// Must be assigned before Awake runs, which dereferences it.
    /// </summary>
    public AudioSource mSound;

    /// <summary>
    /// Each clip is played as it stands; a clip left unassigned is passed to PlayOneShot as null.
    /// </summary>
    public AudioClip mAudioShoot;
    public AudioClip mAudioJump;
    public AudioClip mAudioCollect;
    public AudioClip mAudioDead;
    public AudioClip mAudioGameOver;
    public AudioClip mAudioHitDoubleSize;
    public AudioClip mAudioHitDoubleBall;
    public AudioClip mAudioHitRankUp;
    public AudioClip mAudioHitCoin;
    public AudioClip mAudioShowGift;

    private void Awake()
    {
        // Re-enables the source in case it was saved disabled, since a disabled AudioSource cannot
        // play.
        mSound.enabled = true;
    }

    public void PlayShoot()
    {
        // Returning early keeps muted calls silent without touching the source.
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioShoot);
    }

    public void PlayJump()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioJump);
    }

    public void PlayCollect()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioCollect);
    }

    public void PlayDead()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioDead);
    }

    public void PlayGameOver()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioGameOver);
    }

    public void PlayHitDoubleSize()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioHitDoubleSize);
    }

    public void PlayHitDoubleBall()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioHitDoubleBall);
    }

    public void PlayHitRankUp()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioHitRankUp);
    }

    public void PlayHitCoin()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioHitCoin);
    }

    public void PlayShowGift()
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
        {
            return;
        }
        mSound.PlayOneShot(mAudioShowGift);
    }
}
