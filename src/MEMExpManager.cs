/*
 * Runs an experiment as a sequence of stages read from the first line of an experiment file. That
 * line is split into Key:value settings. The Envs value is a brace-and-bar string:
 * AddOrderOfEnvElem turns its pieces into named stages and groups, and AddElementsToEnvLists
 * flattens them twice, once in file order and once with Random groups shuffled. LoadNext starts
 * the stage at currentEnv in the shuffled list. SaveObjectsAndLoadNextLevel is called when a stage
 * ends; it stores what was seen in a tested environment, saves screenshots and moves on. A test
 * reads the seen-object and all-object lists of the environment it refers to, so that environment
 * must have run before it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;

public class MEMExpManager : MonoBehaviour
{

    /// <summary>
    /// Text, Environment and Test are playable stages; Ordered and Random only mark groups whose
    /// children are expanded in place when the play lists are built.
    /// </summary>
    public enum EnvType { Text, Environment, Test, Ordered, Random }

    /// <summary>
    /// Parsed from the first field of a Test spec; an unrecognised name falls back to RecField.
    /// </summary>
    private enum TestType { RecField, RecYN, FreeType, FreeRecord, Cued }

    /* Experiment info */
    private string textExpName;
    private string textExpType;
    private string textTag;

    public GameObject textElem;
    private GameObject textElemInst;
    /// <summary>
    /// CSV column row, appended only when the results folder for a tag is first created, so each
    /// General results.log starts with this header.
    /// </summary>
    private const string header = "Subject ID, Experiment Started, Environment, Order, Test Type, Score, N of Distractors, Testing Elapsed, N of True Hits,N of False Alarms, N of Misses, N of Correct Rejection\r\n";

    private GameObject startPoint;

    private List<string> envs;
    /// <summary>
    /// textRandom is later read with bool.Parse, so the file's random value must be true or false;
    /// the time limit strings go through Int32.Parse and must be whole numbers.
    /// </summary>
    private string textRandom = "true", textExpTimeLimit = "0", textBetweenTimeLimit = "0", textInstructions = string.Empty;
		
    /* To parse save file */
    private string TextLevelName = "text.level";
    private string players = "PlayerPackages/";
    private string experimentsFolder = "Experiments/";

    /*Dictionary level reference information and structures */
    private List<string> envsOrdered;
    /// <summary>
    /// Stage name to the raw text after '=' in its element: a level file name for Environment, the
    /// display text for Text, and the comma-separated test spec for Test.
    /// </summary>
    private Dictionary<string, string> dictEnvInfo;
    /// <summary>
    /// Type of every named stage and group; it is the only map that also holds Ordered and Random
    /// names.
    /// </summary>
    private Dictionary<string, EnvType> dictEnvType;
    /// <summary>
    /// Group name to its direct children in file order; Random lists are shuffled in place when the
    /// reordered list is built.
    /// </summary>
    private Dictionary<string, List<string>> dictGroupChildren;
    /// <summary>
    /// Number of Test elements that refer to each Environment; above zero, LoadNext keeps that
    /// room's object list and SaveObjectsAndLoadNextLevel stores what was seen there.
    /// </summary>
    private Dictionary<string, int> dictIsEnvUsedForTest;
    /// <summary>
    /// Test name to the names after the fourth field of its spec, offered as objects that were not
    /// in the room.
    /// </summary>
    private Dictionary<string, string[]> dictDistractors = new Dictionary<string, string[]>();
    private Dictionary<string, TestType> dictEnvTestType;
    private Dictionary<string, string> dictTestRefToEnv;
    /// <summary>
    /// Filled only when a tested environment ends; tests reach it through dictTestRefToEnv.
    /// </summary>
    private Dictionary<string, List<string>> dictEnvSeenObjects;
    /// <summary>
    /// Copy of the objects RoomLoad reported when a tested environment loaded, used as the
    /// name-to-object map for its tests.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> dictEnvAllObjects;
    /// <summary>
    /// Per-test limit from the fourth spec field; 0 when that field isn't a number.
    /// </summary>
    private Dictionary<string, int> dictTestTimeLimit;
    private string playerName = "Forcedchoice_screenshot";
    private TestType currentTestType;


    /* Memory control information */
    private List<string> envsReOrdered;
    /// <summary>
    /// Index into envsReOrdered of the running stage; equals the list's count once the last stage
    /// has ended.
    /// </summary>
    private int currentEnv = 0;
    /// <summary>
    /// During parsing it makes stage names unique; afterwards it is overwritten with the number of
    /// playable stages.
    /// </summary>
    private int envsCount = 0;
    /// <summary>
    /// Incremented before each test is set up, so the first test reads 1.
    /// </summary>
    private int testOrder = 0;
    private RoomLoad roomLoad;
    private GameObject player;

    /* Screenshots and saved info for testing */
    private Dictionary<string, string> levelObjects = new Dictionary<string, string>();
    private List<string> correctObjects;
    private Dictionary<string, Texture2D> allScreenshots;
    private string screenshotDirectoryPath = "Screenshots/";
    private GameObject listView;
    private GameObject placement;
    private GameObject room;
    private GameObject screenshot_yesno;
    private GameObject forcedchoice_obj_instructions;

    private bool expFinished, expStarted;
    private float timeTestStart;
    private string timeExpStart;


    /* Unity basic functions */
    private void Awake()
    {
        Debug.Log("VR enabled: " + VRSettings.enabled + "VR device; " + VRSettings.loadedDevice);
        VRSettings.enabled = true;
        Debug.Log("VR enabled: " + VRSettings.enabled + "VR device; " + VRSettings.loadedDevice);
        // These scene objects are looked up while still active; GameObject.Find does not return
        // inactive objects, and Start hides them, so the lookup has to come first.
        placement = GameObject.Find("ObjectPlacement");
        listView = GameObject.Find("ListView");
        room = GameObject.Find("room1");
        screenshot_yesno = GameObject.Find("screenshot_yesno");
        forcedchoice_obj_instructions = GameObject.Find("forcedchoiceobj_instructions");
        player = GameObject.Find("MEMPlayerController");

        levelObjects = new Dictionary<string, string>();

        //CheckDirectories
        if (!Directory.Exists(screenshotDirectoryPath)){
            Directory.CreateDirectory(screenshotDirectoryPath);
        }

        // All stage maps are created here so they exist before Start parses the experiment file.
        envsReOrdered = new List<string>();
        envs = new List<string>();
        dictEnvInfo = new Dictionary<string, string>();
        dictEnvType = new Dictionary<string, EnvType>();
        dictGroupChildren = new Dictionary<string, List<string>>();
        dictIsEnvUsedForTest = new Dictionary<string, int>();
        dictEnvTestType = new Dictionary<string, TestType>();
        dictTestRefToEnv = new Dictionary<string, string>();
        dictEnvSeenObjects = new Dictionary<string, List<string>>();
        dictEnvAllObjects = new Dictionary<string, Dictionary<string, string>>();
        dictTestTimeLimit = new Dictionary<string, int>();

    }

    // Use this for initialization
    void Start()
    {
        placement.SetActive(false);
        room.SetActive(false);
        listView.SetActive(false);
        screenshot_yesno.SetActive(false);
        forcedchoice_obj_instructions.SetActive(false);


        // RoomLoad must be fetched before LoadNext, which loads levels through it.
        roomLoad = GetComponentInChildren<RoomLoad>();

        // Parsing must finish before LoadNext, which reads the first entry of envsReOrdered.
        GetSharedVariables();

        LoadNext();

        // Two-digit year, month and day, then hours, minutes and seconds separated by dots.
        timeExpStart = String.Format("{0:yy-MM-dd HH.mm.ss}", System.DateTime.Now);
    }

    private void GetSharedVariables()
    {
        LoadExperiment(SharedVariables.fileNameExperiment);
    }

    /* Load save file and start game */
    private void LoadExperiment(string loadableFile)
    {
        string line;

        // Only the first line is read, so every setting, including the whole Envs string, must be
        // on it.
        StreamReader levelFile = new StreamReader(experimentsFolder + loadableFile, Encoding.Default);

        line = levelFile.ReadLine();
        levelFile.Close();

        GetExpInfoFromLine(line);

        currentEnv = 0;


        // Results go under Results/Test/<tag>/ in test mode and under Results/Main/<tag>/
        // otherwise; a rerun with an existing tag keeps the old log and adds no second header.
        if (SharedVariables.testModeActivated)
        {
            if (!Directory.Exists("Results/Test/" + textTag + "/"))
            {
                Directory.CreateDirectory("Results/Test/" + textTag + "/");
                System.IO.File.AppendAllText("Results/Test/" + textTag + "/" + textTag + " - General results.log", header);
            }
            
        }
        else
        {
            if (!Directory.Exists("Results/Main/" + textTag + "/"))
            {
                Directory.CreateDirectory("Results/Main/" + textTag + "/");
                System.IO.File.AppendAllText("Results/Main/" + textTag + "/" + textTag + " - General results.log", header);
            }
        }

    }

    public void InitEnvironments(string str)
    {
        // Fills the stage maps and the top-level envs list that both flattenings below read.
        ConvertStringToOrderOfElements(str);
        // The unshuffled list must be built first: the randomized pass shuffles the Random groups'
        // child lists inside dictGroupChildren, so swapping these calls would make envsOrdered
        // shuffled as well.
        envsOrdered = AddElementsToEnvLists(envs, false);
        envsReOrdered = AddElementsToEnvLists(envs, true);
        Debug.Log(string.Join(",", envsOrdered.ToArray()));
        Debug.Log(string.Join(",", envsReOrdered.ToArray()));
    }

    private void GetExpInfoFromLine(String line)
    {
        // The line holds ';'-separated Key:value pairs, e.g.
        // Tag:T1;random:true;Time_limit:60;Envs:{...}; a pair ends only at a ';' that starts the next
        // Key:, and its value is all after its first ':'.
        string[] lineSplited = Regex.Split(line, ";(?=\\w+:)");

        foreach (string elem in lineSplited)
        {
            string[] item = elem.Split(new char[] { ':' }, 2);
            switch (item[0])
            {
                case "Type":
                    textExpType = item[1];
                    break;
                case "Exp_name":
                    textExpName = item[1];
                    break;
                case "random":
                    textRandom = item[1];
                    break;
                case "Envs":
                    InitEnvironments(item[1]);
                    // From here on envsCount holds the number of playable stages rather than a
                    // name counter.
                    envsCount = envsReOrdered.Count;
                    break;
                case "Time_limit":
                    textExpTimeLimit = item[1];
                    break;
                case "Tag":
                    textTag = item[1];
                    break;
                default:
                    Debug.LogWarning("No such level info matched. " + item[0]);
                    break;

            }
        }
    }

    private void LoadNext()
    {
        // Three cases: an Environment that some test refers to, a Test, and everything else (Text
        // screens and untested Environments).
        string currentEnvName = CurrentEnvName();
        EnvType currentEnvType = dictEnvType[currentEnvName];
        room.SetActive(false);
        if (currentEnvType == EnvType.Environment && dictIsEnvUsedForTest[currentEnvName] > 0)
        {
            // Loading keeps a copy of the room's objects for the later test, and
            // ChangePlayerTestType turns detection on and moves the player to the start point.
            LoadLevel(GetLoadableEnvFileName());
            ChangePlayerTestType(TestType.RecYN); //test is also done with env, so watch the explore time too
            Debug.Log(textExpTimeLimit);
            AssignMemoryPlayerParameters(textExpTimeLimit);
            expStarted = true;
        }
        else if (currentEnvType == EnvType.Test)
        {
            testOrder++;
            // A test has no level of its own: the previous room is removed and the scene's test
            // objects are shown instead.
            roomLoad.DestroyPreviousRoom();
            AssignMemoryPlayerControlParameters(dictEnvTestType[currentEnvName], currentEnvName);
            // Read through TimeTestStart.
            timeTestStart = Time.time;
        }
        else
        { //only instructions + others
            LoadLevel(GetLoadableEnvFileName());
            // Detection is turned off because nothing seen in these stages is tested.
            SetPlayerControllerPosition();
            DisableDetectionComponents();
            if (currentEnvType == EnvType.Environment)
            {
                AssignMemoryPlayerParameters(textExpTimeLimit); //other environments (non test)
            }
            else
            { //only instructions + others
                // Text screens pass 0 as the time.
                AssignMemoryPlayerParameters("0"); //other environments (non test)
            }
        }
    }

    private void LoadLevel(String levelToLoad){
		roomLoad.Load(levelToLoad, false, true);

		// Only tested environments keep their object list; copying into a new dictionary means
		// later changes to RoomLoad.LevelObjects do not reach dictEnvAllObjects.
		if (CurrentEnvType () == EnvType.Environment && dictIsEnvUsedForTest[CurrentEnvName()]>0) {
			Debug.LogWarning ("Added level objects: " + roomLoad.LevelObjects.Count);
			Dictionary<string, string> tempObjects = new Dictionary<string, string> ();
            foreach (KeyValuePair<string, string> entry in roomLoad.LevelObjects)
            {
                tempObjects.Add (entry.Key, entry.Value);
			}
			dictEnvAllObjects.Add (CurrentEnvName(), tempObjects);
		}
        // Text stages all load the shared text.level scene, then show the stage's own text in a
        // fresh instance of textElem.
        if (CurrentEnvType() == EnvType.Text) {
            SetTextActive(true, CurrentEnvInfo());
        }
    }

    private void ChangePlayerTestType(TestType type = TestType.RecYN)
    {
        // Both recognition kinds turn DetectObjects on; a player without one is left as it is.
        if (type == TestType.RecYN || type == TestType.RecField)
        {
            DetectObjects detect = player.GetComponentInChildren<DetectObjects>();
            if (detect != null)
            {
                detect.enabled = true; //needed for yes/no, this should only come on when testing (?)
            }
        }
		currentTestType = type;
        SetPlayerControllerPosition();
    }

    private void AssignMemoryPlayerParameters(string timeLimit)
    {
        // Sets the timer to the given whole number, clears the PlayerManager ended flag and starts
        // the timer; Int32.Parse throws on text that isn't an integer.
        Timer timer = player.GetComponentInChildren<Timer>();

        Debug.Log(timeLimit);
        timer.time = Int32.Parse(timeLimit);
        
        PlayerManager playerManager = player.GetComponentInChildren<PlayerManager>();
        
        playerManager.setEnded(false);
        timer.startTimer();
    }

    /* Set full game object here again */
    private void AssignMemoryPlayerControlParameters(TestType type, string testName)
    {
        if (type == TestType.RecYN)
        {
            // The limit comes from the test's own spec, not from the experiment-wide Time_limit.
            AssignMemoryPlayerParameters(dictTestTimeLimit[testName].ToString());

            //rename anchor, not optimal but works now for the Unity 5.2.0f4
            GameObject anchor = GameObject.FindGameObjectWithTag("UIAnchor");
            Debug.Log("Anchor: " + anchor);
            // The previous test's YesNo is removed and a new one added for every RecYN test, and
            // that new one is configured.
            Destroy(player.GetComponent<YesNo>());
            YesNo controller = player.AddComponent<YesNo>();
            
            //rename anchor, not optimal but works now for the Unity 5.2.0f4
            controller.UIAnchor = anchor.transform;

            controller.instructions = this.textInstructions;
            controller.useRandomObjects = bool.Parse(this.textRandom);
            controller.expName = textExpName;
            // The test room and placement area are shown, and the player is put at a fixed point
            // in them.
            room.SetActive(true);

            placement.SetActive(true);

            player.transform.position = new Vector3(4, 1, 3);

            // Candidates are the seen objects followed by the distractors, e.g. seen [cup, lamp]
            // and distractors [vase] give [cup, lamp, vase].
            List<string> originalObjectsList = new List<string>();

            // The referenced environment must already have ended, because dictEnvSeenObjects gets
            // its entry only in SaveObjectsAndLoadNextLevel.
            string relatedEnvName = dictTestRefToEnv[testName];
            originalObjectsList.AddRange(dictEnvSeenObjects[relatedEnvName]);
            List<string> distractorObjects = new List<string>();
            if (dictDistractors.ContainsKey(testName)){ // There are distractors set
                distractorObjects.AddRange(dictDistractors[testName].ToList());
                originalObjectsList.AddRange(distractorObjects);
            }

            controller.OriginalObjects = dictEnvAllObjects[relatedEnvName];

            // Each distractor is added with its own name as value, skipping names already present
            // in the room map.
            foreach (string item in distractorObjects)
            {
                if (!controller.OriginalObjects.ContainsKey(item))
                {
                    controller.OriginalObjects.Add(item, item);
                }
            }
			// The seen list is passed both on its own and inside the full candidate list.
			controller.triggerYesNoButtons(dictEnvSeenObjects[relatedEnvName], originalObjectsList, placement);
        }
        else if (type == TestType.RecField)
        {
            // Set up like RecYN, but with ForcedChoiceForObjectControl, the forced-choice
            // instruction canvas and no placement area.
            AssignMemoryPlayerParameters(dictTestTimeLimit[testName].ToString());

            //rename anchor, not optimal but works now for the Unity 5.2.0f4
            GameObject anchor = GameObject.FindGameObjectWithTag("UIAnchor");
            Debug.Log("Anchor: " + anchor.transform);
            Destroy(player.GetComponent<ForcedChoiceForObjectControl>());
            ForcedChoiceForObjectControl fieldController = player.AddComponent<ForcedChoiceForObjectControl>();
            
			fieldController.UIAnchor = anchor.transform;
            fieldController.expName = textExpName;
            fieldController.instructions = this.textInstructions;
            fieldController.randomize = bool.Parse(this.textRandom);
            fieldController.canvas = forcedchoice_obj_instructions;

            room.SetActive(true);
            // Collected after the room is activated and handed to StartControl.
            Innerconnection[] innerconnectionObjects = room.GetComponentsInChildren<Innerconnection>();

            player.transform.position = new Vector3(4, 1, 3);

            Debug.Log("Env name: " + dictTestRefToEnv[testName]);
            string relatedEnvName = dictTestRefToEnv[testName];

            Debug.Log("Env seen: " + dictEnvSeenObjects[relatedEnvName]);
            Debug.Log("Env all: " + dictEnvAllObjects[relatedEnvName]);

            // Here seen objects and distractors reach StartControl as separate lists, and the seen
            // list is the stored list itself, not a copy.
            List<string> originalObjectsList = dictEnvSeenObjects[relatedEnvName];
            List<string> distractorObjects = new List<string>();
            if (dictDistractors.ContainsKey(testName))
            { // There are distractors set
                distractorObjects.AddRange(dictDistractors[testName].ToList());
            }

            fieldController.OriginalObjects = dictEnvAllObjects[relatedEnvName];
            
            foreach (string item in distractorObjects)
            {
                if (!fieldController.OriginalObjects.ContainsKey(item))
                {
                    fieldController.OriginalObjects.Add(item, item);
                }
            }

            fieldController.StartControl(originalObjectsList, distractorObjects, innerconnectionObjects);
        }
        else if (type == TestType.FreeType)
        {
            Debug.LogWarning("Given method not yet done (" + type + ")");
        }
        else if (type == TestType.FreeRecord)
        {
            Debug.LogWarning("Given method not yet done (" + type + ")");
        }
        else
        {
            Debug.LogWarning("Given method not yet done (" + type + ")");
        }
    }

    private TestType ConvertStringToTestType(string testInfo)
    {
        TestType returnType;
        switch (testInfo)
        {
            case "RecField":
                returnType = TestType.RecField;
                break;
            case "RecYN":
                returnType = TestType.RecYN;
                break;
            case "FreeType":
                returnType = TestType.FreeType;
                break;
            case "FreeRecord":
                returnType = TestType.FreeRecord;
                break;
            case "Cued":
                returnType = TestType.Cued;
                break;

            default:
                Debug.Log("Not matched: " + testInfo);
                // A mismatch is only logged, and the test runs as RecField.
                returnType = TestType.RecField;
                break;

        }
        return returnType;
    }

	/// <summary>
	/// Loads every file in Screenshots/ as a texture keyed by its file name with extension; LoadPNG
	/// is applied to every file, whatever its type.
	/// </summary>
	void GetAllScreenshots(){
		allScreenshots = new Dictionary<string, Texture2D> ();

		IList<FileInfo> files = new DirectoryInfo (screenshotDirectoryPath).GetFiles ("*.*");

		foreach (FileInfo file in files) {
			allScreenshots.Add (file.Name, LoadPNG(file.FullName));
		}
	}

    /// <summary>
    /// Player is left unchanged when it has no DetectObjects component.
    /// </summary>
    private void DisableDetectionComponents()
    {
        DetectObjects detect = player.GetComponentInChildren<DetectObjects>();
        if (detect != null)
        {
            detect.enabled = false;
        }
    }

	/// <summary>
	/// For a tested environment the seen names are copied and stored and its test count is
	/// decremented; screenshots are written; then the index advances and either the experiment is
	/// marked finished or the next stage starts.
	/// </summary>
	public void SaveObjectsAndLoadNextLevel(List<string> objects, Dictionary<string, Texture2D> textures)
	{
        string currentEnvname = CurrentEnvName();
        Debug.Log("Saving env seen elements: " + currentEnvname);

		if (dictEnvType[currentEnvname]==EnvType.Environment && dictIsEnvUsedForTest[currentEnvname] > 0)
		{
			Debug.Log("Adding new objects: " + objects.Count);
			// Copied before storing, so the caller may reuse or clear its own list.
			List<string> newObjects = new List<string>();
			newObjects.AddRange(objects);

            foreach (string item in newObjects)
            {
                Debug.Log("item: " + item);
            }

            dictEnvSeenObjects.Add(currentEnvname, newObjects);
			dictIsEnvUsedForTest [currentEnvname]--;
		}
		if (textures.Count > 0)
			SaveScreenshots(textures);

		// E.g. with 5 stages, ending index 4 makes currentEnv 5, equal to the count, so
		// expFinished is set and nothing more loads.
		currentEnv++;

		if (envsReOrdered.Count == currentEnv){
            expFinished = true;
		}
		else{
			LoadNext();
		}
	}

	/// <summary>
	/// Returns null for a missing file; otherwise a 2x2 placeholder texture that LoadImage resizes
	/// to the image's size.
	/// </summary>
	Texture2D LoadPNG(string filePath) {

		Texture2D tex2D = null;
		if (File.Exists(filePath))  {

			byte[] imageBytes = File.ReadAllBytes(filePath);
			tex2D = new Texture2D(2, 2);       
			tex2D.LoadImage(imageBytes);
		}
		return tex2D;                
	}

	/// <summary>
	/// Each texture is PNG-encoded and written to Screenshots/&lt;key&gt;.png, replacing any file
	/// of that name.
	/// </summary>
	void SaveScreenshots(Dictionary<string, Texture2D> textures){

		foreach (KeyValuePair<string, Texture2D> entry in textures)
		{
			if (!Directory.Exists (screenshotDirectoryPath))
				Directory.CreateDirectory (screenshotDirectoryPath);
			// Encode texture into PNG
			File.WriteAllBytes(screenshotDirectoryPath+ entry.Key + ".png", entry.Value.EncodeToPNG());
		}
	}

	/// <summary>
	/// Changes and returns the same dictionary; Dictionary.Add throws when a distractor name is
	/// already a key, unlike the ContainsKey checks in the test setup.
	/// </summary>
	private Dictionary<string, string> AddDistractorsToOriginalObjects(List<string> distractors, Dictionary<string, string>dict){
		foreach (string item in distractors) {
			dict.Add (item, item);
		}
		return dict;
	}

	/// <summary>
	/// Fisher–Yates shuffle in place: position i swaps with a random index from i to Count-1 (the
	/// integer Random.Range excludes its upper bound), e.g. [a,b,c] with first pick 2 becomes
	/// [c,b,a]; the caller's list itself is reordered.
	/// </summary>
	private List<string> Shuffle(List<string> list){
		for (int i = 0; i < list.Count; i++) {
			string temp = list [i];
			int rand = UnityEngine.Random.Range(i, list.Count);
			list [i] = list [rand];
			list [rand] = temp;
		}
		return list;
	}

    GameObject GetStartPoint()
    {
        return GameObject.FindGameObjectWithTag("StartPoint");
    }

    void SetPlayerControllerPosition()
    {
        // FindGameObjectWithTag finds only active objects, so the start point is deactivated after
        // use and a later call finds the next room's start point.
        startPoint = GetStartPoint();
        if (startPoint != null)
        {
            Debug.Log(startPoint.name + " " + startPoint.transform.position.ToString());
            player.transform.position = startPoint.transform.position;
            player.transform.rotation = startPoint.transform.rotation;
            startPoint.SetActive(false);
        }
        else
        {
            Debug.LogWarning("Start position not found, reset to center!");
            float characterControllerHeight = player.GetComponent<CharacterController>().height;
            // Fallback is the origin, raised by the CharacterController height.
            player.transform.position = new Vector3(0, (characterControllerHeight), 0);
            player.transform.rotation = Quaternion.identity;
        }
    }
    /// <summary>
    /// Cuts the Envs string at '{', '|' and '}' and passes the piece before each one to
    /// AddOrderOfEnvElem; the first character is dropped, so the value is expected inside an outer
    /// pair of braces. Trace for {Ordered{Environment=a|Test=RecYN,x,0,30}}: Ordered before the
    /// inner '{' becomes group ordered0, Environment=a before '|' becomes env1 inside it, the test
    /// before the first '}' becomes test2, and the final '}' only closes a level.
    /// </summary>
    public void ConvertStringToOrderOfElements(string order)
    {
        string saveFormat = order.Substring(1, order.Length - 1);

        int tier = 1;
        int subStart = 0;

        // orderTemp collects every Environment name in parse order across all groups, so a test's
        // environment index counts from the start of the string; groups is a stack of open group
        // names.
        List<string> orderTemp = new List<string>();
        List<string> groups = new List<string>();

        Debug.Log(saveFormat);
        for (int i = 0; i < saveFormat.Length; i++)
        {
            if (saveFormat[i].Equals('{'))
            {
                AddOrderOfEnvElem(saveFormat.Substring(subStart, i - subStart), tier, ref orderTemp, ref groups);
                subStart = i + 1;
                tier++;
            }
            else if (saveFormat[i].Equals('|'))
            {
                // A '|' right after a group's '}' has no piece of its own, so nothing is added.
                if (!saveFormat[i - 1].Equals('}'))
                {
                    AddOrderOfEnvElem(saveFormat.Substring(subStart, i - subStart), tier, ref orderTemp, ref groups);
                }
                subStart = i + 1;
            }
            else if (saveFormat[i].Equals('}'))
            {
                // A '}' right after '{' or '}' has no piece of its own, so nothing is added; in
                // every case the innermost open group is closed.
                if (!saveFormat[i - 1].Equals('}') && !saveFormat[i - 1].Equals('{'))
                {
                    AddOrderOfEnvElem(saveFormat.Substring(subStart, i - subStart), tier, ref orderTemp, ref groups);
                    tier--;
                }
                else
                {
                    tier--;
                }
                subStart = i + 1;
                if (groups.Count != 0)
                    groups.RemoveAt(groups.Count - 1);
            }
        }
    }

    /// <summary>
    /// Builds one stage or group from a Name=value piece, named by kind plus the running envsCount
    /// (text0, env1, test2, ...), registers it in the maps, and files it under the innermost open
    /// group or, when none is open, in the top-level envs list.
    /// </summary>
    private void AddOrderOfEnvElem(string elem, int tier, ref List<string> listEnvs, ref List<string> listGroups)
    {
        string[] innerItem = elem.Split('=');
        string element = innerItem[0];
        string tempName = "noname";
        switch (element)
        {
            case "Text":
                tempName = "text" + envsCount;
                envsCount++;
                dictEnvInfo.Add(tempName, innerItem[1]);
                dictEnvType.Add(tempName, EnvType.Text);

                break;
            case "Environment":
                tempName = "env" + envsCount;
                envsCount++;
                dictEnvInfo.Add(tempName, innerItem[1]);
                dictEnvType.Add(tempName, EnvType.Environment);
                dictIsEnvUsedForTest.Add(tempName, 0);
                listEnvs.Add(tempName);
                break;
            case "Test":
                tempName = "test" + envsCount;
                envsCount++;
                dictEnvInfo.Add(tempName, innerItem[1]);
                // Test spec is Type, a second field, envIndex, timeLimit, then optional
                // distractors; e.g. RecYN,x,0,30,vase,clock is a yes/no test on the first
                // environment with limit 30 and distractors vase and clock.
                string[] testDetails = innerItem[1].Split(',');
                string testTypeName = testDetails[0];
                
                dictEnvType.Add(tempName, EnvType.Test);
                string envRef = LookForSuitableEnv(tempName, listEnvs);
                // A count above zero makes the environment keep and store its objects when it
                // runs.
                dictIsEnvUsedForTest[envRef]++;
                dictEnvTestType[tempName] = ConvertStringToTestType(testTypeName);
                dictTestRefToEnv.Add(tempName, envRef);

                int testingTime = 0;
                // TryParse leaves 0 when the field isn't a number.
                Int32.TryParse(testDetails[3], out testingTime); //testing limit here
                dictTestTimeLimit.Add(tempName, testingTime);
                
                // Get the distractors to use on the test
                if (testDetails.Length > 4)
                {
                    // Every field after the fourth is a distractor name.
                    var distractors = testDetails.ToList().GetRange(4, testDetails.Length - 4);
                    dictDistractors.Add(tempName, distractors.ToArray());
                }
                
                break;
            case "Ordered":
                tempName = "ordered" + envsCount;
                envsCount++;
                dictEnvType.Add(tempName, EnvType.Ordered);

                break;
            case "Random":
                tempName = "random" + envsCount;
                envsCount++;
                dictEnvType.Add(tempName, EnvType.Random);

                break;
            default:
                break;
        }

        // The top of the listGroups stack becomes the parent.
        int groupsCount = listGroups.Count;
        if (groupsCount > 0)
        {
            Debug.Log("groups count: " + groupsCount);
            string lastGroup = listGroups[groupsCount - 1];
            Debug.Log("Added item: " + tempName + " to group: " + lastGroup);
            if (dictGroupChildren.ContainsKey(lastGroup))
            {
                List<string> newGroup = dictGroupChildren[lastGroup];
                newGroup.Add(tempName);
                dictGroupChildren[lastGroup] = newGroup;
            }
            else
            {
                List<String> newGroup = new List<string>();
                newGroup.Add(tempName);
                dictGroupChildren.Add(lastGroup, newGroup);
            }
        }
        else
        {
            envs.Add(tempName); //not in a list
        }

        // A group is pushed only after it has been filed, so it becomes a child of the enclosing
        // group, and the pieces up to its '}' become its own children.
        if (dictEnvType[tempName] == EnvType.Ordered || dictEnvType[tempName] == EnvType.Random)
        {
            listGroups.Add(tempName);
        }
    }

    /// <summary>
    /// Turns a test's envIndex (third spec field) into a name from the Environment list parsed so
    /// far; an index not below the list's count falls back to the first environment with a warning,
    /// e.g. index 3 with two environments returns the first.
    /// </summary>
    private string LookForSuitableEnv(string tempName, List<string> listEnvs)
    {
        string[] infoDetails = dictEnvInfo[tempName].Split(',');

        string identifier = infoDetails[1];
        int envID = -1;
        Int32.TryParse(infoDetails[2], out envID);

        if (listEnvs.Count == 0)
        {
            Debug.LogError("Environment list is empty (LookForSuitableEnv)");
            return string.Empty;
        }
        else if (envID == -1)
        {
            Debug.LogWarning("Save file structure wrong for some reason, could not parse envID");
            return listEnvs[0];
        }
        else if (listEnvs.Count <= envID)
        {
            Debug.LogWarning("Save file structure wrong for some reason, id bigger that loaded environments count");
            return listEnvs[0];
        }

        return listEnvs[envID];


    }

    /// <summary>
    /// Flattens the group tree into a play list. Working from the end of a copy, a plain stage
    /// moves to the front of the result, and a group is replaced by its children appended at the
    /// end. That end is now the group's own place, since everything after it is already done.
    /// Trace: [text0, ordered1] with ordered1 = [env2, test3] gives [text0, env2, test3].
    /// </summary>
    List<string> AddElementsToEnvLists(List<string> envs, bool randomize)
    {
        List<String> env = new List<String>();
        env.AddRange(envs);
        Debug.LogWarning("Envs input count=" + env.Count);

        List<string> returnList = new List<String>();

        while (env.Count != 0)
        {
            string currentName = env[env.Count - 1];

            Debug.Log(currentName + " count=" + env.Count);
            if (dictEnvType[currentName] == EnvType.Ordered)
            {
                List<String> groupEnvs = null;
                dictGroupChildren.TryGetValue(currentName, out groupEnvs);
                env.Remove(currentName);
                if (groupEnvs != null)
                {
                    env.AddRange(groupEnvs);
                }

            }
            else if (dictEnvType[currentName] == EnvType.Random)
            {

                List<String> groupEnvs = null;
                dictGroupChildren.TryGetValue(currentName, out groupEnvs);
                if (groupEnvs != null)
                {
                    // Shuffle reorders the list stored in dictGroupChildren, not a copy.
                    if (randomize)
                        groupEnvs = Shuffle(groupEnvs);

                    env.AddRange(groupEnvs);
                }
                env.Remove(currentName);
            }
            else
            {
                env.Remove(currentName);
                // Inserting at the front while reading from the back keeps file order.
                returnList.Insert(0, currentName);
            }
        }

        return returnList;
    }

    /// <summary>
    /// Creates a new textElem instance on each call and shows the text with every &lt;br/&gt; as a
    /// line break; empty pieces are dropped, so Hello&lt;br/&gt;&lt;br/&gt;World becomes two lines.
    /// </summary>
    void SetTextActive(bool b, string str){
        textElemInst = Instantiate (this.textElem);
		if (textElemInst != null) {
			textElemInst.SetActive (b);
			TextMesh tm = textElemInst.GetComponent<TextMesh> ();
			Debug.Log ("Text elem:" + textElemInst.name + ", textMesh.text:" + tm.text);
			if (tm != null) {
				string[] delimiter = new string[] { "<br/>" };
				string[] splittedString = str.Split (delimiter, StringSplitOptions.RemoveEmptyEntries);
				foreach (string item in splittedString) {
					Debug.Log (item);
				}
				tm.text = string.Join ("\n", splittedString);
			}
		}
     }

    /// <summary>
    /// Text stages share the text.level scene; every other stage loads the file named in its info.
    /// </summary>
    private string GetLoadableEnvFileName()
    {
        string currentEnvName = CurrentEnvName();
        if (dictEnvType[currentEnvName] == EnvType.Text)
            return TextLevelName; // the text file itself
        else
            return dictEnvInfo[currentEnvName]; //whats needeed for environments and tests, they basically have a link to an existing environment 
    }

    /// <summary>
    /// True once currentEnv has moved past the last stage.
    /// </summary>
    public bool IsLast()
    {
        if (envsReOrdered.Count == currentEnv)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Position of the running stage in file order, e.g. ordered [a,b,c], reordered [a,c,b] and
    /// currentEnv 1 give 2.
    /// </summary>
    public int CurrentEnvFixedPosition(){
		string currentEnvName = envsReOrdered [currentEnv];
		return envsOrdered.IndexOf (currentEnvName);
	}

	public string CurrentEnvFileName(){ //should be from dictionary always
        return dictEnvInfo[envsReOrdered[currentEnv]];
    }

    /// <summary>
    /// Valid only while currentEnv is below envsReOrdered.Count; after the last stage ends the
    /// index is out of range and throws.
    /// </summary>
    public string CurrentEnvName()
    {
        return envsReOrdered[currentEnv];
    }

    public EnvType CurrentEnvType()
    {
        return dictEnvType[CurrentEnvName()];
    }

    public string CurrentEnvInfo()
    {
        return dictEnvInfo[CurrentEnvName()];
    }

    public List<String> EnvsOrdered
    {
        get { return envsOrdered; }
        set { envsOrdered = value; }
    }

    public List<String> EnvsReOrdered
    {
        get { return envsReOrdered; }
        set { envsReOrdered = value; }
    }

    public bool ExpFinished
    {
        get { return expFinished; }
        set { expFinished = value; }
    }

    public bool ExpStarted
    {
        get { return expStarted; }
        set { expStarted = value; }
    }

    public string TextTag
    {
        get { return textTag; }
    }

    /// <summary>
    /// Time.time at the start of the most recent test.
    /// </summary>
    public float TimeTestStart
    {
        get { return timeTestStart; }
    }

    public string TimeExpStart
    {
        get { return timeExpStart; }
    }

    public Dictionary<string, string> DictTestRefToEnv
    {
        get { return dictTestRefToEnv; }
    }

    public Dictionary<string, string> DictEnvInfo
    {
        get { return dictEnvInfo; }
    }

    /// <summary>
    /// Number of tests started so far.
    /// </summary>
    public int TestOrder
    {
        get { return testOrder; }
    }
}
