/*
 * Jitters this object's transform by random offsets up to magnitude, around where it was when
 * Shake was called, then snaps it to the current room's x and y.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenShake : Singleton<ScreenShake>
{
    private Vector3 startPos;
    public void Shake(float magnitude = .5f, float shakeTime = 1f)
    {
        startPos = transform.position;
        StartCoroutine(DoShake(magnitude, shakeTime));
    }

    IEnumerator DoShake(float magnitude, float shakeTime)
    {
        float shakeTimer = 0;

        while (shakeTimer < shakeTime)
        {
            shakeTimer += Time.deltaTime;

            float percentComplete = shakeTimer / shakeTime;
            // Full strength for the first 75% of shakeTime, then a linear fade: at 87.5% the
            // damper is 0.5, and at 100% it is 0.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;

            x *= magnitude * damper;
            y *= magnitude * damper;

            transform.position = new Vector3(startPos.x + x, startPos.y + y, startPos.z);
            yield return null;
        }

        Vector3 roomPos = Singleton<NestedGameManager>.Instance.currentRoom.transform.position;
        transform.position = new Vector3(roomPos.x, roomPos.y, transform.position.z);
    }
}
