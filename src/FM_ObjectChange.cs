/*
 * Runs the game's change phase and recall phase from Update. Once the time limit in FM_Utility has
 * passed, Change closes every door and groups the tagged objects into rooms by casting rays
 * upward. It then sorts them into small and ground candidates, applies random changes and records
 * each one in changesDone. After that it switches to recall and teleports the player to the first
 * gate. During recall, Selection opens the pause canvas for the object under the crosshair, Paused
 * stores the key the player presses in changesChosen, and the report methods compare the two
 * dictionaries. Codes 1 to 4 (recolour, move, swap, delete) are shared by both dictionaries and by
 * every report.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The change dictionaries are created empty in IniVars, so every report method returns an empty
/// string until ChangeT and the player have added entries.
/// </summary>
public class FM_ObjectChange : MonoBehaviour
{
    Dictionary<GameObject, List<Shader>> dictSelectedObjMaterial = new Dictionary<GameObject, List<Shader>>();
	
	
	private bool guistuff;
	private bool confirm;

    public KeyCode confirmKey2 =KeyCode.Space;
    int frameCount = 0;
    GameObject lastObject;
    public GameObject selectedObject;
    Dictionary<Renderer, Color> selectedObjColors = new Dictionary<Renderer, Color>();
    [SerializeField]
    Camera centerEye;
    [SerializeField]
    Camera cameraCrosshair;
	private bool isObjSelected;
    private bool isObjSelectingEnabled = false;
	private bool isChangingPaused = false;
    private GameObject selectedObj;
    List<GameObject> selectedObjects;
	public Transform UIAnchorF;
    private GameObject toChange;
    private GameObject toSwap_1;
    private GameObject toSwap_2;
    private GameObject last;
    

    private GameObject[] obj_to_change;  
 	private bool[] seenObjects;
	private Dictionary<string, GameObject> dictPosChangingObjects;
	private Dictionary<string, Vector3> dictPosCB;
	
	private bool recallstage;
	/// <summary>
	/// These values are stored as change codes, and Paused maps D to 2, A to 3 and S to 4.
	/// enabledchanges and the delete branch of ChangeT compare against the literals 1 to 4, so
	/// these fields must keep those values.
	/// </summary>
	public int colorint=1;
    public int move=2;
    public int swap=3;
    public int del=4;
	/// <summary>
	/// Every TeleGate-tagged transform under the base objects, collected once by the first
	/// MoveNextRoom call; telenr indexes the next one to visit.
	/// </summary>
	List<GameObject> telegates;
	
	List<GameObject> telegates2;
	int scoreRightAnswers;
	int scoreTotalAnswer;

	bool menuopen=false;
	GameObject player;
	List<Light> temp;
	List<Light> k;
	List<GameObject> pe;
	/// <summary>
	/// The base-tagged objects, added by FindLamps; ChangeT walks this list and looks each room up
	/// by name in the per-room dictionaries.
	/// </summary>
	List<GameObject> rooms;
	List<GameObject> lamps;
	List<GameObject> deletable;
	List<GameObject> smallobj;
	List<GameObject> groundobj;

    Light[] lights;

    private Dictionary<string, GameObject> lightsroom;
    Dictionary<GameObject, Light> roomlight;
	Dictionary<GameObject,List<Light>> roomlights2;
	/// <summary>
	/// Room name (the name of the parent of the collider found by FindRoomObj) to the tagged
	/// objects assigned to that room.
	/// </summary>
	Dictionary<String,List<GameObject>> roomobjects;
	/// <summary>
	/// Filled by SortRoomObjects with objects whose Unit is marked small; getSwaps takes its swap
	/// pairs from here.
	/// </summary>
	Dictionary<String,List<GameObject>> smallswappable;
	/// <summary>
	/// Filled by SortRoomObjects with ground objects that have exactly one child; both the move and
	/// the delete changes pick from here.
	/// </summary>
	Dictionary<String,List<GameObject>> groundswappable;
	Dictionary<String,List<GameObject>> roomlamps;
	bool spacedisabled;
    /// <summary>
    /// Index into telegates of the next gate; when it reaches telegates.Count, MoveNextRoom starts
    /// the fade to the results instead of teleporting.
    /// </summary>
    private int telenr;
	public bool teleenabled;
	public bool objectschanged;
	private bool telegatesnotcounted;
	Exit[] exits;
	public Transform canvas;
    /// <summary>
    /// Set by Checkfor once the time limit has passed by more than two seconds; read only by
    /// OnVRGUI.
    /// </summary>
    private bool mapchange;



    /// <summary>
    /// All four are set true in IniVars; enabledchanges turns them into the list of codes ChangeT
    /// may draw from.
    /// </summary>
    private bool swapenabled;
    private bool moveenabled;
    private bool delenabled;
    private bool colenabled;
    /// <summary>
    /// Object to the code ChangeT applied to it. Because Dictionary.Add throws on a duplicate key,
    /// ChangeT calls RemoveFromDicts after each change so no object can be picked a second time.
    /// </summary>
    public Dictionary<GameObject,int> changesDone;
    /// <summary>
    /// Object to the code the player chose in Paused; a later answer for the same object replaces
    /// the earlier one.
    /// </summary>
    public Dictionary<GameObject, int> changesChosen;
    private bool spacepressed;
	Dictionary<String,List<GameObject>> roomobjects2;

	Trigger trigger;
	FM_UI FUI;
	
	
	Selectable colorbutton;
	Selectable objswapbutton;
	Selectable objdeletedbutton;
	Selectable nextroombutton;
	Selectable objmovebutton;
	/// <summary>
	/// Root object picked by Selection; Paused uses it as the key of the player's answer.
	/// </summary>
	private GameObject menuobj;
    private FM_Utility util;
	// Use this for initialization
	void Start () 
    {
	    
		IniVars();	
	}

    /// <summary>
    /// Creates the collections and looks up the scene singletons. This must run before Update,
    /// because Paused, Change and the reports use these fields without null checks, except that
    /// Hitobject checks FUI.
    /// </summary>
    void IniVars()
    {
        mapchange = false;
        changesChosen = new Dictionary<GameObject, int>();
        // FindObjectOfType returns null when no such component exists in the scene; Change and
        // Checkfor read util.TimeLimit every frame.
        util = FindObjectOfType<FM_Utility>();
        FUI = FindObjectOfType<FM_UI>();
        spacepressed = false;
    changesDone = new Dictionary<GameObject, int>();
    swapenabled = true;
    moveenabled = true;
    delenabled = true;
    colenabled = true;
		objectschanged=false;
	    teleenabled=false;
		// Left true so that the first MoveNextRoom call gathers the gates.
		telegatesnotcounted=true;
	    lastObject = null;

        telenr = 0;
	    player=GameObject.FindGameObjectWithTag("Player");
        telegates = new List<GameObject>();
        // room to lightsroom
        lightsroom = new Dictionary<String, GameObject>();
	    lamps=new List<GameObject>();
        pe = new List<GameObject>();
        groundobj = new List<GameObject>();
        smallobj = new List<GameObject>();
        temp = new List<Light>();
        rooms = new List<GameObject>();
        roomlight = new Dictionary<GameObject, Light>();
        roomobjects = new Dictionary<string, List<GameObject>>();
	    groundswappable = new Dictionary<string, List<GameObject>>();
	    smallswappable = new Dictionary<string, List<GameObject>>();
	    roomlamps= new Dictionary<string, List<GameObject>>();
	    roomobjects2 =new Dictionary<string, List<GameObject>>();
    }


	// Update is called once per frame
	void Update ()
	{
	    // Paused runs first so a key pressed while the canvas is open is handled before Change can
	    // open a new selection on the same frame.
	    Paused();
		Hitobject();
		Change();
		Checkfor();
	    
	}

    /// <summary>
    /// Sets the flag once the scene has run more than two seconds past the limit; for example,
    /// with a TimeLimit of 60 it turns true after 62.
    /// </summary>
    private void Checkfor()
    {
        float time = util.TimeLimit;
        if (time < (Time.timeSinceLevelLoad - 2f))
        {
            mapchange = true;
        }
        else if (time == Time.timeSinceLevelLoad)
        {
            mapchange = false;
        }
        
    }

    /// <summary>
    /// Toggles the choice canvas and freezes scaled time while it is shown. Update still runs at
    /// timeScale 0, so Paused keeps reading keys.
    /// </summary>
    public void Pause()
    {
        if (!canvas.gameObject.activeInHierarchy)
        {
            canvas.gameObject.SetActive(true);
            Time.timeScale = 0;
        }
        else
        {
            canvas.gameObject.SetActive(false);
            Time.timeScale = 1;
        }
        
    }

    /// <summary>
    /// Reads a key only while the canvas is open: W stores 1 (recolour), D 2 (move), A 3 (swap) and
    /// S 4 (delete), each for menuobj, and each also closes the canvas.
    /// </summary>
    public void Paused()
    {
        if (canvas.gameObject.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.W))
            {
                changesChosen[menuobj] = 1;
                Pause();
            }else if (Input.GetKeyDown(KeyCode.A))
            {
                Pause();
                changesChosen[menuobj] = 3;
                
            }else if (Input.GetKeyDown(KeyCode.S))
            {
                 Pause();
                changesChosen[menuobj] = 4;

            }else if (Input.GetKeyDown(KeyCode.D))
            {
                 Pause();
                changesChosen[menuobj] = 2;
            }else if (Input.GetKeyDown(KeyCode.F))
            {
                // F teleports without calling Pause, so the canvas stays open and timeScale stays
                // 0.
                teleenabled=true;
                MoveNextRoom();
            }
        }
       
    }
    
    /// <summary>
    /// Shifts each channel by a uniform offset in [-r, r], leaving alpha unchanged.
    /// Renderer.material gives this renderer its own material instance, so other objects sharing
    /// the material are untouched.
    /// </summary>
    private void ChangeColor(GameObject ob,float r,float g, float b)
    {
        Color toColor = ob.GetComponent<Renderer>().material.color;
        // The offset is r - 2r·u with u in [0, 1]; for example, red 0.5 with r 0.1 and u 0.25
        // gives 0.5 + 0.1 - 0.05 = 0.55. The result is not clamped here.
        Color color=new Color(toColor.r+r-2*r*UnityEngine.Random.value,toColor.g+g-2*g*UnityEngine.Random.value,toColor.b+b-2*b*UnityEngine.Random.value, toColor.a);
        ob.GetComponent<Renderer>().material.color = color;
        
        Console.Write(toColor.r+color.r+toColor.g+color.g+toColor.b+color.b);
    }
    
    /// <summary>
    /// Exchanges world position and Euler rotation only; scale and parent stay as they were.
    /// </summary>
    private void SwapPos(GameObject ob1,GameObject ob2)
    {
        Vector3 temp = ob1.transform.position;
        Vector3 temp2 = ob2.transform.position;
        Vector3 angles = ob1.transform.eulerAngles;
        Vector3 angles2 = ob2.transform.eulerAngles;
        ob1.transform.position = temp2;
        ob1.transform.eulerAngles = angles2;
        ob2.transform.position = temp;
        ob2.transform.eulerAngles = angles;

    }

    /// <summary>
    /// Casts four horizontal rays of up to 100 units from the object and picks the direction whose
    /// hit is farthest. If that distance exceeds 1, it moves the object a quarter of the distance
    /// along world z (forward and back) or world x (right and left).
    /// </summary>
    private void MoveObject(GameObject obj)
    {
        Vector3 toplace = obj.transform.position;
       RaycastHit hit;
        float longest=0;
        List<Vector3> directions= new List<Vector3>();
        // The directions come from this component's transform, not from the moved object, while
        // the offset below is applied on world axes.
        Vector3 fwd = transform.TransformDirection(Vector3.forward);
        Vector3 bwd = transform.TransformDirection(Vector3.back);
		Vector3 lft = transform.TransformDirection(Vector3.left);
		Vector3 rt = transform.TransformDirection(Vector3.right);
        directions.Add(fwd);
        directions.Add(bwd);
        directions.Add(lft);
        directions.Add(rt);
        Vector3 senddir = fwd;
        foreach (Vector3 dir in directions)
        {
            if (Physics.Raycast(obj.transform.position, dir, out hit, 100))
            {
                if (hit.distance > longest)
                {
                    longest = hit.distance;
                    senddir = dir;
                }

            }
           

        }

        // Example: hits at 2, 8 and 3 with one miss make back the winner at 8, so z decreases by
        // 2. Rays that hit nothing are ignored, and if none hits, longest stays 0 and the object
        // stays put.
        if (longest > 1)
        {
            Vector3 temp = obj.transform.position;
            if (senddir == fwd)
            {
                temp.z = temp.z + longest / 4;
                obj.transform.position = temp;
            }
            else if (senddir == bwd)
            {
                temp.z = temp.z - longest / 4;
                obj.transform.position = temp;
            }
            else if (senddir == rt)
            {
                temp.x = temp.x + longest / 4;
                obj.transform.position = temp;
            }
            else if (senddir == lft)
            {
                temp.x = temp.x - longest / 4;
                obj.transform.position = temp;
            }
        }
    }

    /// <summary>
    /// obj_to_change and seenObjects are parallel arrays indexed by i. An entry turns true once its
    /// renderer is visible to any camera, and it is never reset here.
    /// </summary>
    void CheckObjectifSeen()
    {
		int i = 0;
	    foreach (bool seen in seenObjects)
	    {
			
		        if (!seen)
		        {
		            GameObject ob = obj_to_change[i];
		            
		            if (ob.GetComponent<Renderer>().isVisible)
		            {
		                seenObjects[i] = true;
		            }
		        }
		        i++;
	   			 
        }
		
		
	}
	
    /// <summary>
    /// Runs the change phase once, on the first frame the scene's time passes the limit. Setting
    /// recallstage then routes every later frame to Selection.
    /// </summary>
    void Change()
    {
        float time = util.TimeLimit;
        GameObject[] added = GameObject.FindGameObjectsWithTag("addedObject");
        if (recallstage)
	    {
	         Selection();   
		}else if (time < Time.timeSinceLevelLoad)
		{
			 Debug.LogError("aeg otsas");
			 spacepressed = true;
		    // The order matters: FindRoomObj fills roomobjects, FindLamps fills rooms,
		    // SortRoomObjects needs roomobjects, and ChangeT needs rooms plus the sorted lists.
		    CloseDoors();
		
				 FindRoomObj();
		                              FindLamps();

	                                   SortRoomObjects();
		    // A highlight from the study phase goes first, so its restore cannot undo a recolour.
		    ClearSelection();
                                        ChangeT(1);
		    spacepressed = false;
		    spacedisabled = true;
		    guistuff = true;
		    // From now on the timer branch is skipped, because recallstage is tested first.
		    recallstage = true;
		    FUI.toggleCrosshair();
			// teleenabled must be true before MoveNextRoom, which teleports only when the flag is
			// set and then clears it.
			teleenabled = true;
		    MoveNextRoom();
	    }
	    
    }

    /// <summary>
    /// Lists every applied change as name followed by label, with no separator between name and
    /// label or between entries. A code outside 1 to 4 gives an empty label.
    /// </summary>
    public String Done()
    {
        String output = String.Empty;
        if (changesDone == null) return output;
        
        foreach (KeyValuePair<GameObject, int> pair in changesDone)
        {
            string change = string.Empty;
            if (pair.Value == 1)
            {
                change = "colorchange";
            }else if (pair.Value == 2)
            {
                change = "moved";
            }else if (pair.Value==3)
            {
                change = "swapped";
            }else if (pair.Value==4)
            {
                change = "deleted";
            }
            // Entries follow the dictionary's enumeration order.
            output = output + pair.Key.name + change;
        }
        return output;
    }
    
    /// <summary>
    /// Same listing as Done but for the player's answers, with a comma between name and label;
    /// entries are still joined with nothing between them.
    /// </summary>
    public String Chosen()
    {
        String output = String.Empty;
        if (changesChosen == null) return string.Empty;
        foreach (KeyValuePair<GameObject, int> pair in changesChosen)
        {
            string change = string.Empty;
            if (pair.Value == 1)
            {
                change = "colorchange";
            }
            else if (pair.Value == 2)
            {
                change = "moved";
            }
            else if (pair.Value == 3)
            {
                change = "swapped";
            }
            else if (pair.Value == 4)
            {
                change = "deleted";
            }
            output = output + pair.Key.name + "," + change;
        }
        return output;
    }
    
    /// <summary>
    /// Keeps the answers whose object was changed and whose code equals the applied code.
    /// </summary>
    public String Correct()
    {
        String output = String.Empty;
        foreach (KeyValuePair<GameObject, int> pair in changesChosen)
        {
            if (changesDone.ContainsKey(pair.Key))
            {
                if (pair.Value == changesDone[pair.Key])
                {
                    string change = string.Empty;
                    if (pair.Value == 1)
                    {
                        change = "colorchange";
                    }
                    else if (pair.Value == 2)
                    {
                        change = "moved";
                    }
                    else if (pair.Value == 3)
                    {
                        change = "swapped";
                    }
                    else if (pair.Value == 4)
                    {
                        change = "deleted";
                    }
                    output = output + pair.Key.name + "," + change;
                }
            }
            
        }
        return output;
    }
    
    /// <summary>
    /// Keeps the answers whose object was changed with a different code, plus answers for objects
    /// that were never changed; the label is always the player's code.
    /// </summary>
    public String Wrong()
    {
        String output = String.Empty;
        foreach (KeyValuePair<GameObject, int> pair in changesChosen)
        {
            if (changesDone.ContainsKey(pair.Key))
            {
                if (pair.Value != changesDone[pair.Key])
                {
                    string change = string.Empty;
                    if (pair.Value == 1)
                    {
                        change = "colorchange";
                    }
                    else if (pair.Value == 2)
                    {
                        change = "moved";
                    }
                    else if (pair.Value == 3)
                    {
                        change = "swapped";
                    }
                    else if (pair.Value == 4)
                    {
                        change = "deleted";
                    }
                    output = output + pair.Key.name + "," + change;
                }
            }
            else
            {
                // The chosen object is absent from changesDone, so the whole answer counts as
                // wrong.
                string change = string.Empty;
                if (pair.Value == 1)
                {
                    change = "colorchange";
                }
                else if (pair.Value == 2)
                {
                    change = "moved";
                }
                else if (pair.Value == 3)
                {
                    change = "swapped";
                }
                else if (pair.Value == 4)
                {
                    change = "deleted";
                }
                output = output + pair.Key.name + "," + change;
                
            }
           
        }
        return output;
    }
    
    /// <summary>
    /// Lists the applied changes the player did not match, with the real code as label. Example:
    /// done {Chair:2, Lamp:4} and chosen {Chair:1, Table:3} give Correct "", Wrong
    /// "Chair,colorchangeTable,swapped" and NotGuessed "Chair,movedLamp,deleted".
    /// </summary>
    public String NotGuessed()
    {
        String output = String.Empty;
        foreach (KeyValuePair<GameObject, int> pair in changesDone)
        {
            if (changesChosen.ContainsKey(pair.Key))
            {
                if (pair.Value != changesChosen[pair.Key])
                {
                    string change = string.Empty;
                    if (pair.Value == 1)
                    {
                        change = "colorchange";
                    }
                    else if (pair.Value == 2)
                    {
                        change = "moved";
                    }
                    else if (pair.Value == 3)
                    {
                        change = "swapped";
                    }
                    else if (pair.Value == 4)
                    {
                        change = "deleted";
                    }
                    output = output + pair.Key.name + "," + change;
                }
            }
            else
            {
                string change = string.Empty;
                if (pair.Value == 1)
                {
                    change = "colorchange";
                }
                else if (pair.Value == 2)
                {
                    change = "moved";
                }
                else if (pair.Value == 3)
                {
                    change = "swapped";
                }
                else if (pair.Value == 4)
                {
                    change = "deleted";
                }
                output = output + pair.Key.name + "," + change;
                
            }
           
        }
        return output;
    }
	

    /// <summary>
    /// For each room, with a 50% chance, applies a rounded random number of changes between 1 and
    /// half the room's object count. A room that holds no objects is skipped.
    /// </summary>
    void ChangeT(int cas)
    {
        foreach (GameObject room in rooms)
        {
            // RandomBool is true about half the time, so each room is changed independently with
            // that chance.
            if (RandomBool() && roomobjects.ContainsKey(room.name))
            {
                List<int> enabled = enabledchanges();
                float objectCount = roomobjects[room.name].Count;
                float maxChanges =objectCount*0.5f;
                // Random.Range here is the float overload and includes both ends. For 8 objects,
                // maxChanges is 4, and a draw of 2.6 rounds to 3 changes.
                for (double i = Math.Round(UnityEngine.Random.Range(1, maxChanges)); i > 0; i--)
                { 
                    List<GameObject> swaps = getSwaps(room.name);
                    // The float Range includes objectCount, and the list shrinks as objects are changed,
                    // so this index can fall outside the list. The colour branch below catches
                    // that case and skips the change.
                    int random = ((int) UnityEngine.Random.Range(0, objectCount));
                    GameObject ob = getDeletable(room.name);
                    // Each enabled code is equally likely; with all four enabled, each has a 1 in
                    // 4 chance.
                    int nr = enabled[UnityEngine.Random.Range(0, enabled.Count)];
                    if (nr==move && ob!=null)
                    {
                        GameObject toMove=groundswappable[room.name][UnityEngine.Random.Range(0,groundswappable[room.name].Count)];
                        MoveObject(toMove);
                        RemoveFromDicts(toMove);
                        changesDone.Add(toMove,move);
                        
                    }else if (nr==swap && swaps.Count==2)
                    {
                        // Both objects come from getSwaps, which returns two only when the room
                        // has at least three small candidates.
                        SwapPos(swaps[0],swaps[1]);
                        RemoveFromDicts(swaps[0]);
                        RemoveFromDicts(swaps[1]);
                        changesDone.Add(swaps[0],swap);
                        changesDone.Add(swaps[1],swap);

                    }else if (nr==4 && ob!=null)
                    {
                        // Destroy takes effect at the end of the frame, so the object can still be
                        // compared and used as a dictionary key in the lines that follow.
                        Destroy(ob);
                        RemoveFromDicts(ob);
                        changesDone.Add(ob,4);
                    }
                    else
                    {
                        // Reached for code 1, and also when a move, swap or delete had no
                        // candidate, so those draws become recolours.
                        try
                        {
                            // Example: objectCount 5 with three objects already removed leaves two
                            // entries; an index of 3 throws, is logged and is skipped.
                            GameObject toChange = roomobjects[room.name][random];
                            ChangeColor(toChange, 0.1f, 0.1f, 0.1f);
                            RemoveFromDicts(toChange);
                            changesDone.Add(toChange, colorint);
                        }
                        catch (ArgumentOutOfRangeException ex)
                        {
                            Debug.Log(random + "random, capacity " + roomobjects[room.name].Capacity);
                        }

                    }
                
                }
                int i2 = 0;
                foreach (KeyValuePair<GameObject,int> value in changesDone)
                {
                    i2++;
                }
               
            }
            
        }
    }

    /// <summary>
    /// Returns a random ground candidate of the room without removing it, or null when the room has
    /// none.
    /// </summary>
    private GameObject getDeletable(string roomname)
    {
        List<GameObject> possible;
        if (groundswappable.TryGetValue(roomname, out possible) && possible.Count > 0)
        {
        int rand= UnityEngine.Random.Range(0,possible.Count);
        return possible[rand];
        }
        return null;
    }

    /// <summary>
    /// Returns the first two small candidates only if a third exists. With exactly two, the loop
    /// ends without the early return and an empty list comes back, so swaps always need at least
    /// three entries.
    /// </summary>
    private List<GameObject> getSwaps(String name)
    {
        List<GameObject> list = new List<GameObject>();
        if (smallswappable.ContainsKey(name))
        {
            foreach (GameObject obj in smallswappable[name])
            {
                if (list.Count < 2)
                {
                    list.Add(obj);
                }
                else
                {
                    return list;
                }
            }
        }
        
        return new List<GameObject>();
    }

    /// <summary>
    /// Builds the codes in the order 3, 4, 2, 1 from the enable flags; an empty list would make
    /// ChangeT's index draw fail.
    /// </summary>
    private List<int> enabledchanges()
    {
        List<int> changes=new List<int>();
        if (swapenabled)
        {
            changes.Add(3);
        }
        if (delenabled)
        {
            changes.Add(4);
        }
        if (moveenabled)
        {
            changes.Add(2);
        }
        if (colenabled)
        {
            changes.Add(1);
        }

        return changes;
    }
    
    /// <summary>
    /// True when Random.value is at least 0.5, which is about half of the draws.
    /// </summary>
    public static bool RandomBool()
    {
        double diceRoll = UnityEngine.Random.value;
        return diceRoll >= 0.5;
    }

    /// <summary>
    /// Appends every base object to rooms, so a second call would list each room twice. It also
    /// collects the lamps that FindLightsRoom uses.
    /// </summary>
    void FindLamps()
    {
        GameObject[] added = GameObject.FindGameObjectsWithTag("addedObject");
        GameObject[] bases=GameObject.FindGameObjectsWithTag("base");
        foreach (GameObject ob in bases)
        {
            rooms.Add(ob);
        }
        foreach (GameObject toFind in added)
        {
  
            // Match is not anchored, so any tagged object whose name contains Ceiling_lamp is
            // collected.
            Regex reg = new Regex("(Ceiling_lamp)(.)*");
            Match m=reg.Match(toFind.name);
            if (m.Success)
            {
                lamps.Add(toFind);
            }
        }
        
        
    }
   /// <summary>
   /// Casts up to 100 units upward from each lamp and maps the name of the hit collider's parent to
   /// the first lamp found for that name.
   /// </summary>
   void  FindLightsRoom()
    {
        foreach (GameObject lamp in lamps)
        {
         
         
          
            Vector3 fwd = transform.TransformDirection(Vector3.up);

            RaycastHit hit;
            if (Physics.Raycast(lamp.transform.position, fwd, out hit, 100))
            {
                  // A hit collider with no parent makes this line throw.
                  string name = hit.collider.transform.parent.gameObject.name;
                if (lightsroom.ContainsKey(name))
                {
                    continue;
                }
                else
                {
                    lightsroom.Add(name, lamp);
                }
                
            }
               
        }

       
        foreach (GameObject room in rooms)
        {
                    Light[] lights = FindObjectsOfType<Light>();
            Light ligther = room.GetComponentInChildren<Light>();
        }
        
    }

    /// <summary>
    /// Assigns each addedObject to a room by casting a ray up to 100 units upward and using the
    /// parent of the collider above it.
    /// </summary>
    void FindRoomObj()
    {
        GameObject[] add = GameObject.FindGameObjectsWithTag("addedObject");
        RaycastHit[] hit;
        Vector3 fwd = transform.TransformDirection(Vector3.up);
        int ecounter = 0;
        int counter = 0;
        int counter2 = 0;
        foreach (GameObject ob in add)
        {
            
            RaycastHit hit1;
            // Objects with nothing within 100 units above them get no room and are never changed.
            if (Physics.Raycast(ob.transform.position, fwd, out hit1, 100))
            {
                counter++;
               
              
                
                 // If the upward ray hits a collider with the object's own name, a second cast
                 // along this transform's forward axis, with no length limit, adds the object to
                 // every parent-named room it crosses.
                 if (hit1.collider.name == ob.name)
                 {
                     counter2++;
                     // RaycastAll returns hits in no guaranteed order; each hit whose transform
                     // has a parent adds the object once to that room's list.
                     hit = Physics.RaycastAll(ob.transform.position, transform.forward);
                     
                     for (int i = 0; i < hit.Length; i++)
                     {
                         if (hit[i].transform.parent != null)
                         {
                            string name = hit[i].collider.transform.parent.gameObject.name;
                             if (roomobjects.ContainsKey(name))
                             {
                                 if (roomobjects[hit[i].transform.parent.name].Contains(ob))
                                 {
                                     continue;
                                 }
                                 else
                                 {
                                     List<GameObject> help = roomobjects[name];
                                     if (help.Contains(ob))
                                     {
                                         continue;
                                     }
                                     else
                                     {
                                         help.Add(ob);
                                         roomobjects.Remove(name);
                                         roomobjects.Add(name, help);
                                         ecounter++;
                                     }
                                 }
                            
                             }
                             else
                             {
                                List<GameObject> chosen = new List<GameObject>();
                                 chosen.Add(ob);
                                 roomobjects.Add(name, chosen);
                                 ecounter++;
                             }
                         }
                     }
                 }
                 else
                 {
                     // Otherwise the object joins the room only if the parent of the hit collider
                     // is tagged base. Any exception, such as a parentless collider, is swallowed
                     // and the object stays unassigned.
                     try
                     {
                         if (hit1.collider.transform.parent.gameObject.tag == "base")
                         {
                                    
                            string name = hit1.collider.transform.parent.gameObject.name;
                             if (roomobjects.ContainsKey(name))
                             {
                    List<GameObject> help = roomobjects[name];
                    help.Add(ob);
                    roomobjects.Remove(name);
                    roomobjects.Add(name, help);
                             }
                         else
                         {
                             List<GameObject> chosen = new List<GameObject>();
                             chosen.Add(ob);
                             roomobjects.Add(name, chosen);
                     }
                            ecounter++;
                         }
                     }
                     catch (Exception h)
                     {

                     }
                 }
            
            }

            
        }
    }

    /// <summary>
    /// Splits each room's objects into small candidates and ground candidates. Every listed object
    /// must carry a Unit component, or GetComponent returns null and the flag read throws.
    /// </summary>
    public void SortRoomObjects()
    {
        int i = 0;
        foreach (KeyValuePair<string, List<GameObject>> pair in roomobjects)
        {
            // ToArray takes a snapshot of the list before the loop reads it.
            foreach (GameObject toSort in pair.Value.ToArray())
            {
                Unit unit = toSort.GetComponent<Unit>();
                // Small takes precedence: an object flagged both small and ground goes only to the
                // small list.
                if (unit.smallObject)
                {
                    if (smallswappable.ContainsKey(pair.Key))
                    {
                        List<GameObject> save = smallswappable[pair.Key];
                        save.Add(toSort);
                        smallswappable.Remove(pair.Key);
                        smallswappable.Add(pair.Key, save);
                    }
                    else
                    {
                        List<GameObject> save = new List<GameObject>();
                        save.Add(toSort);
                        smallswappable.Add(pair.Key, save);
                    }
                }
                else if (unit.groundObject && Countconnections(toSort) == 1)
                {
                    // A ground object qualifies only with exactly one direct child
                    // (Countconnections), so objects with 0 or 2 children are never moved or
                    // deleted.
                    if (groundswappable.ContainsKey(pair.Key))
                    {
                        List<GameObject> save = groundswappable[pair.Key];
                        if (!save.Contains(toSort))
                        {
                            save.Add(toSort);
                            groundswappable.Remove(pair.Key);
                            groundswappable.Add(pair.Key, save);
                        }
                    }
                    else
                    {
                        List<GameObject> save = new List<GameObject>();
                        save.Add(toSort);
                        groundswappable.Add(pair.Key, save);
                    }
                }
            }

            i++;
        }
    }
    
    /// <summary>
    /// Logs how many objects each room holds.
    /// </summary>
    public void Counter()
    {
        foreach (KeyValuePair<string, List<GameObject>> pair in roomobjects)
        {
            int c = 0;
            foreach (GameObject ob in pair.Value)
            {
                c++;
            }
            Debug.Log(pair.Key + ": " + c);
        }
        
    }

    /// <summary>
    /// Counts only direct children; grandchildren are not included.
    /// </summary>
    public int Countconnections(GameObject obj)
    {
        return obj.transform.childCount;
    }
    
    /// <summary>
    /// Calls ToggleDoors(true) on every Exit under each base; GetComponentsInChildren skips
    /// inactive objects by default.
    /// </summary>
    void CloseDoors()
    {
        
        
        GameObject[] baseplates = GameObject.FindGameObjectsWithTag("base");
        foreach (GameObject toClose in baseplates)
        {

            
            Exit[] exs = toClose.GetComponentsInChildren<Exit>();
            foreach (Exit ex in exs)
            {
                ex.ToggleDoors(true);
            }
        }
    }

    /// <summary>
    /// The first call collects the gates. Each call while teleenabled is set moves the player to
    /// the next gate, or after the last one hands over to FM_UI's fade, which saves the answers.
    /// </summary>
    void MoveNextRoom()
    {
        if (telegatesnotcounted)
        {
            GameObject[] baseplate = GameObject.FindGameObjectsWithTag("base");
            foreach (GameObject ob in baseplate)
            {
                // GetComponentsInChildren includes the base itself, so a base tagged TeleGate is
                // collected too; gates follow the order returned by FindGameObjectsWithTag.
                Transform[] trans = ob.GetComponentsInChildren<Transform>();
                foreach (Transform tran in trans)
                {
                    if (tran.gameObject.tag == "TeleGate")
                    {
                        telegates.Add(tran.gameObject);
                    }
                }
            }

	        telegatesnotcounted = false;
        }
        
        if (teleenabled)
        {
            // Example: with 3 gates, the first three enabled calls teleport to gates 0, 1 and 2,
            // and the fourth starts the fade to the results.
            if (telenr == telegates.Count)
            {
                Debug.Log("ruumid otsas");
				FUI.FadeIn = true;
            }
            else
            {
                // Only x and z are copied from the gate, so the player keeps their current height.
                player.transform.position = new Vector3(telegates[telenr].transform.position.x,
                    player.transform.position.y,
                    telegates[telenr].transform.position.z);
                telenr += 1;
            }
	        teleenabled = false;
        }

        
    }

    void FindRoomObjWLigts()
    {
        foreach (KeyValuePair<string, GameObject> pair in lightsroom)
        {
            RaycastHit[] hit = Physics.RaycastAll(pair.Value.transform.position, transform.forward);
            for (int i = 0; i < hit.Length; i++)
            {
                RaycastHit h = hit[i];
                if (h.transform.tag == "addedObject")
                {
                    if (roomobjects.ContainsKey(pair.Key))
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the object from every list in the three room dictionaries, so later random picks in
    /// ChangeT cannot choose it again.
    /// </summary>
    void RemoveFromDicts(GameObject obj)
    {
        // Keys are copied first, because assigning through the indexer while enumerating a
        // dictionary's Keys would invalidate the enumerator.
        List<string> keys1 = new List<string>(groundswappable.Keys);
        foreach (string key in keys1)
        {
            List<GameObject> changes = groundswappable[key];
            // changes is the same list object, so each Remove shortens the list that this loop
            // bound reads.
            for (int i = 0; i < groundswappable[key].Count; i++)
            {
                if (obj == groundswappable[key][i])
                {
                    changes.Remove(obj);
                }
            }

            groundswappable[key] = changes;
        }
        List<string> keys2 = new List<string>(smallswappable.Keys);
        foreach (string key in keys2)
        {
            List<GameObject> changes = smallswappable[key];
            for (int i = 0; i < smallswappable[key].Count; i++)
            {
                if (obj == smallswappable[key][i])
                {
                    changes.Remove(obj);
                }
            }

            smallswappable[key] = changes;
        }
        List<string> keys3 = new List<string>(roomobjects.Keys);
        foreach (string key in keys3)
        {
            List<GameObject> changes = roomobjects[key];
            for (int i = 0; i < roomobjects[key].Count; i++)
            {
                if (obj == roomobjects[key][i])
                {
                    changes.Remove(obj);
                }
            }

            roomobjects[key] = changes;
        }
        
    }

	/// <summary>
	/// Highlights whatever the crosshair camera points at while the crosshair is shown and the left
	/// button is held; a miss clears the highlight.
	/// </summary>
	void Hitobject()
	{
        if (FUI == null)
        {
            return;
        }

		
        if (FUI.DisplayCrosshair == false)
		{
			return;
		}
		
		if (FUI.DisplayCrosshair && Input.GetMouseButton(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			// The ray has no length limit, and the root of the hit object is what gets selected.
			if (Physics.Raycast(cameraCrosshair.transform.position, cameraCrosshair.transform.forward, out hit))
			{
				GameObject obj = hit.transform.root.gameObject;
				SelectObject(obj);
			}
			else
			{
				ClearSelection();
			}
		}
	}
	
	/// <summary>
	/// Tints the whole hierarchy of the new object green after clearing any previous selection.
	/// </summary>
	void SelectObject(GameObject obj)
	{
        if (selectedObject != null)
	    {
	        // Returning early for the same object avoids repeating the tint every frame while the
	        // button is held.
	        if (obj == selectedObject)
	            return;

	        ClearSelection();
	    }
	   

	    selectedObject = obj;
	    // Change color
       
	    Renderer[] rList = (selectedObject.GetComponentsInChildren<Renderer>());
	    foreach (Renderer r in rList)
	    {
	        // Renderer.material returns this renderer's own material instance, so only the
	        // selected object turns green; its colour is kept for ClearSelection.
	        Material m = r.material;
	        selectedObjColors[r] = m.color;
	        m.color = Color.green;
	        r.material = m;
	    }
	}
	
	/// <summary>
	/// Gives every child renderer back the colour it had before SelectObject tinted it.
	/// </summary>
	void ClearSelection()
	{
	    if (selectedObject == null)
	        return;

        Renderer[] rList = (selectedObject.GetComponentsInChildren<Renderer>());
        foreach (Renderer r in rList)
        {
            // A door shown since the tint (the change phase closes them) was never tinted.
            Material m = r.material;
            Color color;
            if (selectedObjColors.TryGetValue(r, out color))
                m.color = color;
            r.material = m;
        }
        selectedObjColors.Clear();

	    selectedObject = null;
	}

    /// <summary>
    /// Logs how many objects each key of roomobjects2 holds.
    /// </summary>
    void Triggered()
    {
        GameObject[] baseplate = GameObject.FindGameObjectsWithTag("base");
        foreach (GameObject ob in baseplate)
        {


            Trigger tr = ob.GetComponentInChildren<Trigger>();

        }
        
      
        foreach (KeyValuePair<string, List<GameObject>> pair in roomobjects2)
        {
            Debug.Log("roomis"+pair.Key+"oli added objecte : "+pair.Value.Count);

        }

    }

    /// <summary>
    /// Draws a 10-by-10 box at the screen centre while guistuff is set; otherwise it shows the
    /// time-up label once mapchange is set.
    /// </summary>
    void OnVRGUI()
    {
       
		if(guistuff)
		{
			GUI.Box (new Rect (Screen.width/2, Screen.height / 2, 10, 10),string.Empty);
		}
        else if (mapchange)
        {
            GUI.Box(new Rect (10,10,100,90),"Time is up!");
        }
    }

	/// <summary>
	/// Runs every frame of recall. A left click on a tagged object opens the choice canvas, where
	/// Paused records the answer.
	/// </summary>
	void Selection()
	{
	    FUI.ShowObjSelectInfo = true;
		RaycastHit hit;
	    if (Input.GetMouseButtonDown(0))
	    { 
            // The name filter rejects any collider whose name contains wall, and the root's tag
            // only has to contain addedObject.
            if (Physics.Raycast(cameraCrosshair.transform.position, cameraCrosshair.transform.forward, out hit) && !hit.collider.name.Contains("wall") && hit.transform.root.gameObject.tag.Contains("addedObject"))
            {
                FUI.ShowObjSelectInfo = false;
                GameObject ob = hit.transform.root.gameObject;
                Renderer[] rcheck = ob.GetComponentsInChildren<Renderer>();
                menuobj = ob;
                // Pause toggles the canvas, so a second click while it is open closes it again
                // without recording an answer.
                Pause();
            confirm = true;
            }
        }
		
	}
	
}
