/*
 * Re-rolls the Image fill amount between minHeight and maxHeight in Awake, and again each time a
 * jittered interval elapses.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomHeight : MonoBehaviour 
{
	public float TimeToChange;
	private float _timeToChange;
	public float TimeToChangeRandomization;
	private float _startTime;
	public float maxHeight;
	public float minHeight;
	private Image _img;

	// Use this for initialization
	void Awake () 
	{
		_img = GetComponent<Image> ();
		Change ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Time.time - _startTime >= _timeToChange)
		{
			Change ();
		}
	}

	void Change()
	{
		_startTime = Time.time;
		_timeToChange = TimeToChange;
		// TimeToChange 2 with randomization 0.5 gives a wait between 1.5 and 2.5 seconds.
		_timeToChange += Random.Range (-TimeToChangeRandomization, TimeToChangeRandomization);
		_img.fillAmount = Random.Range (maxHeight, minHeight);
	}
}
