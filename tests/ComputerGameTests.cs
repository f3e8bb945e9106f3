/*
 * Drives the nested computer game end to end through the Commands console (axis, wait, key and
 * click) after Scenes.Start, and checks its state, reading private fields by reflection with Get.
 * Until is the timing core: every helper and test polls a condition between fixed 0.02 waits, and
 * WalkTo and ShootAt steer by rewriting the axes on each poll. Every test but N1 starts through
 * Play, which sets the ngplus preference, loads GameScene, applies an optional edit and presses
 * Return; ToGuardRoom, ToBossRoom, Alert, Talk and Fight build on it to reach later situations.
 * Dispose resets the held axes and both preferences after each test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The computer game (CC) jobs N1-N12, played through the house's New Game+ path (no waves).</summary>
public class ComputerGameTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so this releases every
    /// move and aim axis a test may have left held and clears both preferences, keeping input and
    /// the New Game+ flag from leaking into the next test.
    /// </summary>
    public void Dispose()
    {
        foreach (string axis in new[] { "Horizontal", "Vertical", "Aim Horizontal", "Aim Vertical" })
            Commands.Run("axis " + axis + " 0");
        PlayerPrefs.SetInt("ngplus", 0);
        PlayerPrefs.SetInt("fromGame", 0);
    }

    static NestedGameManager Game { get { return NestedGameManager.Instance; } }
    static Transform Player { get { return Game.player; } }
    static Health PlayerHealth { get { return Player.GetComponent<Health>(); } }
    static PatrolEnemy Guard { get { return GameObject.Find("Guard").GetComponent<PatrolEnemy>(); } }
    static Vector3 Room(string name) { return GameObject.Find(name).transform.position; }

    /// <summary>
    /// Reads a public or private instance field by name. An unknown name makes GetField return null
    /// and the call throw, and the cast must match the field's exact type, because a boxed value
    /// type only unboxes to its own type.
    /// </summary>
    static T Get<T>(object o, string field)
    {
        return (T)o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(o);
    }

    /// <summary>
    /// Checks done before each 0.02 wait and gives up after seconds * 60 waits (5 gives 300, 0.2
    /// gives 12). done is asked once more at the end, so a condition that comes true on the last
    /// wait still passes.
    /// </summary>
    static bool Until(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
            Commands.Run("wait 0.02");
        return done();
    }

    /// <summary>
    /// InvariantCulture keeps the decimal point a dot whatever the machine's culture. kind is
    /// either empty or "Aim " with its trailing space, which yields the axis names "Aim Horizontal"
    /// and "Aim Vertical".
    /// </summary>
    static void Axes(float x, float y, string kind = "")
    {
        Commands.Run("axis " + kind + "Horizontal " + x.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Commands.Run("axis " + kind + "Vertical " + y.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>Holds the move axes toward a point (relative to the room) until the player is there.</summary>
    static bool WalkTo(string room, float x, float y, float seconds = 6)
    {
        // Each poll sets each move axis to full strength toward the target, or to 0 inside a 0.15
        // dead zone, and stops once the distance is under 0.3. For example, an offset of (0.1,
        // 0.2) gives axes (0, 1) and a distance of about 0.22, which ends the walk.
        Vector3 target = Room(room) + new Vector3(x, y, 0);
        bool there = Until(() =>
        {
            // Subtracting the Vector3 positions and assigning the result to a Vector2 drops z, so
            // depth never stops the walk.
            Vector2 d = target - Player.position;
            Axes(Math.Abs(d.x) > .15f ? Math.Sign(d.x) : 0, Math.Abs(d.y) > .15f ? Math.Sign(d.y) : 0);
            return d.magnitude < .3f;
        }, seconds);
        // Releases the axes and lets the player settle for 0.2 seconds before the caller's next
        // step, whether or not the target was reached.
        Axes(0, 0);
        Commands.Run("wait 0.2");
        return there;
    }

    /// <summary>Holds the aim axes on a target until done.</summary>
    static bool ShootAt(Func<Transform> target, Func<bool> done, float seconds)
    {
        bool ok = Until(() =>
        {
            // The direction is recomputed on every poll so the aim follows a moving target, and
            // normalizing it keeps both aim axes within -1 to 1.
            Vector2 d = (target().position - Player.position).normalized;
            Axes(d.x, d.y, "Aim ");
            return done();
        }, seconds);
        Axes(0, 0, "Aim ");
        return ok;
    }

    /// <summary>
    /// ngplus is set before the scene loads so the scene starts on the New Game+ path. edit runs
    /// after the scene starts and before Return dismisses the start screen, which lets a test
    /// change objects before play begins.
    /// </summary>
    static void Play(Action edit = null)
    {
        PlayerPrefs.SetInt("ngplus", 1);
        Scenes.Start("GameScene");
        if (edit != null)
            edit();
        Commands.Run("wait 0.2");
        Commands.Run("key Return");
    }

    static void ToGuardRoom()
    {
        Play();
        Commands.Run("axis Horizontal 1");
        Until(() => Game.currentRoom.name == "Guard Room", 5);
        Axes(0, 0);
    }

    /// <summary>
    /// Centres the player in the start room first, so that holding up afterwards leads into the
    /// boss room.
    /// </summary>
    static void ToBossRoom()
    {
        Play();
        WalkTo("Start Room", 0, 0);
        Commands.Run("axis Vertical 1");
        Until(() => Game.currentRoom == Game.BossRoom, 5);
        Axes(0, 0);
    }

    [Fact]
    public void N1_StartScreenPausesUntilReturnAndTheHouseCanPauseIt()
    {
        // Loads the scene directly, without Play, so the start screen stays up and the house can
        // interrupt it.
        Scenes.Start("GameScene");
        Commands.Run("wait 0.2");
        Assert.True(Game.startScreen.activeInHierarchy);
        Commands.Run("axis Horizontal 1");
        Commands.Run("wait 0.3");
        // Holding right on the start screen leaves the player exactly two units left of the room
        // centre, which shows that movement is held while the start screen shows.
        Assert.Equal(Room("Start Room").x - 2, Player.position.x, 2);
        Commands.Run("axis Horizontal 0");
        Assert.True(Until(() => Game.PauseCanvas.activeInHierarchy, 20));
        Commands.Run("click Kitchen");
        // The computer can only be used again once the kitchen crisis is over; the 1.5 second wait
        // comes before that click.
        Assert.True(Until(() => !HouseController.Get.CrisesHappening, 15));
        Commands.Run("wait 1.5");
        Commands.Run("click Computer");
        Assert.True(Until(() => VinnyController.Get.UsingComputer, 15));
        Assert.True(Game.startScreen.activeInHierarchy);
        Commands.Run("key Return");
        // One Return dismisses both the start screen and the pause canvas and plays the start
        // sound.
        Assert.False(Game.startScreen.activeInHierarchy || Game.PauseCanvas.activeInHierarchy);
        Assert.Equal("start", Game.source.lastOneShot.name);
        Commands.Run("axis Horizontal 1");
        Commands.Run("wait 0.3");
        Commands.Run("axis Horizontal 0");
        Assert.True(Player.position.x > Room("Start Room").x - 1);
        Assert.True(Until(() => Game.PauseCanvas.activeInHierarchy, 15));
        Assert.False(VinnyController.Get.UsingComputer);
        float x = Player.position.x;
        Commands.Run("axis Horizontal 1");
        Commands.Run("wait 0.5");
        // While the house has the game paused, holding right moves the player by less than 0.001.
        Assert.Equal(x, Player.position.x, 3);
    }

    [Fact]
    public void N2_AxesMoveTurnAndFirePooledBullets()
    {
        Play();
        Transform pool = NestedBulletPool.Instance.transform;
        Vector3 camera = Game.gameCamera.position;
        Commands.Run("axis Horizontal 1");
        Commands.Run("wait 0.3");
        Assert.True(Player.position.x > Room("Start Room").x - 1);
        // The 0.01 margin on a speed of 5 allows for float rounding.
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.magnitude <= 5.01f);
        // A z rotation of 270 degrees means the player has turned to face right.
        Assert.Equal(270, Player.eulerAngles.z, 1);
        Commands.Run("axis Horizontal 0");
        Commands.Run("axis Aim Vertical -1");
        Commands.Run("wait 0.05");
        Assert.Equal("gunshot", Player.GetComponent<AudioSource>().lastOneShot.name);
        Assert.NotEqual(camera, Game.gameCamera.position);
        // Aiming down makes an active pooled bullet move at more than 15 units a second downward,
        // and the camera position changes on the shot.
        Assert.Contains(pool.Cast<Transform>(), b => b.gameObject.activeInHierarchy && b.GetComponent<Rigidbody2D>().velocity.y < -15);
        Commands.Run("wait 1.5");
        Assert.True(pool.Cast<Transform>().Count() > 1);
    }

    [Fact]
    public void N3_BulletDamagesGuardThenHides()
    {
        ToGuardRoom();
        Health guard = Guard.GetComponent<Health>();
        // The guard starts at 40 health, and a single hit removes 10, or 20 when a "Crit" object
        // appears.
        Assert.True(ShootAt(() => Guard.transform, () => guard.currentHealth < 40, 4));
        float lost = 40 - guard.currentHealth;
        Assert.True(lost == 10 || lost == 20);
        Assert.Equal(lost == 20, GameObject.Find("Crit") != null);
        Assert.Equal(PatrolEnemy.EnemyStates.Chase, Guard.state);
        // A bullet that hit stays active with its sprite hidden while its impact sound plays, then
        // deactivates within 0.35 seconds.
        Transform hit = NestedBulletPool.Instance.transform.Cast<Transform>().First(b => b.gameObject.activeInHierarchy && !b.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal("impact", hit.GetComponent<AudioSource>().lastOneShot.name);
        Commands.Run("wait 0.35");
        Assert.False(hit.gameObject.activeInHierarchy);
    }

    [Fact]
    public void N4_GuardTurnsPatrolsInALoopAndSentryIdles()
    {
        ToGuardRoom();
        Assert.True(Until(() => Guard.state == PatrolEnemy.EnemyStates.Patrol, 2));
        Assert.Equal(180, Guard.transform.eulerAngles.z, 1);
        // The guard walks more than 2.4 below the room centre, turns back to a z angle near 0 and
        // walks more than 2.4 above it, showing a loop.
        Assert.True(Until(() => Guard.transform.position.y < Room("Guard Room").y - 2.4f, 4));
        Assert.True(Until(() => Guard.state == PatrolEnemy.EnemyStates.Patrol && Guard.transform.eulerAngles.z < 1, 3));
        Assert.True(Until(() => Guard.transform.position.y > Room("Guard Room").y + 2.4f, 4));
        PatrolEnemy sentry = GameObject.Find("Sentry").GetComponent<PatrolEnemy>();
        Assert.Equal(PatrolEnemy.EnemyStates.Idle, sentry.state);
    }

    static ChaserEnemy[] Chasers()
    {
        return UnityEngine.Object.FindObjectsOfType<ChaserEnemy>();
    }

    static void Alert()
    {
        ToGuardRoom();
        // Standing at (3, 0) in the guard room is enough to raise the alert within the allowed
        // time.
        WalkTo("Guard Room", 3, 0);
        Until(() => Get<bool>(Game, "alertState"), 3);
    }

    [Fact]
    public void N5_SightAlertsTheRoom()
    {
        Alert();
        Assert.True(Get<bool>(Game, "alertState"));
        Assert.Equal(PatrolEnemy.EnemyStates.Chase, Guard.state);
        Assert.Equal("CC Alert", AudioManager.Get.Mixer.current.name);
        Assert.True(AudioManager.Get.CCAlert.isPlaying);
        // Once alerted the room has 3 objectives and its left door is solid, not a trigger.
        Assert.Equal(3, Get<int>(Game.currentRoom, "numberOfObjectives"));
        Assert.False(Game.currentRoom.left.GetComponent<BoxCollider2D>().isTrigger);
        bool shown = Game.alert.activeInHierarchy;
        Commands.Run("wait 0.32");
        // The alert sign flips within 0.32 seconds and the wall lights take the sign's earlier
        // state, so the two show opposite states.
        Assert.NotEqual(shown, Game.alert.activeInHierarchy);
        Assert.Equal(shown, Game.currentRoom.wallLights.activeInHierarchy);
    }

    [Fact]
    public void N6_WaveSpawnsChasersThatHitAndDie()
    {
        Alert();
        EnemyWave wave = Game.currentRoom.GetComponentInChildren<EnemyWave>();
        // The wave spawns two chasers; at (-6, -3) the player is within their reach, and both must
        // be gone within the allowed time.
        Assert.True(Until(() => Get<int>(wave, "dudesSpawned") == 2, 2));
        Assert.Equal(2, Chasers().Length);
        WalkTo("Guard Room", -6, -3);
        Assert.True(Until(() => Chasers().Length == 0, 8));
        Assert.True(PlayerHealth.currentHealth < 100);
        Assert.Equal("Player hurt", Player.GetComponent<AudioSource>().lastOneShot.name);
    }

    [Fact]
    public void N7_KillingEveryEnemyMeetsTheObjectivesAndOpensDoors()
    {
        Alert();
        // -7.4 is close to the left door but still inside the guard room, as the next assertion
        // checks.
        WalkTo("Guard Room", -7.4f, 0, 3);
        Assert.Equal("Guard Room", Game.currentRoom.name);
        Health guard = Guard.GetComponent<Health>();
        Assert.True(ShootAt(() => guard.transform, () => !guard.gameObject.activeInHierarchy, 10));
        Assert.True(Until(() => Game.currentRoom.left.GetComponent<BoxCollider2D>().isTrigger, 10));
        Assert.False(Get<bool>(Game, "alertState"));
        Assert.True(Get<bool>(Game.currentRoom, "clearedRoom"));
        Assert.True(PlayerHealth.currentHealth < 100);
        // The health bar's fill equals current health divided by 100, to three decimals.
        Assert.Equal(PlayerHealth.currentHealth / 100, PlayerHealth.HealthBar.fillAmount, 3);
    }

    [Fact]
    public void N8_DoorsLeadToNeighboursAndSwapWhoIsAwake()
    {
        PatrolEnemy sentry = null;
        // The edit runs before Return, clearing the sentry's waypoints; the lambda also stores the
        // sentry for the later assertions.
        Play(() => (sentry = GameObject.Find("Sentry").GetComponent<PatrolEnemy>()).PatrolWaypoints.Clear());
        NestedRoom start = Game.currentRoom;
        WalkTo("Start Room", 6, 0);
        // Once the sentry is shot and chasing, only the right and top doors of the start room are
        // open triggers.
        Assert.True(ShootAt(() => sentry.transform, () => sentry.state == PatrolEnemy.EnemyStates.Chase, 3));
        Assert.True(start.right.GetComponent<BoxCollider2D>().isTrigger && start.top.GetComponent<BoxCollider2D>().isTrigger);
        Assert.False(start.left.GetComponent<BoxCollider2D>().isTrigger || start.bottom.GetComponent<BoxCollider2D>().isTrigger);
        Commands.Run("axis Horizontal 1");
        Assert.True(Until(() => Game.currentRoom.name == "Guard Room", 5));
        // Entering the guard room puts the player 1.5 units right of its left door and centres the
        // camera on the room.
        Assert.Equal(Game.currentRoom.left.transform.position.x + 1.5f, Player.position.x, 1);
        Assert.Equal(Room("Guard Room").x, Game.gameCamera.position.x, 2);
        // Only the current room's enemies have non-kinematic bodies, and leaving the room makes
        // the guard kinematic again and returns the sentry to Idle.
        Assert.True(GameObject.Find("Sentry").GetComponent<Rigidbody2D>().isKinematic);
        Assert.False(Guard.GetComponent<Rigidbody2D>().isKinematic);
        Commands.Run("axis Horizontal -1");
        Assert.True(Until(() => Game.currentRoom == start, 2));
        Assert.True(Guard.GetComponent<Rigidbody2D>().isKinematic);
        Assert.Equal(PatrolEnemy.EnemyStates.Idle, sentry.state);
    }

    [Fact]
    public void N9_DeathScreenStopsTheRoomAndReturnRevives()
    {
        ToGuardRoom();
        EnemyWave wave = Game.currentRoom.GetComponentInChildren<EnemyWave>();
        // The wave size is raised before the alert so that spawning is still going on when the
        // player dies.
        wave.waveSize = 10;
        WalkTo("Guard Room", 3, 0);
        Assert.True(Until(() => Get<bool>(Game, "alertState"), 3));
        WalkTo("Guard Room", -6.5f, 2);
        Assert.True(Until(() => Game.deathScreen.activeInHierarchy, 3));
        Assert.False(Get<bool>(wave, "spawning"));
        // On death the player is set back to the room's entrance at full health, the guard is
        // paused and the chaser list stops growing for a full second.
        Assert.Equal((Vector2)Get<Vector2>(Game.currentRoom, "playerEntrance"), (Vector2)Player.position);
        Assert.Equal(100, PlayerHealth.currentHealth);
        Assert.True(Get<bool>(Guard, "paused"));
        var spawned = Get<System.Collections.Generic.List<ChaserEnemy>>(Game.currentRoom, "Chasers");
        int count = spawned.Count;
        Commands.Run("wait 1");
        Assert.Equal(count, spawned.Count);
        Commands.Run("key Return");
        Assert.False(Game.deathScreen.activeInHierarchy);
        Assert.False(Get<bool>(Game, "alertState"));
        Assert.Equal(0, Get<int>(Game.currentRoom, "numberOfObjectives"));
        // After Return the alert ends, the objectives drop to 0, the guard is back 3 above the
        // room centre and the left door is solid, yet holding left still reaches the start room.
        Assert.Equal(Room("Guard Room").y + 3, Guard.transform.position.y, 2);
        Assert.True(GameObject.Find("Sentry").transform.position.y > Room("Start Room").y - 3);
        Assert.False(Game.currentRoom.left.GetComponent<BoxCollider2D>().isTrigger);
        Commands.Run("wait 1");
        // The spawned chasers are removed within a second of the revive.
        Assert.Empty(spawned);
        Commands.Run("axis Horizontal -1");
        Assert.True(Until(() => Game.currentRoom.name == "Start Room", 2));
    }

    [Fact]
    public void N10_TrapdoorDropsThePlayerAndAChasingGuard()
    {
        ToGuardRoom();
        WalkTo("Guard Room", -7, 2);
        Transform trapdoor = GameObject.Find("Trapdoor").transform;
        Commands.Run("axis Horizontal 1");
        // The exact Vector2 comparison passes only when the player is placed exactly on the
        // trapdoor's position.
        Assert.True(Until(() => (Vector2)Player.position == (Vector2)trapdoor.position, 2));
        Commands.Run("axis Horizontal 0");
        Assert.Equal("trapdoor open", trapdoor.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("scream", trapdoor.GetComponent<AudioSource>().lastOneShot.name);
        Commands.Run("wait 0.5");
        // Within half a second the player shrinks below 0.7 scale and rotates, then the death
        // screen follows and the trapdoor sprite resets.
        Assert.True(Player.localScale.x < .7f && Player.eulerAngles.z > 0);
        Assert.True(Until(() => Game.deathScreen.activeInHierarchy, 1));
        Commands.Run("wait 0.1");
        Assert.Equal("Trapdoor", trapdoor.GetComponent<SpriteRenderer>().sprite.name);
        Commands.Run("key Return");
        WalkTo("Guard Room", -7, 2);
        PatrolEnemy guard = Guard;
        Assert.True(ShootAt(() => guard.transform, () => guard.state == PatrolEnemy.EnemyStates.Chase, 3));
        // A chasing guard that reaches the trapdoor is deactivated within 1.1 seconds.
        Assert.True(Until(() => (Vector2)guard.transform.position == (Vector2)trapdoor.position, 6));
        Assert.True(Until(() => !guard.gameObject.activeInHierarchy, 1.1f));
    }

    static NestedDialogue Talk()
    {
        ToBossRoom();
        Commands.Run("axis Vertical 1");
        NestedDialogue dialogue = NestedDialogue.Instance;
        // Holding up in the boss room leads to where the dialogue panel opens, and the axis is
        // released once it shows.
        Until(() => dialogue.DialoguePanel.activeInHierarchy, 2);
        Commands.Run("axis Vertical 0");
        return dialogue;
    }

    [Fact]
    public void N11_DialoguePausesWakesTheBossAndEndsOnReturn()
    {
        NestedDialogue dialogue = Talk();
        Assert.True(dialogue.DialoguePanel.activeInHierarchy);
        Assert.True(GameObject.Find("Atticus") != null);
        Assert.Null(GameObject.Find("Server Rack"));
        Commands.Run("wait 0.02");
        // The dialogue trigger object is gone only after one more 0.02 step.
        Assert.Null(GameObject.Find("Dialogue Trigger"));
        float y = Player.position.y;
        Commands.Run("axis Vertical 1");
        Commands.Run("wait 0.3");
        // While the dialogue shows, holding up moves the player by less than 0.001.
        Assert.Equal(y, Player.position.y, 3);
        Commands.Run("key Return");
        // After the key sequence Return, Space, Return the panel is closed and movement works
        // again.
        Commands.Run("key Space");
        Commands.Run("key Return");
        Assert.False(dialogue.DialoguePanel.activeInHierarchy);
        Commands.Run("wait 0.3");
        Assert.True(Player.position.y > y);
    }

    static Atticus Fight()
    {
        Talk();
        // Three Returns end the dialogue and start the fight, after which the boss is found by
        // name.
        for (int i = 0; i < 3; i++)
            Commands.Run("key Return");
        return GameObject.Find("Atticus").GetComponent<Atticus>();
    }

    [Fact]
    public void N12_TheBossFightEndsWithCreditsAndTheMenu()
    {
        Talk();
        Atticus boss = Fight();
        Assert.True(boss.BossBar.activeInHierarchy);
        Assert.True(AudioManager.Get.Boss.isPlaying);
        Vector3 at = boss.transform.position;
        Commands.Run("wait 0.1");
        // The boss moves within 0.1 seconds, and once it is dead its sprite is hidden, the credits
        // reach y >= 0 within two seconds and an IntroController appears within the allowed time.
        Assert.NotEqual(at, boss.transform.position);
        Assert.True(ShootAt(() => boss.transform, () => boss.dead, 20));
        Assert.False(boss.GetComponent<SpriteRenderer>().enabled);
        Commands.Run("wait 2");
        Assert.True(boss.Credits.anchoredPosition.y >= 0);
        Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<IntroController>() != null, 8));
    }

    [Fact]
    public void Dialogue_SpeakerLinesNameThePortraitAndBlankLinesAreSkipped()
    {
        NestedDialogue dialogue = Talk();
        Assert.Equal("Atticus:", dialogue.Speaker.text);
        Assert.Equal("So the little square made it all the way up here.", dialogue.Dialogue.text);
        Assert.Equal("Atticus 0", dialogue.Portrait.sprite.name);
        Commands.Run("key Return");
        Assert.Equal("Agent Pix:", dialogue.Speaker.text);
        Assert.Equal("Agent*Pix 0", dialogue.Portrait.sprite.name);
        Commands.Run("wait 0.55");
        // The portrait's frame number changes from 0 to 1 within 0.55 seconds.
        Assert.Equal("Agent*Pix 1", dialogue.Portrait.sprite.name);
    }

    [Fact]
    public void Boss_BouncesOffWallsAndSpeedsUpAsItWeakens()
    {
        Atticus boss = Fight();
        Vector3 v = boss.Velocity;
        Assert.True(Until(() => (Vector2)boss.Velocity != (Vector2)v, 5));
        Assert.Equal(v.magnitude, boss.Velocity.magnitude, 3);
        // A bounce keeps the speed but negates one velocity component.
        Assert.True(boss.Velocity.x == -v.x || boss.Velocity.y == -v.y);
        Health h = boss.GetComponent<Health>();
        Assert.True(ShootAt(() => boss.transform, () => h.currentHealth < 45, 10));
        Commands.Run("wait 0.02");
        // Each health threshold adds one speed increment: under 45 gives StartSpeed + 1 increment,
        // under 30 gives 2, and a hit that also drops health under 15 gives 3, hence the check of
        // the current health.
        Assert.Equal(boss.StartSpeed + boss.SpeedIncrement, boss.Speed);
        Assert.True(ShootAt(() => boss.transform, () => h.currentHealth < 30, 10));
        Commands.Run("wait 0.02");
        Assert.Equal(boss.StartSpeed + (h.currentHealth < 15 ? 3 : 2) * boss.SpeedIncrement, boss.Speed);
    }

    [Fact]
    public void Cone_SightBlockedByAWallIsRecheckedUntilClearAndFlashesWhileChasingUnseen()
    {
        Play();
        WalkTo("Start Room", -3, 0);
        // This path ends just inside the sentry's cone without raising the alert, as the assertion
        // after half a second checks.
        WalkTo("Start Room", -3, 4.4f);
        WalkTo("Start Room", -6, 4.4f);
        WalkTo("Start Room", -6, 3.2f);
        Commands.Run("wait 0.5");
        Assert.False(Get<bool>(Game, "alertState"));
        VisionCone cone = GameObject.Find("Sentry").GetComponentInChildren<VisionCone>();
        SpriteRenderer sprite = cone.GetComponent<SpriteRenderer>();
        // A short left aim turns the player before he steps up and out of the cone.
        Axes(-1, 0, "Aim ");
        Commands.Run("wait 0.05");
        Axes(0, 0, "Aim ");
        Axes(0, 1);
        Assert.True(Until(() => !Get<bool>(cone, "playerInCone"), 1));
        Axes(0, 0);
        // The cone sprite must come on and then go off again, each within 0.2 seconds, without
        // raising the alert.
        Assert.True(Until(() => sprite.enabled, .2f) && Until(() => !sprite.enabled, .2f));
        Assert.False(Get<bool>(Game, "alertState"));
        WalkTo("Start Room", -4.6f, 3.2f);
        // Stepping to x = -4.6 brings the player back into view, and the alert must follow within
        // half a second.
        Assert.True(Until(() => Get<bool>(Game, "alertState"), 0.5f));
    }

    [Fact]
    public void ShutDoor_HoldsThePlayerUntilTheLastObjectiveThenTakesHimThrough()
    {
        Alert();
        NestedRoom guardRoom = Game.currentRoom;
        WalkTo("Guard Room", -7.4f, 0, 3);
        // The door is closed during the alert, so half a second of holding left leaves the player
        // in the guard room, still right of the door.
        Commands.Run("axis Horizontal -1");
        Commands.Run("wait 0.5");
        Assert.Same(guardRoom, Game.currentRoom);
        Assert.True(Player.position.x > guardRoom.left.transform.position.x);
        Health guard = Guard.GetComponent<Health>();
        // Console output is captured so the test can check that no "ERROR" line is printed while
        // the last objective falls; finally restores the real writer even when an assertion
        // throws.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Assert.True(ShootAt(() => guard.transform, () => !guard.gameObject.activeInHierarchy, 10));
            // The left axis is still held, so once the guard dies the player is carried into the
            // start room without a new input.
            Assert.True(Until(() => Game.currentRoom.name == "Start Room", 10));
            Commands.Run("wait 1");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal(Room("Start Room").x, Game.gameCamera.position.x, 2);
        Assert.DoesNotContain("ERROR", output.ToString());
    }
}
