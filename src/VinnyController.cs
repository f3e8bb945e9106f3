/*
 * Moves a single character through a three-level house in response to clicks on rooms, walking
 * horizontally on each level and diagonally along stairs, and swaps which pose object is shown for
 * each state. Update turns a click into HitRoom, which either heads straight for the room's travel
 * point or first heads for stairs via FindStairs; arrival, checked each frame, chains through
 * ArriveAtDesiredPos into GetOffStairs, StartFixing or UseComputer. Shared fields such as
 * _houseLevel, _currStairs, _onStairs and _desiredRoom carry the route between these steps. A
 * separate kick timer forces the character off the computer when a crisis begins, and the
 * FixApocalypse coroutine drives a fixed multi-room sequence by waiting on flags that
 * ArriveAtDesiredPos sets.
 */
using UnityEngine;

public class VinnyController : KBehavior {
    private static VinnyController instance;
    public delegate void GetToComputerAction();
    public static event GetToComputerAction OnComputer;

    /// <summary>
    /// Lazily finds and caches the scene's controller; while none exists the result stays null and
    /// every access searches again.
    /// </summary>
    public static VinnyController Get {
        get {
            if (instance == null) {
                instance = FindObjectOfType<VinnyController>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Equals Speed divided by the square root of two, so the diagonal vector (StairsSpeed,
    /// StairsSpeed) has length Speed; for Speed 4 each component is about 2.83.
    /// </summary>
    public float StairsSpeed {
        get {
            return Mathf.Sqrt((Speed*Speed)/2f);
        }
    }

    /// <summary>
    /// Velocity in world units per second, applied by Move each frame while _travelling.
    /// </summary>
    private Vector3 _travelVector;
    private Vector3 _desiredPos = Vector3.zero;
    /// <summary>
    /// Floor index used by FindStairs, which handles levels 0, 1 and 2; it changes only when stairs
    /// are left, not while on them.
    /// </summary>
    private int _houseLevel;
    /// <summary>
    /// Set from when stairs become the target until GetOffStairs clears it; ArriveAtDesiredPos uses
    /// it to tell a stair arrival from a room arrival.
    /// </summary>
    private Stairs _currStairs;
    private Room _desiredRoom;
    private Room _currentRoom;
    public float Speed;
    private bool _travelling;
    private bool _onStairs;
    private bool _fixingCrisis;

    private VinnyState _currState;
    /// <summary>
    /// Each assignment hides every pose object, then shows the one matching the new state; Off
    /// shows none.
    /// </summary>
    public VinnyState CurrState {
        get {
            return _currState;
        }
        set {
            if (value == VinnyState.Idle) {
                TurnOffAllObjs();
                IdleObj.SetActive(true);
                _currState = value;
            }
            if (value == VinnyState.Run) {
                TurnOffAllObjs();
                RunObj.SetActive(true);
                _currState = value;
            }
            if (value == VinnyState.Fixing) {
                TurnOffAllObjs();
                FixingObj.SetActive(true);
                _currState = value;
            }
            if (value == VinnyState.Joy) {
                TurnOffAllObjs();
                JoyObj.SetActive(true);
                _currState = value;
            }
            if (value == VinnyState.Off) {
                TurnOffAllObjs();
                _currState = value;
            }
            if (value == VinnyState.Bag) {
                TurnOffAllObjs();
                BagObj.SetActive(true);
                _currState = value;
            }
            if (value == VinnyState.Max) {
                TurnOffAllObjs();
                MaxObj.SetActive(true);
                _currState = value;
            }
            if (value == VinnyState.All) {
                TurnOffAllObjs();
                AllObj.SetActive(true);
                _currState = value;
            }
            if (value == VinnyState.Wife) {
                TurnOffAllObjs();
                WifeObj.SetActive(true);
                _currState = value;
            }
        }
    }

    public GameObject IdleObj;
    public GameObject RunObj;
    public GameObject FixingObj;
    public GameObject JoyObj;
    public GameObject BagObj;
    public GameObject MaxObj;
    public GameObject AllObj;
    public GameObject WifeObj;
    public float JoyAnimLength;

    public GameObject DeskVinny;

    public bool UsingComputer;
    public float ComputerKickTime;
    public float _currKickTime;
    public bool _waitingToKick;

    public GameObject BackgroundBag;
    public GameObject BackgroundMax;
    public GameObject BackgroundBaby;
    public GameObject BackgroundMom;
    public bool Apocalypse;
    public bool _atApocComputer;
    public bool _atApocMax;
    public bool _atApocAll;

    /// <summary>
    /// Deactivates all eight pose objects so the setter can enable exactly one.
    /// </summary>
    private void TurnOffAllObjs() {
        IdleObj.SetActive(false);
        RunObj.SetActive(false);
        FixingObj.SetActive(false);
        MaxObj.SetActive(false);
        JoyObj.SetActive(false);
        BagObj.SetActive(false);
        AllObj.SetActive(false);
        WifeObj.SetActive(false);
    }

    /// <summary>
    /// The desk figure stays hidden until UseComputer shows it.
    /// </summary>
    public void Awake() {
        DeskVinny.SetActive(false);
    }

    private void Start() {
    }

    /// <summary>
    /// Starts on level 1 at the house's start point in the running pose.
    /// </summary>
    public void InitPos() {
        CurrState = VinnyState.Run;
        transform.position = HouseController.Get.VinnyStartPoint.position;
        _houseLevel = 1;
    }

    public void Update() {
        // The kick countdown runs only while the computer is in use; leaving the computer first
        // cancels it and resets the timer.
        if (_waitingToKick) {
            if (UsingComputer) {
                _currKickTime += Time.deltaTime;
                if (_currKickTime >= ComputerKickTime) {
                    KickOffComputer();
                }
            }
            else {
                _currKickTime = 0;
                _waitingToKick = false;
            }
        }

        // Clicks are ignored during the apocalypse sequence and while a crisis fix or its joy
        // animation is in progress.
        if (!fixingApoc && Input.GetMouseButtonDown(0) && !_fixingCrisis) {
            RaycastHit raycastHit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Only rooms tagged "Room" within 100 units of the camera count, and only if they have
            // a crisis or are the computer room.
            if (Physics.Raycast(ray, out raycastHit, 100.0f)) {
                if (raycastHit.collider.tag == "Room") {
                    Room newRoom = raycastHit.collider.GetComponent<Room>();

                    if (newRoom.CurrentCrisis != null || newRoom.RoomName == "Computer") {
                        // An apocalypse crisis skips normal pathing and starts the scripted
                        // sequence instead.
                        if (newRoom.CurrentCrisis != null && newRoom.CurrentCrisis.GetComponent<ApocalypseCrisis>()) {
                            Apocalypse = true;
                            StartCoroutine(FixApocalypse());
                            return;
                        }

                        if (UsingComputer && newRoom.RoomName != "Computer") {
                            LeaveComputer(false);
                        }

                        // The computer cannot be chosen while any crisis is happening; the UI
                        // message is shown and no travel starts.
                        if (HouseController.Get.CrisesHappening && newRoom.RoomName == "Computer") {
                            StartCoroutine(UIController.Get.ShowNoComputer());
                            return;
                        }
                        HitRoom(newRoom);
                    }
                }
            }
        }
        if (_travelling) {
            Move();

            // Arrival checks only x, within 0.09 of the target or past it in the travel direction,
            // because y changes only on stairs, where x and y advance together. Snapping to
            // _desiredPos then removes the overshoot.
            if ((transform.position.x - _desiredPos.x) * Mathf.Sign(_travelVector.x) > -.09f) {
                transform.position = _desiredPos;
                ArriveAtDesiredPos();
            }
        }
    }

    private void Move() {
        transform.Translate(_travelVector*Time.deltaTime);
    }

    private void ArriveAtDesiredPos() {
        // Pathing chatter is suppressed only for the move that immediately follows leaving the
        // computer.
        LeaveComputerTalking = false;
        if (_currStairs != null) {
            Print("Arrive at stairs");
            // Reaching the top or bottom end means leaving the stairs; reaching the near end of
            // the stairs starts the climb.
            if (_onStairs) {
                GetOffStairs();
            }
            else {
                EvalStairDestination(_currStairs);
            }
        }
        else {
            if (_desiredRoom.RoomName == "Computer") {
                if (!Apocalypse) {
                    if (!UsingComputer) {
                        UseComputer();
                    }
                }
                else {
                    // During the apocalypse the computer is only a waypoint: travel stops and the
                    // flag releases FixApocalypse.
                    _travelling = false;
                    _atApocComputer = true;
                }
            }
            else {
                if (Apocalypse && _desiredRoom == HouseController.Get.LivingRoom) {
                    _atApocMax = true;
                }
                if (Apocalypse && _desiredRoom == HouseController.Get.Bedroom) {
                    _atApocAll = true;
                }
                else {
                    StartFixing();
                }
            }
        }
    }

    /// <summary>
    /// Stops travel and makes the target room current; facing is set by the sign of the x scale
    /// toward the crisis.
    /// </summary>
    private void StartFixing() {
        Print("start fixing");
        _travelling = false;
        _desiredPos = Vector3.zero;
        _currentRoom = _desiredRoom;

        if (_currentRoom.CurrentCrisis) {
            if (_currentRoom.CurrentCrisis.transform.position.x > transform.position.x) {
                transform.localScale = new Vector3(.1f, .1f, .1f);
            }
            else {
                transform.localScale = new Vector3(-.1f, .1f, .1f);
            }
            CurrState = VinnyState.Fixing;
            _currentRoom.CurrentCrisis.StartFix();
            _fixingCrisis = true;
        }
        else {
            if (_currentRoom.RoomName != "Idle") {
                Debug.Log("YOU SHOULDN'T BE GOING TO A ROOM WITHOUT A CRISIS");
            }
            CurrState = VinnyState.Idle;
            _fixingCrisis = false;
        }
    }

    /// <summary>
    /// Called when a fix completes; clicks stay blocked until JoyAnim clears _fixingCrisis.
    /// </summary>
    public void FinishFixing() {
        Print("vinny finish fixing");
        CurrState = VinnyState.Joy;
        StartCoroutine(JoyAnim());
    }

    private System.Collections.IEnumerator JoyAnim() {
        yield return new WaitForSeconds(JoyAnimLength);
        CurrState = VinnyState.Idle;
        _fixingCrisis = false;
    }

    /// <summary>
    /// The level changes here, after the climb ends, so that a second flight can be chosen by
    /// FindStairs if the room is still two levels away.
    /// </summary>
    private void GetOffStairs() {
        Print("get off stairs");
        _onStairs = false;
        HouseController.Get.Railings.SetActive(false);
        if (_currStairs.GoUp) {
            _houseLevel++;
        }
        else {
            _houseLevel--;
        }
        _currStairs = null;
        if (_desiredRoom.HouseLevel == _houseLevel) {
            EvalDestination(_desiredRoom.TravelPoint);
        }
        else {
            FindStairs(_desiredRoom);
        }
    }

    public void HitRoom(Room room) {
        // Integer Random.Range(1, 11) yields 1 to 10, so a likelihood of 3 plays a clip about 30%
        // of the time.
        if (!LeaveComputerTalking) {
            int thresh = Random.Range(1, 11);
            if (thresh <= PathingTalkLikelihood) {
                AudioClip c = PathingAudio[Random.Range(0, PathingAudio.Count)];
                AudioManager.Get.VinnyWithClip(c, 1f);
            }
        }

        // While climbing, the new room is just stored if it lies further in the climb direction;
        // otherwise the climb reverses.
        if (_onStairs) {
            Print("hit room on stairs");
            if (_currStairs.GoUp) {
                if (room.HouseLevel > _houseLevel) {
                    _desiredRoom = room;
                }
                else {
                    _desiredRoom = room;
                    // Reversal walks back to the start end using the other end's stairs, but
                    // _currStairs keeps the original stairs. Going up from level 1, _houseLevel
                    // drops to 0 here and GetOffStairs adds 1 back, leaving it at 1.
                    EvalStairDestination(_currStairs.OtherEnd.GetComponent<Stairs>());
                    _houseLevel--;
                }
            }
            else {
                if (room.HouseLevel < _houseLevel) {
                    _desiredRoom = room;
                }
                else {
                    _desiredRoom = room;
                    EvalStairDestination(_currStairs.OtherEnd.GetComponent<Stairs>());
                    _houseLevel++;
                }
            }
        }
        else {
            Print("hit room");
            // Clicking the room already occupied skips travel and repeats the arrival logic, for
            // example to start fixing a new crisis there.
            if (_currentRoom != null && _currentRoom == room) {
                ArriveAtDesiredPos();
            }
            else {
                _currentRoom = null;
                _desiredRoom = room;

                if (room.HouseLevel == _houseLevel) {
                    _currStairs = null;
                    EvalDestination(room.TravelPoint);
                }
                else {
                    FindStairs(room);
                }

                _travelling = true;
                // In the apocalypse the caller sets the pose, so the running pose is not forced.
                if (!Apocalypse) {
                    CurrState = VinnyState.Run;
                }
            }
        }
    }

    /// <summary>
    /// Picks the stairs end on the current level that leads toward the room's level; level 1 goes
    /// up for level 2 and down otherwise.
    /// </summary>
    private void FindStairs(Room room) {
        Print("find stairs");
        Stairs newStairs;
        Transform newTransform = null;
        switch (_houseLevel) {
            case 0:
                newStairs = HouseController.Get.Level01StairStart;
                _currStairs = newStairs;
                newTransform = newStairs.transform;
                break;
            case 1:
                if (room.HouseLevel == 2) {
                    newStairs = HouseController.Get.Level12StairStart;
                    _currStairs = newStairs;
                    newTransform = newStairs.transform;
                }
                else {
                    newStairs = HouseController.Get.Level01StairEnd;
                    _currStairs = newStairs;
                    newTransform = newStairs.transform;
                }
                break;
            case 2:
                newStairs = HouseController.Get.Level12StairEnd;
                _currStairs = newStairs;
                newTransform = newStairs.transform;
                break;
        }

        EvalDestination(newTransform);
    }

    /// <summary>
    /// Targets the far end of the given stairs and moves diagonally, horizontal sign from GoRight
    /// and vertical sign from GoUp.
    /// </summary>
    private void EvalStairDestination(Stairs stairs) {
        Print("eval stair destiation");
        _desiredPos = stairs.OtherEnd.position;
        _travelVector = new Vector3(stairs.GoRight ? StairsSpeed : -StairsSpeed, stairs.GoUp ? StairsSpeed : -StairsSpeed, 0f);
        transform.localScale = new Vector3(stairs.GoRight ? .1f : -.1f, .1f, .1f);
        _onStairs = true;
        HouseController.Get.Railings.SetActive(true);
    }

    /// <summary>
    /// Moves horizontally only; a target at the same x counts as to the right.
    /// </summary>
    private void EvalDestination(Transform newDest) {
        Print("eval destiation");
        _desiredPos = newDest.position;
        bool goRight = newDest.position.x >= transform.position.x;
        _travelVector = new Vector3(goRight ? Speed : -Speed, 0f, 0f);
        transform.localScale = new Vector3(goRight ? .1f : -.1f, .1f, .1f);
    }

    /// <summary>
    /// Hands control to the nested game: notifies OnComputer subscribers, hides the walking figure
    /// behind the desk figure, and resumes the nested game.
    /// </summary>
    private void UseComputer() {
        Print("use computer");
        AudioManager.Get.SwitchToCC();
        OnComputer();
        _travelling = false;
        _desiredPos = Vector3.zero;
        _currentRoom = _desiredRoom;
        CurrState = VinnyState.Off;
        DeskVinny.SetActive(true);
        UsingComputer = true;
        if (NestedGameManager.Instance) {
            NestedGameManager.Instance.ResumeGame();
        }
        TopGameManager.Get.SwitchToCC();
    }

    public float PathingTalkLikelihood;
    public float LeaveComputerTalkLikelihood;
    public System.Collections.Generic.List<AudioClip> PathingAudio; 
    public System.Collections.Generic.List<AudioClip> LeavingComputerAudio;
    public bool LeaveComputerTalking;
    /// <summary>
    /// A clip always plays when fromApoc is true; playing one sets LeaveComputerTalking so the next
    /// HitRoom skips pathing chatter.
    /// </summary>
    public void LeaveComputer(bool fromApoc = false) {
        Print("leave computer");

        int thresh = Random.Range(1, 11);
        if (thresh <= LeaveComputerTalkLikelihood || fromApoc) {
            AudioClip c = LeavingComputerAudio[Random.Range(0, LeavingComputerAudio.Count)];
            AudioManager.Get.VinnyWithClip(c, 1f);
            LeaveComputerTalking = true;
        }

        DeskVinny.SetActive(false);
        UsingComputer = false;
        CurrState = VinnyState.Idle;
        // Pauses the nested game before switching the view back to the house.
        if (NestedGameManager.Instance) {
            NestedGameManager.Instance.PauseGame();
        }
        TopGameManager.Get.SwitchToHouse();
    }

    /// <summary>
    /// If the character is walking to the computer, it is redirected to a room reachable from its
    /// level and stair direction; if it is already at the computer, the kick timer starts instead.
    /// </summary>
    public void CrisisBeginning() {
        Print("crisis beginning from none");
        if (!UsingComputer) {
            if (_desiredRoom != null && _desiredRoom.RoomName == "Computer") {
                // Off the stairs, clearing _currStairs keeps ArriveAtDesiredPos from treating the
                // next arrival as a stairs arrival.
                if (!_onStairs) {
                    _currStairs = null;
                }
                switch (_houseLevel) {
                    case 0:
                        HitRoom(HouseController.Get.IdleRoom);
                        break;
                    case 1:
                        // While descending from level 1 the target is the idle room; otherwise the
                        // kitchen.
                        if (_onStairs && !_currStairs.GoUp) {
                            HitRoom(HouseController.Get.IdleRoom);
                        }
                        else {
                            HitRoom(HouseController.Get.Kitchen);
                        }
                        break;
                    case 2:
                        if (_onStairs && !_currStairs.GoUp) {
                            HitRoom(HouseController.Get.LivingRoom);
                        }
                        else {
                            HitRoom(HouseController.Get.Bedroom);
                        }
                        break;
                }
            }
        }
        else {
            _currKickTime = 0f;
            _waitingToKick = true;
        }
    }

    /// <summary>
    /// Resets the timer, leaves the computer, then sends the character to the idle room.
    /// </summary>
    private void KickOffComputer() {
        Print("kick off computer");
        _currKickTime = 0f;
        _waitingToKick = false;
        LeaveComputer();
        HitRoom(HouseController.Get.IdleRoom);
    }

    /// <summary>
    /// Blocks clicks in Update for the whole sequence.
    /// </summary>
    private bool fixingApoc;
    /// <summary>
    /// Visits the computer, living room and bedroom in order, waiting each time for the flag that
    /// ArriveAtDesiredPos sets, and changes the pose and hides background objects between legs
    /// before heading outside. Apocalypse must already be true so that arrivals set those flags.
    /// </summary>
    private System.Collections.IEnumerator FixApocalypse() {
        fixingApoc = true;
        Print("fix apoc");
        CurrState = VinnyState.Run;
        HitRoom(HouseController.Get.Computer);
        while (!_atApocComputer) {
            yield return null;
        }
        CurrState = VinnyState.Joy;
        yield return new WaitForSeconds(.25f);
        BackgroundBag.SetActive(false);
        yield return new WaitForSeconds(.25f);
        // The pose is set before HitRoom, which leaves it unchanged during the apocalypse.
        CurrState = VinnyState.Bag;
        HitRoom(HouseController.Get.LivingRoom);
        while (!_atApocMax) {
            yield return null;
        }
        CurrState = VinnyState.Max;
        BackgroundMax.SetActive(false);
        HitRoom(HouseController.Get.Bedroom);
        while (!_atApocAll) {
            yield return null;
        }
        CurrState = VinnyState.Wife;
        BackgroundBaby.SetActive(false);
        BackgroundMom.SetActive(false);
        HitRoom(HouseController.Get.Outside);
    }
}

/// <summary>
/// Each value selects one pose object in CurrState's setter; Off shows none.
/// </summary>
public enum VinnyState {
    Idle,
    Run,
    Fixing,
    Joy,
    Off,
    Bag,
    Max,
    All,
    Wife
}
