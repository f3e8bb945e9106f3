using UnityEngine;

public class Stairs : MonoBehaviour 
{
	public Transform OtherEnd;
	public bool GoUp;
	//Whether the stairs will cause you to go right or left.
	public bool GoRight;
}
