/*
 * Fix that drives the car right and then left, then finishes the crisis. Each leg lasts half of
 * _timeToFinish minus 0.1 seconds. The legs are framed by 0.3-second enter and exit animations,
 * with a 0.2-second pause between them. overrideTimeToFinish is not read.
 */
using UnityEngine;
using System.Collections;

public class CarCrisis : Crisis
{
    public GameObject enterAnim;
    public GameObject exitAnim;
    public GameObject idleAnim;

    public float Speed;

    public override IEnumerator Fix()
    {
        var time = _timeToFinish;
        _rend.enabled = false;

        VinnyController.Get.CurrState = VinnyState.Off;

        enterAnim.SetActive(true);
        
        yield return new WaitForSeconds(.3f);
        idleAnim.SetActive(true);
        enterAnim.SetActive(false);
        // drive right/left animation
        var i = 0f;
        // With _timeToFinish at 2, each leg runs for about 0.9 seconds at Speed units per second,
        // so the car ends near its start. The second loop adds deltaTime after it yields.
        while (i < (time / 2) - .1f)
        {
            i += Time.deltaTime;
            transform.Translate(Vector3.right * Speed * Time.deltaTime, Space.World);
            yield return null;
        }

        yield return new WaitForSeconds(.2f);

        i = 0f;
        while (i < (time / 2) - .1f)
        {
            transform.Translate(Vector3.left * Speed * Time.deltaTime, Space.World);
            yield return null;
            i += Time.deltaTime;
        }

        exitAnim.SetActive(true);
        idleAnim.SetActive(false);

        yield return new WaitForSeconds(.3f);
        exitAnim.SetActive(false);

        HouseController.Get.FinishCrisis(this);
        this.Room.CurrentCrisis = null;

        if (BackgroundObjectToHide)
        {
            BackgroundObjectToHide.SetActive(true);
        }
    }
}
