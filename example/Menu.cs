/*
 * Builds the main menu scene: an IntroController holding the video feature, timeline, talking
 * heads, podcast, fade and skip hint, and a MenuVinny with its title, credits page and buttons.
 * Two button sets are made under AllOther, a normal one and one with an NG+ entry. The intro holds
 * both sets, while MenuVinny's Buttons field holds only the normal one. MenuButton makes every
 * button and links it back to MenuVinny with hover art and a hover sound.
 */
using UnityEngine;

public static partial class Scenes
{
    static void Menu()
    {
        Transform canvas = UI("Canvas", null).transform;
        var intro = Obj("Intro", null).AddComponent<IntroController>();
        intro.VideoFeatureCover = Art("VideoFeatureCover", null, 0, 0, false);
        intro.VideoFeatureAnim = Anim("VideoFeature", intro.VideoFeatureCover.transform);
        intro.VideoFeatureAudio = Sound("VideoFeatureAudio", null);
        intro.VideoFeatureTime = 4;
        intro.VideoFeatureAudioWait = 1;
        intro.Timeline = (RectTransform)Picture("Timeline", canvas, 0, -6).transform;
        intro.TimelineAudio = Sound("TimelineAudio", null);
        intro.Speed = 4;
        intro.TalkingHeadsBG = Art("TalkingHeads", null);
        // From the left the heads are Ryan -4, Brad -2, Vinny 2 and Jeff 4. BradAnim and VinnyAnim
        // hold the same animators as Brad.Anim and Vinny.Anim.
        intro.Brad.Anim = intro.BradAnim = Frames("Brad", intro.TalkingHeadsBG.transform, 3, 0.1f, -2);
        intro.Vinny.Anim = intro.VinnyAnim = Frames("PodcastVinny", intro.TalkingHeadsBG.transform, 3, 0.1f, 2);
        intro.Ryan.Anim = Frames("Ryan", intro.TalkingHeadsBG.transform, 3, 0.1f, -4);
        intro.Jeff.Anim = Frames("Jeff", intro.TalkingHeadsBG.transform, 3, 0.1f, 4);
        intro.PodcastAnim = Anim("Podcast", intro.TalkingHeadsBG.transform, 0, -3);
        intro.PodcastAudio = Sound("PodcastAudio", null);
        intro.BradDelay = 0.5f;
        intro.MenuAudio = Sound("MenuAudio", null);
        intro.StingerAudio = Sound("StingerAudio", null);
        intro.Fade = Obj("Fade", null).AddComponent<Animator>();
        intro.ClickToSkip = Label("ClickToSkip", canvas, "Click to skip", 0, -4, false).gameObject;
        intro.MouseUpLen = 2;

        GameObject menuObjs = intro.MenuObjs = Obj("MenuObjs", null);
        MenuVinny vinny = Obj("MenuVinny", null, -4, -2).AddComponent<MenuVinny>();
        intro.MenuVinny = vinny.gameObject;
        vinny.IdleObj = Art("MenuVinnyIdle", vinny.transform);
        vinny.RunObj = Art("MenuVinnyRun", vinny.transform);
        vinny.JoyObj = Art("MenuVinnyJoy", vinny.transform);
        vinny.AllOther = Obj("AllOther", menuObjs.transform);
        Art("Title", vinny.AllOther.transform, 0, 3);
        vinny.Credits = Obj("Credits", menuObjs.transform, 0, 0, false);
        Label("CreditsText", vinny.Credits.transform, "Made by the Vinny team", 0, 2);
        // MenuVinny reuses the intro's Fade animator and MenuAudio source instead of making its
        // own.
        vinny.Fade = intro.Fade;
        vinny.MenuAudio = intro.MenuAudio;
        vinny.PlaySelect = Sound("PlaySelect", null);
        vinny.WannaBeAHero = Sound("WannaBeAHero", null);
        vinny.Debugging = true;

        // The normal set stacks Play, Credits and Exit at y 1, 0 and -1. The NG+ set puts NG+ at 0
        // and moves Credits and Exit down to -1 and -2.
        intro.normalButtons = vinny.Buttons = Obj("NormalButtons", vinny.AllOther.transform);
        MenuButton("Play", intro.normalButtons, vinny, 1).Play = true;
        MenuButton("Credits", intro.normalButtons, vinny, 0).Credits = true;
        intro.exitButton = MenuButton("Exit", intro.normalButtons, vinny, -1).gameObject;
        // Exit is flagged through GetComponent because the intro keeps only the GameObject.
        intro.exitButton.GetComponent<MainMenuButton>().Exit = true;
        intro.ngPlusButtons = Obj("NGPlusButtons", vinny.AllOther.transform);
        MenuButton("Play", intro.ngPlusButtons, vinny, 1).Play = true;
        MenuButton("NG+", intro.ngPlusButtons, vinny, 0).NGPlus = true;
        MenuButton("Credits", intro.ngPlusButtons, vinny, -1).Credits = true;
        intro.exitButton1 = MenuButton("Exit", intro.ngPlusButtons, vinny, -2).gameObject;
        intro.exitButton1.GetComponent<MainMenuButton>().Exit = true;
        // Back sits on the credits page rather than in either button set.
        MenuButton("Back", vinny.Credits, vinny, -3).Back = true;
    }

    /// <summary>
    /// Buttons sit at x 4 within their set. The hover art and hover sound are children named after
    /// the button, for example "PlayHover".
    /// </summary>
    static MainMenuButton MenuButton(string name, GameObject set, MenuVinny vinny, float y)
    {
        MainMenuButton button = Art(name, set.transform, 4, y).AddComponent<MainMenuButton>();
        button.MenuVinny = vinny;
        button.HoverObj = Art(name + "Hover", button.transform);
        button.HoverSound = Sound(name + "HoverSound", button.transform);
        return button;
    }

}
