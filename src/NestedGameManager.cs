/*
 * Runs the game's flow through the start screen, play, pause, dialogue and death. Each freeze and
 * unfreeze goes out through the static OnPause and OnResume events, which the player and rooms
 * subscribe to. Start builds the room list, links every room to its neighbours and enters the
 * first room. MoveRoom then moves play from room to room, along with the player and camera. The
 * death, start and pause screens decide which resume paths may fire, and Update flashes the alert
 * and wall lights while alertState is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

public class NestedGameManager : Singleton<NestedGameManager>
{
    public delegate void Pause(); // create event for hit stop
    public static event Pause OnPause;

    public delegate void Resume();
    public static event Resume OnResume;

    public bool paused = false;

    public GameObject PauseCanvas;

    private NestedRoom startRoom;
    public NestedRoom currentRoom;

    public Transform gameCamera;
    public Transform player;

    private Vector3 playerStartPos;

    private bool dialog = false;

    public GameObject alert;
    public float alertFlashTime = .3f;
    internal bool alertState = false;

    private float alertFlashTimer;

    public GameObject deathScreen;

    public AudioSource source;
    internal bool actuallyPaused = false;

    public AudioClip foundPlayer;

    public GameObject startScreen;
    public AudioClip startSound;

    internal List<NestedRoom> rooms = new List<NestedRoom>();

    public NestedRoom BossRoom;

    public float time;

    private void Start()
    {
        if (source == null)
        {
            source = GetComponent<AudioSource>();
        }

        startRoom = currentRoom;
        playerStartPos = player.position;

        GameObject.FindGameObjectsWithTag("NestedRoom").ToList().ForEach(x => rooms.Add(x.GetComponent<NestedRoom>()));

        // Neighbours are looked up only after the list holds every room, because
        // GetNeighboringRooms searches this list; EnteredRoom then reads those links to open or
        // disable each door.
        foreach (NestedRoom room in rooms)
        {
            room.GetNeighboringRooms();
        }

        currentRoom.EnteredRoom();
        gameCamera.position = new Vector3(currentRoom.transform.position.x, currentRoom.transform.position.y, gameCamera.position.z);

        StartCoroutine(PauseGameAtStart());
    }

    IEnumerator PauseGameAtStart()
    {
        // Waiting 0.1 s lets at least one frame pass, so enemies present at load have run Start
        // and cached their start position before OnShowStartScreen resets every room.
        yield return new WaitForSeconds(.1f);
        OnShowStartScreen();
    }

    public void PauseGame() // attached to pause button
    {
        // The flag is raised before the death-screen check, so it stays set even when no pause
        // screen appears; OnDeath, OnShowStartScreen or ResumeGame clear it.
        actuallyPaused = true;

        if (deathScreen.activeInHierarchy)
            return;

        if (OnPause != null)
        {
            OnPause();
        }

        ShowPauseScreen();
    }

    public void ResumeGame() // attached to pause button
    {
        actuallyPaused = false;

        // Resuming is refused while either overlay is up, so only OnRevive or OnStartGame can lift
        // those pauses; only the pause screen closes.
        if (deathScreen.activeInHierarchy || startScreen.activeInHierarchy)
        {
            Debug.Log("Death Screen or Start Screen Active");
            Debug.Log(Time.time);
            HidePauseScreen();
            return;
        }

        // While the dialogue panel is showing, resuming is left to OnDialogueEnd, so closing the
        // pause menu does not unfreeze what the dialogue froze.
        if (!Singleton<NestedDialogue>.Instance.DialoguePanel.activeInHierarchy)
        {
            OnResume();
        }

        HidePauseScreen();
    }

    public void OnDialogue()
    {
        if (OnPause != null)
        {
            OnPause();
        }

        dialog = true;
    }

    public void OnDialogueEnd()
    {
        if (OnResume != null)
        {
            OnResume();
        }

        dialog = false;
    }

    public void OnDeath()
    {
        if (actuallyPaused)
        {
            actuallyPaused = false;
            HidePauseScreen();
        }

        deathScreen.SetActive(true);

        if (OnPause != null)
        {
            OnPause();
        }

        alertState = false;
        if (!HouseController.Get.CrisesHappening)
            AudioManager.Get.CCAlertEnd();
    }

    public void OnRevive() // attached to retry button on death screen
    {
        if (OnResume != null)
        {
            OnResume();
        }

        deathScreen.SetActive(false);
        currentRoom.ResetRoom();
        alertState = false;
        // The flashing in Update may have left the alert shown and the wall lights off, so both
        // are put back to their resting state.
        alert.SetActive(false);
        currentRoom.wallLights.SetActive(true);
        player.GetComponent<Health>().SetInvulnerable();
    }

    public void OnShowStartScreen()
    {
        startScreen.SetActive(true);
        actuallyPaused = false;
        HidePauseScreen();

        if (deathScreen.activeInHierarchy)
            deathScreen.SetActive(false);

        if (OnPause != null)
        {
            OnPause();
        }

        alertState = false;
        alert.SetActive(false);
        currentRoom.wallLights.SetActive(true);

        // Every room is reset, not only the current one, so a new run starts with all enemies,
        // objective counts and chasers restored.
        foreach (NestedRoom room in rooms)
        {
            room.ResetRoom();
        }

    }

    public void OnStartGame()
    {
        startScreen.SetActive(false);
        HidePauseScreen();
        // The room and player are restored before OnResume fires, so NestedRoom.OnResume wakes the
        // enemies of the start room, which EnteredRoom has just marked as current.
        currentRoom = startRoom;
        currentRoom.EnteredRoom();
        gameCamera.position = new Vector3(currentRoom.transform.position.x, currentRoom.transform.position.y, gameCamera.position.z);
        player.position = playerStartPos;
        source.PlayOneShot(startSound);

        if (OnResume != null)
        {
            OnResume();
        }
    }

    private void ShowPauseScreen()
    {
        PauseCanvas.SetActive(true);
    }

    private void HidePauseScreen()
    {
        PauseCanvas.SetActive(false);
    }

    public void MoveRoom(NestedDoor.DoorDirection dir)
    {
        currentRoom.LeftRoom();

        alertFlashTimer = 0;
        alert.SetActive(false);

        // Each case places the player 1.5 units from the neighbour's facing door, on the side away
        // from the old room: going Top puts the player 1.5 above the new room's bottom door. The
        // position is read through the old currentRoom before it is reassigned, and the chosen
        // neighbour must exist.
        switch (dir)
        {
            case NestedDoor.DoorDirection.Top:
                player.position = currentRoom.nextRoomTop.bottom.transform.position + Vector3.up * 1.5f;
                currentRoom = currentRoom.nextRoomTop;
                break;
            case NestedDoor.DoorDirection.Bottom:
                player.position = currentRoom.nextRoomBottom.top.transform.position - Vector3.up * 1.5f;
                currentRoom = currentRoom.nextRoomBottom;
                break;
            case NestedDoor.DoorDirection.Left:
                player.position = currentRoom.nextRoomLeft.right.transform.position - Vector3.right * 1.5f;
                currentRoom = currentRoom.nextRoomLeft;
                break;
            case NestedDoor.DoorDirection.Right:
                player.position = currentRoom.nextRoomRight.left.transform.position + Vector3.right * 1.5f;
                currentRoom = currentRoom.nextRoomRight;
                break;
        }

        currentRoom.playerEntrance = player.position;

        gameCamera.position = new Vector3(currentRoom.transform.position.x, currentRoom.transform.position.y, gameCamera.position.z);

        currentRoom.EnteredRoom();
    }

    void Update()
    {
        time = Time.time;
        // Every alertFlashTime seconds the alert and the wall lights each flip, so with 0.3 a full
        // on-off cycle takes 0.6 s; time past the threshold is dropped.
        if (alertState && !paused && !deathScreen.activeInHierarchy)
        {
            alertFlashTimer += Time.deltaTime;

            if (alertFlashTimer >= alertFlashTime)
            {
                alert.SetActive(!alert.activeInHierarchy);
                currentRoom.wallLights.SetActive(!currentRoom.wallLights.activeInHierarchy);
                alertFlashTimer = 0;
            }
        }

        // Return starts the game only from the start screen, and only when the pause menu has not
        // been opened over it.
        if (!actuallyPaused && startScreen.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                OnStartGame();
            }
        }
    }

    public void HitStop()
    {
        StartCoroutine(HitStopRoutine());
    }

    IEnumerator HitStopRoutine()
    {
        // Holds every listener frozen for 0.02 s before resuming them.
        OnPause();
        yield return new WaitForSeconds(.02f);
        OnResume();
    }

    public void FoundPlayer()
    {
        source.PlayOneShot(foundPlayer);
    }
}
