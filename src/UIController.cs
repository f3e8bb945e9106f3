/*
 * Keeps the on-screen crisis list and the hint pop-ups. Hidden list items come from a pool
 * refilled 25 at a time. StartCrisis stacks an item in the next slot with the crisis description,
 * FixCrisis plays its fix animations, and FinishCrisis destroys it and slides the items below it
 * up through MoveUp. Items are matched to crises by description text, and Update shows a hint
 * after Vinny sits at the computer too long, idle or with crises listed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIController : KBehavior {

	static UIController instance;
	public static UIController Get
	{
		get{
			if (instance == null) instance = FindObjectOfType<UIController>();
			return instance;
		}
	}

	[System.Serializable]
	public class MovingRectTransform
	{
		public RectTransform Trans;
		public Vector3 OrigPos;
		public MovingRectTransform(RectTransform t)
		{
			Trans = t;
			OrigPos = Trans.anchoredPosition;
		}
	}

	public GameObject CrisisObj;
	public GameObject CrisisUI;

	public List<GameObject> CrisesObjs;
	public List<GameObject> TempObjs;
	public List<MovingRectTransform> MoveUpObjs;
	public List<GameObject> NonMovingObjs;

	public bool _movingUp = false;

	public float _idleTime;
	public float IdleTimeBeforeHint;
	public float _crisisTime;
	public float CrisisTimeBeforeHint;

	public float UpTravelTime = 1;
	
	public GameObject IdleHint;
	public GameObject CrisisHint;
	public GameObject NoComputerHint;

	void Awake()
	{
		CrisisUI.SetActive(false);
		InstantiateObjs();
		IdleHint.SetActive(false);
		CrisisHint.SetActive(false);
		NoComputerHint.SetActive(false);
	}

	void InstantiateObjs()
	{
		for (int i = 0; i < 25; ++i)
		{
			GameObject obj = (GameObject)Instantiate(CrisisObj);
			obj.transform.SetParent(CrisisUI.transform);

			RectTransform rTrans = obj.GetComponent<RectTransform>();
			rTrans.localScale = Vector3.one;
			rTrans.anchoredPosition = new Vector3(480, 300, 0);
			TempObjs.Add(obj);

			obj.GetComponent<Image>().enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (TopGameManager.Get.Apocalypse)
			return;

		//crisis
		if (CrisesObjs.Count > 0 && VinnyController.Get.UsingComputer)
		{
			// Crisis time only accrues while crises are listed and Vinny is at the computer. Each
			// branch zeroes the other timer, and leaving the computer zeroes both.
			_crisisTime += Time.deltaTime;
			_idleTime = 0;

			if (_crisisTime >= CrisisTimeBeforeHint)
			{
				CrisisHint.SetActive(true);
			}
		}
		else{
			if (CrisisHint.activeInHierarchy)
				CrisisHint.SetActive(false);
			_crisisTime = 0;
		}

		//idle
		if (VinnyController.Get.UsingComputer && CrisesObjs.Count == 0)
		{
			_idleTime += Time.deltaTime;
			_crisisTime = 0;

			if (_idleTime >= IdleTimeBeforeHint) 
			{
				IdleHint.SetActive(true);
			}
		}
		else{
			if (IdleHint.activeInHierarchy)
				IdleHint.SetActive(false);
			_idleTime = 0;
		}
	}

	public void StartCrisis(Crisis crisis)
	{
        if(!HouseController.Get.CrisesHappening)
        {
			CrisisUI.SetActive(true);
			TopGameManager.Get.HouseCover.SetActive(false);
        }
		if (TempObjs.Count == 0)
		{
			InstantiateObjs();
		}

		GameObject obj = TempObjs[0];
		TempObjs.Remove(obj);
		RectTransform rTrans = obj.GetComponent<RectTransform> ();

		// Slot y is -90 minus 45 per item already listed; for example, a third crisis with two
		// items showing lands at y -180.
		rTrans.anchoredPosition = new Vector3(480, -90 + -CrisesObjs.Count * 45, 0);
		// This text is the key that FixCrisis and FinishCrisis search by, so two listed crises
		// with the same description both resolve to the first item.
		obj.transform.GetChild (0).GetComponent<Text> ().text = crisis.Description;

		CrisesObjs.Add (obj);

		obj.GetComponent<Image> ().enabled = true;
	}

	public void FixCrisis(Crisis crisis)
	{
		GameObject obj = CrisesObjs.Find (x => x.transform.GetChild (0).GetComponent<Text> ().text == crisis.Description);
		
		// Both animators run at 1/overrideTimeToFinish when an override is set, so 4 s gives speed
		// 0.25; otherwise they run at 0.5.
		obj.GetComponent<Animator> ().speed = crisis.overrideTimeToFinish != 0 ? 1 / crisis.overrideTimeToFinish : 0.5f;
		obj.GetComponent<Animator> ().Play ("alert_fix", 0);

		obj.transform.GetChild (0).GetComponent<Animator> ().speed = crisis.overrideTimeToFinish != 0 ? 1 / crisis.overrideTimeToFinish : 0.5f;
		obj.transform.GetChild (0).GetComponent<Animator> ().Play ("text_alert_fix", 0);
	}

	public void FinishCrisis(Crisis crisis)
	{
		//get the index of the crisis
		int i = CrisesObjs.FindIndex (x => x.transform.GetChild (0).GetComponent<Text> ().text == crisis.Description);
		// The crisis must be listed: FindIndex returns -1 when no text matches, and indexing with
		// it throws.
		GameObject obj = CrisesObjs [i];

		//remove it as usealbe obj
		TempObjs.Remove (obj);

		//detroy the object
		Destroy (obj);

		//and move it to the bottom
		RectTransform rTrans = obj.GetComponent<RectTransform> ();
		rTrans.anchoredPosition = new Vector3 (480, 300, 0);

		//clear lists of objs
		MoveUpObjs.Clear ();
		NonMovingObjs.Clear ();

		//iterate through list and get the crises that will either go up or not
		for (int j = 0; j <= i; ++j) 
		{
			// Items up to and including the removed one stay put; only those below it are
			// recorded, with their current position, to slide up.
			NonMovingObjs.Add (CrisesObjs [j]);
		}
		for (int j = i + 1; j < CrisesObjs.Count; ++j) 
		{
			MoveUpObjs.Add (new MovingRectTransform (CrisesObjs [j].GetComponent<RectTransform> ()));
		}

		CrisesObjs.Remove (obj);

		//stop UI switch
		if (CrisesObjs.Count == 0) 
		{
            if (crisis != HouseController.Get.Apocalypse)
            {
                AudioManager.Get.TopAlertOver();
            }
			CrisisUI.SetActive(false);
			HouseController.Get.CrisesHappening = false;
		} 
		else 
		{
			StartCoroutine (MoveUp ());
		}
	}

	public IEnumerator MoveUp()
	{
		_movingUp = true;
		float i = 0;
		float rate = 1 / UpTravelTime;
		while (i < 1) 
		{
			// i runs from 0 to at least 1 over UpTravelTime seconds, and Vector3.Lerp clamps its
			// factor, so the last frame lands exactly on the target slot.
			i += Time.deltaTime * rate;
			for (int j = 0; j < MoveUpObjs.Count; ++j) 
			{
				// NonMovingObjs still counts the removed item, hence the minus one. Removing index
				// 1 of three items gives a count of 2, so the old third item ends in slot 1 at y
				// -135.
				Vector3 endPos = new Vector3 (480, -90 + -(j+NonMovingObjs.Count-1) * 45, 0);
				MoveUpObjs [j].Trans.anchoredPosition = Vector3.Lerp (MoveUpObjs [j].OrigPos, endPos, i);
			}
			yield return new WaitForEndOfFrame ();
		}
		_movingUp = false;
	}

	public IEnumerator ShowNoComputer()
	{
		_crisisTime = 0;
		_idleTime = 0;
		NoComputerHint.SetActive (true);
		yield return new WaitForSeconds (3f);
		NoComputerHint.SetActive (false);
	}
}
