/*
 * Shows dialogue loaded from text files in Resources under Dialogue Files, one line per step, with
 * a speaker name and portrait. TriggerDialogue loads the file, opens the panel, tells
 * NestedGameManager, and shows the first line. After that, Return or Space advances while the
 * panel is open and the game is not paused. When the lines run out, EndDialogue raises DialogEnd,
 * clears the list, hides the panel and notifies the manager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NestedDialogue : Singleton<NestedDialogue>
{
    [System.Serializable]
    public struct ImageDict
    {
        public string name;
        public Sprite img, img2;
    }

    public Text Speaker;
    public Text Dialogue;
    public Image Portrait;

    Dictionary<string, Sprite[]> CharacterPortraits = new Dictionary<string, Sprite[]> ();

    public List <ImageDict> CharacterImages;

    public List<string> DialogueList = new List<string>();

    int DialogueIndex;

    public GameObject DialoguePanel;
    public GameObject PausePanel;
    float textTimer;
    bool textComplete = true;
    public float textIncrementTime = 0.1f;
    public AudioClip dialogDing;

    public delegate void OnEndDialog ();
    public static event OnEndDialog DialogEnd;

    void Start ()
    {
        // Each name maps to its two portraits, and a repeated name makes Dictionary.Add throw.
        foreach (ImageDict i in CharacterImages)
        {
            CharacterPortraits.Add (i.name, new Sprite [2] { i.img, i.img2});
        }
    }

    void Update ()
    {
        if (!Singleton<NestedGameManager>.Instance.actuallyPaused && DialoguePanel.activeInHierarchy)
        {
            if (Input.GetKeyDown (KeyCode.Return) || Input.GetKeyDown (KeyCode.Space))
            {
                NextDialogue ();
            }
        }
    }


    void SetDialogue (string speaker, string dialogue)
    {
        Speaker.text = speaker + ":";
        Dialogue.text = dialogue;
    }

    public void TriggerDialogue (string dialogueFilename)
    {
        TextAsset t = Resources.Load ("Dialogue Files/" + dialogueFilename) as TextAsset;
        StringReader r = new StringReader (t.text);
        
        // Splitting only on newline leaves any carriage return on each line. The Trim calls below
        // handle it for the blank-line and speaker checks.
        DialogueList = r.ReadToEnd ().Split (new char[]{'\n'}).ToList ();

        r.Close ();

        // Starting at -1 lets the first NextDialogue step to index 0.
        DialogueIndex = -1;

        DialoguePanel.SetActive (true);
        Singleton <NestedGameManager>.Instance.OnDialogue ();
        NextDialogue ();
    }

    /// <summary>
    /// A line ending in a colon sets the speaker and portrait and then shows the next line as text.
    /// One blank line before it is skipped, and running past the end ends the dialogue. For
    /// example, the lines "Hero:", "Hi", "", "Guard:", "Halt" show Hero saying Hi, then Guard
    /// saying Halt.
    /// </summary>
    public void NextDialogue ()
    {
        Singleton<NestedGameManager>.Instance.source.PlayOneShot (dialogDing);
        if (!IncrementDialogueIndex ())
            return;
        if (DialogueList [DialogueIndex].Trim ().Length == 0)
        {
            if (!IncrementDialogueIndex ())
                return;
        }
        if (DialogueList [DialogueIndex].Trim ().EndsWith (":"))
        {
            Speaker.text = DialogueList [DialogueIndex];
            Speaker.text = Speaker.text.Replace ('*', ' ');
            try
            {
                // An unknown name makes the indexer throw. The exception is caught and logged, and
                // the previous portrait stays.
                Portrait.sprite = CharacterPortraits [DialogueList [DialogueIndex].Trim ().TrimEnd (':')] [0];
                Portrait.GetComponent <PortraitAnimation> ().images = CharacterPortraits [DialogueList [DialogueIndex].Trim ().TrimEnd (':')];
            }
            catch (System.Exception)
            {
                Debug.LogError ("No Character Image for " + DialogueList [DialogueIndex].Trim ().TrimEnd (':'));
            }
            if (!IncrementDialogueIndex ())
                return;
        }
        Dialogue.text = DialogueList [DialogueIndex];
    }

    bool IncrementDialogueIndex ()
    {
        DialogueIndex++;
        if (DialogueIndex >= DialogueList.Count)
        {
            EndDialogue();
            return false;
        }
        return true;
    }

    void EndDialogue ()
    {
        if (DialogEnd != null)
            DialogEnd.Invoke ();
        DialogueIndex = 0;
        DialogueList.Clear ();
        DialoguePanel.SetActive (false);
        Singleton<NestedGameManager>.Instance.OnDialogueEnd ();
    }
}
