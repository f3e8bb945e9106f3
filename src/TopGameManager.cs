/*
 * Drives one play-through as a chain of coroutines. Awake starts InitGame, which fades in, sends
 * Vinny to the computer, then alternates timed waits with crisis groups whose crises start in
 * sequence through HouseController. After each group it blocks until VinnyController raises
 * OnComputer. ChangeGameSpeed raises the pace between later groups, and EndWorld plays the closing
 * scroll, credits and fade before loading the menu scene.
 */
using UnityEngine;
using RG = UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class TopGameManager : KBehavior 
{
	static TopGameManager instance;
	public static TopGameManager Get
	{
		get{
			if (instance == null) instance = FindObjectOfType<TopGameManager>();
			return instance;
		}
	}

    public bool DebugMode = false;

    public bool SkipToPoint = false;
    
    public GameObject HouseCover;
    public GameObject GameCover;
	public Animator Fade;

	/// <summary>
	/// Set before each wait for Vinny to reach the computer; GotToComputer clears it, which ends
	/// the polling loops in InitGame.
	/// </summary>
	public bool WaitingForComputerEvent = false;

	/// <summary>
	/// Seconds of waiting in InitGame: cc1 to cc6 precede groups g1 to g6, and cc7 precedes the
	/// final group.
	/// </summary>
	public float cc1;
    public float cc2;
	public float cc3;
	public float cc4;
	public float cc5;
	public float cc6;
	public float cc7;

    public CrisisGroup g1;
	public CrisisGroup g2;
	public CrisisGroup g3;
	public CrisisGroup g4;
	public CrisisGroup g5;
	public CrisisGroup g6;
	public CrisisGroup g7;

    public Animator Skyfall;

    /// <summary>
    /// InitGame sets the sky_fall animator speed to 1/GameLen, so a one-second clip spans GameLen
    /// seconds; for example, 300 gives a speed of about 0.0033.
    /// </summary>
    public float GameLen;

	/// <summary>
	/// Starts its crises in list order. Delays[k] is the seconds between starting crisis k-1 and
	/// crisis k, and Delays[0] is never read. A zero entry means waiting for crisis k-1's finish
	/// time instead, and Delays needs as many entries as Crises.
	/// </summary>
	[System.Serializable]
	public class CrisisGroup
	{
		public List<Crisis> Crises;
		public List<float> Delays;

		bool Finished = false;

		int nextCrisis = 0;

		/// <summary>
		/// The chain runs on the manager, since this plain class cannot start coroutines, and Begin
		/// waits for the whole chain to end.
		/// </summary>
		public IEnumerator Begin()
		{
			Finished = false;
			nextCrisis = 0;
			yield return TopGameManager.Get.StartCoroutine(StartNext());
		}

		IEnumerator StartNext()
		{
			// Crises needs at least one entry, since entry zero is indexed without a check.
			HouseController.Get.StartCrisis(Crises[nextCrisis]);

			float timeToWait = 0;

			if (nextCrisis + 1 < Crises.Count)
				timeToWait = Delays[nextCrisis + 1];

			// For three crises with Delays [0, 2, 0], crisis 1 starts 2 s after crisis 0, and
			// crisis 2 starts after crisis 1's finish time. The group ends after crisis 2's own
			// finish time, which is overrideTimeToFinish when positive, else _timeToFinish.
			if (timeToWait == 0)
				yield return new WaitForSeconds(Crises[nextCrisis].overrideTimeToFinish > 0 ? Crises[nextCrisis].overrideTimeToFinish : Crises[nextCrisis]._timeToFinish);
			else
				yield return new WaitForSeconds(timeToWait);
			

			if (nextCrisis + 1 >= Crises.Count)
			{
				Finished = true;
			}
			else
			{
				nextCrisis++;
				yield return TopGameManager.Get.StartCoroutine(StartNext());
			}
		}
	}

    

    public float MoveLeftTime;
    public Animator MoveLeftAnim;

    public bool Apocalypse = false;

    public OffsetLooper Hill1;
    public OffsetLooper Hill2;

    public Animator explosion;

    public RectTransform Credits;

    public Animator FadeToBlack;

    public float CreditsSpeed;

    public int NGPlus;

    public AudioSource Nuke;
	// Use this for initialization
	void Awake () 
    {
        NGPlus = PlayerPrefs.GetInt("ngplus");

		// OnComputer is reached through the type, so the handler would outlive this object unless
		// OnDestroy removes it.
		VinnyController.OnComputer += GotToComputer;
        GameCover.SetActive(true);
        if (!DebugMode)
        {
            StartCoroutine(InitGame());
        }
	    else
        {
            HouseController.Get.Foreground.SetActive(false);
        }
	}

    void OnDestroy()
    {
        VinnyController.OnComputer -= GotToComputer;
    }
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void SwitchToCC()
	{
		GameCover.SetActive(false);
		HouseCover.SetActive(true);
	}

	public void SwitchToHouse()
	{
		GameCover.SetActive(true);
		HouseCover.SetActive(false);
	}

	void GotToComputer()
	{
		Print("got to computer");
		WaitingForComputerEvent = false;
	}

	IEnumerator InitGame()
	{
        HouseController.Get.Foreground.SetActive(true);
        Skyfall.speed = 1f / GameLen;

        Skyfall.Play("sky_fall");

        Print("Init Game");
		Fade.gameObject.SetActive(true);
		VinnyController.Get.InitPos();
		Fade.Play("fade_in");


		yield return new WaitForSeconds(1);

		VinnyController.Get.HitRoom(HouseController.Get.Computer);
		// Set after HitRoom is issued; the loop below blocks until GotToComputer clears it.
		WaitingForComputerEvent = true;
        yield return new WaitForSeconds(0.70f);
        // The foreground hides 0.7 s after the walk starts, whether Vinny has arrived or not; the
        // loop below is what waits for arrival.
        HouseController.Get.Foreground.SetActive(false);
        while (WaitingForComputerEvent)
		{
			yield return null;
		}

        if (NGPlus != 1)
        {
            // SkipToPoint jumps past the six timed phases straight to the final group.
            if (!SkipToPoint)
            {
                Print("let play for " + cc1 + "s");
                yield return new WaitForSeconds(cc1);
                Print("no more games!");
                yield return StartCoroutine(g1.Begin());
                WaitingForComputerEvent = true;
                while (WaitingForComputerEvent)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(cc2);

                yield return StartCoroutine(g2.Begin());

                WaitingForComputerEvent = true;
                while (WaitingForComputerEvent)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(cc3);

                // ChangeGameSpeed also rewrites _timeToFinish on the crises, which shortens the
                // group waits of crises that have no override.
                ChangeGameSpeed(4, 1.5f, 0.25f);

                yield return StartCoroutine(g3.Begin());

                WaitingForComputerEvent = true;
                while (WaitingForComputerEvent)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(cc4);

                ChangeGameSpeed(4.5f, 1.2f, 0.2f);

                yield return StartCoroutine(g4.Begin());

                WaitingForComputerEvent = true;
                while (WaitingForComputerEvent)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(cc5);
                ChangeGameSpeed(4.5f, 1.2f, 0.2f);

                yield return StartCoroutine(g5.Begin());

                WaitingForComputerEvent = true;
                while (WaitingForComputerEvent)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(cc6);

                ChangeGameSpeed(4.5f, 1.2f, 0.2f);

                yield return StartCoroutine(g6.Begin());

                WaitingForComputerEvent = true;
                while (WaitingForComputerEvent)
                {
                    yield return null;
                }
                yield return new WaitForSeconds(cc7);
            }
        
            //shoot up game
            ChangeGameSpeed(3, 0.7f, 0.12f);

            explosion.gameObject.SetActive(true);
            explosion.Play("Explosion");
            Nuke.Play();

            yield return StartCoroutine(g7.Begin());
            VinnyController.Get.LeaveComputer(true);

            VinnyController.Get.HitRoom(HouseController.Get.IdleRoom);
        }else{
            // With ngplus at 1 the timeline is skipped and the preference reset, so the next Awake
            // reads 0 unless something sets it again.
            PlayerPrefs.SetInt("ngplus", 0);
        }

	}

    /// <summary>
    /// Applies one pace level: Vinny's speed, a new _timeToFinish for every active Crisis in the
    /// scene, and the frame step of Vinny's fixing animation. These values hold until the next
    /// call.
    /// </summary>
    void ChangeGameSpeed(float vinnySpeed, float crisisFixTime, float vinnyfixTimestep)
    {
        VinnyController.Get.Speed = vinnySpeed;
        foreach (var crisis in FindObjectsOfType<Crisis>())
        {
            crisis._timeToFinish = crisisFixTime;
        }
        VinnyController.Get.FixingObj.GetComponent<SpriteAnimator>().TimeStep = vinnyfixTimestep;
    }

    /// <summary>
    /// Records ngplusUnlocked and sets Apocalypse, which stops UIController's hint logic. It then
    /// scrolls the two hills and then every OffsetLooper, lifts the credits, fades music and
    /// screen, and loads Menu with fromGame set.
    /// </summary>
    public IEnumerator EndWorld()
    {
        PlayerPrefs.SetInt("ngplusUnlocked", 1);
        HouseController.Get.Foreground.SetActive(true);
        Apocalypse = true;
        MoveLeftAnim.Play("MoveLeft");
        Hill1.Going = true;
        Hill2.Going = true;
        yield return new WaitForSeconds(MoveLeftTime);
        foreach (var os in FindObjectsOfType<OffsetLooper>())
        {
            os.Going = true;
        }

        yield return new WaitForSeconds(1f);

        // Credits rise in world space at CreditsSpeed per second until their anchored y reaches
        // zero, so they must start below it for the loop to run.
        while (Credits.anchoredPosition.y < 0)
        {
            Credits.transform.Translate(Vector3.up * CreditsSpeed * Time.deltaTime, Space.World);
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        StartCoroutine(AudioManager.Get.FadeOut(AudioManager.Get.Apocalypse));

        yield return new WaitForSeconds(1f);
        FadeToBlack.Play("fade_to_black");

        PlayerPrefs.SetInt("fromGame", 1);
        yield return new WaitForSeconds(1f); 
        Application.LoadLevel("Menu");
    }
}
