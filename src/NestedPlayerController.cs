/*
 * Drives the player from input axes. Update reads movement and aim and fires pooled bullets on a
 * cooldown. FixedUpdate applies movement through the Rigidbody2D and turns the sprite. The
 * manager's pause events stop both loops, and a trapdoor runs a shrinking, spinning fall that ends
 * in heavy damage.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
public class NestedPlayerController : MonoBehaviour
{
    public float maxSpeed = 5;
    public float acceleration = 4;
    public float friction = 1;

    public float shotSpeed = 20;
    public float timeBetweenShots = 0.4f;
    public float bulletDamage = 10;
    public float bulletSpread = 0.1f;
    private float shotTimer;

    Vector2 moveDir = Vector2.zero;
    Vector2 shootDir = Vector2.zero;

    public List<AudioClip> gunshotSounds;

    AudioSource source;
    Rigidbody2D rig;

    private bool paused;

    private bool falling = false;
    public float fallingSpinSpeed = 5;
    public float fallingMinSize = .1f;
    public float fallTime = 1f;
    private float fallTimer;
    private Vector3 startScale;
    public float shotScreenShakeIntensity = 0.2f;
    public float shotScreenShakeTime = 0.1f;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        rig = GetComponent<Rigidbody2D>();
        startScale = transform.localScale;
    }

    void Update()
    {
        if (falling)
        {
            // Fall runs before the pause check because HitTrapdoor pauses the player, and the
            // animation must keep playing while input is frozen.
            Fall();
        }

        if (paused)
            return;

        GetInput();

        Shoot();
    }

    void FixedUpdate()
    {
        if (paused)
            return;

        Move();
    }

    void GetInput()
    {
        moveDir.x = Input.GetAxisRaw("Horizontal");
        moveDir.y = Input.GetAxisRaw("Vertical");
        // Normalising keeps diagonals from being faster: raw (1, 1) becomes about (0.71, 0.71).
        moveDir.Normalize();

        shootDir.x = Input.GetAxisRaw("Aim Horizontal");
        shootDir.y = Input.GetAxisRaw("Aim Vertical");
        shootDir.Normalize();
    }

    void Move()
    {
        // Adds a fixed acceleration and subtracts a fixed friction along the current heading, then
        // caps the speed. With no input the speed drops by 1 per physics step until it stops; the
        // friction never takes away more than the speed left.
        rig.velocity += (moveDir * acceleration - rig.velocity.normalized * Mathf.Min(friction, rig.velocity.magnitude));

        if (rig.velocity.magnitude > maxSpeed)
        {
            rig.velocity = rig.velocity.normalized * maxSpeed;
        }

        float angle = 0;

        if (shootDir != Vector2.zero)
        {
            // Vector2.Angle is unsigned, so the sign comes from the x side: aiming right (1, 0)
            // gives -90, a clockwise quarter turn from up. Aim wins over movement, and with
            // neither input the last facing is kept.
            angle = shootDir.x >= 0 ? -Vector2.Angle(Vector2.up, shootDir) : Vector2.Angle(Vector2.up, shootDir);
        }
        else if (moveDir != Vector2.zero)
        {
            angle = moveDir.x >= 0 ? -Vector2.Angle(Vector2.up, moveDir) : Vector2.Angle(Vector2.up, moveDir);
        }
        else
            return;

        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    void Shoot()
    {
        // The timer only grows while below the cooldown, so once ready it waits at the threshold
        // until a bullet is actually fired.
        if (shotTimer < timeBetweenShots)
        {
            shotTimer += Time.deltaTime;
            return;
        }

        if (shootDir == Vector2.zero)
            return;

        GameObject b = Singleton<NestedBulletPool>.Instance.GetBullet();

        // If the pool has no free bullet, nothing fires and the timer stays ready, so the shot is
        // tried again next frame.
        if (b != null)
        {
            b.SetActive(true);
            shotTimer = 0;
            // Spread is added after normalising, so both the shot's speed and its direction vary
            // slightly; GetInput overwrites shootDir next frame.
            shootDir.x += Random.Range(-bulletSpread, bulletSpread);
            shootDir.y += Random.Range(-bulletSpread, bulletSpread);
            b.transform.position = (Vector2) transform.position + shootDir;
            b.GetComponent<NestedBullet>().Shoot(shootDir * shotSpeed, bulletDamage);
            source.PlayOneShot(gunshotSounds[Random.Range(0, gunshotSounds.Count)]);
            Singleton<ScreenShake>.Instance.Shake(shotScreenShakeIntensity, shotScreenShakeTime);
        }
    }

    public void HitTrapdoor()
    {
        falling = true;
        paused = true;
        rig.velocity = Vector2.zero;
        // Going through OnDialogue raises OnPause for every listener, freezing the rest of the
        // game while the fall plays.
        Singleton<NestedGameManager>.Instance.OnDialogue();
    }

    private void Fall()
    {
        fallTimer += Time.deltaTime;

        rig.velocity = Vector2.zero;

        if (fallTimer >= fallTime)
        {
            fallTimer = 0;
            transform.localScale = startScale;
            falling = false;
            // Damage of startHealth + 1 is more than the full starting health, whatever health
            // remains.
            GetComponent<Health>().DoDamage(GetComponent<Health>().startHealth + 1f);
        }
        else
        {
            // Scale is lerped over fallTime: with fallingMinSize 0.1, halfway through the player
            // is at 0.55 of its start scale.
            transform.localScale = Vector3.Lerp(startScale, startScale * fallingMinSize, fallTimer / fallTime);
            transform.Rotate(Vector3.forward * fallingSpinSpeed * Time.deltaTime);
        }
    }

    private void OnEnable()
    {
        NestedGameManager.OnPause += OnPause;
        NestedGameManager.OnResume += OnResume;
    }
    private void OnDisable()
    {
        NestedGameManager.OnPause -= OnPause;
        NestedGameManager.OnResume -= OnResume;
    }
    private void OnPause()
    {
        paused = true;
        rig.velocity = Vector2.zero;
    }

    private void OnResume()
    {

        print("Player On Resume" + Time.time);
        paused = false;
    }
}
