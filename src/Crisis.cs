/*
 * Base crisis: a hidden mesh shown in a room until it is fixed. StartCrisis shows the mesh, hides
 * the optional background object and fills the room's CurrentCrisis slot. StartFix tells the UI,
 * plays Vinny's voice and runs Fix. The base Fix waits overrideTimeToFinish if it is positive, or
 * _timeToFinish otherwise. It then hides the mesh, reports to HouseController, frees the room and
 * shows the background object again.
 */
using UnityEngine;
using System.Collections;

public class Crisis : KBehavior
{
    public string Description;

    public Room Room;

    protected MeshRenderer _rend;
    public float _timeToFinish = 2f;

    public GameObject BackgroundObjectToHide;

    public float overrideTimeToFinish;

    public AudioClip OverrideAudio;
    public float OverrideAudioVolume;

    // Use this for initialization
    void Awake()
    {
        _rend = GetComponent<MeshRenderer>();
        _rend.enabled = false;
    }

    public void StartCrisis()
    {
        if (BackgroundObjectToHide)
        {
            BackgroundObjectToHide.SetActive(false);
        }
        _rend.enabled = true;
        // HouseController.StartRandomCrisis reads this slot to pass over busy rooms.
        Room.CurrentCrisis = this;
    }

    public void StartFix()
    {
        UIController.Get.FixCrisis(this);
        if (OverrideAudio != null)
        {
            // An OverrideAudioVolume of zero or less means full volume, 1.
            AudioManager.Get.VinnyWithClip(OverrideAudio, OverrideAudioVolume > 0 ? OverrideAudioVolume : 1);
        }
        else
        {
            AudioManager.Get.VinnySpeak();
        }
        StartCoroutine(Fix());
    }
    public virtual IEnumerator Fix()
    {
        yield return new WaitForSeconds(overrideTimeToFinish > 0 ? overrideTimeToFinish : _timeToFinish);
        _rend.enabled = false;
        HouseController.Get.FinishCrisis(this);
        this.Room.CurrentCrisis = null;
        if (BackgroundObjectToHide)
        {
            BackgroundObjectToHide.SetActive(true);
        }
    }
}
