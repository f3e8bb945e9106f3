/*
 * Holds an inspector-assigned sprite array and has no behaviour of its own.
 */
using UnityEngine;

public class ArtImporter : MonoBehaviour
{
    public Sprite[] AnimationSprites;
}
