/*
 * Turns an order string into a sequence of levels and steps the player through it. InitLevels
 * parses the string into named elements and nested Ordered/Random groups, then flattens the groups
 * twice: once in written order and once with Random groups shuffled. Start loads the first entry
 * of the shuffled sequence, and each LoadNextLevel call saves results and loads the next one until
 * the sequence ends and the main menu loads. Text entries all reuse one scene file and show their
 * own text, while other entries load their stored file.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class FM_LevelController : MonoBehaviour
{
	private enum EnvType { Text, Environment, Test, Ordered, Random };
	public GameObject playerControllerCB;
	public GameObject textElem;
	private GameObject textElemInst;
	private string TextLevelName = "text.level";
	private GameObject startPoint;
	/// <summary>
	/// Top-level element names in parse order; group members are kept in dictGroupChildren instead.
	/// </summary>
	private List<string> envs = new List<string>();
	private List<string> envsOrdered;
	/// <summary>
	/// Maps an element name to its '=' value: a scene file, the text to show, or for Test a comma
	/// list whose second field is the scene file it tests.
	/// </summary>
	private Dictionary<string, string> dictEnvInfo = new Dictionary<string, string>();
	private Dictionary<string, EnvType> dictEnvType = new Dictionary<string, EnvType>();
	private Dictionary<string, List<string>> dictGroupChildren = new Dictionary<string, List<string>>();
	private Dictionary<string, bool> dictIsEnvUsedForTest = new Dictionary<string, bool>();
	private List<string> envsReOrdered = new List<string>();

	private RoomLoad roomLoad;
	private int currentEnv;
	/// <summary>
	/// Shared counter appended to every generated name, so names stay unique across all types, e.g.
	/// text0, env1, test2.
	/// </summary>
	private int envCount;
	private int environmentNumber;
	private FM_InputController inputCtrl;
	private FM_UI UI;
	private FM_Utility util;
	private FM_SaveResults saveResults;
	private static Dictionary<string, int> bn;

	// Use this for initialization
	void Awake()
	{
		inputCtrl = FindObjectOfType<FM_InputController>();
		UI = FindObjectOfType<FM_UI>();
		util = FindObjectOfType<FM_Utility>();
		saveResults = FindObjectOfType<FM_SaveResults>();

		roomLoad = GetComponentInChildren<RoomLoad>();
	}


	// Use this for initialization
	void Start()
	{
		// envsReOrdered must already be filled by InitLevels, or indexing entry 0 of the empty
		// list fails.
		LoadLevel(envsReOrdered[currentEnv]);
	}

	// Update is called once per frame
	void Update()
	{
	}

	private void close()
	{
	}

	public void InitLevels(string str)
	{
		ConvertStringToOrderOfElements(str);

		envsOrdered = AddElementsToEnvLists(envs, false);
		// The randomized pass must run second: Shuffle reorders the child lists stored in
		// dictGroupChildren in place, so running it first would also change envsOrdered.
		envsReOrdered = AddElementsToEnvLists(envs, true);

		Debug.Log(string.Join(",", envsOrdered.ToArray()));
		Debug.Log(string.Join(",", envsReOrdered.ToArray()));
	}

	private void LoadLevel(string envToLoad)
	{
		Debug.Log("Next \nload file! " + envToLoad);
		// The file name comes from currentEnv, not from envToLoad, so callers must pass the entry
		// currentEnv already points at; envToLoad is used only to look up the text.
		string fileName = GetLoadableEnvFileName();
		roomLoad.Load(fileName, false, true);

		SetPlayerControllerPosition();

		if (fileName == TextLevelName)
			SetTextActive(true, dictEnvInfo[envToLoad]);
	}

	public void LoadNextLevel()
	{
		if (currentEnv >= 0 && currentEnv <= util.LevelsCount)
		{
			// Only non-Text levels count toward environmentNumber and trigger saving a result.
			if (dictEnvType[envsReOrdered[currentEnv]] != EnvType.Text)
			{
				environmentNumber++;
				saveResults.SaveResultsInner();
			}
		}

		currentEnv++;
		if (currentEnv == envsReOrdered.Count)
		{
			saveResults.SaveFinalResults();
			inputCtrl.IsReadyForNextLvl = false;
			Application.LoadLevel("Mainmenu");
			return;
		}
		inputCtrl.ResetVarsToDefault();
		UI.ResetVarsToDefault();

		string envToLoad = envsReOrdered[currentEnv];
		LoadLevel(envToLoad);
	}



	/// <summary>
	/// In-place Fisher-Yates shuffle: each slot i swaps with a random slot from i to the end. The
	/// same list object is returned, so the caller's list is changed too.
	/// </summary>
	private List<string> Shuffle(List<string> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			string temp = list[i];
			int randomIndex = Random.Range(i, list.Count);
			list[i] = list[randomIndex];
			list[randomIndex] = temp;
		}
		return list;
	}

	private string GetLoadableEnvFileName()
	{
		string envName = CurrentEnvName();
		if (dictEnvType[envName] == EnvType.Text)
			return TextLevelName;
		return dictEnvInfo[envName];
	}

	public int CurrentLevelFixedPosition()
	{
		string currentName = envsReOrdered[currentEnv];
		// Position of the current entry in the unshuffled sequence, or -1 if it is not found
		// there.
		return envsOrdered.IndexOf(currentName);
	}

	public string CurrentEnvFileName()
	{
		return dictEnvInfo[envsReOrdered[currentEnv]];
	}

	public string CurrentEnvName()
	{
		return envsReOrdered[currentEnv];
	}

	public List<string> EnvsOrdered {
		get { return this.envsOrdered; }
		set { envsOrdered = value; }
	}

	public List<string> EnvsReOrdered {
		get { return envsReOrdered; }
		set { envsReOrdered = value; }
	}

	private GameObject GetStartPoint()
	{
		return GameObject.FindGameObjectWithTag("StartPoint");
	}

	private void SetPlayerControllerPosition()
	{
		startPoint = GetStartPoint();
		if (startPoint != null)
		{
			Debug.Log(startPoint.name + " " + startPoint.transform.position.ToString());
			playerControllerCB.transform.position = startPoint.transform.position;
			playerControllerCB.transform.rotation = startPoint.transform.rotation;

			// Unity's FindGameObjectWithTag returns only active objects, so deactivating the used
			// start point keeps it from being found again.
			startPoint.SetActive(false);
		}
		else
		{
			Debug.LogWarning("Start position not found, reset to center!");
			float charHeight = playerControllerCB.GetComponent<CharacterController>().height;
			// Lifts the controller just above the ground plane: a height of 2 gives y = 2 / 2 +
			// 0.1 = 1.1.
			playerControllerCB.transform.position = new Vector3(0f, charHeight / 2f + 0.1f, 0f);
			playerControllerCB.transform.rotation = Quaternion.identity;
		}
		Debug.Log("Player pos:" + playerControllerCB.transform.position.ToString());
	}

	public void ConvertStringToOrderOfElements(string order)
	{
		// The first character is dropped before parsing. Text after the last '{', '|' or '}' is
		// never passed on, so every element must be closed by one of them.
		string data = order.Substring(1, order.Length - 1);

		int tier = 1;
		int index = 0;
		List<string> listEnvs = new List<string>();
		List<string> listGroups = new List<string>();
		Debug.Log(data);
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i].Equals('{'))
			{
				// The name before '{' becomes a group, and later elements join it until its '}'.
				AddOrderOfEnvElem(data.Substring(index, i - index), tier, ref listEnvs, ref listGroups);
				index = i + 1;
				tier++;
			}
			else if (data[i].Equals('|'))
			{
				// A '|' right after '}' has nothing new to add, because the closing brace already
				// ended the previous element.
				if (!data[i - 1].Equals('}'))
					AddOrderOfEnvElem(data.Substring(index, i - index), tier, ref listEnvs, ref listGroups);
				index = i + 1;
			}
			else if (data[i].Equals('}'))
			{
				if (data[i - 1].Equals('}') || data[i - 1].Equals('{'))
				{
					tier--;
				}
				else
				{
					AddOrderOfEnvElem(data.Substring(index, i - index), tier, ref listEnvs, ref listGroups);
					tier--;
				}
				index = i + 1;
				// Closing a brace ends the innermost open group. Example:
				// "xOrdered{Text=hi|Environment=a}" gives ordered0 at top level with children
				// text1 and env2.
				if(listGroups.Count != 0)
					listGroups.RemoveAt(listGroups.Count - 1);
			}
		}
	}

	private void AddOrderOfEnvElem(string elem, int tier, ref List<string> listEnvs, ref List<string> listGroups)
	{
		// An unknown type keeps "noname", which has no dictEnvType entry, so the type lookup
		// further down throws.
		var typeName = elem.Split('=');
		string actualName = "noname";
		switch (typeName[0])
		{
			case "Text":
				actualName = "text" + envCount;
				envCount++;
				dictEnvInfo.Add(actualName, typeName[1]);
				dictEnvType.Add(actualName, EnvType.Text);
				break;
			case "Environment":
				actualName = "env" + envCount;
				envCount++;
				dictEnvInfo.Add(actualName, typeName[1]);
				dictEnvType.Add(actualName, EnvType.Environment);
				dictIsEnvUsedForTest.Add(actualName, false);
				listEnvs.Add(actualName);
				break;
			case "Test":
				actualName = "test" + envCount;
				envCount++;
				dictEnvInfo.Add(actualName, typeName[1]);
				dictEnvType.Add(actualName, EnvType.Test);

				string result = LookForSuitableEnv(actualName, listEnvs);
				// The matching environment is marked as used, so a second Test on the same file
				// pairs with an earlier copy.
				dictIsEnvUsedForTest[result] = true;

				break;
			case "Ordered":
				actualName = "ordered" + envCount;
				envCount++;
				dictEnvType.Add(actualName, EnvType.Ordered);
				break;
			case "Random":
				actualName = "random" + envCount;
				envCount++;
				dictEnvType.Add(actualName, EnvType.Random);
				break;
			default:
				break;
		}

		// A new element joins the innermost open group (the last entry of listGroups), or the
		// top-level list when no group is open.
		int countG = listGroups.Count;
		if (countG > 0)
		{
			Debug.Log("groups count: " + countG);
			string groupName = listGroups[countG - 1];
			Debug.Log("Added item: " + actualName + " to group: " + groupName);
			if (dictGroupChildren.ContainsKey(groupName))
			{
				List<string> childrenNames = dictGroupChildren[groupName];
				childrenNames.Add(actualName);
				dictGroupChildren[groupName] = childrenNames;
			}
			else
			{
				List<string> childrenNames = new List<string>();
				childrenNames.Add(actualName);
				dictGroupChildren.Add(groupName, childrenNames);
			}
		}
		else
		{
			envs.Add(actualName);
		}

		if (dictEnvType[actualName] == EnvType.Ordered || dictEnvType[actualName] == EnvType.Random)
		{
			// Ordered and Random elements are placed first and then opened as groups, so the
			// elements that follow until the next '}' become their children.
			listGroups.Add(actualName);
		}
	}

	private string LookForSuitableEnv(string testName, List<string> listEnvs)
	{
		string testedEnvFile = dictEnvInfo[testName].Split(',')[1];
		// Searches from the newest environment backwards and picks the latest unused one whose
		// file equals the test's second comma field.
		for (int i = listEnvs.Count - 1; i >= 0; i--)
		{
			string dataEnvName = listEnvs[i];
			if (testedEnvFile.Equals(dictEnvInfo[dataEnvName]) && dictIsEnvUsedForTest[dataEnvName] == false)
				return dataEnvName;
		}
		return string.Empty;
	}

	private List<string> AddElementsToEnvLists(List<string> envs, bool randomize)
	{
		List<string> envsToModify = new List<string>();
		envsToModify.AddRange(envs);
		Debug.LogWarning("Envs input count=" + envsToModify.Count);
		List<string> stackNamesRes = new List<string>();
		// Works like a stack: the last name is taken off, a group is replaced by its children, and
		// a leaf is put at the front of the result. Example: [ordered0, env3] with ordered0
		// holding [text1, env2] gives env3, then env2, then text1, which results in [text1, env2,
		// env3].
		while (envsToModify.Count != 0)
		{
            string last = envsToModify[envsToModify.Count - 1];
            Debug.Log(last + " count=" + envsToModify.Count);
            if (dictEnvType[last] == EnvType.Ordered)
			{
				List<string> list = null;
				dictGroupChildren.TryGetValue(last, out list);

				// Remove takes out the first equal name; this works here because the generated
				// names are unique.
				envsToModify.Remove(last);
				if (list != null)
					envsToModify.AddRange(list);
			}
			else if (dictEnvType[last] == EnvType.Random)
			{
				List<string> list = null;
				dictGroupChildren.TryGetValue(last, out list);
				if (list != null)
				{
					if (randomize)
						list = Shuffle(list);
					envsToModify.AddRange(list);
				}
				envsToModify.Remove(last);
			}
			else
			{
                envsToModify.Remove(last);
                stackNamesRes.Insert(0, last);
            }
		}
		return stackNamesRes;
	}

	private void SetTextActive(bool b, string str)
	{
		if (textElemInst != null)
			Destroy(textElemInst);
		textElemInst = Instantiate(textElem);

		if (textElemInst != null)
		{
			textElemInst.SetActive(b);
			TextMesh textMesh = textElemInst.GetComponent<TextMesh>();
			Debug.Log("Text elem:" + textElemInst.name + ", textMesh.text:" + (textMesh != null ? textMesh.text : string.Empty));
			if (textMesh != null)
			{
				// Each "<br/>" becomes a line break and empty pieces are dropped, so
				// "Hi<br/><br/>there" shows as "Hi\nthere".
				string[] splits = str.Split(new[] { "<br/>" }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string s in splits)
				{
					Debug.Log(s);
				}
				textMesh.text = string.Join("\n", splits);
			}
		}
	}

	public int CurrentEnv
	{
		get { return currentEnv; }
	}
	public int EnvironmentNumber
	{
		get { return environmentNumber; }
	}
}
