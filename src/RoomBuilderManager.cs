/*
 * Lets the user assemble a level by hand from prefab rooms while the builder is in Manual mode. A
 * pending room is loaded from Resources and joined by one of its exits to a chosen free exit of
 * the rooms placed so far. It blinks until SetCurrentRoom commits it to EnvironmentGeneration and
 * starts the next pending room. allExits is the ordered ring of candidate exits that the arrow
 * keys cycle through, exitToMatch indexes into it, and isRoomSet tells whether a room is still
 * pending. mapExitToExit pairs touching exits in both directions so doors can be changed on both
 * sides of a selected exit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.VR;

public class RoomBuilderManager : MonoBehaviour
{
    /// <summary>
    /// Resource folder holding the room prefabs; the three names below are appended to it.
    /// </summary>
    private const string levelBaseObjectsPath = "LevelBaseObjects/";
    private const string levelBase1x1 = "1x1";
    private const string levelBase1x1_5 = "1x1.5";
    private const string levelBase1x2 = "1x2";
    
    
    public KeyCode keyCodeSelectExit = KeyCode.Mouse0;
    public Camera mainCamera;

    /// <summary>
    /// Remembered by InstantiateRoom so SetCurrentRoom can queue another room of the same shape.
    /// </summary>
    private string lastLevelBase = levelBase1x1;
    /// <summary>
    /// First room placed. It has no exit to attach to, and its exits seed allExits.
    /// </summary>
    private Unit startComponent;
    private Unit addableRoom;
    
    /// <summary>
    /// Index into allExits of the exit the pending room attaches to; -1 means no free exit remains.
    /// </summary>
    private int exitToMatch = 0;

    private bool addExtraRoom = true;
    /// <summary>
    /// Exits offered as attachment points. Committing a room replaces the exit it matched with that
    /// room's own exits.
    /// </summary>
    private List<Exit> allExits = new List<Exit>();
    private Exit addableExit;
    private Connector connector = new Connector();

    /// <summary>
    /// Kept symmetric by AddExitsToMap, so looking up either exit of a pair returns the other.
    /// </summary>
    private Dictionary<Exit, Exit> mapExitToExit = new Dictionary<Exit, Exit>();
    private Exit userChosenExit;

    /// <summary>
    /// False while a room is pending, that is placed but not committed; Saved reports this flag.
    /// </summary>
    private bool isRoomSet = true;
    
    private float startTime;
    private float currentTime;
    private float waitTime;

    /// <summary>
    /// Blink timings in seconds: the pending room stays hidden for timeAddableOff and visible for
    /// timeAddableOn.
    /// </summary>
    private float timeAddableOff = 0.2f;
    private float timeAddableOn = 1.0f;
    private float timeAddableNext;

    private UIRoomBuilder uiRoomBuilder;
    private EnvironmentGeneration envGenerator;
    public bool Saved
    {
        get { return isRoomSet; }
    }
    
    
    void Awake()
    {
        // Turns VR rendering off for this scene.
        VRSettings.enabled = false;
        uiRoomBuilder = FindObjectOfType<UIRoomBuilder>();
        envGenerator = FindObjectOfType<EnvironmentGeneration>();
    }
    

    void Update()
    {
        // All input is ignored unless the builder is in Manual mode.
        if (uiRoomBuilder.CurrentType == UIRoomBuilder.BuilderType.Manual)
        {
            TryToPickExit();
            HandleKeyboardEvents();
            FlickerAddableRoom();
        }
    }

    private void HandleKeyboardEvents()
    {
        // Only the first matching key in a frame is handled. Left/down/A/S and right/up/D/W move
        // the pending room to the previous or next target exit. R and T cycle which of its own
        // exits is used, 1 to 3 swap its prefab, and F and G add or remove doors at the selected
        // exit.
        if (Input.GetKeyDown(KeyCode.LeftArrow) ||
            Input.GetKeyDown(KeyCode.DownArrow) ||
            Input.GetKeyDown(KeyCode.A) ||
            Input.GetKeyDown(KeyCode.S))
        {
            MoveRoom(-1);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow) ||
                 Input.GetKeyDown(KeyCode.UpArrow) ||
                 Input.GetKeyDown(KeyCode.D) ||
                 Input.GetKeyDown(KeyCode.W))
        {
            MoveRoom(1);
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            RotateRoom(1);
        }
        else if (Input.GetKeyDown(KeyCode.T))
        {
            RotateRoom(-1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            AddNewRoom(levelBase1x1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            AddNewRoom(levelBase1x1_5);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            AddNewRoom(levelBase1x2);
        }
        else if (Input.GetKeyDown(KeyCode.Space))
        {
        }
        else if (Input.GetKeyDown(KeyCode.F))
        {
            InsertExit();
        }
        else if (Input.GetKeyDown(KeyCode.G))
        {
            RemoveExit();
        }
    }

    private void FlickerAddableRoom()
    {
        Unit currentUnit = addableRoom;
        // Before any room is attached, the start room itself is the pending one and blinks.
        if (!currentUnit)
        {
            currentUnit = startComponent;
        }
        // Visibility is read from the first child renderer. Example: a room visible at time 5.0 is
        // hidden until about 5.2 plus deltaTime, then shown until about 6.2.
        if (currentUnit && !isRoomSet && timeAddableNext < Time.time + Time.deltaTime) 
        {
            bool show = currentUnit.GetComponentInChildren<Renderer>().enabled;
            ToggleGameObjectRenderers(currentUnit.gameObject, !show);
            if (show)
            {
                timeAddableNext = Time.time + Time.deltaTime + timeAddableOff;
            }
            else
            {
                timeAddableNext = Time.time + Time.deltaTime + timeAddableOn;
            }
        }
    }

    private void ToggleGameObjectRenderers(GameObject gameObject, bool b)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            rend.enabled = b;
        }
    }

    public void MoveRoom(int dir)
    {
        // Requires a pending room that is attached and a valid target exit.
        if (!isRoomSet && addableRoom && exitToMatch > -1)
        {
            UpdateExitIndex(dir);
            ConnectAddedRoom(dir);
        }
    }

    public void RotateRoom(int dir)
    {
        if (!isRoomSet && addableRoom && exitToMatch > -1)
        {
            // Cycles which of the pending room's own exits attaches, then joins it again at the
            // same target.
            UpdateAddableExit(dir);
            ConnectAddedRoom(dir);
        }
    }

    public void AddNewRoom(string roomName)
    {
        // With nothing pending, the new room is simply spawned.
        if (isRoomSet)
        {
            Debug.Log(roomName);
            isRoomSet = false;
            InstantiateRoom(roomName);
        }
        else
        {
            // Otherwise the pending room is discarded before the replacement is spawned: its
            // target exit is freed and its exits are taken out of allExits. If only the start room
            // is pending, startComponent is cleared so the replacement becomes the start room.
            Exit[] connections;
            if (addableRoom)
            {
                connections = addableRoom.GetConnections();
                Destroy(addableRoom.gameObject);
                if (exitToMatch > -1)
                {
                    allExits[exitToMatch].isAvailable = true;
                }
            }
            else
            {
                connections = startComponent.GetConnections();
                Destroy(startComponent.gameObject);
                startComponent = null;
            }
            foreach (var exit in connections)
            {
                allExits.Remove(exit);
            }
            isRoomSet = false;
            InstantiateRoom(roomName);
        }
    }

    public void SetCurrentRoom()
    {
        if (!isRoomSet && exitToMatch > -1)
        {
            // When no room has been attached yet, the start room is the one committed.
            if (!addableRoom)
            {
                addableRoom = startComponent;
            }
    
            envGenerator.ListCurrentEnvironment.Add(addableRoom);
            Exit[] connections = addableRoom.GetConnections();
            envGenerator.ListAllExits.AddRange(connections.ToList());
            foreach (Exit exit in connections)
            {
                // Registers each exit with its room; Dictionary.Add throws if an exit is already a
                // key.
                envGenerator.DictExitOfUnit.Add(exit, addableRoom);
            }

            // The start room has no addableExit, so door references are added only for the joined
            // exits of an attached room.
            if (addableExit)
            {
                envGenerator.AddDoorRefToUnit(addableExit);
                envGenerator.AddDoorRefToUnit(allExits[exitToMatch]);
            }

            // Order matters. The joined pair is mapped first so AddNewExitPairs skips it, and
            // SavePreviousExits must run while exitToMatch still points at the used exit.
            RemoveDoorFromExitPair();
            AddNewExitPairs(addableRoom);
            SavePreviousExits();
            isRoomSet = true;
            uiRoomBuilder.ToggleEnvSaveState(false);
            ToggleGameObjectRenderers(addableRoom.gameObject, true );
            
            // Queues another pending room of the same prefab at once, so there is always one to
            // place.
            AddNewRoom(lastLevelBase);
        }
    }

    public void InsertExit()
    {
        // Acts only on an exit picked with the mouse. Its paired exit, if any, is changed too, so
        // both sides match.
        if (userChosenExit)
        {
            userChosenExit.ToggleDoors(false);
            envGenerator.AddDoorRefToUnit(userChosenExit);
            Exit exitRelation = null;
            mapExitToExit.TryGetValue(userChosenExit, out exitRelation);
            if (exitRelation != null)
            {
                exitRelation.ToggleDoors(false);
                envGenerator.AddDoorRefToUnit(exitRelation);
            }
            // Any door change marks the environment as unsaved.
            uiRoomBuilder.ToggleEnvSaveState(false);
        }
    }

    public void ResetRoomBuilder()
    {
        Unit currentUnit = addableRoom;
        if (!currentUnit)
        {
            currentUnit = startComponent;
        }
        // Only a pending room is destroyed. Committed rooms stay in the scene and only this
        // builder's bookkeeping is cleared.
        if (currentUnit && !isRoomSet)
        {
            Destroy(currentUnit.gameObject);
        }
        startComponent = null;
        allExits.Clear();
        mapExitToExit.Clear();
        isRoomSet = true;
        addableExit = null;
        addableRoom = null;

    }

    public void RemoveUnsetRoom()
    {
        // Applies only to an attached room, where addableExit is set; a pending start room is left
        // alone.
        if (addableExit && !isRoomSet)
        {
            Destroy(addableRoom.gameObject);
            if (exitToMatch > -1)
            {
                allExits[exitToMatch].isAvailable = true;
            }
            isRoomSet = true;
            addableExit = null;
            addableRoom = null;
        }
    }

    public void RemoveExit()
    {
        if (userChosenExit)
        {
            // Reverses InsertExit on the selected exit and its pair.
            userChosenExit.ToggleDoors(true);
            envGenerator.RemoveDoorRefToUnit(userChosenExit);
            
            Exit exitRelation = null;
            mapExitToExit.TryGetValue(userChosenExit, out exitRelation);
            if (exitRelation != null)
            {
                exitRelation.ToggleDoors(true);
                envGenerator.RemoveDoorRefToUnit(exitRelation);
            }
            uiRoomBuilder.ToggleEnvSaveState(false);
        }
    }

    private void TryToPickExit()
    {
        currentTime = Time.time; 
        waitTime = currentTime - startTime;

        // Picking is throttled: while the key is held, a new raycast is made at most once per
        // second.
        if (Input.GetKey(keyCodeSelectExit) && waitTime > 1.0f) 
        {
            startTime = Time.time;
            Ray mouseRay = mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(mouseRay, out hit))
            {
                // The previous selection is recoloured black before it is replaced, then the new
                // one red. A hit without an Exit parent leaves nothing selected.
                HighLight(Color.black);
                userChosenExit = hit.collider.GetComponentInParent<Exit>();
                HighLight(Color.red);
            }

        }
    }

    private void HighLight(Color color)
    {
        if (userChosenExit != null)
        {
            Exit exitRelation = null;
            mapExitToExit.TryGetValue(userChosenExit, out exitRelation);
            if (exitRelation != null)
            {
                // Colours the cube of the paired exit as well as that of the selected exit.
                exitRelation.GetCube().GetComponent<Renderer>().material.color = color;
            }
            userChosenExit.GetCube().GetComponent<Renderer>().material.color = color;
        }
    }

    private void RemoveDoorFromExitPair() 
    {
        if(addableExit)
        {
            // Both ends of the join call ToggleDoors(false) and become a mapped pair.
            addableExit.ToggleDoors(false);
            allExits[exitToMatch].ToggleDoors(false);
            AddExitsToMap(addableExit, allExits[exitToMatch]);
    
        }
    }

    private void AddNewExitPairs(Unit addableRoom)
    {
        // The exit already joined is excluded. Each remaining exit is paired with an available,
        // unmapped exit at exactly the same world position, so doorways that touch an existing
        // room are linked too.
        List<Exit> addableRoomExits = addableRoom.GetConnections().ToList();
        addableRoomExits.Remove(addableExit);
        Debug.Log("Exits to check: " + addableRoomExits.Count);
    
        foreach (Exit allExit in allExits)
        {
            foreach (var roomExit in addableRoomExits)
            {
                if (allExit.isAvailable && !mapExitToExit.ContainsKey(allExit) &&
                    allExit.GetInstanceID() != roomExit.GetInstanceID() &&
                    allExit.gameObject.transform.position == roomExit.gameObject.transform.position)
                {
                    AddExitsToMap(allExit, roomExit);
                    allExit.isAvailable = false;
                    roomExit.isAvailable = false;
                    // The break right after removing from the inner list stops its enumeration
                    // before it continues past the change.
                    addableRoomExits.Remove(roomExit);
                    Debug.Log("Found match for exit");
                    break;
                }
            }
        }

    }

    private void AddExitsToMap(Exit ex1, Exit ex2)
    {
        // Any old partner is overwritten, so each key maps to exactly one exit.
        if (mapExitToExit.ContainsKey(ex1))
        {
            mapExitToExit[ex1] = ex2;
        }
        else
        {
            mapExitToExit.Add(ex1, ex2);
        }
        if (mapExitToExit.ContainsKey(ex2))
        {
            mapExitToExit[ex2] = ex1;
        }
        else
        {
            mapExitToExit.Add(ex2, ex1);
        }
    }

    private void SavePreviousExits()
    {
        // The start room's exits were already added by PositionRoom.
        if (addableRoom && addableRoom != startComponent)
        {
            // Splices the room's exits into allExits in place of the target exit that was used.
            AddRoomsExitsToList(addableRoom.GetConnections(), exitToMatch);
        }
    }

    private void UpdateAddableExit(int direction)
    {
        List<Exit> exits = addableRoom.GetConnections().ToList();
        // The search starts at the current exit. Example: with exits [a,b,c], current b and c
        // taken, direction 1 checks b, then c, then wraps to a.
        int idx = exits.IndexOf(addableExit);
        int next = -1;
        if (direction > 0)
        {
            next = GetFirstFreeExitFromIndexRight(exits, idx);
        }
        else if(direction < 0)
        {
            next = GetFirstFreeExitFromIndexLeft(exits, idx);
        }
        // Frees the old join on both sides; ConnectAddedRoom then marks the new pair.
        addableExit.isAvailable = true;
        allExits[exitToMatch].isAvailable = true;
        addableExit = exits[next];
    }

    private void UpdateExitIndex(int direction)
    {
        // Frees the current target before stepping. The index wraps: with 5 exits, +1 from 4 gives
        // 0 and -1 from 0 gives 4.
        allExits[exitToMatch].isAvailable = true;

        int next = exitToMatch + direction;
        if (next >= allExits.Count)
        {
            exitToMatch = 0;
        }
        else if(next < 0)
        {
            exitToMatch = allExits.Count - 1;
        }
        else
        {
            exitToMatch = next;
        }
    }

    private void InstantiateRoom(string model)
    {
        GameObject go = (GameObject)Resources.Load(levelBaseObjectsPath + model);
        // A missing prefab leaves all state unchanged.
        if (go != null)
        {
            go = (GameObject)Instantiate(go, Vector3.zero, Quaternion.identity);
            lastLevelBase = model;
            // With its colliders disabled, the pending room is not hit by the raycasts in
            // TryToPickExit.
            DisableColliders(go.GetComponentsInChildren<Collider>());
            Unit unit = go.GetComponent<Unit>();
            if (unit != null)
            {
                PositionRoom(unit);
            }

        }
    }

    private void DisableColliders(Collider[] colliders)
    {
        foreach (var collider in colliders)
        {
            collider.enabled = false;
        }
    }

    private void PositionRoom(Unit room)
    {
        if (startComponent != null)
        {
            addableRoom = room;
            // New rooms attach by their first exit. The target keeps the previous index if that
            // exit is still free, otherwise it becomes the first free exit in allExits.
            addableExit = room.GetConnections()[0];
            exitToMatch = exitToMatch > -1 && allExits[exitToMatch].isAvailable ? exitToMatch : GetFirstFreeExit();
            if (exitToMatch > -1)
            {
                ConnectAddedRoom(-1);
            }
            else
            {
                Debug.Log("Can't add any more rooms");
            }
        }
        else
        {
            startComponent = room;
            Exit[] exits = room.GetConnections();
            // The first room seeds allExits, so the target index is 0.
            AddRoomsExitsToList(exits, 0);
            exitToMatch = 0;
        }
    }

    private void ConnectAddedRoom(int dir)
    {
        // If the target is taken, the search moves in direction dir from the current index to the
        // next free exit and tries again.
        if (allExits[exitToMatch].isAvailable)
        {
            connector.joinExits(allExits[exitToMatch], addableExit);
            allExits[exitToMatch].isAvailable = false;
            addableExit.isAvailable = false;
    
        }
        else
        {
            Debug.Log("Exit is filled");
            if (dir > 0)
            {
                exitToMatch = GetFirstFreeExitFromIndexRight(allExits, exitToMatch);
            }
            else if(dir < 0)
            {
                exitToMatch = GetFirstFreeExitFromIndexLeft(allExits, exitToMatch);
            }
            ConnectAddedRoom(dir);
        }
    }

    public void SetStartRoom()
    {
        AddNewRoom(levelBase1x1);
    }
    
    /// <summary>
    /// Replaces the entry at idx with the given exits. Example: allExits [A,B,C], idx 1 and exits
    /// [D,E] give [A,D,E,C]. On an empty list the exits are simply appended.
    /// </summary>
    private void AddRoomsExitsToList(Exit[] exits, int idx)
    { 
        if (allExits.Count > 0)
        {
            var before = allExits.GetRange(0, idx);
            var current = exits.ToList();
            var after = allExits.GetRange(idx + 1, allExits.Count - (idx + 1));
            allExits = new List<Exit>();
            allExits.AddRange(before);
            allExits.AddRange(current);
            allExits.AddRange(after);
        }
        else
        {
            allExits.AddRange(exits.ToList());
        }
        // showExit is called on each exit just added.
        ShowExits(exits);
    }

    private void ShowExits(Exit[] exits)
    {
        for (int i = 0; i < exits.Length; i++)
        {
            exits[i].showExit();
        }
    }

    private int GetFirstFreeExit()
    {
        for (int i = 0; i < allExits.Count; i++)
        {
            if (allExits[i].isAvailable)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Checks at most Count positions, starting at index itself and moving up with wraparound.
    /// Example: with 4 exits, start index 2, exits 2 and 3 taken and 0 free, it visits 2, 3 and 0
    /// and returns 0. It returns -1 if none is free.
    /// </summary>
    private int GetFirstFreeExitFromIndexRight(List<Exit> exits, int index)
    {
        for (int i = 0; i < exits.Count; i++)
        {
            if (exits[index].isAvailable)
            {
                return index;
            }
            else
            {
                if (index >= exits.Count - 1)
                {
                    index = 0;
                }
                else
                {
                    index++;
                }
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Mirror of the rightward search: it steps down and wraps from 0 to the last index.
    /// </summary>
    private int GetFirstFreeExitFromIndexLeft(List<Exit> exits, int index)
    {
        for (int i = 0; i < exits.Count; i++)
        {
            if (exits[index].isAvailable)
            {
                return index;
            }
            else
            {
                if (index <= 0)
                {
                    index = exits.Count - 1;
                }
                else
                {
                    index--;
                }
            }
        }
        return -1;
    }
}
