/*
 * Runs a pooled bullet. Shoot sets its velocity, facing and damage, and the bullet deactivates
 * itself after DespawnTime seconds or shortly after a hit. On an enemy it deals damage, sometimes
 * as a critical hit with a popup. On anything except the player or another bullet it only plays an
 * impact sound. Deactivation makes it available again to the pool, so OnEnable and OnDisable reset
 * its state and pause subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (Rigidbody2D))]
public class NestedBullet : MonoBehaviour
{
    public GameObject CritImage;
    public float DespawnTime = 15f;
    public float CritChance = 0.05f;
    public float CritDamageMod = 2f;
    float despawnTimer;
    Rigidbody2D rig;
    Vector2 velocity;
    float damage;
    bool paused;

    public AudioClip[] impactSounds;
    AudioSource source;

    bool disabling;

    SpriteRenderer sp;
    BoxCollider2D col;

    void Awake ()
    {
        rig = GetComponent <Rigidbody2D> ();
        source = GetComponent <AudioSource> ();
        sp = GetComponent <SpriteRenderer> ();
        col = GetComponent <BoxCollider2D> ();
    }

    void Update ()
    {
        if (paused)
            return;
        if (despawnTimer > DespawnTime)
            gameObject.SetActive (false);
        else
            despawnTimer += Time.deltaTime;
    }

    void OnEnable ()
    {
        if (rig == null)
            rig = GetComponent <Rigidbody2D> ();
        sp.enabled = true;
        col.enabled = true;
        despawnTimer = 0;
        paused = false;
        NestedGameManager.OnPause += OnPause;
        NestedGameManager.OnResume += OnResume;
        if (disabling)
        {
            disabling = false;
            gameObject.SetActive (false);
        }
    }

    void OnDisable ()
    {
        rig.velocity = Vector2.zero;
        NestedGameManager.OnPause -= OnPause;
        NestedGameManager.OnResume -= OnResume;
        sp.enabled = true;
        col.enabled = true;
    }

    void OnPause ()
    {
        paused = true;
        // The velocity is saved so OnResume can restore it. A bullet already in its post-hit delay
        // is deactivated at once, with its renderer and collider turned back on.
        velocity = rig.velocity;
        rig.velocity = Vector2.zero;
        if (disabling)
        {
            sp.enabled = true;
            col.enabled = true;
            disabling = false;
            gameObject.SetActive (false);
        }
        if (Singleton<NestedGameManager>.Instance.deathScreen.activeInHierarchy)
        {
            gameObject.SetActive (false);
        }
    }

    void OnResume ()
    {
        paused = false;
        rig.velocity = velocity;
    }

    public void Shoot (Vector2 vel, float dmg)
    {
        rig.velocity = vel;
        sp.enabled = true;
        col.enabled = true;
        disabling = false;

        vel.Normalize ();
        // The sign is chosen from x in the same way as in ChaserEnemy, so the sprite's up axis
        // faces the travel direction. For example, (0,-1) gives -180.
        float angle = vel.x >= 0 ? -Vector2.Angle (Vector2.up, vel) : Vector2.Angle (Vector2.up, vel);
        transform.rotation = Quaternion.Euler (0, 0, angle);
        
        damage = dmg;
    }

    void OnCollisionEnter2D (Collision2D col)
    {
        if (col.collider.tag == "Enemy")
        {
            // With CritChance 0.05, about one hit in twenty deals CritDamageMod times damage,
            // which is twice the damage by default.
            float critMod = Random.Range (0, 1f) <= CritChance ? CritDamageMod : 1;

            if (critMod > 1)
                Instantiate (CritImage, col.contacts[0].point, Quaternion.identity);
            
            col.gameObject.GetComponent <Health> ().DoDamage (damage * critMod);
            source.PlayOneShot (impactSounds[Random.Range (0, impactSounds.Length)]);
            // The bullet stays active for 0.3 seconds with its renderer and collider off, so its
            // own AudioSource can play the impact sound before deactivation.
            disabling = true;
            StartCoroutine (DisableSelf ());
        }
        else if (col.collider.tag != "Player" && col.collider.tag != "Bullet")
        {
            source.PlayOneShot (impactSounds[Random.Range (0, impactSounds.Length)]);
            disabling = true;
            StartCoroutine (DisableSelf ());
        }
    }

    IEnumerator DisableSelf ()
    {
        GetComponent <SpriteRenderer>().enabled = false; 
        GetComponent <BoxCollider2D> ().enabled = false;
        yield return new WaitForSeconds (0.3f);
        GetComponent <SpriteRenderer> ().enabled = true; 
        GetComponent <BoxCollider2D> ().enabled = true;
        gameObject.SetActive (false);
    }
}
