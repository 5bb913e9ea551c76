/*
 * Writes scenes back to the semicolon-separated key:value text format that RoomLoad reads. Save
 * rewrites the current level file from the tracked objects in the scene, keeping the base, tag and
 * description from that file's existing header. SaveEnvironment instead writes a new pair of
 * files: a timestamped base file listing generated room units with their door indexes, and a level
 * file whose header points to that base and whose lines list the objects each unit generated.
 * Vectors and quaternions are written in parentheses for RoomLoad to parse.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

public class SaveLevel : MonoBehaviour {

	// variables
	public string pathLevelBases = "LevelBases/";
    public string pathLevels = "Levels/"; //path to levels
    private string generatedRoomsPathTemp; //path to environment
    private string generatedObjectsPathTemp; //path to environment's objects
    /// <summary>
    /// Refilled from tag searches on each Save and emptied at its end.
    /// </summary>
    private List<GameObject> addedObjects; //store all addedObjects here before saving

    private string levelFilePath;
    private string levelBaseFilePath;

    // scripts and components
    private ObjectController objCtrl;

    /// <summary>
    /// roomCount and objCount are only ever incremented, so numbered names keep rising across
    /// SaveEnvironment calls on the same component.
    /// </summary>
    private int roomCount;
    private int objCount;

    /// <summary>
    /// Filled from an existing level header by GetLevelInfoFromLine; a key missing from the header
    /// leaves the value from an earlier call.
    /// </summary>
    private string levelName;
    private string levelBase;
    private string levelTag;
    private string levelDesc;
		
	// Use this for initialization
	void Start () { //get scripts and components
		objCtrl = FindObjectOfType<ObjectController>();
        // Levels/ matches the default pathLevels; the later check matters only when pathLevels is
        // changed in the Inspector.
        if (!Directory.Exists("Levels/"))
        {
            Directory.CreateDirectory("Levels/"); //create directory if doesn't exist
        }
        if (!Directory.Exists(pathLevelBases))
        {
            Directory.CreateDirectory(pathLevelBases); //create directory if doesn't exist
        }
        if (!Directory.Exists(pathLevels))
        {
            Directory.CreateDirectory(pathLevels);
        }
        addedObjects = new List<GameObject>();
        
	}
	
	// Update is called once per frame
	void Update () {  //save original object positions, rotations, scales, names for the file if F5
		if (Input.GetKeyDown(KeyCode.F5) && FindObjectOfType<UI_levEditor>() != null) { // the RoomBuilder has no level editor to save
            FindObjectOfType<UI_levEditor>().SaveCurrentRoom();
		}
	}

	public void Save(string levelName){ //saving of file
	
			// The tags differ from those DestroyPreviousRoom removes: moveSpot objects are saved,
			// base pieces are not.
			addedObjects.AddRange(GameObject.FindGameObjectsWithTag("addedObject"));//search for each tag for the gameobjects
			addedObjects.AddRange(GameObject.FindGameObjectsWithTag("color"));		// and add them to the list
			addedObjects.AddRange(GameObject.FindGameObjectsWithTag("flicker"));
			addedObjects.AddRange(GameObject.FindGameObjectsWithTag("position"));
		    addedObjects.AddRange(GameObject.FindGameObjectsWithTag("StartPoint"));
            addedObjects.AddRange(GameObject.FindGameObjectsWithTag("moveSpot"));
            

		//If object count is not right, do nothing
		if (addedObjects.Count == objCtrl.DictObjPrefabNames.Count) {
            // The count match is the only check made; each object's prefab name is still looked up
            // by name below.
            levelFilePath = "Levels/" + SharedVariables.fileNameLevel;

            // Supplies base, tag and description from the header on disk; the LevelName written is
            // the levelName argument, which hides the field of the same name.
            LoadCurrentLevelHeaderInfo(levelFilePath);

            string timestamp = string.Format("{0:MM-dd-yy_HH.mm.ss}", System.DateTime.Now);

            // Same header layout that SaveEnvironment writes, with Modified set to the current
            // time.
            string levelHeader = string.Format("LevelName:{0};LevelBase:{1};Tag:{2};Desc:{3};Modified:{4}",
							levelName, levelBase, levelTag, levelDesc, timestamp);

			List<string> lines = new List<string>();
			lines.Add(levelHeader);

			//Loop trough all the objs for parsing
			//Store them in the list
			
            string originalName = string.Empty;

				foreach (GameObject obj in addedObjects) {
					// On a miss TryGetValue leaves originalName null, which string.Format writes
					// as an empty value.
					objCtrl.DictObjPrefabNames.TryGetValue(obj.name, out originalName);

					// RoomLoad looks each key up by name, so key order does not matter; the color
					// key makes RoomLoad reapply this material color when loading.
					string item = string.Format("Original name:{0};name:{1};position:{2};rotation:{3};color:{4};scale:{5};TAG:{6}", originalName, obj.name, VectorToString(obj.transform.position), QuaternionToString(obj.transform.rotation),
						                     ColorToString(obj.GetComponent<Renderer>().material.color), VectorToString(obj.transform.localScale),
						                     obj.tag);

                    // The test is for an AudioSource, but the path comes from MusicScript, so an
                    // object with the first needs the second.
                    if (obj.GetComponent<AudioSource>() != null)
                    {
                        item += ";audioPath:" + obj.GetComponent<MusicScript>().audioPath;
                    }

                    if (obj.tag.Equals("color")) {
						Color colorCB = Color.white;
						// When the name has no entry, TryGetValue sets colorCB to default(Color),
						// so (0,0,0) is written; positionCB likewise falls back to the zero
						// vector.
						objCtrl.DictObjColorsCB.TryGetValue(obj.name, out colorCB);
						item += ";colorCB:" + ColorToString(colorCB);
					} else if (obj.tag.Equals("position")) {
						Vector3 positionCB = Vector3.zero;
						objCtrl.DictObjPositionsCB.TryGetValue(obj.name, out positionCB);
						item += ";positionCB:" + VectorToString(positionCB);
					}

					lines.Add(item);
				}

				// Overwrites the whole file with the header followed by one line per object.
				File.WriteAllLines(levelFilePath, lines.ToArray()); //save lines to file
				Debug.Log("Saved!");
			} else {
				Debug.LogWarning("File couldn't be saved, because addedObject count was not right. Objects: " + addedObjects.Count + " names count: " + objCtrl.DictObjPrefabNames.Count);
			}
			// Cleared in both branches so the next Save starts from a fresh tag search.
			addedObjects.Clear();
	}

    private void LoadCurrentLevelHeaderInfo(string filePath)
    {
        Debug.Log("Name: " + filePath);
        try
        {
            string line;
            // Only the first line, the header, is read; a missing file throws an IOException that
            // is logged, and the header fields keep their earlier values.
            StreamReader theReader = new StreamReader(filePath, Encoding.Default);

            line = theReader.ReadLine();

            GetLevelInfoFromLine(line);

            theReader.Close();
            
        }
        catch (IOException ex)
        {
            Debug.Log(ex.Message);
        }
    }

    private void GetLevelInfoFromLine(string line)
    {
        // Same split as RoomLoad uses. Modified and unknown keys are skipped, so Save replaces the
        // old timestamp with a new one.
        string[] entries = Regex.Split(line, ";(?=\\w+:)");

        foreach (string entry in entries)
        {
            string[] itemInfo = entry.Split(new char[] { ':' }, 2);

            switch (itemInfo[0])
            {
                case "LevelName":
                    levelName = itemInfo[1];
                    continue;

                case "Tag":
                    levelTag = itemInfo[1];
                    continue;

                case "LevelBase":
                    levelBase = itemInfo[1];
                    continue;

                case "Desc":
                    levelDesc = itemInfo[1];
                    continue;

                default:
                    continue;
            }
        }
    }

    public void SaveEnvironment(List<Unit> listEnvs, Dictionary<Unit, List<int>> dictUnitDoors, string envName, string tag, string desc)
    {
        // The same timestamp names the base file and stamps both headers.
        string timestamp = string.Format("{0:MM-dd-yy_HH.mm.ss}", System.DateTime.Now);

        string levelName = envName + ".lvl";
        string levelBaseName = "room@" + timestamp + ".lvl";

        Debug.Log("save " + levelName);

        levelFilePath = pathLevels + levelName;
        levelBaseFilePath = pathLevelBases + levelBaseName;

        // RoomLoad reads base files with loadBaseOnly set, so this header line is skipped and its
        // LevelBase value is never followed.
        File.WriteAllText(levelBaseFilePath, string.Format("LevelName:{0};LevelBase:NULL;Created:{1}\r\n", levelBaseName, timestamp));

        foreach (Unit unit in listEnvs)
        {
            string objectName = parseObjectToPrefab(unit.name);

            // Each unit becomes a piece tagged base, named after its prefab plus roomCount, such
            // as Hallway0, with its sorted door list.
            File.AppendAllText(levelBaseFilePath, string.Format("Original name:{0};name:{1};position:{2};rotation:{3};scale:{4};TAG:{5};doors:{6}\r\n", objectName, objectName + roomCount, VectorToString(unit.transform.position), QuaternionToString(unit.transform.rotation), VectorToString(unit.transform.localScale), "base", GetDoors(dictUnitDoors, unit)));
            roomCount++;


        }
        // Replaces any earlier level file of this name; the object lines below are appended after
        // this header, and its LevelBase links the level to the base file just written.
        File.WriteAllText(levelFilePath, string.Format("LevelName:{0};LevelBase:{1};Tag:{2};Desc:{3};Modified:{4}\r\n", envName, levelBaseName, tag, desc, timestamp));
        
        ObjectGeneration objectGen = null;
        
        foreach (Unit unit in listEnvs)
        {
            objectGen = unit.gameObject.GetComponent<ObjectGeneration>();
            // Every unit needs an ObjectGeneration component here.
            saveUnitsObjects(objectGen.getAllObjects(), levelFilePath);
        }
      }

    private string parseObjectToPrefab(string name)
    {
        Debug.Log(name);
        // Cuts the name at the clone suffix: "HallwaynoCollider(Clone)" and "Hallway(Clone)" both
        // give "Hallway".
        int position = name.IndexOf("noCollider(Clone)");

        if (position == -1) 
            position = name.IndexOf("(Clone)");

        Debug.Log(position);
        return name.Substring(0, position);
    }

    private void saveUnitsObjects(List<Unit> list, string path)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Objects are tagged addedObject, so RoomLoad registers them with ObjectController;
            // the saved name is the full object name, clone suffix included, plus objCount.
            File.AppendAllText(path, string.Format("Original name:{0};name:{1};position:{2};rotation:{3};scale:{4};TAG:{5}\r\n", parseObjectToPrefab(list[i].name), list[i].name + objCount, VectorToString(list[i].transform.position), QuaternionToString(list[i].transform.rotation), VectorToString(list[i].transform.localScale), "addedObject"));
            objCount++;
        }
    }

    private string GetDoors(Dictionary<Unit, List<int>> dictUnitDoors, Unit unit)
    {
        if (dictUnitDoors.ContainsKey(unit))
        {
            List<int> doors = dictUnitDoors[unit];
            // Sort works in place, so the list in dictUnitDoors stays sorted. [3, 1] is written as
            // "1,3" for GetIntListFromString in RoomLoad; a unit with no entry writes an empty
            // value, read back as no doors.
            doors.Sort();

            List<string> temp = doors.ConvertAll<string>(x => x.ToString());

            return string.Join(",", temp.ToArray());

        }
        else
        {
            return string.Empty;
        }
    }

    private string ColorToString(Color c)
    {
        // Alpha is not written, and RoomLoad's StringToColor restores it as 1; default float
        // formatting is used here, not fixed decimals.
        return string.Format("({0},{1},{2})", c.r, c.g, c.b);
    }

    // Vector3 and Quaternion ToString() keep one decimal; positions and scales keep a thousandth,
    // rotations five decimals, which keep their angles to a thousandth of a degree
    private string VectorToString(Vector3 v)
    {
        return string.Format("({0:F3}, {1:F3}, {2:F3})", v.x, v.y, v.z);
    }

    private string QuaternionToString(Quaternion q)
    {
        // Raw x, y, z, w components, in the order StringToQuaternion reads them.
        return string.Format("({0:F5}, {1:F5}, {2:F5}, {3:F5})", q.x, q.y, q.z, q.w);
    }
}
