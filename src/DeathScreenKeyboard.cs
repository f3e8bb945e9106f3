/*
 * Handles the keyboard on the death screen. Pressing Return asks NestedGameManager to revive the
 * player, and input is ignored while the manager's actuallyPaused flag is set.
 */
using UnityEngine;

public class DeathScreenKeyboard : MonoBehaviour
{
    private bool continueSelected = true;
    public RectTransform continueButton;
    public RectTransform quitButton;
    public RectTransform cursor;

    void Start ()
    {

    }

    void OnEnable ()
    {
        // The selection resets each time the screen is shown.
        continueSelected = true;
    }

    void Update ()
    {
        if (Singleton<NestedGameManager>.Instance.actuallyPaused)
            return;
        if (Input.GetKeyDown (KeyCode.Return))
        {
            if (continueSelected)
                Singleton<NestedGameManager>.Instance.OnRevive ();
            else
                Singleton<NestedGameManager>.Instance.OnRevive ();
        }
    }
}
