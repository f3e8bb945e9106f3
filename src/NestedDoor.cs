/*
 * Makes a room door that is a solid, visible wall when closed and an invisible trigger when open.
 * Passing through an open door asks NestedGameManager to move rooms in myDir and removes bullets.
 * Touching a closed door reports myDir to the current room. Disable closes the door, tints it
 * white and makes it ignore contacts.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider2D))]
[RequireComponent (typeof (SpriteRenderer))]
public class NestedDoor : MonoBehaviour
{
    public enum DoorDirection { Top = 0, Bottom = 1, Left = 2, Right = 3 }

    public DoorDirection myDir;
    SpriteRenderer sprite;
    BoxCollider2D col;
    bool disabled;

    void Start ()
    {
        sprite = GetComponent <SpriteRenderer> ();
        col = GetComponent <BoxCollider2D> ();
    }

    public void Open ()
    {
        sprite.enabled = false;
        col.isTrigger = true;
    }

    public void Close ()
    {
        sprite.enabled = true;
        // Close can run before Start has cached the collider, so the collider is fetched here if
        // it is missing.
        if (col == null)
            col = GetComponent <BoxCollider2D> ();
        col.isTrigger = false;
    }

    void OnTriggerEnter2D (Collider2D other)
    {
        if (disabled)
            return;
        if (!col.isTrigger)
            return;

        if (other.tag == "Player")
        {
            Singleton<NestedGameManager>.Instance.MoveRoom (myDir);
        }
        if (other.tag == "Bullet")
        {
            other.gameObject.SetActive (false);
        }
    }

    void OnCollisionEnter2D (Collision2D col)
    {
        if (disabled)
            return;
        if (col.collider.tag == "Player")
        {
            Singleton<NestedGameManager>.Instance.currentRoom.AtDoor (myDir);
        }
    }

    public void Disable ()
    {
        disabled = true;
        if (sprite == null)
            sprite = GetComponent <SpriteRenderer> ();
        if (sprite != null)
            sprite.color = Color.white;
        Close ();
    }
}
