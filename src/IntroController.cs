/*
 * Plays the menu intro. After the game it plays a short stinger. Otherwise it plays a video
 * feature, a scrolling timeline and a timed podcast exchange, and then shows the menu. Awake
 * chooses the normal or new-game-plus buttons from PlayerPrefs. If fromGame is 1, it runs Stinger
 * and returns; otherwise it hides the menu and starts Run. Run runs Vid and TL in turn. The skip
 * flags let a restarted Run jump past sections that are done. Update skips in two steps: any key
 * shows a click prompt for MouseUpLen seconds, and a left click during it cancels the current
 * section.
 */
using UnityEngine;
using System.Collections;

public class IntroController : MonoBehaviour
{
    public bool skipIntro, skipVideo, skipTimeline;
    public GameObject VideoFeatureCover;
    public GameObject TalkingHeadsBG;

    public AudioSource VideoFeatureAudio;
    public Animator VideoFeatureAnim;
    public float VideoFeatureTime;
    public float VideoFeatureAudioWait;

    public SpriteAnimator BradAnim;
    public SpriteAnimator VinnyAnim;
    public AudioSource PodcastAudio;
    public Animator PodcastAnim;

    public AudioSource MenuAudio;
    public GameObject MenuObjs;

    public RectTransform Timeline;
    public GameObject MenuVinny;

    public float Speed;
    public AudioSource TimelineAudio;

    public float BradDelay;

    public Animator Fade;
    public AudioSource StingerAudio;
    public GameObject ClickToSkip;

    public bool InVid, InTimeline, InPod;
    public float StartMouseUp;
    public bool MouseUp;
    public float MouseUpLen;

    public GameObject normalButtons, ngPlusButtons;

    public GameObject exitButton;
    public GameObject exitButton1;

    /// <summary>
    /// Serializable so each speaker's animator is set in the inspector. Talk animates for the given
    /// seconds and then stops, and callers yield on it to order the lines.
    /// </summary>
    [System.Serializable]
    public class Duder
    {
        public SpriteAnimator Anim;

        public IEnumerator Talk(float seconds)
        {
            Anim.BeginAnimate();
            yield return new WaitForSeconds(seconds);
            Anim.StopAnimate();
        }
    }

    public Duder Brad;
    public Duder Vinny;
    public Duder Ryan;
    public Duder Jeff;

    public bool NGPlus;

    void Awake()
    {
        // GetInt returns 0 for a missing key, so a fresh install shows the normal buttons.
        if (PlayerPrefs.GetInt("ngplusUnlocked") == 1)
        {
            NGPlus = true;
            normalButtons.SetActive(false);
            ngPlusButtons.SetActive(true);
        }
        else
        {
            normalButtons.SetActive(true);
            ngPlusButtons.SetActive(false);
        }

        // Atticus.Die sets fromGame to 1 before loading this scene. Stinger sets it back to 0, so
        // the next launch plays the full intro.
        if (PlayerPrefs.GetInt("fromGame") == 1)
        {
            StartCoroutine(Stinger());
            return;
        }
        else
        {
            MenuObjs.SetActive(false);
            MenuVinny.SetActive(false);
            // Run is started again the same way after each skip.
            StartCoroutine("Run");
        }

        if (Application.isWebPlayer)
        {
            exitButton.SetActive(false);
            exitButton1.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A click while the prompt is up stops the current section's audio and marks it, and the
        // sections before it, as skipped. It then stops all coroutines and starts Run again, which
        // goes on at the next section. For example, a click during the timeline sets skipVideo and
        // skipTimeline, so Run goes straight to the podcast.
        if (MouseUp && Input.GetMouseButtonDown(0))
        {
            MouseUp = false;
            ClickToSkip.SetActive(false);
            if (InVid)
            {
                InVid = false;
                VideoFeatureAudio.Stop();
                VideoFeatureCover.SetActive(false);
                skipVideo = true;
                StopAllCoroutines();
                StartCoroutine("Run");
            }
            else if (InTimeline)
            {
                InTimeline = false;
                TimelineAudio.Stop();
                Timeline.gameObject.SetActive(false);
                skipVideo = true;
                skipTimeline = true;
                StopAllCoroutines();
                StartCoroutine("Run");
            }
            else if (InPod)
            {
                // Skipping the podcast sets skipIntro, so the restarted Run clears InPod, plays
                // menu music and shows the menu.
                PodcastAudio.Stop();
                skipIntro = true;
                StopAllCoroutines();
                StartCoroutine("Run");

            }
            return;
        }
        else if (Input.anyKeyDown && (InTimeline || InVid || InPod))
        {
            // The key press that opens the prompt never skips by itself: MouseUp was still false
            // when the first branch was checked, so a second click is needed.
            StartMouseUp = Time.time;
            MouseUp = true;
            ClickToSkip.SetActive(true);
        }
        else if (MouseUp && (Time.time - StartMouseUp > MouseUpLen))
        {
            // The prompt hides after MouseUpLen seconds with no click.
            MouseUp = false;
            ClickToSkip.SetActive(false);
        }
    }

    IEnumerator Stinger()
    {
        MenuObjs.SetActive(false);
        TalkingHeadsBG.SetActive(true);
        PodcastAnim.gameObject.SetActive(true);
        Fade.gameObject.SetActive(true);
        Fade.Play("fade_in_sprite");
        PlayerPrefs.SetInt("fromGame", 0);
        // From the start of the fade, the menu appears after about 4.2 seconds: 1.5 + 0.1 + 0.7 +
        // 0.2 + 1 + 0.2 + 0.5.
        yield return new WaitForSeconds(1.5f);
        StingerAudio.Play();
        yield return new WaitForSeconds(.1f);
        yield return StartCoroutine(Ryan.Talk(.7f));
        yield return StartCoroutine(Jeff.Talk(.2f));
        yield return StartCoroutine(Ryan.Talk(1f));
        yield return StartCoroutine(Jeff.Talk(.2f));
        yield return new WaitForSeconds(.5f);
        MenuAudio.Play();
        PodcastAnim.gameObject.SetActive(false);
        MenuObjs.SetActive(true);
        MenuVinny.SetActive(true);
    }

    IEnumerator Vid()
    {
        InVid = true;
        VideoFeatureCover.SetActive(true);
        VideoFeatureAnim.Play("video feature");
        // Audio starts VideoFeatureAudioWait seconds in, and the section ends VideoFeatureTime
        // seconds after it began. For example, 10 and 2 give audio at 2 s and an end at 10 s.
        yield return new WaitForSeconds(VideoFeatureAudioWait);
        VideoFeatureAudio.Play();
        yield return new WaitForSeconds(VideoFeatureTime - VideoFeatureAudioWait);
        InVid = false;
    }

    IEnumerator TL()
    {
        InTimeline = true;
        yield return new WaitForSeconds(.5f);
        TimelineAudio.Play();
        // Scrolls the timeline up until its anchored y reaches 0, then holds for 3 seconds before
        // stopping its audio.
        while (Timeline.anchoredPosition.y < 0)
        {
            Timeline.transform.Translate(Vector3.up * Speed * Time.deltaTime, Space.World);
            yield return null;
        }
        yield return new WaitForSeconds(3f);
        TimelineAudio.Stop();
        InTimeline = false;
    }

    IEnumerator Run()
    {

        if (!skipIntro)
        {
            //hide talking head stuff
            TalkingHeadsBG.SetActive(false);

            //start video feature
            if (!skipVideo)
            {
                yield return StartCoroutine("Vid");
            }
            // These run even for skipped sections, so whatever a cancelled Vid or TL left showing
            // is hidden.
            VideoFeatureCover.SetActive(false);

            //timeline
            if (!skipTimeline)
            {
                yield return StartCoroutine("TL");
            }
            Timeline.gameObject.SetActive(false);

            //talking head
            InPod = true;
            // InPod was set just above, so a skip from here on ends the whole intro.
            TalkingHeadsBG.SetActive(true);
            // The talk lengths and gaps are fixed offsets from the moment PodcastAudio starts,
            // which is BradDelay seconds in.
            yield return new WaitForSeconds(BradDelay);
            PodcastAudio.Play();
            print("brad start");
            yield return StartCoroutine(Brad.Talk(1.7f));

            yield return new WaitForSeconds(.15f);
            yield return StartCoroutine(Brad.Talk(.5f));
            print("brad stop");
            yield return new WaitForSeconds(.45f);
            print("vinny start");
            yield return StartCoroutine(Vinny.Talk(.3f));
            print("vinny stop");
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(Brad.Talk(1f));
            yield return new WaitForSeconds(.6f);
            yield return StartCoroutine(Vinny.Talk(.3f));
            yield return new WaitForSeconds(.2f);
            yield return StartCoroutine(Vinny.Talk(.5f));
            yield return new WaitForSeconds(1f);
            // Sets PodcastAnim's Play trigger and waits 1.95 seconds before the menu.
            PodcastAnim.SetTrigger("Play");
            yield return new WaitForSeconds(1.95f);
            InPod = false;
        }
        // Also clears InPod on the skipIntro path, which never enters the block above.
        InPod = false;

        //menu music
        MenuAudio.Play();
        PodcastAnim.gameObject.SetActive(false);

        MenuObjs.SetActive(true);
        MenuVinny.SetActive(true);
    }
}
