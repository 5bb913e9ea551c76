/*
 * Builds a random layout of room units and hides the doors where exits coincide.
 * PrepareToGenerateEnvironment clears the old layout and instantiates a random start room.
 * GenerateEnvironment then repeatedly picks an open exit, and FillExit attaches a random room to
 * it and adds the new room's exits to the open pool. Every spawned exit is also kept in
 * listAllExits, so RemoveDoorsFromOverlapingExits can later pair exits at the same position and
 * record door indices per unit. GenerateObjects and DeleteGeneratedObjects drive each room's
 * ObjectGeneration, and a flag set on deletion makes the next object pass save initial amounts
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnvironmentGeneration : MonoBehaviour
{
    /// <summary>
    /// Joins a chosen open exit of the layout to an exit of a newly spawned room.
    /// </summary>
    private Connector connector = new Connector();
    private List<Unit> listCurrentEnvironment = new List<Unit>();
    /// <summary>
    /// Exits still free to receive a room; FillExit adds a new room's exits here and removes the
    /// two it joins.
    /// </summary>
    private List<Exit> listAvailableExits = new List<Exit>();
    /// <summary>
    /// Every exit spawned in the current layout, joined or not; RemoveDoorsFromOverlapingExits
    /// consumes this list and leaves it empty.
    /// </summary>
    private List<Exit> listAllExits = new List<Exit>();
    /// <summary>
    /// Maps each spawned exit to the room instance that owns it; FillExit and AddDoorRefToUnit look
    /// exits up here.
    /// </summary>
    private Dictionary<Exit, Unit> dictExitOfUnit = new Dictionary<Exit, Unit>();
    /// <summary>
    /// Per room instance, the indices (in GetComponentsInChildren&lt;Exit&gt; order) of exits whose
    /// doors were hidden.
    /// </summary>
    private Dictionary<Unit, List<int>> dictUnitDoors = new Dictionary<Unit, List<int>>();

    /// <summary>
    /// Rooms still to place after the start room; GenerateEnvironment counts it down.
    /// </summary>
    private int roomsToAddEnvironment = 1;
    private LoadingEffect loadingEffect;

    private Unit startComponent;

    public List<Unit> baseRooms;
    public Unit door;

    private List<Unit> roomsToUse;

    /// <summary>
    /// Set by DeleteCurrentEnvironment so the next GenerateObjects saves initial object amounts
    /// before generating.
    /// </summary>
    private bool firstObjectGeneration = false;

    private UIRoomBuilder uiRoomBuilder;

    // Use this for initialization
    void Awake()
    {
        uiRoomBuilder = FindObjectOfType<UIRoomBuilder>();
        loadingEffect = FindObjectOfType<LoadingEffect>();
        // Until a generation call supplies its own list, random rooms come from the inspector-set
        // baseRooms.
        roomsToUse = baseRooms;

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PrepareToGenerateEnvironment(int roomCount, List<Unit> rooms)
    {
        Debug.Log("Generate environment!");
        loadingEffect.loading = true;


        //Store used rooms in roomsToUse
        if (rooms.Count > 0)
        {
            roomsToUse = rooms;

            // Must run before the start room is instantiated, since it wipes the exit lists and
            // dictionaries that the new layout fills.
            DeleteCurrentEnvironment();

            //If list of used rooms are not empty set first startcomponent 
            int i = UnityEngine.Random.Range(0, rooms.Count);
            startComponent = rooms[i];

            // Enables UnitCollisionList, where a trigger overlap between two units restarts this
            // whole method with a fresh layout.
            UnitCollisionList.checkCollision = true;
            StartEnvironmentGeneration(roomCount);

            //Remove doors from overlapping exits
            RemoveDoorsFromOverlapingExits();

            uiRoomBuilder.ToggleEnvSaveState(false);
        }

        loadingEffect.loading = false;
    }

    private void StartEnvironmentGeneration(int roomCount)
    {
        //Place first unit on field
        Unit startComp = Instantiate(startComponent, transform.position, transform.rotation);
        // The start room counts as one, so roomCount 5 leaves 4 rooms for GenerateEnvironment to
        // attach.
        roomsToAddEnvironment = roomCount - 1;
        startComp.gameObject.SetActive(true);
        //Get possible exits from spawned unit
        listAvailableExits = startComp.GetConnections().ToList();
        listAllExits.AddRange(listAvailableExits);

        foreach (Exit exit in listAvailableExits)
        {
            dictExitOfUnit.Add(exit, startComp);
        }

        listCurrentEnvironment.Add(startComp);
        GenerateEnvironment();
    }

    /// <summary>
    /// Each loop picks a random open exit and calls FillExit, decrementing the counter once per
    /// attempt whether or not a room was attached. Returns false as soon as no open exits remain,
    /// leaving roomsToAddEnvironment at the number not placed. Returns true once the counter
    /// reaches zero, or at once if it starts at zero or below.
    /// </summary>
    public bool GenerateEnvironment()
    {
        int i = 0;
        int length = listAvailableExits.Count;
        while (roomsToAddEnvironment > 0)
        {
            length = listAvailableExits.Count;
            if (length == 0)
            {
                Debug.Log("No available exits:" + listAvailableExits.Count);
                return false;
            }
            i = UnityEngine.Random.Range(0, length);
            FillExit(listCurrentEnvironment, listAvailableExits[i]);
            roomsToAddEnvironment--;
        }

            return true;
    }

    /// <summary>
    /// Attaches one random room from roomsToUse to exit by joining it with one random exit of the
    /// new instance; an exit already marked unavailable is skipped and nothing is spawned. Example:
    /// with 3 open exits and a new room of 2 exits, the pool becomes 3 + 2 - 2 = 3, since both
    /// joined exits are removed.
    /// </summary>
    public void FillExit(List<Unit> currentEnvList, Exit exit)
    {
        if (exit.isAvailable)
        {
            Unit randomRoom = null;

            randomRoom = GetRandomUnitFromBaseRooms();
            randomRoom = Instantiate(randomRoom);
            randomRoom.gameObject.SetActive(true);

            //get exits of unit
            List<Exit> unitExits = new List<Exit>(randomRoom.GetConnections());
            Exit randomExit = (Exit)GetRandomFromArray(unitExits);

            connector.joinExits(exit, randomExit);

            //Add possible exits of the got unit to dictionary
            foreach (Exit e in unitExits)
            {
                // Every exit of the new room is registered here, including the one being joined,
                // and the removals below then drop the joined one.
                dictExitOfUnit.Add(e, randomRoom);
                listAvailableExits.Add(e);
                //Also store the exits in allExits so that doors from
                //overlaping units can be correctly removed
                listAllExits.Add(e);
            }

            exit.isAvailable = false;
            randomExit.isAvailable = false;
            listAvailableExits.Remove(exit);
            listAvailableExits.Remove(randomExit);

            //Add connections to unit
            dictExitOfUnit[exit].connections.Add(exit, randomExit);

            currentEnvList.Add(randomRoom);
        }


    }

    /// <summary>
    /// Outputs a random object of an IList
    /// </summary>
    /// <returns>A random Object</returns>
    private object GetRandomFromArray<T>(IList<T> list)
    {
        // Random.Range with ints excludes the upper bound, so every index from 0 to Count-1 can be
        // drawn.
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Outputs a random unit of the list
    /// </summary>
    /// <returns>A random Unit</returns>
    private Unit GetRandomUnitFromBaseRooms()
    {

        // Draws from the list last passed to PrepareToGenerateEnvironment, or from baseRooms
        // before that.
        int i = UnityEngine.Random.Range(0, roomsToUse.Count);
        return roomsToUse[i];
    }

    /// <summary>
    /// Resets all layout state. Generated objects are removed and amounts restored first, while the
    /// rooms still exist; then the rooms are destroyed and every exit list and dictionary is
    /// cleared.
    /// </summary>
    public void DeleteCurrentEnvironment()
    {
        DeleteGeneratedObjects(listCurrentEnvironment);

        if (listCurrentEnvironment != null)
        {
            foreach (Unit room in listCurrentEnvironment)
            {
                Destroy(room.gameObject);
            }
            listCurrentEnvironment.Clear();
            startComponent = null;
        }
        listAvailableExits.Clear();
        listAllExits.Clear();
        dictExitOfUnit.Clear();
        dictUnitDoors.Clear();
        firstObjectGeneration = true;
    }

    /// <summary>
    /// Removes one room from the layout list only; its exits stay in the exit lists and
    /// dictionaries.
    /// </summary>
    public void DeleteEnvironmentRoom(Unit room)
    {
        listCurrentEnvironment.Remove(room);
        Destroy(room.gameObject);
    }

    /// <summary>
    /// Pairs exits at the same world position, hides the doors of both and records their indices.
    /// Each pass takes the last exit and scans earlier ones from the end; a match removes both,
    /// otherwise only the last is removed. Each exit is paired at most once, and the list ends
    /// empty. Unity's Vector3 == treats approximately equal vectors as equal.
    /// </summary>
    public void RemoveDoorsFromOverlapingExits()
    {
        if (listAllExits != null)
        {

            Exit current = null;
            Exit toCheck = null;
            int count = 0;

            while (listAllExits.Count != 0)
            {
                count = listAllExits.Count;
                current = listAllExits[count - 1];

                for (int i = count - 2; i >= 0; i--)
                {
                    toCheck = listAllExits[i];
                   
                    if (current.transform.position == toCheck.transform.position)
                    {
                        current.ToggleDoors(false);
                        toCheck.ToggleDoors(false);

                        AddDoorRefToUnit(current);
                        AddDoorRefToUnit(toCheck);

                        listAllExits.Remove(current);
                        listAllExits.Remove(toCheck);

                        break;
                    }

                }

                // After a match current is already gone, so this removal only matters when no
                // partner was found.
                listAllExits.Remove(current);

            }
        }
    }

    /// <summary>
    /// Finds the exit's index among its owning room's Exit components and adds it to that room's
    /// door list. Creates the list on first use and ignores duplicate indices. The exit must be in
    /// dictExitOfUnit, or the indexer throws.
    /// </summary>
    public void AddDoorRefToUnit(Exit exit)
    {
        Unit unit = dictExitOfUnit[exit];
        Exit[] exits = unit.GetComponentsInChildren<Exit>();

        for (int i = 0; i < exits.Length; i++)
        {
            if (exits[i].GetInstanceID() == exit.GetInstanceID())
            {
                if (dictUnitDoors.ContainsKey(unit))
                {
                    List<int> doors = dictUnitDoors[unit];
                    if (!doors.Contains(i))
                    {
                        doors.Add(i);
                    }
                    dictUnitDoors[unit] = doors;
                }
                else
                {
                    dictUnitDoors.Add(unit, new List<int>() { i });
                }

                break;
            }
        }
    }

    /// <summary>
    /// Reverse of AddDoorRefToUnit: removes the exit's index from its room's door list, and logs an
    /// error when the room has no list.
    /// </summary>
    public void RemoveDoorRefToUnit(Exit exit)
    {
        Unit unit = dictExitOfUnit[exit];
        Exit[] exits = unit.GetComponentsInChildren<Exit>();

        for (int i = 0; i < exits.Length; i++)
        {
            if (exits[i].GetInstanceID() == exit.GetInstanceID())
            {
                if (dictUnitDoors.ContainsKey(unit))
                {
                    List<int> doors = dictUnitDoors[unit];
                    doors.Remove(i);
                    dictUnitDoors[unit] = doors;
                }
                else
                {
                    Debug.LogError("dict unit doors does not contain: " + dictUnitDoors);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Clears and restores objects in every given room, then regenerates objects in each room that
    /// has ObjectGeneration. After DeleteCurrentEnvironment, only the first such room saves its
    /// initial amounts, because the flag is cleared after that first save.
    /// </summary>
    public void GenerateObjects(List<Unit> envList)
    {
        Debug.Log("Generate objects");
        ObjectGeneration objGen = null;
        loadingEffect.loading = true;
        DeleteGeneratedObjects(envList);

        foreach (Unit unit in envList)
        {
            Debug.Log(unit);
            objGen = unit.gameObject.GetComponent<ObjectGeneration>();
            if (objGen != null)
            {
                if (firstObjectGeneration)
                {
                    //If this is the first time the objects where generated(after building an environment)
                    //save their initial values so that these values can be retored on second generation
                    objGen.SaveInitialValues();
                    firstObjectGeneration = false;
                }
                
                objGen.startGeneration();
                uiRoomBuilder.ToggleEnvSaveState(false);
            }
        }

        loadingEffect.loading = false;
    }

    /// <summary>
    /// For each room with ObjectGeneration, destroys its spawned objects, resets object amounts to
    /// the saved values and reopens all its inner connections for the next generation.
    /// </summary>
    public void DeleteGeneratedObjects(List<Unit> listEnv)
    {
        ObjectGeneration objGen = null;

        //Clean/Restore room
        foreach (Unit unit in listEnv)
        {
            objGen = unit.gameObject.GetComponent<ObjectGeneration>();
            if (objGen != null)
            {
                objGen.delete();
                objGen.RestoreInitialValues();
                RestoreInnerconnections(unit);
                uiRoomBuilder.ToggleEnvSaveState(false);
            }
        }

    }

    /// <summary>
    /// Restore room inner connections state and set available
    /// </summary>
    private void RestoreInnerconnections(Unit unit)
    {
        Innerconnection[] innerconnections = unit.getInnerConnections();
        foreach (Innerconnection innerconnection in innerconnections)
        {
            innerconnection.isAvailable = true;
        }
    }

    /// <summary>
    /// These properties hand out the live fields, so changes made by callers act on the generator's
    /// own state.
    /// </summary>
    public List<Unit> RoomsToUse
    {
        get
        {
            return roomsToUse;
        }
    }

    public List<Exit> ListAllExits
    {
        get
        {
            return listAllExits;
        }

        set
        {
            listAllExits = value;
        }
    }

    public Dictionary<Exit, Unit> DictExitOfUnit
    {
        get
        {
            return dictExitOfUnit;
        }

        set
        {
            dictExitOfUnit = value;
        }
    }

    public int RoomsToAddEnvironment
    {
        get
        {
            return roomsToAddEnvironment;
        }

        set
        {
            roomsToAddEnvironment = value;
        }
    }

    public List<Unit> ListCurrentEnvironment
    {
        get
        {
            return listCurrentEnvironment;
        }
    }

    public Dictionary<Unit, List<int>> DictUnitDoors
    {
        get
        {
            return dictUnitDoors;
        }
    }
}
