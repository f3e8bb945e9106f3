/*
 * xUnit tests that load GameScene and drive it only through text commands given to Commands.Run
 * ("wait", "key", "click"). They then read the live controllers to check Vinny's walking, the
 * crises, the alerts, the audio and the ending. Load sets Scenes.HouseDebug before the scene
 * starts. In debug runs the tests start crises themselves with key S and House.ManualCrisisIndex,
 * while normal runs let the timed waves arrive. Until and PlayUntil advance game time in small
 * steps while polling a condition, so each timing check is an upper bound in seconds. Dispose
 * clears the debug flag after each test so a debug run does not leave it set for the next load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HouseTests : IDisposable
{
    public void Dispose()
    {
        Scenes.HouseDebug = false;
    }

    static VinnyController Vinny
    {
        get { return VinnyController.Get; }
    }

    static HouseController House
    {
        get { return HouseController.Get; }
    }

    static void Load(bool debug = false)
    {
        Scenes.HouseDebug = debug;
        Scenes.Start("GameScene");
    }

    static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Commands.Run(line);
    }

    static void Wait(float seconds)
    {
        // The invariant culture writes the number as "0.5" rather than "0,5", so the wait command
        // gets the same text under any system locale.
        Commands.Run("wait " + seconds.ToString(CultureInfo.InvariantCulture));
    }

    static bool Until(Func<bool> done, float seconds)
    {
        // Polls in steps of about one 60 Hz frame. For seconds = 15 it runs at most 900 waits of
        // 0.0167 s, and it stops early once done turns true.
        for (int i = 0; i < seconds * 60 && !done(); i++)
            Commands.Run("wait 0.0167");
        // The final call gives the result, so a condition that first holds after the last step
        // still counts as met.
        return done();
    }

    static Room RoomNamed(string name)
    {
        // Searches every crisis room plus the computer, the idle room and outside. First throws
        // when no room has that RoomName, which fails the test.
        return House.Crises.Select(c => c.Room).Concat(new[] { House.Computer, House.IdleRoom, House.Outside }).First(r => r.RoomName == name);
    }

    static bool Busy(string room)
    {
        return RoomNamed(room).CurrentCrisis != null;
    }

    /// <summary>In debug mode: key S with the inspector's ManualCrisisIndex on that room's crisis.</summary>
    static void StartCrisis(string room)
    {
        House.ManualCrisisIndex = House.Crises.FindIndex(c => c.Room.RoomName == room);
        Run("key S");
    }

    static void At(Transform point)
    {
        // Only x and y are compared, to three decimal places; z is ignored.
        Assert.Equal(point.position.x, Vinny.transform.position.x, 3);
        Assert.Equal(point.position.y, Vinny.transform.position.y, 3);
    }

    static float AlertY(int i)
    {
        // The vertical anchor offset of the i-th alert. The tests expect the first three slots at
        // -90, -135 and -180, which are 45 apart.
        return ((RectTransform)UIController.Get.CrisesObjs[i].transform).anchoredPosition.y;
    }

    static string AlertText(int i)
    {
        // Reads the label from the Text component on the alert's first child.
        return UIController.Get.CrisesObjs[i].transform.GetChild(0).GetComponent<Text>().text;
    }

    /// <summary>What a player does in the waves: clicks a room with a crisis, else the computer.</summary>
    static void PlayUntil(Func<bool> done, float seconds)
    {
        // Each round ends with at most 0.25 s of polling, so seconds * 4 rounds cover about that
        // many seconds of game time. For example, 40 gives 160 rounds.
        for (int i = 0; i < seconds * 4 && !done(); i++)
        {
            // Only the first busy crisis room is clicked, and it is clicked by its GameObject name
            // rather than its RoomName. The computer is clicked only when no crisis is running and
            // Vinny is not already using it.
            Room busy = House.Crises.Select(c => c.Room).FirstOrDefault(r => r.CurrentCrisis != null);
            if (busy != null)
                Run("click " + busy.name);
            else if (!Vinny.UsingComputer && !House.CrisesHappening)
                Run("click Computer");
            Until(done, 0.25f);
        }
    }

    [Fact]
    public void H1_OpeningRunsVinnyOverTheStairsToTheComputer()
    {
        Load();
        TopGameManager top = TopGameManager.Get;
        Assert.Equal("fade_in", top.Fade.currentState);
        Assert.Equal("sky_fall", top.Skyfall.currentState);
        // The sky-fall animation runs at speed 1 / GameLen, so one pass lasts the whole game
        // length.
        Assert.Equal(1f / top.GameLen, top.Skyfall.speed, 5);
        At(House.VinnyStartPoint);
        Assert.True(Vinny.RunObj.activeInHierarchy);
        Assert.True(House.Foreground.activeInHierarchy);
        bool railings = false;
        // railings is ORed inside the lambda so a sighting at any poll is kept, even though the
        // railings hide again before Vinny reaches the desk.
        Assert.True(Until(() => (railings |= House.Railings.activeInHierarchy) && Vinny.UsingComputer, 15));
        Assert.True(railings);
        At(House.Computer.TravelPoint);
        Assert.True(Vinny.DeskVinny.activeInHierarchy);
        Assert.False(Vinny.RunObj.activeInHierarchy || Vinny.IdleObj.activeInHierarchy);
        Assert.False(top.WaitingForComputerEvent);
        Assert.False(House.Foreground.activeInHierarchy);
        Assert.True(AudioManager.Get.CCBG.isPlaying);
        Assert.False(AudioManager.Get.TopBG.isPlaying);
        Assert.Equal("CC", AudioManager.Get.Mixer.current.name);
        Assert.False(top.GameCover.activeInHierarchy);
        Assert.True(top.HouseCover.activeInHierarchy);
    }

    [Fact]
    public void H2_WavesStartAfterTheComputerBreaksAndSpeedUp()
    {
        Load();
        TopGameManager top = TopGameManager.Get;
        Until(() => Vinny.UsingComputer, 15);
        Run("key R", "key S");
        // Waiting cc1 - 0.2 s and then 0.3 s more checks that the first wave starts within 0.1 s
        // either side of cc1.
        Wait(top.cc1 - 0.2f);
        Assert.False(House.CrisesHappening);
        Run("wait 0.3");
        Assert.True(Busy("Kitchen"));
        PlayUntil(() => !House.CrisesHappening && Vinny.UsingComputer, 40);
        // The second wave starts with the Bathroom within cc2 + 0.1 s, then the Garage about a
        // second later, and Vinny's speed is 3 by then.
        Assert.True(Until(() => Busy("Bathroom"), top.cc2 + 0.1f));
        Assert.False(Busy("Garage"));
        Run("wait 1.05");
        Assert.True(Busy("Garage"));
        Assert.Equal(3, Vinny.Speed);
        PlayUntil(() => Busy("Pantry"), 60);
        // By the wave that reaches the Pantry, the speed is 4, every crisis takes 1.5 s to finish
        // and the fixing animation steps every 0.25 s.
        Assert.Equal(4, Vinny.Speed);
        Assert.All(UnityEngine.Object.FindObjectsOfType<Crisis>(), c => Assert.Equal(1.5f, c._timeToFinish));
        Assert.Equal(0.25f, Vinny.FixingObj.GetComponent<SpriteAnimator>().TimeStep);
    }

    [Fact]
    public void H3_CrisisShowsAnAlertAndKicksVinnyOffTheComputer()
    {
        Load();
        Until(() => Vinny.UsingComputer, 15);
        Assert.True(Until(() => Busy("Kitchen"), 10));
        Crisis crisis = RoomNamed("Kitchen").CurrentCrisis;
        Assert.True(crisis.GetComponent<MeshRenderer>().enabled);
        Assert.False(crisis.BackgroundObjectToHide.activeInHierarchy);
        Assert.True(UIController.Get.CrisisUI.activeInHierarchy);
        Assert.Equal(crisis.Description, AlertText(0));
        // The first alert takes the top slot at -90.
        Assert.Equal(-90, AlertY(0));
        Assert.True(AudioManager.Get.TopAlert.isPlaying);
        Assert.Equal("Top Alert", AudioManager.Get.Mixer.current.name);
        Assert.True(Vinny._waitingToKick);
        // After 1.95 s the one-shot alert sound has given way to its loop.
        Run("wait 1.95");
        Assert.True(AudioManager.Get.TopAlertLoop.isPlaying);
        // ComputerKickTime bounds how long the kick off the computer may take.
        Assert.True(Until(() => !Vinny.UsingComputer, Vinny.ComputerKickTime));
        Assert.True(NestedGameManager.Instance.PauseCanvas.activeInHierarchy);
        Assert.True(Until(() => Vinny.IdleObj.activeInHierarchy, 15));
        At(House.IdleRoom.TravelPoint);
    }

    [Fact]
    public void H4_OnlyACrisisRoomTakesAClickAndVinnyWalksThere()
    {
        Load(true);
        StartCrisis("Kitchen");
        Vector3 start = Vinny.transform.position;
        // LivingRoom has no crisis, so this click must leave Vinny in place and idle.
        Run("click LivingRoom", "wait 0.5");
        Assert.Equal(start, Vinny.transform.position);
        Assert.True(Vinny.IdleObj.activeInHierarchy);
        Run("click Kitchen", "wait 0.2");
        Assert.True(Vinny.RunObj.activeInHierarchy);
        // The sign of localScale.x is Vinny's facing: positive while he heads for the stairs,
        // negative once he has turned along the floor at y = 3.
        Assert.True(Vinny.transform.localScale.x > 0);
        Assert.True(Until(() => House.Railings.activeInHierarchy, 2));
        Assert.True(Until(() => !House.Railings.activeInHierarchy, 3));
        Run("wait 0.2");
        Assert.True(Vinny.transform.localScale.x < 0);
        Assert.Equal(3, Vinny.transform.position.y, 3);
        Assert.True(Until(() => Vinny.FixingObj.activeInHierarchy, 5));
        At(House.Kitchen.TravelPoint);
        StartCrisis("Bathroom");
        // Raising Speed shortens the next trip. That trip checks that a crisis started while Vinny
        // is fixing can be clicked once he is idle again.
        Vinny.Speed = 30;
        Until(() => Vinny.IdleObj.activeInHierarchy, 5);
        Run("click Bathroom");
        Assert.True(Until(() => Vinny.FixingObj.activeInHierarchy, 2));
        At(RoomNamed("Bathroom").TravelPoint);
    }

    [Fact]
    public void H5_FixingEachKindOfCrisis()
    {
        Load(true);
        AudioManager audio = AudioManager.Get;
        StartCrisis("Kitchen");
        Crisis kitchen = RoomNamed("Kitchen").CurrentCrisis;
        Run("click Kitchen");
        Assert.True(Until(() => Vinny.FixingObj.activeInHierarchy, 10));
        Assert.True(Vinny.transform.localScale.x > 0);
        GameObject alert = UIController.Get.CrisesObjs[0];
        Assert.Equal("alert_fix", alert.GetComponent<Animator>().currentState);
        Assert.Equal("text_alert_fix", alert.transform.GetChild(0).GetComponent<Animator>().currentState);
        Assert.Equal(audio.Wizard, audio.Vinny.clip);
        Assert.True(audio.Vinny.isPlaying);
        // An ordinary crisis ends within its _timeToFinish plus 0.1 s. It then hides its renderer,
        // restores the background object, clears the alert UI and plays Vinny's joy animation.
        Assert.True(Until(() => !Busy("Kitchen"), kitchen._timeToFinish + 0.1f));
        Assert.False(kitchen.GetComponent<MeshRenderer>().enabled);
        Assert.True(kitchen.BackgroundObjectToHide.activeInHierarchy);
        Assert.True(Vinny.JoyObj.activeInHierarchy);
        Assert.False(UIController.Get.CrisisUI.activeInHierarchy);
        Assert.Equal("Top", audio.Mixer.current.name);
        Wait(Vinny.JoyAnimLength);
        Assert.True(Vinny.IdleObj.activeInHierarchy);

        StartCrisis("Pantry");
        var fridge = (FridgeCrisis)RoomNamed("Pantry").CurrentCrisis;
        Run("click Pantry");
        // The fridge shows its own fixAnim and pauses its SpriteAnimator instead of showing
        // Vinny's FixingObj. Both are switched back when the crisis ends.
        Assert.True(Until(() => fridge.fixAnim.activeInHierarchy, 10));
        Assert.False(fridge.GetComponent<SpriteAnimator>().enabled);
        Assert.False(Vinny.FixingObj.activeInHierarchy);
        Assert.True(Until(() => !Busy("Pantry"), fridge._timeToFinish + 0.1f));
        Assert.True(fridge.GetComponent<SpriteAnimator>().enabled);
        Assert.False(fridge.fixAnim.activeInHierarchy);
        Assert.True(Vinny.JoyObj.activeInHierarchy);
        Wait(Vinny.JoyAnimLength);

        StartCrisis("Garage");
        var car = (CarCrisis)RoomNamed("Garage").CurrentCrisis;
        // far keeps the largest x the car reaches, and exit records whether exitAnim was ever
        // active, because both happen before the crisis ends. The car must move more than 1 unit
        // right and then come back to its start x within one decimal place.
        float x = car.transform.position.x, far = x;
        bool exit = false;
        Run("click Garage");
        Assert.True(Until(() => car.enterAnim.activeInHierarchy, 10));
        Until(() =>
        {
            far = Math.Max(far, car.transform.position.x);
            exit |= car.exitAnim.activeInHierarchy;
            return !Busy("Garage");
        }, 5);
        Assert.False(Busy("Garage"));
        Assert.True(exit);
        Assert.True(far > x + 1);
        Assert.Equal(x, car.transform.position.x, 1);
        Assert.True(Vinny.JoyObj.activeInHierarchy);
    }

    [Fact]
    public void H6_HintsShowAfterTheirTimesAtTheComputer()
    {
        Load();
        UIController ui = UIController.Get;
        Until(() => Vinny.UsingComputer, 15);
        Wait(ui.IdleTimeBeforeHint - 0.1f);
        Assert.False(ui.IdleHint.activeInHierarchy);
        Assert.True(Until(() => ui.IdleHint.activeInHierarchy, 0.2f));
        Assert.True(Until(() => !ui.IdleHint.activeInHierarchy, 5));
        Assert.True(House.CrisesHappening);
        Assert.False(ui.CrisisHint.activeInHierarchy);
        Assert.True(Until(() => ui.CrisisHint.activeInHierarchy, ui.CrisisTimeBeforeHint + 0.1f));
        Assert.True(Until(() => !Vinny.UsingComputer, Vinny.ComputerKickTime));
        Run("wait 0.05");
        Assert.False(ui.CrisisHint.activeInHierarchy || ui.IdleHint.activeInHierarchy);
    }

    [Fact]
    public void H7_ApocalypseEscapeEndsTheWorldAndLoadsTheMenu()
    {
        // The ending writes ngplusUnlocked and fromGame, so their earlier values are saved here.
        // The finally block restores them even if an assertion throws.
        int unlocked = PlayerPrefs.GetInt("ngplusUnlocked"), fromGame = PlayerPrefs.GetInt("fromGame");
        try
        {
            Load();
            TopGameManager top = TopGameManager.Get;
            // Plays the waves for up to 400 s until the Outside crisis arrives.
            PlayUntil(() => Busy("Outside"), 400);
            Assert.True(Busy("Outside"));
            Assert.Equal("Explosion", top.explosion.currentState);
            Assert.True(top.Nuke.isPlaying);
            Assert.True(AudioManager.Get.Apocalypse.isPlaying);
            Assert.Equal("Apocalypse", AudioManager.Get.Mixer.current.name);
            Assert.True(Until(() => !Vinny.UsingComputer, 2));
            Run("click Outside");
            Assert.True(Until(() => Vinny.BagObj.activeInHierarchy, 20));
            Assert.False(Vinny.BackgroundBag.activeInHierarchy);
            Assert.True(Until(() => Vinny.MaxObj.activeInHierarchy, 20));
            Assert.True(Until(() => Vinny.WifeObj.activeInHierarchy, 20));
            Assert.False(Vinny.BackgroundMom.activeInHierarchy || Vinny.BackgroundBaby.activeInHierarchy);
            Assert.True(Until(() => top.Hill1.Going, 20));
            Assert.True(top.Hill2.Going);
            // At least one OffsetLooper is still stopped when the hills start. After the credits
            // scroll up to y = 0, every looper is moving.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<OffsetLooper>(), o => !o.Going);
            Assert.Equal("MoveLeft", top.MoveLeftAnim.currentState);
            Assert.True(Until(() => top.Credits.anchoredPosition.y >= 0, top.MoveLeftTime + 4));
            Assert.All(UnityEngine.Object.FindObjectsOfType<OffsetLooper>(), o => Assert.True(o.Going));
            Assert.True(Until(() => top.FadeToBlack.currentState == "fade_to_black", 4));
            Assert.True(AudioManager.Get.Apocalypse.volume < 1);
            Assert.Equal(1, PlayerPrefs.GetInt("ngplusUnlocked"));
            Assert.Equal(1, PlayerPrefs.GetInt("fromGame"));
            // TopGameManager.Get turning null shows the game scene is gone, and a found
            // IntroController shows the menu scene is loaded.
            Assert.True(Until(() => TopGameManager.Get == null, 2));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<IntroController>());
        }
        finally
        {
            PlayerPrefs.SetInt("ngplusUnlocked", unlocked);
            PlayerPrefs.SetInt("fromGame", fromGame);
        }
    }

    [Fact]
    public void H8_DebugModeSkipsTheGameAndStartsCrisesByKey()
    {
        Load(true);
        // Debug mode hides the foreground, and in 10 s Vinny does not move and no wave starts.
        Assert.False(House.Foreground.activeInHierarchy);
        Vector3 start = Vinny.transform.position;
        Run("wait 10");
        Assert.Equal(start, Vinny.transform.position);
        Assert.False(House.CrisesHappening);
        Run("key R");
        // key R starts exactly one crisis, whose own room then holds it.
        Assert.Single(House.Crises, c => c.Room.CurrentCrisis == c);
        // Picking the first idle crisis makes key S start a second one, which gives two alerts.
        House.ManualCrisisIndex = House.Crises.FindIndex(c => c.Room.CurrentCrisis == null);
        Run("key S");
        Assert.Same(House.Crises[House.ManualCrisisIndex], House.Crises[House.ManualCrisisIndex].Room.CurrentCrisis);
        Assert.Equal(2, UIController.Get.CrisesObjs.Count);
    }

    [Fact]
    public void StairsAreTakenDiagonallyAndAClickMidStairsTurnsVinnyRound()
    {
        Load(true);
        StartCrisis("Bedroom");
        StartCrisis("Bathroom");
        StartCrisis("Garage");
        var path = new List<Vector3>();
        Run("click Bedroom");
        // Records Vinny's position at every poll step of the walk.
        Until(() => { path.Add(Vinny.transform.position); return Vinny.FixingObj.activeInHierarchy; }, 20);
        At(House.Bedroom.TravelPoint);
        Transform low = House.Level01StairStart.transform, high = House.Level12StairStart.transform;
        // Points whose y is not a multiple of 3 are on a flight of stairs. Each must lie on a
        // 45-degree line from its flight's start, with |dx| equal to dy to two decimals. Points
        // below y = 3 use the lower flight.
        foreach (Vector3 p in path.Where(p => p.y % 3 > 0.01f))
        {
            Transform flight = p.y < 3 ? low : high;
            Assert.Equal(Math.Abs(p.x - flight.position.x), p.y - flight.position.y, 2);
        }
        // The path must also touch y = 3 exactly, the floor between the two flights.
        Assert.Contains(path, p => p.y == 3);
        Until(() => Vinny.IdleObj.activeInHierarchy, 5);
        Run("click Garage");
        // Once y is below 5, Vinny is on his way down to the Garage. Clicking Bathroom then must
        // make y rise within 0.1 s.
        Assert.True(Until(() => Vinny.transform.position.y < 5, 10));
        Run("click Bathroom", "wait 0.1");
        float y = Vinny.transform.position.y;
        Run("wait 0.1");
        Assert.True(Vinny.transform.position.y > y);
        Assert.True(Until(() => Vinny.FixingObj.activeInHierarchy, 10));
        At(RoomNamed("Bathroom").TravelPoint);
    }

    [Fact]
    public void ASameFloorClickOnTheWayToTheStairsGoesStraightThere()
    {
        Load(true);
        StartCrisis("Bedroom");
        StartCrisis("Garage");
        // Garage, on the same floor, is clicked 0.2 s into the walk to the Bedroom. Vinny must go
        // there and end with the railings hidden.
        Run("click Bedroom", "wait 0.2", "click Garage");
        Assert.True(Until(() => !Busy("Garage"), 10));
        At(RoomNamed("Garage").TravelPoint);
        Assert.False(House.Railings.activeInHierarchy);
    }

    [Theory]
    [InlineData(0, "Idle")]
    [InlineData(1, "Kitchen")]
    [InlineData(2, "Bedroom")]
    public void ACrisisReroutesVinnyWalkingToTheComputerByFloor(int level, string room)
    {
        Load(true);
        Run("click Computer");
        // Waits until Vinny, walking to the computer, stands off the stairs on the floor at y =
        // level * 3 with x > -2. The Kitchen crisis then leaves him at the idle room on floor 0,
        // the kitchen on floor 1 or the bedroom on floor 2.
        Until(() => Vinny.transform.position.y == level * 3 && !House.Railings.activeInHierarchy && Vinny.transform.position.x > -2, 15);
        StartCrisis("Kitchen");
        Until(() => Vinny.IdleObj.activeInHierarchy || Vinny.FixingObj.activeInHierarchy, 15);
        At(RoomNamed(room).TravelPoint);
    }

    [Fact]
    public void TheComputerIsRefusedWhileCrisesRun()
    {
        Load(true);
        StartCrisis("Kitchen");
        Vector3 start = Vinny.transform.position;
        Run("click Computer", "wait 1");
        Assert.True(UIController.Get.NoComputerHint.activeInHierarchy);
        Assert.Equal(start, Vinny.transform.position);
        // The refusal hint is shown after 1 s and is gone by about 3.05 s.
        Run("wait 2.05");
        Assert.False(UIController.Get.NoComputerHint.activeInHierarchy);
    }

    [Fact]
    public void AlertsBelowAFixedOneMoveUpASlot()
    {
        Load(true);
        StartCrisis("Kitchen");
        StartCrisis("LivingRoom");
        StartCrisis("Bedroom");
        Assert.Equal(new[] { -90f, -135f, -180f }, new[] { AlertY(0), AlertY(1), AlertY(2) });
        Run("click LivingRoom");
        Assert.True(Until(() => !Busy("LivingRoom"), 15));
        // Halfway through UpTravelTime, the alert that was third sits strictly between -180 and
        // -135.
        Wait(UIController.Get.UpTravelTime / 2);
        Assert.InRange(AlertY(1), -179, -136);
        Wait(UIController.Get.UpTravelTime / 2);
        // After the full travel time the fixed alert is removed, and the one below it has taken
        // slot 1 at -135.
        Assert.Equal(2, UIController.Get.CrisesObjs.Count);
        Assert.Equal(-90, AlertY(0));
        Assert.Equal(-135, AlertY(1), 2);
        Assert.Equal("Baby crying", AlertText(1));
    }

    [Fact]
    public void LeavingTheComputerEarlyCancelsTheKick()
    {
        Load();
        Until(() => Vinny.UsingComputer, 15);
        Until(() => Busy("Kitchen"), 10);
        // Clicking the Kitchen 1 s into the alert, before ComputerKickTime runs out, must clear
        // the pending kick and reset its timer at once.
        Run("wait 1", "click Kitchen", "wait 0.05");
        Assert.False(Vinny._waitingToKick);
        Assert.Equal(0, Vinny._currKickTime);
        Assert.False(Vinny.UsingComputer || Vinny.DeskVinny.activeInHierarchy);
        Assert.True(NestedGameManager.Instance.PauseCanvas.activeInHierarchy);
        Assert.True(Until(() => Vinny.FixingObj.activeInHierarchy, 15));
        At(House.Kitchen.TravelPoint);
    }

    [Fact]
    public void ARandomCrisisGivesUpAfterTwentyBusyDraws()
    {
        Load(true);
        // Every crisis is started first, so each random draw finds its room busy.
        foreach (Crisis crisis in House.Crises)
            StartCrisis(crisis.Room.RoomName);
        TextWriter console = Console.Out;
        var output = new StringWriter();
        // Console output is captured to read the error line. The finally block restores it so
        // later output still goes to the console.
        Console.SetOut(output);
        try
        {
            Run("key R");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("ERROR: couldn't find a valid crisis to start", output.ToString());
        // No alert is added: the count still equals the number of crises.
        Assert.Equal(House.Crises.Count, UIController.Get.CrisesObjs.Count);
    }
}
