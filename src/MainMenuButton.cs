/*
 * Handles a main-menu button whose role is set by its boolean flags and carried out through
 * MenuVinny. Hovering shows a highlight object and plays a sound. Play, Exit and NGPlus lock every
 * MainMenuButton in the scene before starting their MenuVinny coroutine, so no button responds
 * during the transition.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuButton : MonoBehaviour
{
    public bool Play, Credits, Exit, Back, NGPlus;
    public MenuVinny MenuVinny;
    public bool Selectable = true;

    public GameObject HoverObj;
    public AudioSource HoverSound;

    void Awake ()
    {
        HoverObj.SetActive (false);
    }

    public void OnClick ()
    {
        if (!Selectable)
            return;
        // The flags are checked in order, so if several are set, only the first of Play, Credits,
        // Exit, Back and NGPlus acts.
        if (Play)
        {
            foreach (MainMenuButton b in FindObjectsOfType<MainMenuButton> ())
            {
                b.Selectable = false;
            }
            StartCoroutine (MenuVinny.StartGame ());
        }
        else if (Credits)
        {
            MenuVinny.GoCredits ();
        }
        else if (Exit)
        {
            foreach (MainMenuButton b in FindObjectsOfType<MainMenuButton> ())
            {
                b.Selectable = false;
            }
            StartCoroutine (MenuVinny.ExitGame ());
        }
        else if (Back)
        {
            MenuVinny.FromCredits ();
        }
        else if (NGPlus)
        {
            foreach (MainMenuButton b in FindObjectsOfType<MainMenuButton> ())
            {
                b.Selectable = false;
            }
            StartCoroutine (MenuVinny.StartNGPlus ());
        }
        HoverObj.SetActive (false);
    }

    public void Hover ()
    {
        if (!Selectable)
            return;
        HoverObj.SetActive (true);
        HoverSound.Play ();
    }

    public void EndHover ()
    {
        if (!Selectable)
            return;
        HoverObj.SetActive (false);
    }
}
