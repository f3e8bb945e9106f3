/*
 * Replaces the timed fix with the world-ending sequence: 0.3 seconds of the enter animation, then
 * the idle animation and TopGameManager's EndWorld coroutine.
 */
using UnityEngine;
using System.Collections;

public class ApocalypseCrisis : Crisis
{
    public GameObject enterAnim;
    public GameObject idleAnim;

    public float Speed;

    public override IEnumerator Fix()
    {
        _rend.enabled = false;

        VinnyController.Get.CurrState = VinnyState.Off;

        enterAnim.SetActive(true);
        
        yield return new WaitForSeconds(.3f);

        // Passing true makes FinishCrisis skip VinnyController.FinishFixing, so Vinny keeps the
        // Off state set above.
        HouseController.Get.FinishCrisis(this, true);
        this.Room.CurrentCrisis = null;
        
        idleAnim.SetActive(true);
        enterAnim.SetActive(false);
        StartCoroutine(TopGameManager.Get.EndWorld());
    }
}
