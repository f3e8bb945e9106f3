/*
 * Builds the house scene: a camera and canvas, the HouseController with its rooms, stairs and
 * crises, Vinny, the alert UI, the audio manager and, last, the TopGameManager that holds seven
 * crisis groups. Rooms are placed by level and x, and crises are attached to rooms. The same
 * Crisis objects then appear in house.Crises and in the groups, so one crisis can belong to
 * several groups. HouseDebug is read only when House runs, so it must be set before the scene is
 * built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public static partial class Scenes
{
    /// <summary>Saves the house with TopGameManager.DebugMode on: no opening, no waves.</summary>
    public static bool HouseDebug;

    /// <summary>
    /// Rooms must exist before the crises attached to them, and crises before the groups that list
    /// them. Vinny also needs house.Computer, LivingRoom and Bedroom to be set already.
    /// </summary>
    static void House()
    {
        GameObject cam = Obj("Main Camera", null);
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 3, -10);
        cam.AddComponent<Camera>();
        Transform canvas = UI("HouseCanvas", null).transform;

        HouseController house = Obj("House", null).AddComponent<HouseController>();
        house.Debugging = true;
        Transform h = house.transform;
        house.Foreground = Art("Foreground", h);
        house.Railings = Art("Railings", h, 0, 0, false);
        house.VinnyStartPoint = Obj("VinnyStart", h, -3, 3).transform;
        // Level01 climbs right from (0, 0) to (3, 3), and Level12 climbs left from (5, 3) to (2,
        // 6). Each flight rises 3, the height between level floors in AddRoom.
        Stairs[] flight = Flight("Level01", h, 0, 0, 3);
        house.Level01StairStart = flight[0];
        house.Level01StairEnd = flight[1];
        flight = Flight("Level12", h, 5, 3, -3);
        house.Level12StairStart = flight[0];
        house.Level12StairEnd = flight[1];

        // AddRoom takes the level before x. Outside, Garage and Idle are on level 0 at x -10, -6
        // and -2; Pantry, Kitchen and LivingRoom on level 1 at -6, -2 and 2; Bedroom, Bathroom and
        // Computer on level 2 at -6, -2 and 6.
        house.Outside = AddRoom("Outside", h, 0, -10);
        Room garage = AddRoom("Garage", h, 0, -6);
        house.IdleRoom = AddRoom("Idle", h, 0, -2);
        Room fridge = AddRoom("Pantry", h, 1, -6);
        house.Kitchen = AddRoom("Kitchen", h, 1, -2);
        house.LivingRoom = AddRoom("LivingRoom", h, 1, 2);
        house.Bedroom = AddRoom("Bedroom", h, 2, -6);
        Room bathroom = AddRoom("Bathroom", h, 2, -2);
        house.Computer = AddRoom("Computer", h, 2, 6);

        Crisis kitchen = AddCrisis<Crisis>(house.Kitchen, "Pot boiling over");
        Crisis living = AddCrisis<Crisis>(house.LivingRoom, "TV on fire");
        Crisis bedroom = AddCrisis<Crisis>(house.Bedroom, "Baby crying");
        Crisis bath = AddCrisis<Crisis>(bathroom, "Toilet overflowing");
        // Only the bathroom crisis overrides the time to finish and the audio.
        bath.overrideTimeToFinish = 3;
        bath.OverrideAudio = new AudioClip("Plunger");
        bath.OverrideAudioVolume = 0.8f;
        FridgeCrisis pantry = AddCrisis<FridgeCrisis>(fridge, "Fridge is empty");
        // fixAnim is a child of the crisis built with the false flag, and the idle animator cycles
        // two fridge textures from awake.
        pantry.fixAnim = Art("FridgeFix", pantry.transform, 0, 0, false);
        SpriteAnimator fridgeIdle = pantry.gameObject.AddComponent<SpriteAnimator>();
        fridgeIdle.SpriteList = new List<Texture> { new Texture("Fridge_0"), new Texture("Fridge_1") };
        fridgeIdle.PlayOnAwake = true;
        CarCrisis car = AddCrisis<CarCrisis>(garage, "Car won't start");
        car.Speed = 2;
        car.enterAnim = Art("CarEnter", car.transform, 0, 0, false);
        car.idleAnim = Art("CarIdle", car.transform, 0, 0, false);
        car.exitAnim = Art("CarExit", car.transform, 0, 0, false);
        // The apocalypse is left out of house.Crises; it is reachable only as house.Apocalypse and
        // through the last group, g7.
        ApocalypseCrisis apocalypse = AddCrisis<ApocalypseCrisis>(house.Outside, "THE END OF THE WORLD");
        apocalypse.enterAnim = Art("EscapeEnter", apocalypse.transform, 0, 0, false);
        apocalypse.idleAnim = Art("EscapeIdle", apocalypse.transform, 0, 0, false);
        house.Apocalypse = apocalypse;
        house.Crises = new List<Crisis> { kitchen, living, bedroom, bath, pantry, car };

        Vinny(house);
        AlertUI(canvas);
        Audio();

        TopGameManager top = Obj("TopGameManager", null).AddComponent<TopGameManager>();
        // HouseDebug is copied here, so changing it after House runs has no effect on this scene.
        top.DebugMode = HouseDebug;
        top.Debugging = true;
        top.HouseCover = Art("HouseCover", canvas, 0, 0, false);
        top.GameCover = Art("GameCover", canvas, 0, 0, false);
        top.Fade = Obj("Fade", canvas, 0, 0, false).AddComponent<Animator>();
        top.FadeToBlack = Obj("FadeToBlack", canvas).AddComponent<Animator>();
        top.Skyfall = Anim("Sky", null, 0, 8);
        top.GameLen = 120;
        top.explosion = Anim("Explosion", null, -10, 6, false);
        top.Nuke = Sound("Nuke", top.transform);
        top.MoveLeftAnim = house.gameObject.AddComponent<Animator>();
        top.MoveLeftTime = 2;
        // The hills scroll at 0.2 and 0.3. Clouds scroll at 0.1 but are not referenced by
        // TopGameManager.
        top.Hill1 = Looper("Hill1", 0.2f, -4);
        top.Hill2 = Looper("Hill2", 0.3f, -3);
        Looper("Clouds", 0.1f, 10);
        top.Credits = (RectTransform)Label("Credits", canvas, "A game about Vinny", 0, -8).transform;
        top.CreditsSpeed = 4;
        top.cc1 = 5;
        top.cc2 = top.cc3 = top.cc4 = top.cc5 = top.cc6 = top.cc7 = 2;
        // Each group pairs Delays[i] with Crises[i], so the two arrays must be the same length;
        // for example, g5 gives the kitchen 0, the living room 1 and the bedroom 1. Kitchen,
        // living room, bedroom, car and pantry each appear in two groups, and the bathroom in one.
        top.g1 = Wave(new float[] { 0 }, kitchen);
        top.g2 = Wave(new float[] { 0, 1 }, bath, car);
        top.g3 = Wave(new float[] { 0 }, pantry);
        top.g4 = Wave(new float[] { 0, 0 }, living, bedroom);
        top.g5 = Wave(new float[] { 0, 1, 1 }, kitchen, living, bedroom);
        top.g6 = Wave(new float[] { 0, 1 }, car, pantry);
        top.g7 = Wave(new float[] { 0 }, apocalypse);
    }

    /// <summary>
    /// Vinny is scaled to 0.1. Of the pose children only IdleObj is built without the false flag,
    /// and FixingObj is switched off with SetActive(false) after PlayOnAwake is set.
    /// </summary>
    static void Vinny(HouseController house)
    {
        GameObject go = Obj("Vinny", null, -2, 0);
        go.transform.localScale = new Vector3(.1f, .1f, .1f);
        VinnyController vinny = go.AddComponent<VinnyController>();
        vinny.Debugging = true;
        vinny.Speed = 3;
        vinny.JoyAnimLength = 1;
        vinny.ComputerKickTime = 2;
        vinny.IdleObj = Art("VinnyIdle", go.transform);
        vinny.RunObj = Art("VinnyRun", go.transform, 0, 0, false);
        SpriteAnimator fixing = Frames("VinnyFixing", go.transform, 4, 0.3f);
        fixing.PlayOnAwake = true;
        vinny.FixingObj = fixing.gameObject;
        vinny.FixingObj.SetActive(false);
        vinny.JoyObj = Art("VinnyJoy", go.transform, 0, 0, false);
        vinny.BagObj = Art("VinnyBag", go.transform, 0, 0, false);
        vinny.MaxObj = Art("VinnyMax", go.transform, 0, 0, false);
        vinny.AllObj = Art("VinnyAll", go.transform, 0, 0, false);
        vinny.WifeObj = Art("VinnyWife", go.transform, 0, 0, false);
        // These props are placed at (±1, -1) in the computer room, living room and bedroom, so
        // those rooms must be assigned on the house first.
        vinny.DeskVinny = Art("DeskVinny", house.Computer.transform, 1, -1);
        vinny.BackgroundBag = Art("Bag", house.Computer.transform, -1, -1);
        vinny.BackgroundMax = Art("Max", house.LivingRoom.transform, 1, -1);
        vinny.BackgroundBaby = Art("Baby", house.Bedroom.transform, 1, -1);
        vinny.BackgroundMom = Art("Mom", house.Bedroom.transform, -1, -1);
        vinny.PathingTalkLikelihood = 3;
        vinny.LeaveComputerTalkLikelihood = 5;
        vinny.PathingAudio = new List<AudioClip> { new AudioClip("OnMyWay"), new AudioClip("ComingHoney") };
        vinny.LeavingComputerAudio = new List<AudioClip> { new AudioClip("BeRightBack"), new AudioClip("Ugh") };
    }

    /// <summary>
    /// CrisisObj is built with no parent and the false flag, and it and its empty text child each
    /// get an Animator. The three hint labels go on the canvas, with IdleTimeBeforeHint 3 and
    /// CrisisTimeBeforeHint 1.
    /// </summary>
    static void AlertUI(Transform canvas)
    {
        UIController ui = Obj("UIController", null).AddComponent<UIController>();
        ui.Debugging = true;
        ui.CrisisUI = UI("CrisisUI", canvas);
        GameObject alert = Picture("CrisisObj", null, 0, 0, false).gameObject;
        alert.AddComponent<Animator>();
        Label("CrisisText", alert.transform, string.Empty).gameObject.AddComponent<Animator>();
        ui.CrisisObj = alert;
        ui.IdleHint = Label("IdleHint", canvas, "Have you checked on the house?").gameObject;
        ui.CrisisHint = Label("CrisisHint", canvas, "Click a room with a crisis!").gameObject;
        ui.NoComputerHint = Label("NoComputerHint", canvas, "Not now, the house needs you").gameObject;
        ui.IdleTimeBeforeHint = 3;
        ui.CrisisTimeBeforeHint = 1;
        ui.UpTravelTime = 0.5f;
    }

    /// <summary>
    /// The mixer is built with six names, and Commands.Show prints Mixer.current.name. Each music
    /// and voice source is a child of the manager, while Wizard is a bare clip.
    /// </summary>
    static void Audio()
    {
        AudioManager audio = Obj("AudioManager", null).AddComponent<AudioManager>();
        audio.Debugging = true;
        audio.Mixer = new AudioMixer("Top", "CC", "CC Alert", "Top Alert", "Apocalypse", "Boss");
        Transform a = audio.transform;
        audio.CCBG = Sound("CCBG", a);
        audio.CCBG.Play(); // play on awake; AudioManager.Awake pauses it until the computer
        audio.CCAlert = Sound("CCAlert", a);
        audio.TopBG = Sound("TopBG", a);
        audio.TopAlert = Sound("TopAlert", a);
        audio.TopAlertLoop = Sound("TopAlertLoop", a);
        audio.Apocalypse = Sound("ApocalypseMusic", a);
        audio.Vinny = Sound("VinnyVoice", a);
        audio.Boss = Sound("BossMusic", a);
        audio.Wizard = new AudioClip("Wizard");
    }

    /// <summary>
    /// Centres the room at y = level * 3 + 1.5, so levels 0, 1 and 2 sit at 1.5, 4.5 and 7.5. The 4
    /// by 3 box, a 3D collider, spans the level's full height. The TravelPoint at local y -1.5 lies
    /// on the floor line, at 0, 3 or 6.
    /// </summary>
    static Room AddRoom(string name, Transform house, int level, float x)
    {
        GameObject go = Obj(name, house, x, level * 3 + 1.5f);
        go.tag = "Room";
        go.AddComponent<BoxCollider>().size = new Vector3(4, 3, 1);
        Room room = go.AddComponent<Room>();
        room.RoomName = name;
        room.HouseLevel = level;
        room.TravelPoint = Obj(name + "Point", go.transform, 0, -1.5f).transform;
        return room;
    }

    /// <summary>
    /// The crisis and its calm art share the room-local point (1, -0.5). The crisis object's
    /// MeshRenderer is textured with its own name, for example "KitchenCrisis". The generic return
    /// lets callers set subclass fields such as fixAnim or Speed.
    /// </summary>
    static T AddCrisis<T>(Room room, string description) where T : Crisis
    {
        GameObject go = Obj(room.RoomName + "Crisis", room.transform, 1, -0.5f);
        go.AddComponent<MeshRenderer>().material.mainTexture = new Texture(go.name);
        T crisis = go.AddComponent<T>();
        crisis.Debugging = true;
        crisis.Description = description;
        crisis.Room = room;
        crisis.BackgroundObjectToHide = Art(room.RoomName + "Calm", room.transform, 1, -0.5f);
        return crisis;
    }

    /// <summary>A 45 degree flight up from (x, y), dx across and 3 up.</summary>
    static Stairs[] Flight(string name, Transform house, float x, float y, float dx)
    {
        // Each end points at the other. GoRight is true on the start when dx is positive and on
        // the end when dx is negative, so the ends face opposite ways, and only the start sets
        // GoUp.
        Stairs start = Obj(name + "Start", house, x, y).AddComponent<Stairs>();
        Stairs end = Obj(name + "End", house, x + dx, y + 3).AddComponent<Stairs>();
        start.OtherEnd = end.transform;
        end.OtherEnd = start.transform;
        start.GoUp = true;
        start.GoRight = dx > 0;
        end.GoRight = dx < 0;
        return new[] { start, end };
    }

    /// <summary>
    /// Makes a parentless mesh at x 0, textured with its own name and scrolling at the given Speed.
    /// </summary>
    static OffsetLooper Looper(string name, float speed, float y)
    {
        GameObject go = Obj(name, null, 0, y);
        go.AddComponent<MeshRenderer>().material.mainTexture = new Texture(name);
        OffsetLooper looper = go.AddComponent<OffsetLooper>();
        looper.Speed = speed;
        return looper;
    }

    /// <summary>
    /// Copies both arrays into lists; the equal-length rule is kept only by the callers.
    /// </summary>
    static TopGameManager.CrisisGroup Wave(float[] delays, params Crisis[] crises)
    {
        var group = new TopGameManager.CrisisGroup();
        group.Crises = new List<Crisis>(crises);
        group.Delays = new List<float>(delays);
        return group;
    }
}
