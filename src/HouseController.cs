/*
 * Scene singleton that starts crises and takes their completion callbacks. In debug mode, R starts
 * a random crisis and S starts the one at ManualCrisisIndex. StartCrisis tells the UI and chooses
 * apocalypse or alert music. It begins Vinny's crisis response only when no crisis is running,
 * then sets CrisesHappening and starts the crisis. Each Crisis.Fix calls FinishCrisis back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HouseController : KBehavior
{
    private static HouseController instance;
    public static HouseController Get
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<HouseController>();
            }
            return instance;
        }
    }

    public Stairs Level01StairStart;
    public Stairs Level01StairEnd;

    public Stairs Level12StairStart;
    public Stairs Level12StairEnd;

    public GameObject Railings;
    public List<Crisis> Crises;

    public bool CrisesHappening;

    public int ManualCrisisIndex;

    public Room IdleRoom;
    public Room Bedroom;
    public Room Kitchen;
    public Room LivingRoom;
    public Room Computer;
    public Room Outside;

    public Transform VinnyStartPoint;
    public Crisis Apocalypse;

    public GameObject Foreground;

    void Update()
    {
        if (TopGameManager.Get.DebugMode && Input.GetKeyDown(KeyCode.R))
        {
            StartRandomCrisis();
        }
        if (TopGameManager.Get.DebugMode && Input.GetKeyDown(KeyCode.S))
        {
            StartSpecificCrisis();
        }
    }

    void StartSpecificCrisis()
    {
        // ManualCrisisIndex must be a valid index into Crises.
        StartCrisis(Crises[ManualCrisisIndex]);
    }

    private void StartRandomCrisis()
    {
        // Picks again until it finds a crisis whose room is free. Each pick is independent, so the
        // same busy crisis can come up more than once. After 20 extra picks it logs an error and
        // starts nothing. The integer Random.Range leaves out the upper bound, so the index stays
        // inside Crises.
        Crisis chosen = Crises[Random.Range(0, Crises.Count)];
        var tryCount = 0;

        while (chosen.Room.CurrentCrisis != null)
        {
            chosen = Crises[Random.Range(0, Crises.Count)];
            tryCount++;
            if (tryCount >= 20)
            {
                Debug.LogError("couldn't find a valid crisis to start");
                return;
            }
        }

        StartCrisis(chosen);
    }

    public void StartCrisis(Crisis chosen)
    {
        
        UIController.Get.StartCrisis(chosen);
        // The first crisis starts the alert with its loop and calls CrisisBeginning. Later ones
        // replay only the sting and leave the loop as it is.
        if (!CrisesHappening)
        {
            if (chosen == Apocalypse)
            {
                AudioManager.Get.ApocalypseStart();
            }
            else
            {
                AudioManager.Get.TopAlertBegin(true);
            }
            VinnyController.Get.CrisisBeginning();
        }
        else
        {
            if (chosen == Apocalypse)
            {
                AudioManager.Get.ApocalypseStart();
            }
            else
            {
                AudioManager.Get.TopAlertBegin(false);
            }
        }

        CrisesHappening = true;
        chosen.StartCrisis();
    }

    public void FinishCrisis(Crisis crisis, bool apocalypse = false)
    {
        Print("finished " + crisis.Description);
        UIController.Get.FinishCrisis(crisis);
        // The apocalypse passes true, so FinishFixing is not called for it.
        if (!apocalypse)
        {
            VinnyController.Get.FinishFixing();
        }

    }
}
