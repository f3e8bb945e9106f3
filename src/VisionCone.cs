/*
 * Detects the player for a patrolling enemy. When the player enters the cone, a ray cast from the
 * enemy toward the player decides whether the player is really seen. If the view is blocked, the
 * check repeats every timeBetweenRechecks until the player leaves. A sighting alerts the room,
 * starts alert audio, sets a new objective once and calls reinforcements once. Bullets or chasing
 * enemies entering the cone make the enemy chase and blink the cone until a real sighting; Reset
 * clears these flags for reuse.
 */
using UnityEngine;
using System.Collections;

public class VisionCone : MonoBehaviour {

    public PatrolEnemy enemy;
    /// <summary>
    /// Limits NewObjective to once per Reset.
    /// </summary>
    bool triggered;
    /// <summary>
    /// Reinforcements start spawning at most once per Reset.
    /// </summary>
    bool calledTroops;
    /// <summary>
    /// Set when the enemy chases on an indirect cue such as a bullet; it keeps ChasingFlash
    /// running.
    /// </summary>
    bool chasingButNotSeen;
    public float timeBetweenRechecks = 0.2f;
    bool actuallySeen;
    SpriteRenderer sp;
    public LayerMask raycastLayers;
    bool playerInCone;
    Coroutine recheck;


    void Start() {
        sp = GetComponent<SpriteRenderer>();
    }
	
	void OnTriggerEnter2D(Collider2D col) {
        if(col.tag == "Player") {
            Vector2 dir = Singleton<NestedGameManager>.Instance.player.transform.position - enemy.transform.position;
            // The ray starts 1.1 units out from the enemy toward the player, and its length is the
            // full enemy-to-player distance, so it reaches 1.1 units past the player.
            RaycastHit2D hit = Physics2D.Raycast(enemy.transform.position + (Vector3)dir.normalized * 1.1f, dir.normalized, dir.magnitude, raycastLayers);
            // A ray that hits nothing or hits a non-player collider counts as blocked.
            if (hit.collider == null || hit.collider.tag != "Player") {
                playerInCone = true;
                recheck = StartCoroutine(RecheckForPlayer());
                return;
            }

            Singleton<NestedGameManager>.Instance.currentRoom.AlertEnemies();
            // The alert audio starts only on the change from not-alert to alert.
            if(!Singleton<NestedGameManager>.Instance.alertState) AudioManager.Get.CCAlertBegin();
            Singleton<NestedGameManager>.Instance.alertState = true;
            if (!triggered) {
                triggered = true;
                Singleton<NestedGameManager>.Instance.currentRoom.NewObjective();
                chasingButNotSeen = false; 
                actuallySeen = true;
            }
            if(!calledTroops) {
                calledTroops = true;
                if (enemy.callReinforcements.Count > 0) {
                    enemy.callReinforcements.ForEach(x => x.StartSpawning());
                }
            }
        }
        if (col.tag == "Bullet") {
            enemy.FoundPlayer();
            if (!chasingButNotSeen && !actuallySeen) {
                chasingButNotSeen = true;
                StartCoroutine(ChasingFlash());
            }
        }
        if(col.tag == "Enemy") {
            // Any enemy without a ChaserEnemy is assumed to be a PatrolEnemy, and it triggers a
            // chase only while it is in the Chase state.
            if (col.GetComponent<ChaserEnemy>() != null || col.GetComponent<PatrolEnemy>().state == PatrolEnemy.EnemyStates.Chase) {
                enemy.FoundPlayer();
                if (!chasingButNotSeen && !actuallySeen) {
                    chasingButNotSeen = true;
                    StartCoroutine(ChasingFlash());
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D col) {
        if (playerInCone) {
            if (col.tag == "Player") {
                playerInCone = false;
                // Only the recheck stops; a ChasingFlash on this cone keeps blinking.
                StopCoroutine(recheck);
            }
        }
    }

    IEnumerator RecheckForPlayer() {
        while (playerInCone) {
            // The wait comes before each check, so with the default value the first recheck
            // happens 0.2 seconds after entry.
            yield return new WaitForSeconds(timeBetweenRechecks);
            checkForPlayer();
        }
    }

    /// <summary>
    /// Repeats the sighting branch of OnTriggerEnter2D, so changes to one should be made to both.
    /// </summary>
    void checkForPlayer() {
        Vector2 dir = Singleton<NestedGameManager>.Instance.player.transform.position - enemy.transform.position;
        RaycastHit2D hit = Physics2D.Raycast(enemy.transform.position + (Vector3)dir.normalized * 1.1f, dir.normalized, dir.magnitude, raycastLayers);
        if (hit.collider != null && hit.collider.tag == "Player") {
            Singleton<NestedGameManager>.Instance.currentRoom.AlertEnemies();
            if (!Singleton<NestedGameManager>.Instance.alertState) AudioManager.Get.CCAlertBegin();
            Singleton<NestedGameManager>.Instance.alertState = true;
            if (!triggered) {
                triggered = true;
                Singleton<NestedGameManager>.Instance.currentRoom.NewObjective();
                chasingButNotSeen = false;
                actuallySeen = true;
            }
            if (!calledTroops) {
                calledTroops = true;
                if (enemy.callReinforcements.Count > 0) {
                    enemy.callReinforcements.ForEach(x => x.StartSpawning());
                }
            }
        }
    }

    /// <summary>
    /// Coroutines are not stopped here. A running ChasingFlash exits at its next loop test because
    /// chasingButNotSeen is cleared, and RecheckForPlayer runs one more check after its current
    /// wait, then ends.
    /// </summary>
    public void Reset() {
        triggered = false;
        calledTroops = false;
        chasingButNotSeen = false;
        actuallySeen = false;
        sp.enabled = true;
        playerInCone = false;
    }

    IEnumerator ChasingFlash() {
        // Each cycle spends 0.05 seconds hidden and 0.05 seconds shown, which gives ten blinks per
        // second.
        while(chasingButNotSeen && !actuallySeen) {
            sp.enabled = false;
            yield return new WaitForSeconds(0.05f);
            sp.enabled = true;
            yield return new WaitForSeconds(0.05f);
        }
        sp.enabled = true;
    }
}
