/*
 * Parses the configuration string into rooms, text pages, tests and nested ordered or random
 * groups, flattens them into a fixed and a shuffled play order, and loads each element in turn.
 * InitLevels must run before Start, which loads the first element of the shuffled list.
 * LoadNextLevel then saves results for each non-text element, resets the input, change and UI
 * components and loads the next one, returning to the main menu after the last. Generated names
 * such as env3 or text0 are keys into dictionaries that hold each element's type, value and group
 * children.
 */
using UnityEngine;
using System.Collections.Generic;

public class CB_LevelController : MonoBehaviour
{
    public GameObject playerControllerCB;
    public GameObject textElem;
    private GameObject textElemInst;

    private enum EnvType
    {
        Text,
        Environment,
        Test,
        Ordered,
        Random,
    }

    /// <summary>
    /// Every Text element loads this one room file; its page content comes from dictEnvInfo and is
    /// shown by SetTextActive.
    /// </summary>
    private string TextLevelName = "text.level";

    /// <summary>
    /// Top-level elements in configuration order; AddElementsToEnvLists expands groups starting
    /// from this list.
    /// </summary>
    private List<string> envs = new List<string>();
    /// <summary>
    /// Value after '=' for each element: a room file name for rooms, page text for text pages, and
    /// for tests a comma-separated value whose second part must equal a room's file name.
    /// </summary>
    private Dictionary<string, string> dictEnvInfo = new Dictionary<string, string>();
    private Dictionary<string, EnvType> dictEnvType = new Dictionary<string, EnvType>();
    private Dictionary<string, List<string>> dictGroupChildren = new Dictionary<string, List<string>>();
    /// <summary>
    /// Marks a room already matched to a test, so no room is matched twice.
    /// </summary>
    private Dictionary<string, bool> dictIsEnvUsedForTest = new Dictionary<string, bool>();

    private List<string> envsOrdered;
    private List<string> envsReOrdered = new List<string>();

    private GameObject startPoint;
    private RoomLoad roomLoad;

    private int currentEnv;
    private int envCount;
    private int environmentNumber;

    private CB_InputController inputCtrl;
    private CB_ObjectChanges objChanges;
    private CB_UI UI;
    private CB_Utility util;
    private CB_SaveResults saveResults;

    private static Dictionary<string, int> bi;


    void Awake()
    {
        #region COMPONENTS INITIALIZATION IN AWAKE FUNC        
        inputCtrl = FindObjectOfType<CB_InputController>();
        objChanges = FindObjectOfType<CB_ObjectChanges>();
        UI = FindObjectOfType<CB_UI>();
        util = FindObjectOfType<CB_Utility>();
        saveResults = FindObjectOfType<CB_SaveResults>();

        roomLoad = GetComponentInChildren<RoomLoad>();
        #endregion
    }

    /// <summary>
    /// envsReOrdered must already be filled by InitLevels, or indexing the empty list throws.
    /// </summary>
    void Start()
    {
        LoadLevel(envsReOrdered[currentEnv]);
    }

    void Update()
    {
        
    }

    #region PUBLIC FUNCTIONS : CREATING ENV

    public void InitLevels(string str)
    {
        // The fixed order is built before the shuffled one because Shuffle reorders the stored
        // child lists in place.
        ConvertStringToOrderOfElements(str);
        envsOrdered = AddElementsToEnvLists(envs, false);
        envsReOrdered = AddElementsToEnvLists(envs, true);

        //DEBUGGING
        Debug.Log(string.Join(",", envsOrdered.ToArray()));
        Debug.Log(string.Join(",", envsReOrdered.ToArray()));
    }
    #endregion

    #region PUBLIC FUNCTIONS : GETTERS AND SETTERS

    public List<string> EnvsOrdered
    {
        get { return envsOrdered; }
        set { envsOrdered = value; }
    }

    public List<string> EnvsReOrdered
    {
        get { return envsReOrdered; }
        set { envsReOrdered = value; }
    }

    public int CurrentEnv
    {
        get { return currentEnv; }
    }

    public int EnvironmentNumber
    {
        get { return environmentNumber; }
    }

    #endregion

    #region PRIVATE FUNCTIONS : LOADING

    private void LoadLevel(string envToLoad)
    {
        Debug.Log("Next \nload file! " + envToLoad);

        // Uses currentEnv rather than envToLoad; both callers pass envsReOrdered[currentEnv].
        string fileName = GetLoadableEnvFileName();

        roomLoad.Load(fileName, false, true);

        // The room's color and position tables must be handed over before InitRoomChanges uses
        // them.
        objChanges.DicColorCB = roomLoad.DicColorCB;
        objChanges.DicPosCB = roomLoad.DicPosCB;

        objChanges.InitRoomChanges();

        SetPlayerControllerPosition();

        if (fileName == TextLevelName)
        {
            SetTextActive(true, dictEnvInfo[envToLoad]);
        }
    }

    private string GetLoadableEnvFileName()
    {
        string currentEnvName = CurrentEnvName();
        if (dictEnvType[currentEnvName] == EnvType.Text)
        {
            return TextLevelName;
        }
        else
        {
            return dictEnvInfo[currentEnvName];
        }
    }



    #endregion

    #region PRIVATE FUNCTIONS : HELPERS =====================================
    /// <summary>
    /// Ordered [env0,env1,env2], shuffled [env2,env0,env1] and currentEnv 0 give 2.
    /// </summary>
    public int CurrentLevelFixedPosition()
    {
        var currentEnvName = envsReOrdered[currentEnv];
        return envsOrdered.IndexOf(currentEnvName);
    }

    public string CurrentEnvFileName()
    {
        return dictEnvInfo[envsReOrdered[currentEnv]];
    }

    public string CurrentEnvName()
    {
        return envsReOrdered[currentEnv];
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

            // Deactivating the used start point keeps later tag searches from returning it, since
            // they skip inactive objects.
            startPoint.SetActive(false);
        }
        else
        {
            Debug.LogWarning("Start position not found, reset to center!");

            float h = playerControllerCB.GetComponent<CharacterController>().height;

            // With a controller height of 2 the player is placed at (0, 1.1, 0), just above the
            // floor.
            playerControllerCB.transform.position = new Vector3(0f, h / 2f + 0.1f, 0f);
            playerControllerCB.transform.rotation = Quaternion.identity;
        }

        Debug.Log("Player pos:" + playerControllerCB.transform.position.ToString());
    }
    #endregion

    #region PRIVATE FUNCTIONS : INIT LEVEL =================
    public void LoadNextLevel()
    {
        // Text pages neither count in environmentNumber nor save results; every other element does
        // both once it is finished.
        if (currentEnv >= 0 && currentEnv <= util.LevelsCount)
        {
            if (dictEnvType[envsReOrdered[currentEnv]] != EnvType.Text)
            {
                environmentNumber += 1;

                saveResults.SaveResults();
            }
        }

        currentEnv++;
        // Past the last element the final results are written and the main menu scene is loaded.
        if (currentEnv == envsReOrdered.Count)
        {
            saveResults.SaveFinalResults();
            inputCtrl.IsReadyForNextLvl = false;
            Application.LoadLevel("Mainmenu");
        }
        else
        {
            // Resetting before LoadLevel starts the new room with cleared timers, end state and UI
            // flags.
            inputCtrl.ResetVarsToDefault();
            objChanges.ResetVarsToDefault();
            UI.ResetVarsToDefault();

            LoadLevel(envsReOrdered[currentEnv]);
        }
    }
    #endregion PRIVATE FUNCTIONS

    #region PRIVATE FUNCTIONS : INIT ORDER OF ELEMENTS IN ENV FILE =================

    /// <summary>
    /// Splits elements on '{', '|' and '}', raising the tier at each '{' and lowering it at each
    /// '}'. For "{Random{Environment=a|Environment=b}}", random0 is added at the top level and
    /// opens a group, then env1 and env2 become its children, and the closing brace pops it.
    /// </summary>
    public void ConvertStringToOrderOfElements(string order)
    {
        // The first character is dropped, so the string must begin with the outer '{'.
        string orderBody = order.Substring(1, order.Length - 1);
        int tier = 1;
        int strBeginIndex = 0;

        List<string> environments = new List<string>();
        List<string> groups = new List<string>();

        Debug.Log(orderBody);

        for (int i = 0; i < orderBody.Length; i++)
        {
            if (orderBody[i].Equals('{'))
            {
                AddOrderOfEnvElem(orderBody.Substring(strBeginIndex, i - strBeginIndex), tier, ref environments, ref groups);
                strBeginIndex = i + 1;
                tier++;
            }
            else if (orderBody[i].Equals('|'))
            {
                // A '|' right after a closing brace has no element text before it.
                if (!orderBody[i - 1].Equals('}'))
                {
                    AddOrderOfEnvElem(orderBody.Substring(strBeginIndex, i - strBeginIndex), tier, ref environments, ref groups);
                }
                strBeginIndex = i + 1;
            }
            else if (orderBody[i].Equals('}'))
            {
                // A '}' right after another brace has no element text before it, so it only closes
                // the tier.
                if (!orderBody[i - 1].Equals('}') && !orderBody[i - 1].Equals('{'))
                {
                    AddOrderOfEnvElem(orderBody.Substring(strBeginIndex, i - strBeginIndex), tier, ref environments, ref groups);
                    tier--;
                }
                else
                {
                    tier--;
                }

                strBeginIndex = i + 1;

                // Closing a brace pops the innermost open group, so later elements go to the
                // enclosing one.
                if (groups.Count != 0)
                {
                    groups.RemoveAt(groups.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// Only the text before the first '=' chooses the type, and each element gets a unique name
    /// from the shared counter envCount.
    /// </summary>
    private void AddOrderOfEnvElem(string elem, int tier, ref List<string> listEnvs, ref List<string> listGroups)
    {
        string[] elemArr = elem.Split('=');

        string elemType = elemArr[0];
        string envName = "noname";
        switch (elemType)
        {
            case "Text":
                envName = "text" + envCount;
                envCount += 1;
                dictEnvInfo.Add(envName, elemArr[1]);
                dictEnvType.Add(envName, EnvType.Text);
                break;
            case "Environment":
                envName = "env" + envCount;
                envCount += 1;
                dictEnvInfo.Add(envName, elemArr[1]);
                dictEnvType.Add(envName, EnvType.Environment);
                dictIsEnvUsedForTest.Add(envName, false);
                listEnvs.Add(envName);
                break;
            case "Test":
                envName = "test" + envCount;
                envCount += 1;
                dictEnvInfo.Add(envName, elemArr[1]);
                dictEnvType.Add(envName, EnvType.Test);

                //z listy aktualnych środowisk trzeba znależć jakieś o takiej samej nazwie i oznaczyć je
                //aby nie zostało wybrane ponownie
                string usedEnvName = LookForSuitableEnv(envName, listEnvs);
                dictIsEnvUsedForTest[usedEnvName] = true;

                break;
            case "Ordered":
                envName = "ordered" + envCount;
                envCount += 1;
                dictEnvType.Add(envName, EnvType.Ordered);
                break;
            case "Random":
                envName = "random" + envCount;
                envCount += 1;
                dictEnvType.Add(envName, EnvType.Random);
                break;
            default:
                break;
        }

        // Inside an open group, the element becomes a child of the innermost group.
        int count = listGroups.Count;

        if (count > 0)
        {
            Debug.Log("groups count: " + count);
            string groupName = listGroups[count - 1];

            Debug.Log("Added item: " + envName + " to group: " + groupName);

            //ADD ELEMENT TO GROUP
            if (dictGroupChildren.ContainsKey(groupName))
            {
                List<string> childList = dictGroupChildren[groupName];
                childList.Add(envName);
                dictGroupChildren[groupName] = childList;
            }
            else
            {
                List<string> childList = new List<string>();
                childList.Add(envName);
                dictGroupChildren.Add(groupName, childList);
            }
        }
        else
        {
            // Outside any group, the name goes to the field envs read by InitLevels. listEnvs
            // instead collects every room for test matching.
            envs.Add(envName);
        }

        // A group is opened only after it is registered, so it belongs to its parent while the
        // following elements become its children.
        if (dictEnvType[envName] == EnvType.Ordered || dictEnvType[envName] == EnvType.Random)
        {
            listGroups.Add(envName);
        }


    }

    private string LookForSuitableEnv(string tempName, List<string> listEnvs)
    {
        string envTempPrefixName = dictEnvInfo[tempName].Split(',')[1];

        // Scanning from the end picks the most recently added matching room.
        for (int i = listEnvs.Count - 1; i >= 0; i--)
        {
            string envName = listEnvs[i];
            if (envTempPrefixName.Equals(dictEnvInfo[envName]) && !dictIsEnvUsedForTest[envName])
            {
                return envName;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Takes the last input element each step: a group is replaced by its children appended at the
    /// end, and a leaf is moved to the front of the output, so leaf order is kept. [env0, ordered1]
    /// with children [env2, env3] becomes [env0, env2, env3].
    /// </summary>
    private List<string> AddElementsToEnvLists(List<string> envs, bool randomize)
    {
        List<string> envsInput = new List<string>();
        envsInput.AddRange(envs);

        Debug.LogWarning("Envs input count=" + envsInput.Count);

        List<string> envsOutput = new List<string>();

        while (envsInput.Count != 0)
        {
            string env = envsInput[envsInput.Count - 1];

            Debug.Log(env + " count=" + envsInput.Count);

            if (dictEnvType[env] == EnvType.Ordered)
            {
                List<string> elems = null;
                dictGroupChildren.TryGetValue(env, out elems);

                envsInput.Remove(env);

                if (elems != null)
                {
                    envsInput.AddRange(elems);
                }
            }
            else if (dictEnvType[env] == EnvType.Random)
            {
                List<string> elems = null;
                dictGroupChildren.TryGetValue(env, out elems);
                if (elems != null)
                {
                    if (randomize)
                    {
                        // Shuffle reorders the list stored in dictGroupChildren itself, not a
                        // copy.
                        elems = Shuffle(elems);
                    }
                    envsInput.AddRange(elems);
                }

                envsInput.Remove(env);
            }
            else
            {
                envsInput.Remove(env);
                envsOutput.Insert(0, env);
            }
        }

        return envsOutput;
    }

    /// <summary>
    /// Fisher–Yates shuffle: Random.Range with integers excludes the upper bound, so each position
    /// i swaps with a random index from i to Count-1.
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

    private void SetTextActive(bool b, string str)
    {
        textElemInst = Instantiate(textElem);

        if (textElemInst != null)
        {
            textElemInst.SetActive(b);
            textElemInst.tag = "addedObject";
            TextMesh textMesh = textElemInst.GetComponent<TextMesh>();

            Debug.Log("Text elem:" + textElemInst.name + ", textMesh.text:" + textMesh.text);

            if (textMesh != null)
            {
                // "A<br/>B<br/><br/>C" becomes the lines A, B and C, because empty pieces are
                // dropped before joining with newlines.
                string[] txtStringArr = str.Split(new string[] { "<br/>" }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string el in txtStringArr)
                {
                    Debug.Log(el);
                }

                textMesh.text = string.Join("\n", txtStringArr);
            }
        }
    }
    #endregion PRIVATE FUNCTIONS
}
