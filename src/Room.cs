/*
 * Data holder for a room: travel point, name, house level and current crisis.
 */
using UnityEngine;

public class Room : MonoBehaviour 
{
	public Transform TravelPoint;
	public string RoomName;
	public int HouseLevel;
	public Crisis CurrentCrisis;

}
