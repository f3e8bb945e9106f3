/*
 * Central music controller that swaps between background, alert, apocalypse and boss tracks and
 * moves the AudioMixer to a matching named snapshot. Get finds the scene instance once and caches
 * it. Awake starts in the top view, with the CC background paused and the top track playing.
 * SwitchToCC and SwitchToTop read NestedGameManager.alertState to choose the alert or the normal
 * track. The alert begin and end methods pause and resume the background tracks around each alert.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class AudioManager : KBehavior
{
    private static AudioManager instance;
    /// <summary>
    /// If no AudioManager is found, the result is null and the search runs again on the next
    /// access.
    /// </summary>
    public static AudioManager Get
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AudioManager>();
            }
            return instance;
        }
    }

    public AudioMixer Mixer;

    public AudioSource CCBG;
    public AudioSource CCAlert;

    public AudioSource TopBG;
    public AudioSource TopAlert;
    public AudioSource TopAlertLoop;

    public AudioSource Apocalypse;
    public AudioSource Vinny;
    public AudioClip Wizard;

    public AudioSource Boss;

    void Awake()
    {
        // Pause and UnPause pairs keep each background track at its place when the view switches.
        CCBG.Pause();
        TopBG.Play();

        Mixer.FindSnapshot("Top").TransitionTo(0f);
    }

    public void SwitchToCC()
    {
        Print("Switch to CC audio");
        if (Singleton<NestedGameManager>.Instance.alertState)
        {
            CCAlert.Play();
        }
        else
        {
            CCBG.UnPause();
        }

        TopBG.Pause();

        if (Singleton<NestedGameManager>.Instance.alertState)
        {
            Mixer.FindSnapshot("CC Alert").TransitionTo(0);
        }
        else
        {
            Mixer.FindSnapshot("CC").TransitionTo(0);
        }
        
    }

    public void SwitchToTop()
    {
        Print("Switch to top audio");
        if (Singleton<NestedGameManager>.Instance.alertState)
        {
            // During an alert, leaving CC stops the alert track, so the next SwitchToCC starts it
            // again from the beginning with Play.
            CCAlert.Stop();
        }
        else
        {
            CCBG.Pause();
        }

        TopBG.UnPause();

        Mixer.FindSnapshot("Top").TransitionTo(0f);
    }

    public void TopAlertBegin(bool loopAfter)
    {
        Print("top alert music begin");
        // With loopAfter, the loop is stopped and TopLoop starts it again 1.9 seconds after the
        // sting. Without it, a loop that is already playing carries on. HouseController passes
        // true only for the first crisis.
        if (loopAfter)
        {
            TopAlertLoop.Stop();
        }
        Mixer.FindSnapshot("Top Alert").TransitionTo(0);
        TopAlert.Play();

        if (loopAfter)
        {
            StartCoroutine(TopLoop());
        }
    }
    IEnumerator TopLoop()
    {
        yield return new WaitForSeconds(1.9f);
        TopAlertLoop.Play();
    }
    public void TopAlertOver()
    {
        Print("top alert over");
        TopBG.UnPause();
        // A transition time of 1, here and in CCAlertEnd, blends back over one second instead of
        // switching at once.
        Mixer.FindSnapshot("Top").TransitionTo(1);
    }

    public void CCAlertBegin()
    {
        // Does nothing while a crisis is already running, so the CC alert is not restarted on top
        // of it.
        if (HouseController.Get.CrisesHappening)
        {
            return;
        }
        Print("cc alert begin");
        CCBG.Pause();
        CCAlert.Play();
        Mixer.FindSnapshot("CC Alert").TransitionTo(0);
    }

    public void CCAlertEnd()
    {
        Print("cc alert end");
        CCBG.UnPause();
        Mixer.FindSnapshot("CC").TransitionTo(1);
    }

    public void ApocalypseStart()
    {
        CCBG.Pause();
        Apocalypse.Play();
        Mixer.FindSnapshot("Apocalypse").TransitionTo(0);
    }

    /// <summary>
    /// Used for a crisis OverrideAudio clip; VinnySpeak plays Wizard at full volume.
    /// </summary>
    public void VinnyWithClip(AudioClip clip, float volume)
    {
        Vinny.clip = clip;
        Vinny.volume = volume;
        Vinny.Play();
    }

    public void VinnySpeak()
    {
        Vinny.clip = Wizard;
        Vinny.volume = 1f;
        Vinny.Play();
    }

    /// <summary>
    /// A linear five-second fade of the given track. At t = 2.5 the volume is 0.5.
    /// </summary>
    public IEnumerator FadeOut(AudioSource track)
    {
        var t = 0f;
        while (t < 5f)
        {
            t += Time.deltaTime;
            // The volume always starts from 1, whatever the track's earlier volume.
            track.volume = 1 - (t/5f);
            yield return null;
        }
    }

    public void BossMusic()
    {
        CCBG.Stop();
        Boss.Play();
        Mixer.FindSnapshot("Boss").TransitionTo(0f);
    }
    public void BossCredits()
    {
        Boss.Stop();
        CCBG.Play();
        // CCBG starts again from the beginning; Atticus.Die fades it out later. The Boss snapshot
        // is entered again over two seconds.
        Mixer.FindSnapshot("Boss").TransitionTo(2f);
    }
}
