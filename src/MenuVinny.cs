/*
 * Animates the main-menu character and runs the menu actions: start, new game plus, quit, and
 * showing or hiding the credits. Setting CurrState hides the idle, run and joy objects and then
 * shows the matching one. StartGame plays the select sound, waits, runs the character right, fades
 * to black and loads GameScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuVinny : KBehavior
{
    public VinnyState CurrState { 
        get { return _currState; }
        // Values other than Idle, Run and Joy change nothing, not even the stored state.
        set {
            if (value == VinnyState.Idle) {
                TurnOffAllObjs ();
                IdleObj.SetActive (true);
                _currState = value;
            }
            if (value == VinnyState.Run) {
                TurnOffAllObjs ();
                RunObj.SetActive (true);
                _currState = value;
            }
            if (value == VinnyState.Joy) {
                TurnOffAllObjs ();
                JoyObj.SetActive (true);
                _currState = value;
            }
        }
    }
    VinnyState _currState;
    public GameObject IdleObj, RunObj, JoyObj, Credits, AllOther, Buttons;
    public Animator Fade;
    public AudioSource MenuAudio, PlaySelect, WannaBeAHero;

    void TurnOffAllObjs ()
    {
        IdleObj.SetActive (false);
        RunObj.SetActive (false);
        JoyObj.SetActive (false);
    }

    public IEnumerator StartNGPlus () {
        // The ngplus preference is set to 1 before the normal start sequence runs, and nothing
        // here clears it.
        PlayerPrefs.SetInt ("ngplus", 1);
        yield return StartCoroutine (StartGame ());
    }

    public IEnumerator StartGame ()
    {
        CurrState = VinnyState.Joy;
        MenuAudio.Stop ();
        PlaySelect.Play ();
        yield return new WaitForSeconds (0.6f);
        WannaBeAHero.Play ();
        CurrState = VinnyState.Run;
        float t = 0;

        // The character moves 5 units per second in world space until t passes 2, about 10 units
        // in total, yielding once per frame.
        while (t <= 2)
        {
            t += Time.deltaTime;
            transform.Translate (Vector3.right * 5f * Time.deltaTime, Space.World);
            yield return null;
        }

        Fade.Play ("fade_to_black");
        yield return new WaitForSeconds(1f);
        Application.LoadLevel ("GameScene");
    }

    public IEnumerator ExitGame ()
    {
        CurrState = VinnyState.Run;
        float t = 0;
        while (t <= 2)
        {
            t += Time.deltaTime;
            transform.Translate (Vector3.right * 5f * Time.deltaTime, Space.World);
            yield return null;
        }

        Application.Quit ();
    }

    public void GoCredits ()
    {
        CurrState = VinnyState.Joy;
        Credits.SetActive (true);
        AllOther.SetActive (false);
    }

    public void FromCredits ()
    {
        CurrState = VinnyState.Idle;
        AllOther.SetActive (true);
        Credits.SetActive (false);
    }

    void Awake ()
    {
        CurrState = VinnyState.Idle;
    }
}
