/*
 * Drives the scenes from the console. Main sets the debug flag, starts the menu and passes each
 * input line to Commands.Run until the application quits, input ends or a line reads quit. Run
 * splits the line and dispatches it: key and click advance one engine frame and wait advances
 * many, while axis, button, hover and unhover only change state for later frames. Show prints what
 * each renderer, image, text, animator or audio source presents at that moment.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The engine player's part: builds the scenes and runs frames from typed commands.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Set before Start so that House reads it when the house scene is built.
        Scenes.HouseDebug = args.Contains("debug");
        Scenes.Start("Menu");
        string line;
        // Stops on Application.quitting, at end of input when ReadLine returns null, or on a line
        // that is quit with surrounding spaces allowed.
        while (!Application.quitting && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            Commands.Run(line);
    }
}

public static class Commands
{
    public static void Run(string line)
    {
        // Runs of spaces collapse, so "click   Kitchen" gives the words click and Kitchen. rest is
        // every word after the first, rejoined with single spaces.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "wait":
                float seconds;
                if (Number(rest, out seconds))
                    Wait(seconds);
                break;
            case "click":
                Click(words, rest);
                break;
            case "key":
                KeyCode key;
                // Names are matched case-sensitively, so "key Return" works and "key return"
                // prints no key.
                if (!Enum.TryParse(rest, out key))
                {
                    Console.WriteLine("no key " + rest);
                    return;
                }
                Input.PressKey(key);
                Engine.Frame();
                break;
            case "axis":
                float value;
                // The last word is the value and the words between form the axis name, so "axis
                // Mouse X 0.5" sets "Mouse X" to 0.5. With fewer than three words the empty string
                // fails Number, and no frame runs here.
                if (Number(words.Length > 2 ? words.Last() : string.Empty, out value))
                    Input.SetAxis(string.Join(" ", words.Skip(1).Take(words.Length - 2)), value);
                break;
            case "button":
            case "hover":
            case "unhover":
                Button(words[0], rest);
                break;
            case "show":
                Show(rest);
                break;
            default:
                Console.WriteLine("unknown command " + words[0]);
                break;
        }
    }

    static bool Number(string word, out float value)
    {
        // Invariant culture makes the dot the decimal mark whatever the machine's locale.
        if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return true;
        Console.WriteLine("not a number: " + word);
        return false;
    }

    public static void Wait(float seconds)
    {
        // At 60 frames per second, wait 0.5 runs 30 frames. Math.Round rounds halves to even, so
        // 2.5 frames becomes 2, and zero or negative seconds run none.
        for (int i = 0; i < Math.Round(seconds * 60); i++)
            Engine.Frame();
    }

    static void Click(string[] words, string rest)
    {
        float x, y;
        // Exactly two numbers mean a point; anything else is an object name, so "click 1 2 3"
        // looks up an object named "1 2 3".
        if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            Input.Click(new Vector3(x, y, 0));
        else if (GameObject.Find(rest) != null)
            Input.Click(GameObject.Find(rest).transform.position);
        else
        {
            Console.WriteLine("nothing named " + rest);
            return;
        }
        // One frame lets the click take effect; a failed lookup returns before it.
        Engine.Frame();
    }

    /// <summary>What the UI event system does for a menu button under the pointer.</summary>
    static void Button(string what, string name)
    {
        // Acts at once without running a frame, so results show after the next wait, key or click.
        GameObject go = GameObject.Find(name);
        MainMenuButton button = go == null ? null : go.GetComponent<MainMenuButton>();
        if (button == null)
            Console.WriteLine("no button " + name);
        else if (what == "button")
            button.OnClick();
        else if (what == "hover")
            button.Hover();
        else
            button.EndHover();
    }

    /// <summary>What would be drawn and heard now, under the named object or everywhere.</summary>
    static void Show(string name)
    {
        // With no name, everything is shown, plus playing audio and the mixer; with a name, output
        // is limited to that object's subtree and audio is left out.
        GameObject root = name.Length == 0 ? null : GameObject.Find(name);
        if (name.Length > 0 && root == null)
        {
            Console.WriteLine("nothing named " + name);
            return;
        }
        // Each component that Drawn reports prints its name, its world position and what it shows.
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>().Where(c => root == null || Under(c.transform, root.transform)))
        {
            string what = Drawn(c);
            if (what != null)
                Console.WriteLine("  " + c.name + " " + c.transform.position + " " + what);
        }
        if (root != null)
            return;
        foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying))
            Console.WriteLine("  audio " + a.name);
        if (AudioManager.Get != null && AudioManager.Get.Mixer.current != null)
            Console.WriteLine("  mixer " + AudioManager.Get.Mixer.current.name);
    }

    static bool Under(Transform t, Transform root)
    {
        // Walks up through the parents, and counts the root itself as under.
        return t == root || (t.parent != null && Under(t.parent, root));
    }

    /// <summary>
    /// Each component reports under its own type, and only when enabled and not empty. An image
    /// below full fill adds its fill with two decimals, so 0.5 prints fill 0.50. An animator
    /// reports its current state, or else its last trigger.
    /// </summary>
    static string Drawn(Component c)
    {
        var sprite = c as SpriteRenderer;
        if (sprite != null && sprite.enabled && sprite.sprite != null)
            return "sprite " + sprite.sprite.name;
        var mesh = c as MeshRenderer;
        if (mesh != null && mesh.enabled)
            return "texture " + (mesh.material.mainTexture != null ? mesh.material.mainTexture.name : "none");
        var image = c as Image;
        if (image != null && image.enabled)
            return "image " + (image.sprite != null ? image.sprite.name : "none") + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00") : string.Empty);
        var text = c as Text;
        if (text != null && text.enabled && text.text.Length > 0)
            return "text \"" + text.text + "\"";
        var anim = c as Animator;
        string state = anim == null ? null : anim.currentState ?? anim.triggers.LastOrDefault();
        if (state != null)
            return "animation " + state;
        var source = c as AudioSource;
        if (source != null && source.lastOneShot != null)
            return "one-shot " + source.lastOneShot.name;
        return null;
    }
}
