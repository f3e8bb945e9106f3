/*
 * Tracks hit points for the player or an enemy, with hurt sounds, a short sprite flash per hit, an
 * optional fill-image health bar and death handling. For non-enemies, DoDamage starts an
 * invulnerable window of postHitInvulnerability seconds. Update counts that window down while
 * InvulnerabilityFlash blinks the sprite. On death the player goes back to the current room's
 * entrance at full health. Other objects are deactivated unless they have an Atticus component,
 * and enemies report a completed objective to the room.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (AudioSource))]
public class Health : MonoBehaviour
{
    public float startHealth = 100f;
    public float currentHealth;
    public bool enemy;
    public float screenShakeIntensity = 0.5f;
    public float screenShakeTime = 0.2f;
    public Image HealthBar;
    public List<AudioClip> deathSound;
    public List<AudioClip> hurtSound;
    public float postHitInvulnerability;
    float invulnerabilityTimer;

    AudioSource source;
    bool invulnerable;
    bool paused;

    SpriteRenderer sr;
    Sprite sp;

    public GameObject deathParticles;

    void Start ()
    {
        source = GetComponent <AudioSource> ();
        currentHealth = startHealth;
        sr = GetComponent <SpriteRenderer> ();
        // The sprite is cached so the flash coroutines can blank it by setting null and then
        // restore it.
        sp = sr.sprite;
    }


    public void DoDamage (float amount)
    {
        // Inactive objects ignore damage. Unity cannot start coroutines on an inactive GameObject.
        if (!gameObject.activeInHierarchy)
            return;
        if (invulnerable)
            return;

        // Only non-enemies get post-hit invulnerability and screen shake, so enemies can be hit on
        // consecutive frames.
        if (!enemy)
        {
            invulnerable = true;
            StartCoroutine (InvulnerabilityFlash ());
            Singleton<ScreenShake>.Instance.Shake (screenShakeIntensity, screenShakeTime);
        }

        currentHealth -= amount;

        StartCoroutine (Flash ());

        // Zero or negative amounts skip the hurt sound but still flash the sprite and update the
        // bar.
        if (amount > 0 && hurtSound.Count > 0)
            source.PlayOneShot (hurtSound[Random.Range (0, hurtSound.Count)]);

        if (HealthBar != null)
            HealthBar.fillAmount = currentHealth / startHealth;

        if (currentHealth <= 0)
        {
            Die ();
        }
    }

    void Die ()
    {
        if (GetComponent <Atticus> ())
            StartCoroutine (GetComponent <Atticus> ().Die ());
        Singleton<NestedGameManager>.Instance.source.PlayOneShot (deathSound[Random.Range (0, deathSound.Count)]);
        sr.sprite = sp;
        if (deathParticles != null)
            Instantiate (deathParticles, transform.position, Quaternion.identity);
        // The player is not deactivated. It respawns at the room entrance with full health, and
        // Update then counts down a fresh invulnerable window.
        if (gameObject.tag == "Player")
        {
            Singleton<NestedGameManager>.Instance.OnDeath ();
            transform.position = Singleton<NestedGameManager>.Instance.currentRoom.playerEntrance;
            currentHealth = startHealth;
            HealthBar.fillAmount = 1;
            invulnerable = true;
        }
        else
        {
            if (!GetComponent <Atticus> ())
                gameObject.SetActive (false);
            if (enemy)
            {
                Singleton<NestedGameManager>.Instance.currentRoom.ObjectiveComplete ();
            }
        }
    }

    public void Reset ()
    {
        currentHealth = startHealth;
    }

    IEnumerator Flash ()
    {
        sr.sprite = null;
        yield return new WaitForSeconds (0.05f);
        sr.sprite = sp;
    }

    void Update ()
    {
        if (invulnerable)
        {
            invulnerabilityTimer += Time.deltaTime;
            if (invulnerabilityTimer >= postHitInvulnerability)
            {
                invulnerable = false;
                invulnerabilityTimer = 0;
            }
        }
    }

    IEnumerator InvulnerabilityFlash ()
    {
        while (invulnerable)
        {
            sr.sprite = null;
            yield return new WaitForSeconds (0.05f);
            sr.sprite = sp;
            yield return new WaitForSeconds (0.05f);
        }
        sr.sprite = sp;
    }

    public void SetInvulnerable ()
    {
        invulnerable = true;
        StartCoroutine (InvulnerabilityFlash ());
    }

    void OnEnable ()
    {
        NestedGameManager.OnPause += OnPause;
        NestedGameManager.OnResume += OnResume;
    }

    void OnDisable ()
    {
        NestedGameManager.OnPause -= OnPause;
        NestedGameManager.OnResume -= OnResume;
    }

    void OnPause ()
    {
        paused = true;
    }

    void OnResume ()
    {
        paused = false;
    }
}
