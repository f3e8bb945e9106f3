/*
 * Runs a trapdoor that swallows the player or an enemy. When a collider tagged Player or Enemy
 * enters the trigger, it is snapped to the door's position and told via HitTrapdoor, both sounds
 * play, and the sprite switches to open. A coroutine then restores the closed sprite and replays
 * the door sound.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(BoxCollider2D))]
public class Trapdoor : MonoBehaviour {

    AudioSource source;
    public AudioClip DoorOpenSound;
    public AudioClip scream;
    public Sprite open;
    public Sprite closed;

    void Start() {
        source = GetComponent<AudioSource>();
    }

	void OnTriggerEnter2D(Collider2D col) {
        if(col.tag == "Player") {
            Singleton<NestedGameManager>.Instance.player.GetComponent<NestedPlayerController>().HitTrapdoor();
            Singleton<NestedGameManager>.Instance.player.position = transform.position;
            source.PlayOneShot(DoorOpenSound);
            source.PlayOneShot(scream);
            GetComponent<SpriteRenderer>().sprite = open;
            StartCoroutine(closeDoor());
        }
        if(col.tag == "Enemy") {
            col.transform.position = transform.position;
            source.PlayOneShot(DoorOpenSound);
            source.PlayOneShot(scream);
            GetComponent<SpriteRenderer>().sprite = open;
            StartCoroutine(closeDoor());
            var p = col.GetComponent<PatrolEnemy>();
            if(p != null) {
                p.HitTrapdoor();
            } else {
                // Any Enemy without a PatrolEnemy component is treated as a ChaserEnemy.
                col.GetComponent<ChaserEnemy>().HitTrapdoor();
            }
        }
    }

    System.Collections.IEnumerator closeDoor() {
        // The wait always uses the player's fallTime, even when an enemy fell, plus 0.01 seconds
        // so the door closes just after that fall time ends.
        yield return new WaitForSeconds(Singleton<NestedGameManager>.Instance.player.GetComponent<NestedPlayerController>().fallTime + 0.01f);
        GetComponent<SpriteRenderer>().sprite = closed;
        source.PlayOneShot(DoorOpenSound);
    }
}
