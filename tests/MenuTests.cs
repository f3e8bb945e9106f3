/*
 * xUnit tests that start the Menu scene and check the intro sequence, which runs from the video
 * feature to the timeline, the podcast and then the menu. They also cover skipping, the stinger
 * shown on return from the game, the menu buttons and New Game Plus. Input goes through Commands
 * text commands and Commands.Wait, and state is read from the IntroController found in the scene
 * and from PlayerPrefs. ToMenu reaches the menu by skipping the three intro parts in order, so the
 * button tests start from there.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    static IntroController Intro { get { return Object.FindObjectOfType<IntroController>(); } }

    static GameObject Find(string name) { return GameObject.Find(name); }

    /// <summary>Whether the animator shows another frame a little later.</summary>
    static bool Animating(SpriteAnimator anim)
    {
        // Compares the material's texture reference before and after a 0.15 s wait. A different
        // texture means the animator has moved to another frame.
        Texture before = anim.GetComponent<MeshRenderer>().material.mainTexture;
        Commands.Wait(0.15f);
        return before != anim.GetComponent<MeshRenderer>().material.mainTexture;
    }

    static void Skip()
    {
        // A key press followed by a click. In M2 a lone click only shows the skip prompt, while
        // this pair moves on one intro part.
        Commands.Run("key Space");
        Commands.Run("click 0 0");
    }

    static void ToMenu()
    {
        Scenes.Start("Menu");
        // The short wait lets the scene start before three skips pass the video, the timeline and
        // the podcast.
        Commands.Run("wait 0.2");
        Skip();
        Skip();
        Skip();
    }

    [Fact]
    public void M1_IntroPlaysVideoTimelinePodcastThenMenu()
    {
        Scenes.Start("Menu");
        IntroController intro = Intro;
        Assert.True(intro.InVid && intro.VideoFeatureCover.activeInHierarchy);
        Assert.Equal("video feature", intro.VideoFeatureAnim.currentState);
        Assert.False(intro.VideoFeatureAudio.isPlaying);
        // The video audio starts only after VideoFeatureAudioWait.
        Commands.Wait(intro.VideoFeatureAudioWait + 0.1f);
        Assert.True(intro.VideoFeatureAudio.isPlaying);
        Commands.Wait(intro.VideoFeatureTime);
        Assert.True(intro.InTimeline);
        Assert.False(intro.VideoFeatureCover.activeInHierarchy);
        Commands.Wait(2.5f);
        // By now the timeline has scrolled to y = 0, to within 0.1.
        Assert.Equal(0, intro.Timeline.anchoredPosition.y, 0.1);
        Assert.True(intro.InTimeline && intro.TimelineAudio.isPlaying);
        Commands.Wait(3);
        Assert.True(intro.InPod && intro.TalkingHeadsBG.activeInHierarchy);
        // While the podcast plays, Brad's animator changes frames and Vinny's does not.
        Assert.True(intro.PodcastAudio.isPlaying && Animating(intro.BradAnim));
        Assert.False(Animating(intro.VinnyAnim));
        Commands.Wait(10);
        Assert.Contains("Play", intro.PodcastAnim.triggers);
        Assert.True(intro.MenuAudio.isPlaying && intro.MenuObjs.activeInHierarchy && intro.MenuVinny.activeInHierarchy);
        Assert.False(intro.InPod);
    }

    [Fact]
    public void M2_KeyShowsPromptAndClickSkipsEachPart()
    {
        Scenes.Start("Menu");
        IntroController intro = Intro;
        Commands.Run("click 0 0");
        Assert.True(intro.ClickToSkip.activeInHierarchy);
        Commands.Wait(intro.MouseUpLen + 0.1f);
        Assert.False(intro.ClickToSkip.activeInHierarchy);
        Assert.True(intro.InVid);
        Skip();
        Assert.False(intro.ClickToSkip.activeInHierarchy);
        Assert.True(intro.InTimeline && !intro.InVid);
        Skip();
        Assert.True(intro.InPod && !intro.Timeline.gameObject.activeInHierarchy);
        Skip();
        Assert.True(intro.MenuObjs.activeInHierarchy && intro.MenuAudio.isPlaying);
        Assert.False(intro.InPod);
    }

    [Fact]
    public void M3_BackFromGamePlaysStinger()
    {
        PlayerPrefs.SetInt("fromGame", 1);
        Scenes.Start("Menu");
        IntroController intro = Intro;
        // Loading the menu resets the fromGame flag to 0 and plays a fade and the stinger instead
        // of the video intro.
        Assert.Equal(0, PlayerPrefs.GetInt("fromGame"));
        Assert.Equal("fade_in_sprite", intro.Fade.currentState);
        Assert.False(intro.MenuObjs.activeInHierarchy || intro.VideoFeatureCover.activeInHierarchy);
        Commands.Wait(1.7f);
        Assert.True(intro.StingerAudio.isPlaying && Animating(intro.Ryan.Anim));
        Commands.Wait(3);
        Assert.True(intro.MenuObjs.activeInHierarchy && intro.MenuAudio.isPlaying);
        Assert.False(intro.PodcastAnim.gameObject.activeInHierarchy);
    }

    [Fact]
    public void M4_HoverCreditsBackAndPlayLoadsGame()
    {
        ToMenu();
        MainMenuButton play = Find("Play").GetComponent<MainMenuButton>();
        MenuVinny vinny = Object.FindObjectOfType<MenuVinny>();
        Commands.Run("hover Play");
        Assert.True(play.HoverObj.activeInHierarchy && play.HoverSound.isPlaying);
        Commands.Run("unhover Play");
        Assert.False(play.HoverObj.activeInHierarchy);
        Commands.Run("button Credits");
        Assert.True(vinny.Credits.activeInHierarchy && !vinny.AllOther.activeInHierarchy);
        Commands.Run("button Back");
        Assert.True(vinny.AllOther.activeInHierarchy && !vinny.Credits.activeInHierarchy);
        float x = vinny.transform.position.x;
        Commands.Run("button Play");
        Assert.Equal(VinnyState.Joy, vinny.CurrState);
        Assert.True(vinny.PlaySelect.isPlaying && !vinny.MenuAudio.isPlaying);
        Commands.Run("hover Exit");
        // After Play, hovering Exit shows no ExitHover object, so the other buttons no longer
        // react.
        Assert.False(Find("ExitHover") != null);
        Commands.Wait(2.7f);
        // Vinny runs about 10 units right in 2.7 s, checked within 0.5, before the fade and the
        // load of the game scene.
        Assert.Equal(x + 10, vinny.transform.position.x, 0.5);
        Assert.Equal("fade_to_black", vinny.Fade.currentState);
        Commands.Wait(1);
        Assert.True(Intro == null);
        Assert.NotNull(Object.FindObjectOfType<TopGameManager>());
    }

    [Fact]
    public void Exit_LocksTheButtonsRunsOffAndQuits()
    {
        ToMenu();
        MenuVinny vinny = Object.FindObjectOfType<MenuVinny>();
        Commands.Run("button Exit");
        Assert.Equal(VinnyState.Run, vinny.CurrState);
        // After Exit, the Credits button is ignored, and the game quits roughly 2.1 s later.
        Commands.Run("button Credits");
        Assert.False(vinny.Credits.activeInHierarchy);
        Assert.False(Application.quitting);
        Commands.Wait(2.1f);
        Assert.True(Application.quitting);
    }

    [Fact]
    public void M5_NewGamePlusButtonsStartGameThatSkipsWaves()
    {
        PlayerPrefs.SetInt("ngplusUnlocked", 1);
        ToMenu();
        IntroController intro = Intro;
        Assert.True(intro.ngPlusButtons.activeInHierarchy && !intro.normalButtons.activeInHierarchy);
        Commands.Run("button NG+");
        // The NG+ button writes ngplus = 1. The game reads this into NGPlus and sets the pref back
        // to 0 by the time Vinny is at the computer, and no wave has started by cc1 + 5 s.
        Assert.Equal(1, PlayerPrefs.GetInt("ngplus"));
        Commands.Wait(4);
        Assert.Equal(1, TopGameManager.Get.NGPlus);
        Commands.Wait(15);
        Assert.True(VinnyController.Get.UsingComputer);
        Assert.Equal(0, PlayerPrefs.GetInt("ngplus"));
        Commands.Wait(TopGameManager.Get.cc1 + 5);
        Assert.False(HouseController.Get.CrisesHappening);
        PlayerPrefs.SetInt("ngplusUnlocked", 0);
    }
}
