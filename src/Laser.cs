/*
 * Fades the sprite's alpha between minAlpha and maxAlpha, reversing direction every cycleTime
 * seconds. When a collider tagged Player enters its trigger and alertEnemies is set, it alerts the
 * current room's enemies.
 */
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]
public class Laser : MonoBehaviour {

	public float minAlpha;
	public float maxAlpha;
	public bool alertEnemies = true;
	public float cycleTime = 0.5f;

	private float cycleTimer;
	private bool goingBack;
	SpriteRenderer sp;

	void Start () {
		sp = GetComponent<SpriteRenderer>();
	}

	void Update () {
		cycleTimer += Time.deltaTime;
		if (cycleTimer > cycleTime) {
			goingBack = !goingBack;
			// Resetting to zero drops the overshoot, so the lerp factor stays within 0 to 1.
			cycleTimer = 0;
		}

		if (!goingBack) {
			// Only alpha is animated, because the current RGB is copied into both ends.
			sp.color = Color.Lerp(new Color(sp.color.r, sp.color.g, sp.color.b, minAlpha), 
				new Color(sp.color.r, sp.color.g, sp.color.b, maxAlpha), (cycleTimer / cycleTime));
		} else {
			sp.color = Color.Lerp(new Color(sp.color.r, sp.color.g, sp.color.b, maxAlpha), 
				new Color(sp.color.r, sp.color.g, sp.color.b, minAlpha), (cycleTimer / cycleTime));
		}
	}

	void OnTriggerEnter2D (Collider2D col) {
		if (col.tag == "Player" && alertEnemies) {
			Singleton<NestedGameManager>.Instance.currentRoom.AlertEnemies();
		}
	}
}
