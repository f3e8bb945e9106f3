/*
 * Floats the popup upward at moveSpeed units per second and deactivates it once more than fadeTime
 * seconds have passed since Start.
 */
using UnityEngine;

public class CritPopup : MonoBehaviour
{
    public float fadeTime = 0.5f;
    float fadeTimer;
    public float moveSpeed = 1f;

    void Start ()
    {
        fadeTimer = 0;
    }

    void Update ()
    {
        fadeTimer += Time.deltaTime;
        if (fadeTimer > fadeTime)
            gameObject.SetActive (false);
        transform.position += Vector3.up * Time.deltaTime * moveSpeed;
    }
}
