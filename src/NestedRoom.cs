/*
 * Represents one cell of the room grid. It finds its four neighbours by gridPos, opens or disables
 * its doors to match, and holds the doors shut while registered objectives exceed completed ones.
 * It tracks the patrol enemies among its direct children and pauses them whenever it is not the
 * room being played. ResetRoom resets those enemies and destroys spawned chasers, but EnteredRoom
 * skips it once the room is cleared. AtDoor forwards a move to the manager only when objectives
 * are met.
 */
using FunkyCode;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NestedRoom : MonoBehaviour
{
    /// <summary>
    /// Compared with objectivesMet; while it is higher, doors stay closed and AtDoor refuses to
    /// move the player.
    /// </summary>
    internal int numberOfObjectives;

    public Vector2 gridPos = Vector2.zero;

    internal NestedRoom nextRoomTop;
    internal NestedRoom nextRoomBottom;
    internal NestedRoom nextRoomLeft;
    internal NestedRoom nextRoomRight;


    public NestedDoor top;
    public NestedDoor bottom;
    public NestedDoor left;
    public NestedDoor right;


    private int objectivesMet;

    List<PatrolEnemy> Enemies = new List<PatrolEnemy>();
    internal List<ChaserEnemy> Chasers = new List<ChaserEnemy>();

    public Transform EnemiesContainer;

    private bool currentRoom;

    public GameObject wallLights;

    internal Vector2 playerEntrance;

    private bool clearedRoom;

    public Atticus Boss;

    private void Start()
    {

        // Only direct children that are active, tagged Enemy and carry a PatrolEnemy are tracked;
        // enemies inactive at this point never join the list.
        foreach (Transform child in EnemiesContainer)
        {
            if (child.tag == "Enemy" && child.gameObject.activeInHierarchy)
            {
                PatrolEnemy e = child.GetComponent<PatrolEnemy>();
                if (e != null)
                {
                    Enemies.Add(e);
                }
            }
        }

        if (currentRoom)
        {
            playerEntrance = Singleton<NestedGameManager>.Instance.player.position;
        }
        else
        {
            foreach (PatrolEnemy enemy in Enemies)
            {
                if (enemy.isActiveAndEnabled)
                    enemy.OnPause();
            }
        }
    }

    public void GetNeighboringRooms()
    {
        // Neighbours are matched by exact gridPos values, with larger y counted as above; Find
        // returns null where no room sits, and EnteredRoom then disables that door.
        nextRoomTop = Singleton<NestedGameManager>.Instance.rooms.Find(x => x.gridPos.x == gridPos.x && x.gridPos.y == gridPos.y + 1);
        nextRoomBottom = Singleton<NestedGameManager>.Instance.rooms.Find(x => x.gridPos.x == gridPos.x && x.gridPos.y == gridPos.y - 1);
        nextRoomLeft = Singleton<NestedGameManager>.Instance.rooms.Find(x => x.gridPos.x == gridPos.x - 1 && x.gridPos.y == gridPos.y);
        nextRoomRight = Singleton<NestedGameManager>.Instance.rooms.Find(x => x.gridPos.x == gridPos.x + 1 && x.gridPos.y == gridPos.y);
    }

    public void ResetRoom()
    {
        numberOfObjectives = 0;
        objectivesMet = 0;
        foreach (PatrolEnemy enemy in Enemies)
        {
            if (!enemy.gameObject.activeInHierarchy)
                enemy.gameObject.SetActive(true);

            enemy.Reset();
        }

        // Spawned chasers are destroyed rather than reset, and the list is cleared afterwards so
        // no destroyed entries remain.
        for (int i = 0; i < Chasers.Count; i++)
        {
            Destroy(Chasers[i].gameObject);
        }

        if (Boss)
            Boss.Reset();

        Chasers.Clear();
    }

    public void EnteredRoom()
    {
        currentRoom = true;

        // A room marked cleared keeps its state, so its enemies and objectives are not restored on
        // re-entry.
        if (!clearedRoom)
        {
            ResetRoom();
        }

        if (nextRoomTop == null)
        {
            top.Disable();
        }
        else
        {
            top.Open();
        }
        if (nextRoomBottom == null)
        {
            bottom.Disable();
        }
        else
        {
            bottom.Open();
        }
        if (nextRoomLeft == null)
        {
            left.Disable();
        }
        else
        {
            left.Open();
        }
        if (nextRoomRight == null)
        {
            right.Disable();
        }
        else
        {
            right.Open();
        }

        // Every tracked enemy is resumed, even inactive ones, since OnResume only clears the pause
        // flag and the kinematic setting.
        foreach (PatrolEnemy enemy in Enemies)
        {
            enemy.OnResume();
        }
    }

    public void LeftRoom()
    {
        currentRoom = false;

        foreach (PatrolEnemy enemy in Enemies)
        {
            if (enemy.isActiveAndEnabled)
                enemy.OnPause();
        }
    }

    public void KillAllEnemies()
    {
        foreach (ChaserEnemy enemy in Chasers)
        {
            enemy.GetComponent<Health>().DoDamage(10000);
        }
    }

    public void ObjectiveComplete()
    {
        objectivesMet++;

        CheckIfRoomCleared();

        // Doors open once completed objectives catch up: after NewObjective(3),
        // ObjectiveComplete(2) leaves 2 of 3 and the doors stay shut, and one more call reaches 3,
        // ending the alert and opening them.
        if (objectivesMet >= numberOfObjectives)
        {
            Singleton<NestedGameManager>.Instance.alertState = false;
            Singleton<NestedGameManager>.Instance.alert.SetActive(false);
            AudioManager.Get.CCAlertEnd();
            OpenDoors();
        }
    }

    public void ObjectiveComplete(int objectivesCount)
    {
        objectivesMet += objectivesCount;

        CheckIfRoomCleared();

        if (objectivesMet >= numberOfObjectives)
        {
            Singleton<NestedGameManager>.Instance.alertState = false;
            Singleton<NestedGameManager>.Instance.alert.SetActive(false);
            AudioManager.Get.CCAlertEnd();
            OpenDoors();
        }
    }

    public void NewObjective()
    {
        numberOfObjectives++;

        CloseDoors();
    }

    public void NewObjective(int numberOfNewObjectives)
    {
        numberOfObjectives += numberOfNewObjectives;

        CloseDoors();
    }

    /// <summary>
    /// Doors are opened only where a neighbour exists, so doors disabled in EnteredRoom stay
    /// disabled.
    /// </summary>
    private void OpenDoors()
    {
        if (nextRoomTop != null)
        {
            top.Open();
        }
        if (nextRoomBottom != null)
        {
            bottom.Open();
        }
        if (nextRoomLeft != null)
        {
            left.Open();
        }
        if (nextRoomRight != null)
        {
            right.Open();
        }
    }

    private void CloseDoors()
    {
        top.Close();
        bottom.Close();
        left.Close();
        right.Close();
    }

    public void AtDoor(NestedDoor.DoorDirection dir)
    {
        // With no objectives registered both counts are 0, so the player may always pass.
        if (objectivesMet >= numberOfObjectives)
        {
            if (dir == NestedDoor.DoorDirection.Bottom)
            {
                bottom.Open();
            }
            if (dir == NestedDoor.DoorDirection.Top)
            {
                top.Open();
            }
            if (dir == NestedDoor.DoorDirection.Left)
            {
                left.Open();
            }
            if (dir == NestedDoor.DoorDirection.Right)
            {
                right.Open();
            }

            Singleton<NestedGameManager>.Instance.MoveRoom(dir);
        }
    }

    public void AlertEnemies()
    {
        foreach (PatrolEnemy enemy in Enemies)
        {
            enemy.FoundPlayer();
        }
    }

    public void CheckIfRoomCleared()
    {
        // All is true on an empty list, so a room without patrol enemies counts as cleared on its
        // first check.
        if (Enemies.All(x => !x.isActiveAndEnabled))
        {
            clearedRoom = true;
        }
    }

    private void OnEnable()
    {
        NestedGameManager.OnPause += OnPause;
        NestedGameManager.OnResume += OnResume;
    }

    private void OnDisable()
    {
        NestedGameManager.OnPause -= OnPause;
        NestedGameManager.OnResume -= OnResume;
    }

    private void OnPause()
    {
        foreach (PatrolEnemy enemy in Enemies)
        {
            if (enemy.isActiveAndEnabled)
                enemy.OnPause();
        }

        if (Boss)
            Boss.OnPause();
    }

    private void OnResume()
    {
        // Only the room being played resumes its enemies and boss, so other rooms stay frozen
        // after a global resume, while OnPause freezes every room.
        if (currentRoom)
        {
            foreach (PatrolEnemy enemy in Enemies)
            {
                enemy.OnResume();
            }

            if (Boss)
                Boss.OnResume();
        }
    }
}
