/*
 * Plays the game's music and sound effects through two AudioSources, one for background music and
 * one for one-shot effects, and is reached from other scripts through the static GetInstance.
 * Awake stores the instance and mutes both sources, so nothing is heard until SetMute(false) is
 * called. Background music switches between the menu clip and the gameplay clips, and the index of
 * the playing gameplay clip is tracked so that a track that is already playing is not restarted.
 * Effects use PlayOneShot, so several can overlap on the one source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioControl : MonoBehaviour
{
    /// <summary>
    /// Gameplay tracks. The random choice in PlayGameBGM only picks indices 0 to 2, so index 3
    /// plays only when it is asked for directly.
    /// </summary>
    public AudioClip[] gamebgm = new AudioClip[4];
    public AudioClip menu;

    public AudioClip[] ropeout = new AudioClip[2];
    public AudioClip ropeoutback;
    public AudioClip ropesuc;
    public AudioClip ropefail;

    public AudioClip cheers;
    public AudioClip timeup;

    public AudioClip reward4;
    public AudioClip reward6;
    public AudioClip gamefail;

    public AudioClip ropecowback;

    public AudioClip flyup;
    public AudioClip dropdown;

    public AudioClip kickrope;
    public AudioClip ropebroken;

    public AudioSource audioBgm;
    public AudioSource audioEffect;

    /// <summary>
    /// Index into gamebgm of the playing gameplay track, or -1 while the menu clip is playing or
    /// nothing has been chosen yet.
    /// </summary>
    private int currentPlayGameBgmId = -1;



    private static AudioControl _instance;
    public static AudioControl GetInstance()
    {
        return _instance;
    }
    void Awake()
    {
        _instance = gameObject.GetComponent<AudioControl>();
        SetMute(true);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void PlayMenuBGM()
    {
        if (audioBgm.clip != menu)
        {
            // Clearing the id here means a later PlayGameBGM(-2) picks a new random gameplay track
            // instead of keeping one.
            currentPlayGameBgmId = -1;
            audioBgm.Stop();
            audioBgm.clip = menu;
            audioBgm.Play();
        }
    }
    public void PlayGameBGM(int i)
    {
        // -2 keeps a gameplay track that is already playing. For example, with id 1 playing it
        // returns at once, but after PlayMenuBGM (id -1) it falls through to a random pick.
        if (i == -2)
        {
            if (0 <= currentPlayGameBgmId && currentPlayGameBgmId <= 2) return;
            i = -1;
        }
        if (i == -1)
        {
            // The integer overload excludes the upper bound, so this yields 0, 1 or 2.
            i = Random.Range(0, 3);
        }
        if (currentPlayGameBgmId != i)
        {
            currentPlayGameBgmId = i;
            audioBgm.Stop();
            // An index outside the array still stops the music and is recorded, but no clip is
            // assigned, so the music stays silent.
            if (i >= 0 && i < gamebgm.Length)
            {
                audioBgm.clip = gamebgm[i];
                audioBgm.Play();
            }
        }
    }

    public void PlayCheers()
    {
        audioEffect.PlayOneShot(cheers);

    }
    public void PlayRopeOut()
    {
        var value = Random.Range(0, ropeout.Length);
        audioEffect.PlayOneShot(ropeout[value]);
    }
    public void PlayRopeOutBack()
    {
        audioEffect.PlayOneShot(ropeoutback);

    }
    public void PlayRopeBroken()
    {
        audioEffect.PlayOneShot(ropebroken);
    }
    public void PlayFlyUp()
    {
        audioEffect.PlayOneShot(flyup);
    }
    public void PlayDropDown()
    {
        audioEffect.PlayOneShot(dropdown);
    }
    public void PlayKickRope(float delaytime)
    {

        StartCoroutine(DelayPlayKickRope(delaytime));

    }
    IEnumerator DelayPlayKickRope(float delaytime)
    {
        yield return new WaitForSeconds(delaytime);
        PlayKickRope();
    }
    public void PlayKickRope()
    {
        audioEffect.PlayOneShot(kickrope);
    }

    public void PlayRopeSuc()
    {
        audioEffect.PlayOneShot(ropesuc);
    }
    public void PlayRopeFail()
    {
        audioEffect.PlayOneShot(ropefail);
    }
    public void PlayRopeCowBack()
    {
        audioEffect.PlayOneShot(ropecowback);
    }
    public void PlayGameFail()
    {
        audioEffect.PlayOneShot(gamefail);

    }
    public void PlayReward4()
    {
        audioEffect.PlayOneShot(reward4);

    }
    public void PlayReward6()
    {
        audioEffect.PlayOneShot(reward6);
    }
    public void PlayTimeUp()
    {
        audioEffect.PlayOneShot(timeup);
    }
    /// <summary>
    /// Stop halts everything on the shared effect source, not only the time-up clip.
    /// </summary>
    public void StopPlayTimeUp()
    {
        if(audioEffect.isPlaying)
        audioEffect.Stop();
    }
    public void SetBgmVolume(float f)
    {
        // Values outside 0 to 1 are ignored, and so is NaN, because both comparisons are false for
        // it.
        if (!(f >= 0 && f <= 1)) return;
        audioBgm.volume = f;
    }
     public void SetEffectVolume(float f)
    {
        if (!(f >= 0 && f <= 1)) return;
        audioEffect.volume = f;
    }
    public void SetMute(bool ifstop)
    {
        audioBgm.mute = ifstop;
        audioEffect.mute = ifstop;
    }
}
