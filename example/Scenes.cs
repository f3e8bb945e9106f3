/*
 * Builds the game's scenes from code. Start registers one builder per scene name with Engine,
 * queues the first scene through SceneManager and runs one frame; the load at the end of that
 * frame calls the builder. The helpers below create a named object under a parent, at a local x
 * and y with z at zero, and then add one component to it: a sprite, an animator, a sound, a frame
 * list, a UI text or an image. Each component gets an asset built from the object's own name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The two scenes as the editor would have saved them, with blank placeholders for art and sound.</summary>
public static partial class Scenes
{
    /// <summary>Registers the scenes and loads one, as the player does at its start.</summary>
    public static void Start(string scene)
    {
        Engine.Register("Menu", Menu);
        Engine.Register("GameScene", GameScene);
        // LoadScene only marks the scene as pending. The Frame call that follows is what runs the
        // registered builder, at the end of that frame, so Start must be called after both
        // Register calls.
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>
    /// Builder registered under "GameScene". It builds the house first and the computer game
    /// second, so the house's objects are created first.
    /// </summary>
    static void GameScene()
    {
        House();
        ComputerGame();
    }

    /// <summary>
    /// The parent is set before the position, so x and y are local to that parent. With a null
    /// parent they are world coordinates. Active state is applied last, so passing false leaves the
    /// object inactive from the start.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Adds a SpriteRenderer whose sprite takes the object's name. Anim and Frames build on this
    /// and on Obj.
    /// </summary>
    static GameObject Art(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        GameObject go = Obj(name, parent, x, y, active);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
        return go;
    }

    static Animator Anim(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        return Art(name, parent, x, y, active).AddComponent<Animator>();
    }

    static AudioSource Sound(string name, Transform parent)
    {
        AudioSource source = Obj(name, parent).AddComponent<AudioSource>();
        source.clip = new AudioClip(name);
        return source;
    }

    /// <summary>
    /// For example, count 3 and name "Fire" give textures "Fire_0", "Fire_1" and "Fire_2", in that
    /// order. A count of 0 gives an empty list.
    /// </summary>
    static SpriteAnimator Frames(string name, Transform parent, int count, float step, float x = 0, float y = 0)
    {
        SpriteAnimator anim = Obj(name, parent, x, y).AddComponent<SpriteAnimator>();
        anim.SpriteList = Enumerable.Range(0, count).Select(i => new Texture(name + "_" + i)).ToList<Texture>();
        anim.TimeStep = step;
        return anim;
    }

    static GameObject UI(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        // Works like Obj but creates the object with a RectTransform, which the Text and Image
        // components added by Label and Picture sit on.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text, float x = 0, float y = 0, bool active = true)
    {
        Text label = UI(name, parent, x, y, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Picture(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        Image image = UI(name, parent, x, y, active).AddComponent<Image>();
        image.sprite = new Sprite(name);
        return image;
    }
}
