/*
 * Rebuilds a room from semicolon-separated text files: a level file whose first line is a header
 * naming a level base, and base files whose lines describe room pieces. Load reads the header and
 * can first clear the scene. For a level file it loads the named base through LoadLevelBase, which
 * calls Load again in base-only mode, and then passes each later line to LoadItems. LoadItems
 * turns each line's key:value pairs into a spawned Resources prefab and registers tagged, non-base
 * objects with the ObjectController. The counterpart dictionaries filled here persist across loads
 * until DestroyPreviousRoom clears them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

public class RoomLoad : MonoBehaviour {

	//variables
	private const string levelsPath = "Levels/"; //path where objects come from
    private const string levelBasePath = "LevelBases/";
	
	/// <summary>
	/// Keys of the key:value pairs in each item line; they are matched by exact string against what
	/// SaveLevel writes.
	/// </summary>
	private const string sOrgName = "Original name";
	private const string sName    = "name";
	private const string sPos     = "position";
	private const string sPosCB   = "positionCB";
	private const string sRot     = "rotation";
	private const string sScale   = "scale";
	private const string sTag     = "TAG";
	private const string sColor   = "color";
	private const string sColorCB = "colorCB";

    private const string audioPath = "audioPath";

    /// <summary>
    /// Static, so it is shared by all instances; built in LoadItems the first time it is null, and
    /// maps each item key to a case of the switch there.
    /// </summary>
    private static Dictionary<string, int> itemKeys;

	private List<GameObject> addedObjects = new List<GameObject>(); //list of all the objs
	/// <summary>
	/// Keyed by the object name as read from the file, not the possibly numbered name given to
	/// ObjectController; filled only for objects tagged color or position.
	/// </summary>
	private Dictionary<string,Color> dicColorCB = new Dictionary<string, Color>();
	private Dictionary<string,Vector3> dicPosCB = new Dictionary<string, Vector3> ();
	/// <summary>
	/// Maps each non-base object's name to its prefab name; exposed through LevelObjects.
	/// </summary>
	private Dictionary<string,string> dicLevelObjects = new Dictionary<string, string> ();

	//scripts and components
	private ObjectController objCtrl;
	private FileInfo[] loadFiles; //reference to all the preview files in path

	// Use this for initialization
	void Awake (){ //get scripts and components
		objCtrl = FindObjectOfType<ObjectController>();
	}

    /// <summary>
    /// Prefers the base: when a base name is set only the base is loaded, and the level file is
    /// ignored even if it is also set. Neither branch clears the current room.
    /// </summary>
    public void InitLevel()
    {
        string baseFile = SharedVariables.fileNameLevelBase;
        string levelFile = SharedVariables.fileNameLevel;

        if (baseFile != null)
        {
            Load(baseFile, true, false);
        }
        else if(levelFile != null)
        {
            Load(levelFile, false, false);
        }
        else
        {
            Debug.LogWarning("base and level name both empty!!! Could not load level " + baseFile + " " + levelFile);
        }
    }

	//load the file and objects. first destroy previous
	public void Load(string fileName, bool loadBaseOnly, bool destroyRoom) { //load

        // fileName is relative to Levels/ or, with loadBaseOnly, to LevelBases/. The first line is
        // always read as the header and is never loaded as an item.
        string path = levelsPath;

        if (loadBaseOnly)
        {
            path = levelBasePath;
        }

		try {
			string line;
            // A missing file throws here, before DestroyPreviousRoom can run, so the current room
            // stays; the handler below only logs.
            StreamReader theReader = new StreamReader(path + fileName, Encoding.Default);

            using (theReader)
			{
				line = theReader.ReadLine();

                // Clearing comes before anything is spawned, so the base and items loaded next are
                // not destroyed with the old room.
                if (destroyRoom)
                {
                    DestroyPreviousRoom();
                }

                if (!loadBaseOnly)
                {
                    // Only level files pull in a base, and its pieces spawn before the level's own
                    // objects; the nested Load passes destroyRoom false, so it keeps what this
                    // call loads.
                    LoadLevelBase(line);
                }

				do {
					line = theReader.ReadLine(); //ReadLine string by string
					if (line != null) {
						// An item line looks like Original name:Lamp;name:Lamp3;position:(1.000,
						// 2.000, 0.000);TAG:addedObject.
						string[] entries = line.Split(';');//split by ;
						if (entries.Length > 0) //while there are lines
							LoadItems(entries, loadBaseOnly); //load items
					}
				}
				while (line != null);

				theReader.Close(); //stop reading
			}
		} catch (IOException ex) {
			Debug.Log (ex.Message);
		}
	}
	
	//loads the objects in correct position and instantiate them
	private void LoadItems(string[] objInfo, bool loadingBaseObjects) { 

		// Any key missing from the line keeps the default set here: origin position, unit scale,
		// identity rotation, white color, empty name and tag.
		string originalName = string.Empty; //name of the asset in Resources folder
		string objectName = string.Empty; //name of the instance of object asset

		Vector3 position = Vector3.zero;
		Vector3 positionCB = Vector3.zero;

		Vector3 scale = Vector3.one;
		
		Quaternion rotation = Quaternion.identity;

		string objectTag = string.Empty;

		Color color = Color.white;
		Color colorCB = Color.white;
		bool changeColor = false;

        string audio_path = string.Empty;

		List<int> doorsToClose = new List<int>();

		// Base pieces and level objects come from different Resources folders.
		string path = "LevelObjects/";
		if (loadingBaseObjects) {
			path = "LevelBaseObjects/";
		}

		foreach (string item in objInfo) { //for each objInfo
			
			// Splits on every colon, so only the text between the first and second colon becomes
			// the value; keys not in itemKeys are ignored.
			string[] itemInfo = item.Split(':'); //split item into name - value pairs and
			string compareString = itemInfo[0]; //check what the name is and set corresponding var to the value

            if (compareString != null) {

                // Caching a dictionary is a lot cheaper.
                if (itemKeys == null)
                {
                    // The capacity matches the eleven keys added below.
                    Dictionary<string, int> dictionary = new Dictionary<string, int>(11);
                    dictionary.Add(sOrgName, 0);
                    dictionary.Add(sName, 1);
                    dictionary.Add(sPos, 2);
                    dictionary.Add(sScale, 3);
                    dictionary.Add(sRot, 4);
                    dictionary.Add(sTag, 5);
                    dictionary.Add(sColor, 6);
                    dictionary.Add(sPosCB, 7);
                    dictionary.Add(sColorCB, 8);
                    dictionary.Add("doors", 9);
                    dictionary.Add(audioPath, 10);
                    itemKeys = dictionary;
                }

                int keyIndex;
                if (itemKeys.TryGetValue(compareString, out keyIndex))
                {

                    switch (keyIndex)
                    {
                        case 0:
                            originalName = itemInfo[1];
                            continue;
                        case 1:
                            objectName = itemInfo[1];
                            continue;
                        case 2:
                            position = StringToVector(itemInfo[1]);
                            continue;
                        case 3:
                            scale = StringToVector(itemInfo[1]);
                            continue;
                        case 4:
                            rotation = StringToQuaternion(itemInfo[1]);
                            continue;
                        case 5: // TAG
                            objectTag = itemInfo[1];
                            continue;
                        case 6: // color
                            color = StringToColor(itemInfo[1]);
                            // Only an explicit color entry makes the material color be overwritten
                            // after spawning; otherwise the prefab keeps its own.
                            changeColor = true;
                            continue;
                        case 7: // cbPosition
                            positionCB = StringToVector(itemInfo[1]);
                            continue;
                        case 8: // cbColor
                            colorCB = StringToColor(itemInfo[1]);
                            continue;
                        case 9: // doors
                            // Door indexes are used only when loading base objects; see the end of
                            // this method.
                            doorsToClose = GetIntListFromString(itemInfo[1]);
                            continue;
                        case 10: // audio
                            Debug.LogWarning("audioPATH LOADED !");
                            audio_path = itemInfo[1];
                            continue;
                        default:
                            continue;
                    }
                }
            }
		}

		// These two checks only log a repeated name; the assignments below then overwrite the
		// earlier entry.
		if (dicPosCB.ContainsKey (objectName)) {
			Debug.Log("DicPosCB contains name: " + objectName + " dicKeys:" + dicPosCB.Keys.Count);
		}
		
		if (dicColorCB.ContainsKey (objectName)) {
			Debug.Log("DicColorsCB contains name: " + objectName + " dicKeys: " + dicColorCB.Keys.Count);
		}
		
		// The tag decides which counterpart is kept: objects tagged position keep positionCB,
		// objects tagged color keep colorCB, others keep neither.
		if (objectTag.Equals(sPos)) {
			dicPosCB[objectName] = positionCB;
		} else if (objectTag.Equals(sColor)) {
			dicColorCB[objectName] = colorCB;
		}

		if (!loadingBaseObjects) {
			dicLevelObjects[objectName] = originalName;
		}

		GameObject prefab = null;
		// If no prefab of that name exists, nothing is spawned and only a warning is logged.
		prefab = (GameObject) Resources.Load(path + originalName); //load suitable obj

		if (prefab != null) { //if exists
				prefab = (GameObject)Instantiate(prefab, position, rotation); //spawn obj with them

				prefab.transform.localScale = scale;
				prefab.name = objectName;
				prefab.tag = objectTag;

            
                // A non-empty audio path requires the prefab to carry a MusicScript component.
                if (!audio_path.Equals(string.Empty))
                {
                    prefab.GetComponent<MusicScript>().audioPath = audio_path;
                }

				if (changeColor) {
					prefab.GetComponent <Renderer>().material.color = color;
				}

				// Objects tagged Untagged or base are spawned but not tracked. A duplicate name is
				// made unique by appending the current ObjNr: with Lamp already registered and
				// ObjNr 5, the new object becomes Lamp5 and ObjNr becomes 6. ObjNr advances for
				// every tracked object, renamed or not.
				if (objCtrl != null && !objectTag.Equals("Untagged") && !objectTag.Equals("base")) {
					if (objCtrl.DictObjPrefabNames.ContainsKey(objectName)) {
						objectName = objectName + objCtrl.ObjNr;
						prefab.name = objectName;
					}
					objCtrl.ObjNr++;

					// The original transform and color are recorded under the final name; color is
					// white unless the line had a color entry.
					objCtrl.DictObjPrefabNames.Add(objectName, originalName);
					objCtrl.DictObjOriginalPos.Add(objectName, position);
					objCtrl.DictObjOriginalRot.Add (objectName, rotation.eulerAngles);
					objCtrl.DictObjOriginalScale.Add(objectName, scale);
					objCtrl.DictObjOriginalColor.Add(objectName, color);

					objCtrl.InitMoveToListButton(prefab);

					if (objectTag.Equals(sPos)) {
						objCtrl.DictObjPositionsCB.Add(objectName, positionCB);
					} else if (objectTag.Equals(sColor)) {
						objCtrl.DictObjColorsCB.Add(objectName, colorCB);
					}
				}

			// Each door number indexes the Exit components in the spawned piece's children, in
			// GetComponentsInChildren order, and ToggleDoors(false) is called on that exit.
			if (loadingBaseObjects && doorsToClose.Count != 0) {
				Exit[] exits = prefab.GetComponentsInChildren<Exit>();
				Debug.Log(exits.Length);
				foreach (int door in doorsToClose) {
					exits[door].ToggleDoors(false);
				}
			}
		} else {
			Debug.LogWarning ("Could not find object from addableObjects list for some reason! \n" + objectName);
		}
	}

	//converts string of vector into vector3 
	public Vector3 StringToVector(string str) { 
		// Drops the first and last characters, the parentheses, and splits on commas: "(1.000,
		// 2.500, -3.000)" gives "1.000", " 2.500" and " -3.000". float.TryParse accepts the
		// leading spaces and leaves 0 for any part it cannot parse. Four parts are accepted so
		// quaternion strings can reuse this method; the fourth is ignored here.
		string[] temp = str.Substring(1, str.Length - 2).Split(',');

		float x = 0.0f; 
		float y = 0.0f;
		float z = 0.0f;

		if (temp.Length != 3 && temp.Length != 4) {
			Debug.LogError ("Something on loading went wrong. Vector did not have right amount of variables.");
		}

		float.TryParse(temp[0], out x); 
		float.TryParse(temp[1], out y);
		float.TryParse(temp[2], out z); 

		Vector3 vector = new Vector3(x, y, z);

		return vector;
	}

	//converts string of quaternion into quaternion
	private Quaternion StringToQuaternion(string str) { 
		// x, y and z come from StringToVector, and the string is split again only to read w. The
		// four numbers are raw quaternion components, not Euler angles; without a fourth value w
		// stays 0 after the logged error.
		Vector3 vec = StringToVector (str);

		string[] temp = str.Substring(1, str.Length - 2).Split(',');

		float w = 0.0f;
		if (temp.Length == 4) {
			float.TryParse(temp[3], out w);
		} else {
			Debug.LogError ("Loaded info for rotation is wrong.");
		}
		
		Quaternion quaternion = new Quaternion(vec.x, vec.y, vec.z, w);

		return quaternion;
	}

	//converts string of color into color
	private Color StringToColor(string str) { 
		// Uses the first three values as red, green and blue; alpha is always 1, since the saved
		// color strings carry none.
		Vector3 vec = StringToVector (str);

		Color color = new Color(vec.x, vec.y, vec.z);

		return color;
	}

	//destroys previously made room
	public void DestroyPreviousRoom() { 
		// Destroys every scene object with one of the six tags below and resets ObjectController's
		// counter and prefab-name dictionary, so names from the next load are numbered from 0
		// again.
		dicColorCB.Clear();
		dicPosCB.Clear();
		dicLevelObjects.Clear();

		addedObjects.AddRange(GameObject.FindGameObjectsWithTag("StartPoint")); //search for each tag for the gameobjects and
		addedObjects.AddRange(GameObject.FindGameObjectsWithTag("addedObject")); // add the objs into list
		addedObjects.AddRange(GameObject.FindGameObjectsWithTag("color"));
		addedObjects.AddRange(GameObject.FindGameObjectsWithTag("flicker"));
        addedObjects.AddRange(GameObject.FindGameObjectsWithTag("base"));
        addedObjects.AddRange(GameObject.FindGameObjectsWithTag("position"));

		if (objCtrl != null) {
			objCtrl.ObjNr = 0;
			objCtrl.DictObjPrefabNames.Clear();
		}
		// DestroyImmediate removes the objects at once rather than at the end of the frame, so tag
		// searches made right after this call no longer find them.
		foreach (GameObject gameObj in addedObjects) {
			DestroyImmediate (gameObj); //..and destoy them
		}

		addedObjects.Clear();
	}

    private void LoadLevelBase(string line)
    {
        string baseName = GetLevelInfoFromLine(line, "LevelBase");

        FileInfo info;

        if (baseName == null || baseName.Equals("TODO"))
        {
            info = GetFileInfo(levelBasePath, "base1.lvl");
        }
        else
        {
            Debug.Log("Loading level base " + baseName);
            info = GetFileInfo(levelBasePath, baseName);
            SharedVariables.fileNameLevelBase = baseName;
        }

        // the base may lie in a subfolder of the bases folder: Load takes its path from that folder
        Load(info.FullName.Substring(Path.GetFullPath(levelBasePath).Length), true, false);
    }

    private string GetLevelInfoFromLine(string line, string match)
    {
        // Splits only at semicolons followed by a word and a colon, so semicolons inside a value
        // survive: "Desc:a;b;Tag:x" gives "Desc:a;b" and "Tag:x". Splitting each entry into at
        // most two parts keeps later colons in the value. Returns the first matching value, or
        // null.
        string[] entries = Regex.Split(line, ";(?=\\w+:)");

        foreach (string entry in entries)
        {
            string[] itemInfo = entry.Split(new char[] { ':' }, 2);

            if (itemInfo[0].Equals(match))
            {
                return itemInfo[1];
            }
            
        }
        Debug.LogWarning("Level file does not contain level info for: " + match);
        return null;
    }

    private FileInfo GetFileInfo(string path, string name)
    {
        // name is used as a GetFiles search pattern. Immediate subfolders are searched first and
        // the first one holding a match wins; the top folder is searched only if none does, and
        // deeper folders never are.
        DirectoryInfo dir = new DirectoryInfo(path);

        DirectoryInfo[] subDirs = dir.GetDirectories();
        FileInfo[] files = null;

        if (subDirs.Length > 0)
        {
            foreach (DirectoryInfo subDir in subDirs)
            {
                files = subDir.GetFiles(name);
                if (files.Length > 0)
                {
                    break;
                }
            }
        }

        if (files == null || files.Length < 1)
        {
            Debug.LogWarning("Couldn't find file from path, looking by name");
            files = dir.GetFiles(name);
        }

        return files[0];
    }

    private List<int> GetIntListFromString(string str)
    {
        // Parts that do not parse, and the value -1, are dropped: "2,x,-1,5" gives [2, 5]. An
        // empty string gives an empty list, which is what an empty doors entry in a base line
        // produces.
        string[] temp = str.Split(',');

        List<int> list = new List<int>();

        int value = -1;

        foreach (string num in temp)
        {
            if (int.TryParse(num, out value) && value != -1)
            {
                list.Add(value);
                value = -1;
            }
        }

        return list;
    }

    /// <summary>
    /// These return the live dictionaries, so a caller that changes them changes this loader's
    /// state; DestroyPreviousRoom clears whatever dictionaries are held at that time.
    /// </summary>
    public Dictionary<string, Color> DicColorCB
    {
        get { return dicColorCB; }
        set { dicColorCB = value; }
    }
    public Dictionary<string, Vector3> DicPosCB
    {
        get { return dicPosCB; }
        set { dicPosCB = value; }
    }

    /// <summary>
    /// Read-only access to the name-to-prefab map of the level objects loaded since the last
    /// DestroyPreviousRoom.
    /// </summary>
    public Dictionary<string, string> LevelObjects
    {
        get { return dicLevelObjects; }
    }
}
