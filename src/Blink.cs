/*
 * Makes a UI Text blink while this component is enabled. The text shows for visibleTime seconds,
 * hides for invisibleTime seconds, and then the cycle repeats.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Blink : MonoBehaviour
{
    public Text thingToFlash;
    public float visibleTime = 0.4f;
    public float invisibleTime = 0.2f;

    void OnEnable ()
    {
        // Stopping any running loop first means that enabling the component again cannot start a
        // second blink loop, and the text always starts visible.
        StopAllCoroutines ();
        thingToFlash.enabled = true;
        StartCoroutine (Flash ());
    }

    IEnumerator Flash ()
    {
        while (true)
        {
            yield return new WaitForSeconds (visibleTime);
            thingToFlash.enabled = false;
            yield return new WaitForSeconds (invisibleTime);
            thingToFlash.enabled = true;
        }
    }
}
