/*
 * Builds the computer game scene under one root: its canvas and screens, a camera, the player,
 * three rooms, enemies, hazards, the boss, a bullet pool, dialogue and, last, the manager that
 * holds references to them. ComputerGame calls the other helpers in order. Room creates children
 * in a fixed order, and Place, Guard and Boss later read those children by index, so the two must
 * stay in step. The bullet, crit and chaser objects are built with no parent and handed to the
 * pool and the waves. The layer constants set both the objects' layers and the raycast masks, so
 * changing one number changes both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The computer game (CC): three rooms on a 20 by 14 grid, far right of the house.</summary>
public static partial class Scenes
{
    /// <summary>
    /// A mask is 1 &lt;&lt; layer, so WallLayer 8 gives 256, and walls plus player give 256 | 512 =
    /// 768.
    /// </summary>
    const int WallLayer = 8, PlayerLayer = 9, EnemyLayer = 10, BulletLayer = 11;

    /// <summary>
    /// Order matters where a step reads an earlier result: the health bar must exist before Player,
    /// the chaser before the waves and the boss, and the pause screen before Dialogue and the
    /// manager.
    /// </summary>
    static void ComputerGame()
    {
        // Every object below hangs under cc or its canvas, except the bullet, crit, chaser and
        // boss burst objects, which are built with no parent.
        Transform cc = Obj("CC", null, 200, 0).transform;
        Transform ui = UI("CC Canvas", cc).transform;
        // The start, pause and death screens are built with the false flag and handed to manager
        // fields further down.
        GameObject startScreen = UI("Start Screen", ui, 0, 0, false);
        Label("Start Text", startScreen.transform, "Press Return to start");
        GameObject pause = UI("Pause Screen", ui, 0, 0, false);
        Label("Pause Text", pause.transform, "Paused");
        GameObject death = DeathScreen(ui);
        // The alert, health bar and signal share the top row at y 4, at x 0, -6 and 6.
        GameObject alert = Picture("Alert", ui, 0, 4, false).gameObject;
        Image healthBar = Picture("Health Bar", ui, -6, 4);
        Configure(Picture("Signal", ui, 6, 4).gameObject.AddComponent<RandomHeight>());

        Transform camera = Obj("CC Camera", cc, 0, 0).transform;
        // After Obj places it, the camera is moved to the root's x at y 0 and z -10, which is
        // where the start room at grid (0, 0) sits.
        camera.position = new Vector3(cc.position.x, 0, -10);
        camera.gameObject.AddComponent<Camera>();
        camera.gameObject.AddComponent<ScreenShake>();

        // Player and Chaser come first because the player's bar and the shared chaser object are
        // used further down.
        Transform player = Player(cc, healthBar);
        GameObject chaser = Chaser();

        // Grid cells are (gx, gy), so the guard room is one cell right of the start room and the
        // boss room one cell above it.
        GameObject start = Room("Start Room", cc, 0, 0);
        GameObject guardRoom = Room("Guard Room", cc, 1, 0);
        GameObject bossRoom = Room("Boss Room", cc, 0, 1);
        Furnish(start.transform);
        // The guard walks between (4, -3) and (4, 3), a vertical run along x 4, starting at the
        // upper end.
        PatrolEnemy guard = Guard("Guard", guardRoom.transform, 4, 3, new Vector2(4, -3), new Vector2(4, 3));
        // The sentry starts at (-6, -3.5) with a single waypoint at (-6, -1), 2.5 units up;
        // Furnish's pillar at (-6, 1.5) stands on the same column.
        PatrolEnemy sentry = Guard("Sentry", start.transform, -6, -3.5f, new Vector2(-6, -1));
        // The guard's reinforcement is a wave of two chasers at the bottom of its own room.
        guard.callReinforcements.Add(Wave("Guard Wave", guardRoom.transform, 0, -3.5f, 2, chaser));
        Hazards(guardRoom.transform);
        Atticus boss = Boss(bossRoom.transform, ui, chaser);
        // A 6 by 1 trigger strip at y -2.5 in the boss room names the "Atticus" dialogue, the boss
        // to wake and the server rack art to hide, and is set to destroy itself.
        NestedDialogueTrigger trigger = Obj("Dialogue Trigger", bossRoom.transform, 0, -2.5f).AddComponent<NestedDialogueTrigger>();
        Box(trigger.gameObject, 6, 1, true);
        trigger.FileName = "Atticus";
        trigger.ObjectToAwaken = boss.gameObject;
        trigger.ObjectToHide = Art("Server Rack", bossRoom.transform, 0, 4);
        trigger.DestroySelf = true;

        // The bullet is built with no parent and the false flag; the pool gets it as bulletPrefab
        // with numberOfBullets 1.
        GameObject bullet = Art("Bullet", null, 0, 0, false);
        Body(bullet, "Bullet", BulletLayer, .2f);
        NestedBullet shot = bullet.AddComponent<NestedBullet>();
        shot.CritImage = Art("Crit", null, 0, 0, false);
        shot.CritImage.AddComponent<CritPopup>();
        shot.CritChance = .3f;
        shot.DespawnTime = 3;
        shot.impactSounds = new[] { new AudioClip("impact") };
        NestedBulletPool pool = Obj("Bullet Pool", cc).AddComponent<NestedBulletPool>();
        pool.bulletPrefab = bullet;
        pool.numberOfBullets = 1;

        // Dialogue gets the same pause object that the manager later holds as PauseCanvas.
        Dialogue(ui, pause);

        NestedGameManager manager = Obj("CC Manager", cc).AddComponent<NestedGameManager>();
        manager.source = manager.gameObject.AddComponent<AudioSource>();
        manager.PauseCanvas = pause;
        manager.startScreen = startScreen;
        manager.deathScreen = death;
        manager.alert = alert;
        manager.gameCamera = camera;
        manager.player = player;
        manager.foundPlayer = new AudioClip("found player");
        manager.startSound = new AudioClip("start");
        // Place must get the same grid cell that was passed to Room for that object, because
        // gridPos and the room's position are set separately; the start room becomes currentRoom.
        manager.currentRoom = Place(start, 0, 0);
        Place(guardRoom, 1, 0);
        // One NestedRoom is shared by the manager's BossRoom and the boss's Room, and the next
        // line points that room back at the boss.
        manager.BossRoom = boss.Room = Place(bossRoom, 0, 1);
        manager.BossRoom.Boss = boss;
    }

    /// <summary>
    /// The signal bar's height varies between 0.3 and 1, with a change time of 0.5 and a
    /// randomization of 0.2.
    /// </summary>
    static void Configure(RandomHeight bar)
    {
        bar.TimeToChange = .5f;
        bar.TimeToChangeRandomization = .2f;
        bar.maxHeight = 1;
        bar.minHeight = .3f;
    }

    /// <summary>
    /// The cursor starts at (-2, -1), level with the Retry label at y -1, and Quit sits one unit
    /// lower at y -2. Blink gets the death text as its thingToFlash.
    /// </summary>
    static GameObject DeathScreen(Transform ui)
    {
        GameObject death = UI("Death Screen", ui, 0, 0, false);
        DeathScreenKeyboard keys = death.AddComponent<DeathScreenKeyboard>();
        keys.continueButton = (RectTransform)Label("Continue", death.transform, "Retry", 0, -1).transform;
        keys.quitButton = (RectTransform)Label("Quit", death.transform, "Quit", 0, -2).transform;
        keys.cursor = (RectTransform)Picture("Cursor", death.transform, -2, -1).transform;
        Blink blink = death.AddComponent<Blink>();
        blink.thingToFlash = Label("Death Text", death.transform, "You died. Press Return");
        return death;
    }

    /// <summary>
    /// Trigger defaults to false, so walls and bodies get solid boxes and only callers passing true
    /// get overlap volumes.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Sets the tag, the layer, a square collider of side size and a Rigidbody2D for moving things.
    /// Boss does not use it because it needs a circle collider.
    /// </summary>
    static void Body(GameObject go, string tag, int layer, float size)
    {
        go.tag = tag;
        go.layer = layer;
        Box(go, size, size);
        go.AddComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Sound names come from the object's name, so the chaser gets "Chaser hurt" and "Chaser
    /// death". Every Health made here gets postHitInvulnerability 1, and enemy is false only for
    /// the player.
    /// </summary>
    static Health Life(GameObject go, float hp, bool enemy)
    {
        Health health = go.AddComponent<Health>();
        health.startHealth = hp;
        health.enemy = enemy;
        health.postHitInvulnerability = 1;
        health.deathSound.Add(new AudioClip(go.name + " death"));
        health.hurtSound.Add(new AudioClip(go.name + " hurt"));
        return health;
    }

    /// <summary>
    /// The player has 100 health and a 0.8 body. The HUD bar goes to its Health component, not to
    /// the controller.
    /// </summary>
    static Transform Player(Transform cc, Image healthBar)
    {
        GameObject player = Art("Player", cc, -2, 0);
        Body(player, "Player", PlayerLayer, .8f);
        NestedPlayerController control = player.AddComponent<NestedPlayerController>();
        control.gunshotSounds.Add(new AudioClip("gunshot"));
        Life(player, 100, false).HealthBar = healthBar;
        return player.transform;
    }

    /// <summary>
    /// The chaser is built with no parent and the false flag, and the guard's wave and both boss
    /// waves all list this one object. Its raycast mask covers walls only (256), and it has 10
    /// health.
    /// </summary>
    static GameObject Chaser()
    {
        GameObject chaser = Art("Chaser", null, 0, 0, false);
        Body(chaser, "Enemy", EnemyLayer, .7f);
        ChaserEnemy chase = chaser.AddComponent<ChaserEnemy>();
        chase.maxSpeed = 5;
        chase.acceleration = 1;
        chase.friction = .5f;
        chase.dieOnImpact = true;
        chase.raycastLayers = 1 << WallLayer;
        Life(chaser, 10, true);
        return chaser;
    }

    /// <summary>A room with walls round a 16 by 10 floor, a door gap in each side (children 0-3:
    /// top, bottom, left, right), wall lights (4) and the enemies container (5).</summary>
    static GameObject Room(string name, Transform cc, int gx, int gy)
    {
        // Rooms sit gx*20 and gy*14 from the root; for example, the boss room at (0, 1) lands at
        // (0, 14).
        GameObject room = Obj(name, cc, gx * 20, gy * 14);
        room.tag = "NestedRoom";
        // The doors must be the first four children, in top, bottom, left, right order, followed
        // by the lights and the enemies container. Place, Guard and Boss look them up by index, so
        // inserting a child earlier shifts every lookup.
        Door(room.transform, NestedDoor.DoorDirection.Top, 0, 5.5f, 2, 1);
        Door(room.transform, NestedDoor.DoorDirection.Bottom, 0, -5.5f, 2, 1);
        Door(room.transform, NestedDoor.DoorDirection.Left, -8.5f, 0, 1, 2);
        Door(room.transform, NestedDoor.DoorDirection.Right, 8.5f, 0, 1, 2);
        Art("Wall Lights", room.transform);
        Obj("Enemies", room.transform);
        // s takes the values -1 and 1, giving eight walls. The top and bottom walls at x ±5 are 8
        // wide and span 1 to 9, leaving x -1 to 1 for the 2 wide door. The side walls at y ±3.5
        // are 5 tall and span 1 to 6, leaving y -1 to 1 for the side doors. Their inner faces at x
        // ±8 and y ±5 bound the 16 by 10 floor.
        for (int s = -1; s <= 1; s += 2)
        {
            Wall(room.transform, s * 5, 5.5f, 8, 1);
            Wall(room.transform, s * 5, -5.5f, 8, 1);
            Wall(room.transform, -8.5f, s * 3.5f, 1, 5);
            Wall(room.transform, 8.5f, s * 3.5f, 1, 5);
        }
        return room;
    }

    static void Door(Transform room, NestedDoor.DoorDirection dir, float x, float y, float w, float h)
    {
        // Doors are tagged Wall like walls but are not put on WallLayer, so masks built from
        // WallLayer leave them out.
        GameObject door = Art(dir + " Door", room, x, y);
        door.tag = "Wall";
        Box(door, w, h);
        door.AddComponent<NestedDoor>().myDir = dir;
    }

    static void Wall(Transform room, float x, float y, float w, float h)
    {
        GameObject wall = Art("Wall", room, x, y);
        wall.tag = "Wall";
        wall.layer = WallLayer;
        Box(wall, w, h);
    }

    /// <summary>
    /// Adds the NestedRoom after Room has made the children. It reads the doors from children 0 to
    /// 3, the lights from 4 and the enemies from 5, so on an object not built by Room it would pick
    /// up the wrong children.
    /// </summary>
    static NestedRoom Place(GameObject go, int gx, int gy)
    {
        NestedRoom room = go.AddComponent<NestedRoom>();
        room.gridPos = new Vector2(gx, gy);
        room.top = go.transform.GetChild(0).GetComponent<NestedDoor>();
        room.bottom = go.transform.GetChild(1).GetComponent<NestedDoor>();
        room.left = go.transform.GetChild(2).GetComponent<NestedDoor>();
        room.right = go.transform.GetChild(3).GetComponent<NestedDoor>();
        room.wallLights = go.transform.GetChild(4).gameObject;
        room.EnemiesContainer = go.transform.GetChild(5);
        return room;
    }

    /// <summary>A fan that turns and a pillar in the sentry's view.</summary>
    static void Furnish(Transform room)
    {
        // The fan turns by Amt (0, 0, 90) about z. The pillar is a 1 by 1 Wall on WallLayer, so it
        // falls inside wall raycast masks, the sentry's included.
        Art("Fan", room, 4, 3).AddComponent<Rotate>().Amt = new Vector3(0, 0, 90);
        Wall(room, -6, 1.5f, 1, 1);
    }

    /// <summary>
    /// The guard goes into the room's enemies container (child 5), but its waypoints are parented
    /// to the room, so they do not follow the guard's transform. A ChaseSpeed of 2.5 is below the
    /// PatrolSpeed of 3. The vision cone child sits 3 units up as a 3.5 square trigger with mask
    /// 768, which covers walls and the player.
    /// </summary>
    static PatrolEnemy Guard(string name, Transform room, float x, float y, params Vector2[] waypoints)
    {
        GameObject guard = Art(name, room.GetChild(5), x, y);
        Body(guard, "Enemy", EnemyLayer, .8f);
        PatrolEnemy patrol = guard.AddComponent<PatrolEnemy>();
        patrol.PatrolSpeed = 3;
        patrol.ChaseSpeed = 2.5f;
        foreach (Vector2 point in waypoints)
            patrol.PatrolWaypoints.Add(Obj(name + " Waypoint", room, point.x, point.y).transform);
        Life(guard, 40, true);
        GameObject cone = Art("Vision Cone", guard.transform, 0, 3);
        Box(cone, 3.5f, 3.5f, true);
        VisionCone sight = cone.AddComponent<VisionCone>();
        sight.enemy = patrol;
        sight.raycastLayers = (1 << WallLayer) | (1 << PlayerLayer);
        return patrol;
    }

    /// <summary>
    /// Places a spawner in the room with the given size and a 0.5 gap between spawns, listing the
    /// one chaser. It shares its name with the Wave in House.cs but has different parameters, so
    /// both overloads live in the partial class.
    /// </summary>
    static EnemyWave Wave(string name, Transform room, float x, float y, int size, GameObject chaser)
    {
        EnemyWave wave = Obj(name, room, x, y).AddComponent<EnemyWave>();
        wave.waveSize = size;
        wave.timeBetweenSpawns = .5f;
        wave.enemyPrefabs.Add(chaser);
        return wave;
    }

    /// <summary>
    /// The laser is a thin 0.3 by 4 trigger with alpha between 0.3 and 1. The trapdoor is a 2 by 2
    /// trigger whose closed sprite is read back from its own SpriteRenderer, so it is whatever
    /// sprite Art gave that object.
    /// </summary>
    static void Hazards(Transform room)
    {
        GameObject laser = Art("Laser", room, -3, -3);
        Box(laser, .3f, 4, true);
        Laser beam = laser.AddComponent<Laser>();
        beam.minAlpha = .3f;
        beam.maxAlpha = 1;
        GameObject trapdoor = Art("Trapdoor", room, -4, 2);
        Box(trapdoor, 2, 2, true);
        Trapdoor trap = trapdoor.AddComponent<Trapdoor>();
        trap.DoorOpenSound = new AudioClip("trapdoor open");
        trap.scream = new AudioClip("scream");
        trap.open = new Sprite("trapdoor open");
        trap.closed = trapdoor.GetComponent<SpriteRenderer>().sprite;
    }

    /// <summary>
    /// The boss is set up by hand because it uses a circle collider of radius 0.8, but it keeps the
    /// Enemy tag and layer. Its Velocity (0.6, 0.8) has length exactly 1. The first reinforcement
    /// comes at 0.5 and later ones every 6, drawn from two one-chaser waves at (-6, 3) and (6, 3).
    /// </summary>
    static Atticus Boss(Transform room, Transform ui, GameObject chaser)
    {
        GameObject go = Art("Atticus", room.GetChild(5), 0, 1.5f);
        go.tag = "Enemy";
        go.layer = EnemyLayer;
        go.AddComponent<CircleCollider2D>().radius = .8f;
        go.AddComponent<Rigidbody2D>();
        Life(go, 60, true);
        Atticus boss = go.AddComponent<Atticus>();
        boss.Velocity = new Vector3(.6f, .8f, 0);
        boss.Speed = 4;
        boss.SpeedIncrement = 2;
        boss.HitDamage = 10;
        boss.TimeBetweenReinforcements = 6;
        boss.timeToNextReinforce = .5f;
        boss.Reinforcements = new List<EnemyWave> { Wave("Left Wave", room, -6, 3, 1, chaser), Wave("Right Wave", room, 6, 3, 1, chaser) };
        boss.BossBar = UI("Boss Bar", ui, 0, -4, false);
        boss.BossFill = Picture("Boss Fill", boss.BossBar.transform);
        boss.DeathParticle = Art("Boss Burst", null, 0, 0, false);
        boss.Credits = (RectTransform)Label("Boss Credits", ui, "Made by the CC crew", 0, -6).transform;
        boss.CreditsSpeed = 12;
        return boss;
    }

    /// <summary>
    /// The speaker and line labels start empty, and the portrait animation's only image is the
    /// portrait's own sprite. Each character entry pairs a name with sprites "&lt;name&gt; 0" and
    /// "&lt;name&gt; 1".
    /// </summary>
    static void Dialogue(Transform ui, GameObject pause)
    {
        NestedDialogue dialogue = Obj("Dialogue", ui).AddComponent<NestedDialogue>();
        dialogue.DialoguePanel = UI("Dialogue Panel", ui, 0, -3, false);
        dialogue.PausePanel = pause;
        dialogue.Speaker = Label("Speaker", dialogue.DialoguePanel.transform, string.Empty, -2, 1);
        dialogue.Dialogue = Label("Line", dialogue.DialoguePanel.transform, string.Empty, 0, 0);
        dialogue.Portrait = Picture("Portrait", dialogue.DialoguePanel.transform, -5, 0);
        dialogue.Portrait.gameObject.AddComponent<PortraitAnimation>().images = new[] { dialogue.Portrait.sprite };
        dialogue.dialogDing = new AudioClip("ding");
        foreach (string name in new[] { "Atticus", "Agent*Pix" })
            dialogue.CharacterImages.Add(new NestedDialogue.ImageDict { name = name, img = new Sprite(name + " 0"), img2 = new Sprite(name + " 1") });
    }
}
