/*
 * Base behaviour whose Print overloads write to the Unity console only when the inspector flag
 * Debugging is set. Numbers are turned into text by string concatenation.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class KBehavior : MonoBehaviour
{
    public void Print(string s)
    {
        if (Debugging)
        {
            Debug.Log(s);
        }
    }
    public void Print(float f)
    {
        if (Debugging)
        {
            Debug.Log(string.Empty + f);
        }
    }
    public void Print(int i)
    {
        if (Debugging)
        {
            Debug.Log(string.Empty + i);
        }
    }

    public bool Debugging;

}
