/*
 * Boss enemy that starts once dialogue ends in the boss room. It moves along Velocity, bounces off
 * walls, speeds up in steps as its health falls and starts enemy waves in a cycle. Awake
 * subscribes Begin to NestedDialogue.DialogEnd, and OnDestroy removes it. Update runs only while
 * started, not paused and not dead. Die is a coroutine that clears the room, rolls the credits and
 * loads the Menu scene with fromGame set. Reset puts position, speed and health back, but only
 * after the fight has started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class Atticus : MonoBehaviour
{
    public List<EnemyWave> Reinforcements;
    public float TimeBetweenReinforcements;
    bool paused;

    private Rigidbody2D rig;
    private Transform player;
    public float HitDamage;

    public Vector3 Velocity;
    public float StartSpeed;
    public float Speed;
    public float SpeedIncrement;

    private bool started;

    public GameObject BossBar;
    public Image BossFill;
    private Health h;

    public Vector3 startPos;

    public float timeToNextReinforce;
    public int _reinforcementIndex;

    public bool dead;
    public GameObject DeathParticle;

    public RectTransform Credits;
    public float CreditsSpeed;

    public NestedRoom Room;
    // Use this for initialization

    void Awake()
    {
        print("boss awake");
        rig = GetComponent<Rigidbody2D>();
        player = Singleton<NestedGameManager>.Instance.player;
        NestedDialogue.DialogEnd += Begin;
        h = GetComponent<Health>();
        startPos = transform.position;
        // The inspector Speed becomes the base speed; the health tiers in Update add
        // SpeedIncrement multiples to it.
        StartSpeed = Speed;
    }

    void OnDestroy()
    {
        NestedDialogue.DialogEnd -= Begin;
    }
    void Begin()
    {
        if (Singleton<NestedGameManager>.Instance.currentRoom == Singleton<NestedGameManager>.Instance.BossRoom)
        {
            started = true;
        }
        // The boss bar and boss music start on every dialogue end, even when started stays false
        // because the player is in another room.
        BossBar.SetActive(true);
        AudioManager.Get.BossMusic();
    }

    void CallReinforcements()
    {
        // Resets the countdown, starts the wave at the current index, then moves the index on and
        // wraps it to 0 after the last wave. An empty Reinforcements list makes the indexer throw.
        timeToNextReinforce = TimeBetweenReinforcements;
        Reinforcements[_reinforcementIndex].StartSpawning();
        ++_reinforcementIndex;
        if (_reinforcementIndex >= Reinforcements.Count)
        {
            _reinforcementIndex = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (paused)
        {
            return;
        }
        if (!started) { return; }
        if (dead)
        {
            BossFill.fillAmount = 0;
            return;
        }
        transform.position += Velocity * Time.deltaTime * Speed;
        // The fill is the fraction of health left: 30 of 120 gives 0.25.
        BossFill.fillAmount = h.currentHealth / h.startHealth;
        
        // The tiers are checked in order, so the lowest threshold reached sets the speed each
        // frame. With StartSpeed 2 and SpeedIncrement 1, health below 75% gives 3, below 50% gives
        // 4 and below 25% gives 5. The inequality checks only skip reassigning the same value.
        if (h.currentHealth < .75f * h.startHealth && Speed != StartSpeed + SpeedIncrement)
        {
            Speed = StartSpeed + SpeedIncrement;
        }
        if (h.currentHealth < .5f * h.startHealth && Speed != StartSpeed + SpeedIncrement + SpeedIncrement)
        {
            Speed = StartSpeed + SpeedIncrement+ SpeedIncrement;
        }
        if (h.currentHealth < .25f * h.startHealth && Speed != StartSpeed + SpeedIncrement + SpeedIncrement + SpeedIncrement)
        {
            Speed = StartSpeed + SpeedIncrement + SpeedIncrement + SpeedIncrement;
        }

        // The first wave starts when the inspector value of timeToNextReinforce runs out; after
        // that the countdown is TimeBetweenReinforcements.
        timeToNextReinforce -= Time.deltaTime;
        if (timeToNextReinforce <= 0)
        {
            CallReinforcements();
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.collider.tag == "Wall")
        {

            foreach (ContactPoint2D r in col.contacts)
            {
                // Builds 2(v·n)n − v and then negates it, which gives v − 2(v·n)n, the mirror
                // bounce. For v=(1,-1) and n=(0,1) the result is (1,1). With several contacts, the
                // reflection is applied once for each contact.
                Velocity = 2 * Vector3.Dot(Velocity, Vector3.Normalize(r.normal)) * Vector3.Normalize(r.normal) - Velocity;
                Velocity *= -1;
            }
        }
        else if (col.collider.tag == "Player")
        {
            col.collider.GetComponent<Health>().DoDamage(HitDamage);
        }
        else if (col.collider.tag == "Enemy")
        {
            // Any enemy the boss touches takes 100000 damage.
            col.collider.GetComponent<Health>().DoDamage(100000);
        }
    }
    public IEnumerator Die()
    {
        // Once dead is set, Update stops moving the boss and keeps the bar at zero. The collider
        // and sprite are turned off before the particle and sound play.
        Room.KillAllEnemies();
        Reinforcements.ForEach(x => x.enabled = false);
        
        dead = true;
        GetComponent<CircleCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().enabled = false;

        Instantiate(DeathParticle, transform.position, Quaternion.identity);
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(1f);
        AudioManager.Get.BossCredits();
        
        // Scrolls the credits up in world space until their anchored y reaches 0.
        while (Credits.anchoredPosition.y < 0)
        {
            Credits.transform.Translate(Vector3.up * CreditsSpeed * Time.deltaTime, Space.World);
            yield return null;
        }
        yield return new WaitForSeconds(2f);
        // FadeOut runs as a separate coroutine, so this sequence does not wait for its five
        // seconds. Setting fromGame makes IntroController play its stinger when Menu loads.
        StartCoroutine(AudioManager.Get.FadeOut(AudioManager.Get.CCBG));
        yield return new WaitForSeconds(1f);
        TopGameManager.Get.FadeToBlack.Play("fade_to_black");
        PlayerPrefs.SetInt("fromGame", 1);
        yield return new WaitForSeconds(1f);
        Application.LoadLevel("Menu");
    }
    public void Reset()
    {
        // Does nothing before the fight starts. Velocity keeps its current direction.
        if (!started) { return; }
        transform.position = startPos;
        Speed = StartSpeed;
        h.currentHealth = h.startHealth;
    }
    public void OnPause()
    {
        paused = true;
        // rig is null when there is no Rigidbody2D. Making the body kinematic keeps physics from
        // moving it while Update returns early.
        if (rig)
        {
            rig.isKinematic = true;
        }
    }
    public void OnResume()
    {
        paused = false;
        if (rig)
        {
            rig.isKinematic = false;
        }
    }
}
