/*
 * Starts a dialogue file when the player enters this trigger. It can also reveal an object that
 * Start hid, hide another object, and destroy itself. With OnlyTriggerOnce set, it fires only on
 * the first entry.
 */
using UnityEngine;

public class NestedDialogueTrigger : MonoBehaviour
{
    public string FileName = string.Empty;
    bool done;
    public bool OnlyTriggerOnce = true;
    public GameObject ObjectToAwaken;
    public GameObject ObjectToHide;
    public bool DestroySelf;

    void Start ()
    {
        if (ObjectToAwaken != null)
            ObjectToAwaken.SetActive (false);
    }

    void OnTriggerEnter2D (Collider2D col)
    {
        if (col.tag == "Player")
        {
            // done is set even when repeats are allowed.
            if (!OnlyTriggerOnce || !done)
            {
                done = true;
                Singleton<NestedDialogue>.Instance.TriggerDialogue (FileName);
                if (ObjectToAwaken != null)
                {
                    ObjectToAwaken.SetActive (true);
                }
                if (ObjectToHide != null)
                {
                    ObjectToHide.SetActive (false);
                }
                if (DestroySelf)
                    Destroy (gameObject);
            }
        }
    }
}
