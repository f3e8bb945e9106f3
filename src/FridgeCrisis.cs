/*
 * Fix that pauses the fridge's SpriteAnimator and shows a separate fix animation for _timeToFinish
 * seconds. It then enables the animator again and finishes the crisis; overrideTimeToFinish is not
 * used.
 */
using UnityEngine;
using System.Collections;

public class FridgeCrisis : Crisis
{
    public GameObject fixAnim;

    public override IEnumerator Fix()
    {
        _rend.enabled = false;

        // Vinny is Off during the fix; FinishCrisis later calls FinishFixing.
        VinnyController.Get.CurrState = VinnyState.Off;
        var anim = GetComponent<SpriteAnimator>();
        anim.enabled = false;
        fixAnim.SetActive(true);
        yield return new WaitForSeconds(_timeToFinish);

        fixAnim.SetActive(false);
        anim.enabled = true;

        HouseController.Get.FinishCrisis(this);
        this.Room.CurrentCrisis = null;

        if (BackgroundObjectToHide)
        {
            BackgroundObjectToHide.SetActive(true);
        }
    }
}
