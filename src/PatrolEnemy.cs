/*
 * Moves an enemy through a small state machine. With waypoints it starts in Turn, rotating in
 * place to face the next waypoint. Patrol then walks to that waypoint and turns toward the
 * following one, and Idle does nothing. Colliding with the player or a bullet, or a FoundPlayer
 * call, switches it to Chase, which heads straight at the player. The owning NestedRoom pauses and
 * resumes it, and a trapdoor triggers the same shrinking fall as the player's.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PatrolEnemy : MonoBehaviour
{
    public enum EnemyStates { Patrol, Idle, Chase, Turn };
    public EnemyStates state = EnemyStates.Idle;

    public float PatrolSpeed = 5f;
    public float ChaseSpeed = 10f;
    public float TurnSpeed = 5f;

    public List<Transform> PatrolWaypoints;
    Transform patrolTarget;
    int waypointIndex = 0;

    public float hitDamage = 5f;

    Transform player;

    Rigidbody2D rig;

    private bool paused = false;

    private Vector3 startPos;
    private Quaternion startRot;

    public List<EnemyWave> callReinforcements;

    private float fallingSpinSpeed = 100;
    private float fallingMinSize = .1f;
    private float fallTime = 1f;
    private bool falling = false;
    private float fallTimer;
    private Vector3 startScale;
    private Sprite sp;

    void Start()
    {
        rig = GetComponent<Rigidbody2D>();

        // Without waypoints the enemy stays in its Idle default until it finds the player.
        if (PatrolWaypoints.Count > 0)
        {
            patrolTarget = PatrolWaypoints[0];
            state = EnemyStates.Turn;
        }

        player = Singleton<NestedGameManager>.Instance.player;
        startPos = transform.position;
        startRot = transform.rotation;
        startScale = transform.localScale;
        sp = GetComponent<SpriteRenderer>().sprite;
    }

    private void Update()
    {
        if (falling)
        {
            Fall();
        }

        if (paused)
            return;

        switch (state)
        {
            case EnemyStates.Patrol:
                PatrolMovement();
                break;
            case EnemyStates.Chase:
                ChaseMovement();
                break;
            case EnemyStates.Turn:
                Turn();
                break;
            default:
                break;
        }
    }

    private void PatrolMovement()
    {
        rig.velocity = (patrolTarget.position - transform.position).normalized * PatrolSpeed;

        float angle = rig.velocity.x >= 0 ? -Vector2.Angle(Vector2.up, rig.velocity) : Vector2.Angle(Vector2.up, rig.velocity);
        transform.rotation = Quaternion.Euler(0, 0, angle);

        if (Vector2.Distance(patrolTarget.position, transform.position) < 0.5f)
        {
            // With one waypoint there is nothing to turn toward, so the enemy stops and idles.
            if (PatrolWaypoints.Count == 1)
            {
                rig.velocity = Vector2.zero;
                state = EnemyStates.Idle;
                return;
            }

            rig.velocity = Vector2.zero;
            state = EnemyStates.Turn;
            // The pre-increment with modulo loops the route: with 3 waypoints the index goes 1, 2,
            // then 3 % 3 = 0, back to the first.
            patrolTarget = PatrolWaypoints[++waypointIndex % PatrolWaypoints.Count];
        }
    }

    public void FoundPlayer()
    {
        // The alert sound plays only on the transition into Chase, not on every repeat call.
        if(state != EnemyStates.Chase)
            Singleton<NestedGameManager>.Instance.FoundPlayer();

        state = EnemyStates.Chase;
    }

    private void ChaseMovement()
    {
        rig.velocity = (player.position - transform.position).normalized * ChaseSpeed;
        
        float angle = rig.velocity.x >= 0 ? -Vector2.Angle(Vector2.up, rig.velocity) : Vector2.Angle(Vector2.up, rig.velocity);
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    private void Turn()
    {
        Vector2 targetDir = (patrolTarget.position - transform.position).normalized;
        float targetAngle = targetDir.x >= 0 ? -Vector2.Angle(Vector2.up, targetDir) : Vector2.Angle(Vector2.up, targetDir);

        // Shifting into 0 to 360 lets targetAngle be compared with eulerAngles.z, which Unity
        // reports in that range.
        if (targetAngle < 0)
            targetAngle += 360;

        // Each frame turns TurnSpeed degrees in the direction of the raw difference, so from 350
        // to 10 it rotates down through 180; it snaps to the target once within 15 degrees.
        transform.Rotate(0, 0, Mathf.Sign(targetAngle - transform.eulerAngles.z) * TurnSpeed);

        if (Mathf.Abs(transform.eulerAngles.z - targetAngle) < 15)
        {
            transform.rotation = Quaternion.Euler(0, 0, targetAngle);
            state = EnemyStates.Patrol;
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // The first touch only alerts; contact damages the player only once the enemy is already
        // chasing.
        if ((col.collider.tag == "Player" && state != EnemyStates.Chase) || col.collider.tag == "Bullet") // found the player
        {
            FoundPlayer();
        }

        else if (col.collider.tag == "Player" && state == EnemyStates.Chase) // damage player
        {
            col.collider.GetComponent<Health>().DoDamage(hitDamage);
        }
    }

    public void Reset()
    {
        if (PatrolWaypoints.Count > 0)
        {
            patrolTarget = PatrolWaypoints[0];
            waypointIndex = 0;
            state = EnemyStates.Turn;
        }
        else
        {
            state = EnemyStates.Idle;
        }

        transform.position = startPos;
        transform.rotation = startRot;
        transform.localScale = startScale;

        // State and transform are restored even for an inactive enemy, but the rigidbody, health,
        // vision cone and sprite are reset only when it is active.
        if (!isActiveAndEnabled)
            return;

        rig.velocity = Vector2.zero;
        GetComponent<Health>().Reset();
        GetComponentInChildren<VisionCone>().Reset();
        falling = false;
        GetComponent<SpriteRenderer>().sprite = sp;
    }

    public void HitTrapdoor()
    {
        falling = true;
        paused = true;
        rig.velocity = Vector2.zero;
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
            GetComponent<Health>().DoDamage(GetComponent<Health>().startHealth + 1f);
        }
        else
        {
            transform.localScale = Vector3.Lerp(startScale, startScale * fallingMinSize, fallTimer / fallTime);
            transform.Rotate(Vector3.forward * fallingSpinSpeed * Time.deltaTime);
        }

    }

    public void OnPause()
    {
        paused = true;

        // rig is checked because NestedRoom can pause its enemies from its own Start, which may
        // run before this enemy's Start caches the rigidbody.
        if (rig)
        {
            rig.isKinematic = true;
        }

    }

    public void OnResume()
    {
        paused = false;

        if(rig)
        {
            rig.isKinematic = false;
        }
    }
}
