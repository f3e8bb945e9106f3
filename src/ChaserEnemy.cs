/*
 * Drives an enemy that accelerates toward the player through its Rigidbody2D and turns to face its
 * direction of travel. It hurts the player on contact and can be sent into a shrinking, spinning
 * fall that kills it. Update runs the fall first and then skips steering while paused. Because
 * ChaseMovement runs before GetMoveDir, each frame applies the direction chosen on the previous
 * frame, and the first frame applies zero. NestedGameManager's static pause events also make the
 * body kinematic.
 */
using System.Linq;
using UnityEngine;

[RequireComponent (typeof (Rigidbody2D))]
public class ChaserEnemy : MonoBehaviour
{
    public float maxSpeed = 13f;
    public float acceleration = 2f;
    public float friction = 1f;
    public float damageOnHit = 10f;
    public float checkPlayerDirectionTime = 0.5f;
    public float marginOfError = 0.1f;
    public bool dieOnImpact;
    public LayerMask raycastLayers;
    Transform player;
    Rigidbody2D rig;
    Vector2 moveDir = Vector2.zero;

    bool paused;

    float checkDirTimer;

    // falling stuffs.
    bool falling;
    float fallTimer;
    float fallingSpinSpeed = 100f;
    float fallingMinSize = 0.1f;
    float fallTime = 1f;
    Vector3 startScale;

    void Start ()
    {
        rig = GetComponent <Rigidbody2D> ();
        player = Singleton<NestedGameManager>.Instance.player;
        checkDirTimer = checkPlayerDirectionTime;
        startScale = transform.localScale;
    }

    void Update ()
    {
        if (falling)
        {
            Fall ();
        }
        if (paused)
            return;
        ChaseMovement ();
        GetMoveDir ();
    }

    void ChaseMovement ()
    {
        // The change is applied once per frame and is not scaled by Time.deltaTime. It adds
        // acceleration along moveDir and takes away a fixed friction along the current velocity.
        // For example, at rest with moveDir (1,0) and acceleration 2, the velocity becomes (2,0),
        // because the normalized zero vector is zero.
        rig.velocity += moveDir * acceleration - rig.velocity.normalized * friction;
        if (rig.velocity.magnitude > maxSpeed)
        {
            rig.velocity = rig.velocity.normalized *  maxSpeed;
        }

        // Vector2.Angle is unsigned (0 to 180), so the sign is chosen from x to turn the sprite's
        // up axis toward the velocity. For example, velocity (1,0) gives -90, which is a clockwise
        // turn to face right.
        float angle = rig.velocity.x >= 0 ? -Vector2.Angle (Vector2.up, rig.velocity) : Vector2.Angle (Vector2.up, rig.velocity);
        transform.rotation = Quaternion.Euler (0, 0, angle);
    }

    void GetMoveDir ()
    {
        // The timer only counts up in the else branch and is set to the limit at Start, so the
        // check of every frame aims at the player with a small random offset, and the wall-raycast
        // branch never runs.
        if (checkDirTimer >= checkPlayerDirectionTime)
        {
            // The random jitter is added after normalizing, so moveDir is only roughly unit
            // length.
            moveDir = (Vector2)(player.position - transform.position).normalized + 
                new Vector2 (Random.Range (-marginOfError,marginOfError), 
                    Random.Range (-marginOfError, marginOfError));
        }
        else
        {
            checkDirTimer += Time.deltaTime;
            float[] closestWalls = new float[4];
            Vector2[] directions = new Vector2[]{
                Vector2.up,
                Vector2.down,
                Vector2.left,
                Vector2.right,
            };
            RaycastHit2D[] results = new RaycastHit2D[4];
            for (int i = 0; i < 4; i++)
            {
                results[i] = Physics2D.Raycast (transform.position, directions[i], 100f, raycastLayers.value);
                closestWalls[i] = (Vector2.Distance (transform.position, results[i].point));
            }
            int closestIndex = closestWalls.ToList ().IndexOf (Mathf.Min (closestWalls));
            Vector2 shortest = directions[closestIndex];
            int secondClosestIndex = closestWalls.ToList ().LastIndexOf (Mathf.Min (closestWalls));
            if (Vector2.Distance (shortest * closestWalls [closestIndex], transform.position) < 0.3f)
            {
                moveDir = (results [secondClosestIndex].point - (Vector2)transform.position).normalized;
                Debug.DrawLine (transform.position, results [secondClosestIndex].point, Color.red);
            }
            else
            {
                moveDir = (results [closestIndex].point - (Vector2)transform.position).normalized;
                Debug.DrawLine (transform.position, results [closestIndex].point, Color.red);
            }
        }
    }

    void OnCollisionEnter2D (Collision2D col)
    {
        // Only the player takes damageOnHit. With dieOnImpact, the enemy then deals itself
        // startHealth + 1, which takes it to -1 or lower from full health.
        if (col.collider.tag == "Player")
        {
            col.collider.GetComponent <Health> ().DoDamage (damageOnHit);
            if (dieOnImpact)
                GetComponent <Health> ().DoDamage (GetComponent <Health> ().startHealth + 1);
        }
    }

    /// <summary>
    /// Setting paused stops steering while the fall runs. Update keeps calling Fall because the
    /// falling check comes before the paused return.
    /// </summary>
    public void HitTrapdoor ()
    {
        falling = true;
        paused = true;
        rig.velocity = Vector2.zero;
    }

    /// <summary>
    /// Over fallTime seconds the scale lerps from startScale toward fallingMinSize times it, while
    /// the object spins at fallingSpinSpeed degrees per second. For example, after 0.5 of 1 second
    /// the scale is 0.55 of the start. At the end the scale is restored before the lethal damage is
    /// applied.
    /// </summary>
    void Fall ()
    {
        fallTimer += Time.deltaTime;
        rig.velocity = Vector2.zero;
        if (fallTimer >= fallTime)
        {
            fallTimer = 0;
            transform.localScale = startScale;
            falling = false;
            GetComponent <Health> ().DoDamage (GetComponent <Health> ().startHealth + 1);
        }
        else
        {
            transform.localScale = Vector3.Lerp (startScale, startScale * fallingMinSize, fallTimer / fallTime);
            transform.Rotate (Vector3.forward * fallingSpinSpeed * Time.deltaTime);
        }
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

    /// <summary>
    /// Pause can arrive before Start has cached rig, because OnEnable subscribes first, so rig is
    /// fetched here if it is missing.
    /// </summary>
    void OnPause ()
    {
        paused = true;
        if (rig == null)
            rig = GetComponent <Rigidbody2D> ();
        if (rig != null)
            rig.isKinematic = true;
    }

    void OnResume ()
    {
        paused = false;
        rig.isKinematic = false;
    }
}
