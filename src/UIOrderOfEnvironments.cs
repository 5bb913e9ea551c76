/*
 * Lets a user build an experiment order as a tree of Text, Environment and Test steps nested in
 * Ordered and Random groups, shows it as prefab rows, and converts it to and from a
 * brace-delimited string. The tree is stored flat: elementsList holds names in display order, and
 * dictionaries keyed by those names hold each one's tier (1 to 3), type and, for leaves, an info
 * string; an element's children are the run right after it with higher tiers. Canvas OK buttons
 * route through AddElementToList to add or edit, and every change ends with PopulateList
 * rebuilding the rows. Tests link to an earlier environment, and per-environment usage counts
 * block changes that would break that link.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Expects ListOrderOfEnvs, OrderStart, OrderOfEnvs and MenuAdd to be active when Awake runs, since
/// GameObject.Find only returns active objects, and one UIEnvironment, UIExperiment and PopUp in
/// the scene.
/// </summary>
public class UIOrderOfEnvironments : MonoBehaviour
{
    /// <summary>
    /// PopulateList picks among these fourteen row prefabs by the current element's tier, the tier
    /// of the element after it in the list and previousStyle; each needs a Button with at least one
    /// Text child, and a second Text receives the environment label.
    /// </summary>
    [SerializeField]
    public GameObject orderElem1;
    [SerializeField]
    public GameObject orderElem2;
    [SerializeField]
    public GameObject orderElem3;
    [SerializeField]
    public GameObject orderElem3_1;
    [SerializeField]
    public GameObject orderElem4;
    [SerializeField]
    public GameObject orderElem4_1;
    [SerializeField]
    public GameObject orderElem5;
    [SerializeField]
    public GameObject orderElem5_1;
    [SerializeField]
    public GameObject orderElem5_2;
    [SerializeField]
    public GameObject orderElem5_3;
    [SerializeField]
    public GameObject orderElem6;
    [SerializeField]
    public GameObject orderElem6_1;
    [SerializeField]
    public GameObject orderElem6_2;
    [SerializeField]
    public GameObject orderElem6_3;

    /// <summary>
    /// Row-style state carried between PopulateList iterations: the variant (0 to 3) chosen for the
    /// row just placed below the current one; -1 only before the first build.
    /// </summary>
    private int previousStyle = -1;
    /// <summary>
    /// Tier of the selected element, refreshed by AddNewElementToList to decide the new element's
    /// tier.
    /// </summary>
    private int selectedTier;
    /// <summary>
    /// Tier of the element handled in the previous PopulateList iteration, which is the next
    /// visible element in list order; 0 when there is none yet.
    /// </summary>
    private int previousTier;
    /// <summary>
    /// Name of the element drawn in the previous PopulateList iteration; MoveElement declares a
    /// local with the same name.
    /// </summary>
    private string previousElem = string.Empty;

    /// <summary>
    /// Buttons currently coloured as selected in the order list and in the add-environment list,
    /// kept so the next selection can colour them back.
    /// </summary>
    private Button buttonPrevSelected, buttonPrevSelectedEnv;

    /// <summary>
    /// Element names in display order: a flat preorder of the tree where each element's children
    /// are the contiguous run after it with a greater tier. Names are a type prefix plus a counter,
    /// such as env3.
    /// </summary>
    private List<string> elementsList;

    /// <summary>
    /// Tier per element: 1 at top level, 2 inside a top-level group, 3 inside a nested group.
    /// </summary>
    private Dictionary<string, int> dictElemTier;
    /// <summary>
    /// Type per element name; every name in elementsList has an entry.
    /// </summary>
    private Dictionary<string, UIOrderOfEnvironments.Type> dictElemType;
    /// <summary>
    /// Info per Text, Environment and Test element; groups have none. Text holds lines joined by
    /// &lt;br/&gt;, Environment the string picked in the add-environment list, Test
    /// 'Method,envFile,envID,seconds' plus any distractor names.
    /// </summary>
    private Dictionary<string, string> dictElemInfo;
    /// <summary>
    /// Per environment, how many Test elements link to it; delete and edit warnings check whether
    /// it is above zero.
    /// </summary>
    private Dictionary<string, int> dictIsEnvUsedForTest;
    /// <summary>
    /// Per environment, the numeric ID shown as Name(ID) in labels; taken from envCount, so a
    /// deleted environment's ID is not handed out again until a load resets the counter.
    /// </summary>
    private Dictionary<string, int> dictEnvID;
    /// <summary>
    /// Maps each environment button on the test canvas, buttonTestFromEnv included, to the
    /// environment element it currently stands for; SwapButtonTexts swaps entries along with
    /// labels.
    /// </summary>
    private Dictionary<Button, string> dictButtonRefToElem;
    /// <summary>
    /// Per Test element, the name of the environment element it links to.
    /// </summary>
    private Dictionary<string, string> dictTestRefToEnv;

    /// <summary>
    /// Parent of the order rows; PopulateList keeps its first child and ends by moving orderStart
    /// to the front.
    /// </summary>
    private GameObject parentRefOfList;
    private GameObject UIOrderOfEnvs, UIMenuAdd, orderStart;

    private UIEnvironment uiEnvironment;
    private UIExperiment uiExperiment;
    private PopUp popUp;

    #region addCanvases

    /// <summary>
    /// Add canvases are shown and hidden through Canvas.enabled, so their objects stay active and
    /// GetComponentsInChildren keeps finding their buttons, toggles and input fields.
    /// </summary>
    [SerializeField]
    public Canvas canvasAddText;
    [SerializeField]
    public Canvas canvasAddEnvironment;
    [SerializeField]
    public Canvas canvasAddTest;
    [SerializeField]
    public Canvas canvasAddDistractor;

    /// <summary>
    /// Cloned once for each environment on the test canvas other than the default one.
    /// </summary>
    [SerializeField]
    public Button buttonTestEnvPrefab;
    /// <summary>
    /// Cloned once per level object on the distractor canvas; its Text holds the object name that
    /// GetSelectedDistractors reads back.
    /// </summary>
    [SerializeField]
    public Button buttonDistractorPrefab;
    /// <summary>
    /// Main environment button on the test canvas: its label names the environment the test will
    /// use, and list buttons swap their labels into it when clicked.
    /// </summary>
    private Button buttonTestFromEnv; 
    /// <summary>
    /// Ordering buttons found by object name in InitButtons; SelectElemAndButton and
    /// ToggleOrderOfEnvButtons change their interactable state.
    /// </summary>
    private Button buttonAdd, buttonEdit, buttonDuplicate, buttonDelete, //orderingBtns
                   buttonAddOrdered, buttonAddRandom, buttonAddTest,
                   buttonName, buttonTag, buttonObjects, buttonRooms, buttonLastModified;
    private InputField inputAddText;

    /// <summary>
    /// Set only when a method toggle turns on; until then it holds RecField, the enum default. Its
    /// name becomes field 0 of test info.
    /// </summary>
    private TestMethod selectedTestMethod;

    /// <summary>
    /// Matched to TestMethod names in SelectTestMethodAndEnv when a test is edited.
    /// </summary>
    private Toggle toggleRecField, toggleRecYN, toggleFreeType, toggleFreeRecord, toggleCued;
    /// <summary>
    /// Seconds stored as field 3 of test info; empty text is saved as 0.
    /// </summary>
    private InputField inputTestTimeLimit;

    #endregion

    /// <summary>
    /// Counters that make element names unique; they only grow until ConvertStringToOrderOfElements
    /// resets them, and envCount also supplies environment IDs.
    /// </summary>
    private int textCount, envCount, testCount, orderedCount, randomCount;
    /// <summary>
    /// True while a canvas opened by EditElement is showing, so that canvas's OK button edits
    /// selectedElem instead of adding; Cancel buttons and EditElementInfo clear it.
    /// </summary>
    private bool isElementEditActive;
    /// <summary>
    /// selectedElem is the order-list selection, empty meaning the start row; selectedEnvironment
    /// is the pick in the add-environment list.
    /// </summary>
    private string selectedElem = string.Empty, selectedEnvironment, selectedTestFromEnv, selectedTestFromEnvElemName;

    /// <summary>
    /// The ButtonAddTest button of the order panel, assigned in InitButtons.
    /// </summary>
    public Button ButtonAddTest { get { return buttonAddTest; } }

    //distractor method components
    private GameObject parentRefAddEnvs, parentRefTestFromEnvList;
    /// <summary>
    /// Lists on the distractor canvas; clicking a button moves it between the two, and
    /// GetSelectedDistractors reads the chosen one.
    /// </summary>
    private VerticalLayoutGroup groupAvailableObjs, groupChosenObjs;
    /// <summary>
    /// Every prefab under the Resources folder LevelObjects, loaded once; only their names are
    /// used.
    /// </summary>
    private GameObject[] gameObjectsAvailable;

    /// <summary>
    /// Selection colours; colorTone has zero alpha, so ColorSelectedButton shifts only RGB.
    /// </summary>
    Color colorEnabled = Color.yellow,
        colorDisabled = new Color(0.8f,0.8f,0.8f,1), 
        colorTone = new Color(0.1f, 0.1f, 0.1f, 0f);

    /// <summary>
    /// Order matters: the lookups come before InitAddCanvases, which uses uiEnvironment to sort the
    /// environment list, and InitButtons runs last because its initial SelectElemAndButton needs
    /// the ordering buttons already assigned.
    /// </summary>
    private void Awake()
    {
        parentRefOfList = GameObject.Find("ListOrderOfEnvs");
        orderStart = GameObject.Find("OrderStart");
        UIOrderOfEnvs = GameObject.Find("OrderOfEnvs");
        UIMenuAdd = GameObject.Find("MenuAdd");

        uiEnvironment = FindObjectOfType<UIEnvironment>();
        uiExperiment = FindObjectOfType<UIExperiment>();
        popUp = FindObjectOfType<PopUp>();

        InitAddCanvases();

        elementsList = new List<string>();
        dictElemTier = new Dictionary<string, int>();
        dictElemType = new Dictionary<string, UIOrderOfEnvironments.Type>();
        dictElemInfo = new Dictionary<string, string>();
        dictIsEnvUsedForTest = new Dictionary<string, int>();
        dictEnvID = new Dictionary<string, int>();
        dictButtonRefToElem = new Dictionary<Button, string>();
        dictTestRefToEnv = new Dictionary<string, string>();

        InitButtons();
    }

    /// <summary>
    /// Pressing S builds the indented readable listing, which here only reaches the log.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            ConvertOrderOfElementsToReadableString();
        }
    }

    /// <summary>
    /// Wires the order panel buttons by object name; unmatched names only log a warning. Up and
    /// down share MoveElement, down passing false, and ButtonOrderAdd gets no listener, only
    /// interactable changes.
    /// </summary>
    private void InitButtons()
    {
        foreach (Button b in UIOrderOfEnvs.GetComponentsInChildren<Button>())
        {
            switch (b.name)
            {
                case "ButtonAddText":
                    b.onClick.AddListener(() => { EnableCanvasViaType(Type.Text); });
                    break;
                case "ButtonAddEnvironment":
                    b.onClick.AddListener(() => { EnableCanvasViaType(Type.Environment); });
                    break;
                case "ButtonAddTest":
                    buttonAddTest = b;
                    buttonAddTest.onClick.AddListener(() => { EnableCanvasViaType(Type.Test); });
                    break;
                case "ButtonAddOrdered":
                    buttonAddOrdered = b;
                    buttonAddOrdered.onClick.AddListener(() => { AddElementToList(Type.Ordered); });
                    break;
                case "ButtonAddRandom":
                    buttonAddRandom = b;
                    buttonAddRandom.onClick.AddListener(() => { AddElementToList(Type.Random); });
                    break;
                case "ButtonOrderAdd":
                    buttonAdd = b; break;
                case "ButtonOrderDuplicate":
                    buttonDuplicate = b;
                    buttonDuplicate.onClick.AddListener(() => { DuplicateElement(); });
                    break;
                case "ButtonOrderDelete":
                    buttonDelete = b;
                    buttonDelete.onClick.AddListener(() => { DeleteElement(); });
                    break;
                case "ButtonOrderEdit":
                    buttonEdit = b;
                    buttonEdit.onClick.AddListener(() => { EditElement(); });
                    break;
                case "ButtonOrderUp":
                    b.onClick.AddListener(() => { MoveElement(); });
                    break;
                case "ButtonOrderDown":
                    b.onClick.AddListener(() => { MoveElement(false); });
                    break;
                default:
                    Debug.LogWarning("No such button matched: " + b.name);
                    break;
            }
        }
        // GetComponentsInChildren skips inactive objects by default, so MenuAdd is hidden only
        // after the scan above has run.
        UIMenuAdd.SetActive(false);

        // The start row selects the empty element, so new elements are appended at tier 1.
        Button tempButton = orderStart.GetComponentInChildren<Button>();
        tempButton.onClick.AddListener(() => { SelectElemAndButton(string.Empty, tempButton); });

        // Starting setup
        SelectElemAndButton(string.Empty, tempButton);
    }

    #region addCanvases

    /// <summary>
    /// Wires the add canvases by child object name. The Text, Environment and Test OK buttons all
    /// call AddElementToList, which adds or edits depending on isElementEditActive; each Cancel
    /// only hides its canvas and clears that flag.
    /// </summary>
    private void InitAddCanvases()
    {
        #region text
        inputAddText = canvasAddText.GetComponentInChildren<InputField>();
        foreach (Button b in canvasAddText.GetComponentsInChildren<Button>())
        {
            switch (b.name)
            {
                case "ButtonAddText":
                    b.onClick.AddListener(() => { AddElementToList(Type.Text); });
                    break;
                case "ButtonCancel":
                    b.onClick.AddListener(() => { DisableCanvasAndElemEdit(canvasAddText); });
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region environment
        // The first VerticalLayoutGroup on the environment canvas is where uiEnvironment lists and
        // sorts loadable environments.
        parentRefAddEnvs = canvasAddEnvironment.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
        foreach (Button b in canvasAddEnvironment.GetComponentsInChildren<Button>())
        {
            switch (b.name)
            {
                case "ButtonAddEnv":
                    b.onClick.AddListener(() => { AddElementToList(Type.Environment); });
                    break;
                case "ButtonCancel":
                    b.onClick.AddListener(() => { DisableCanvasAndElemEdit(canvasAddEnvironment); });
                    break;
                case "ButtonName":
                    buttonName = b;
                    buttonName.onClick.AddListener(() => { uiEnvironment.SortLoadableEnvList(UIEnvironment.sortButtons.Name, buttonName, parentRefAddEnvs); });
                    break;
                case "ButtonTag":
                    buttonTag = b;
                    buttonTag.onClick.AddListener(() => { uiEnvironment.SortLoadableEnvList(UIEnvironment.sortButtons.Tag, buttonTag, parentRefAddEnvs); });
                    // Besides wiring, the tag sort runs once now so the list starts sorted by tag.
                    uiEnvironment.SortLoadableEnvList(UIEnvironment.sortButtons.Tag, buttonTag, parentRefAddEnvs);
                    break;
                case "ButtonRooms":
                    buttonRooms = b;
                    buttonRooms.onClick.AddListener(() => { uiEnvironment.SortLoadableEnvList(UIEnvironment.sortButtons.Rooms, buttonRooms, parentRefAddEnvs); });
                    break;
                case "ButtonObjects":
                    buttonObjects = b;
                    buttonObjects.onClick.AddListener(() => { uiEnvironment.SortLoadableEnvList(UIEnvironment.sortButtons.Objects, buttonObjects, parentRefAddEnvs); });
                    break;
                case "ButtonLastModified":
                    buttonLastModified = b;
                    buttonLastModified.onClick.AddListener(() => { uiEnvironment.SortLoadableEnvList(UIEnvironment.sortButtons.LastModified, buttonLastModified, parentRefAddEnvs); });
                    break;
                default:
                    Debug.LogWarning("canvasAdd not matched buttons: " + b.name);
                    break;
            }
        }
        #endregion

        #region test
        // Each toggle passes only its turn-on to SetSelectedToggle, so the method saved is the
        // last one switched on.
        foreach (Toggle t in canvasAddTest.GetComponentsInChildren<Toggle>())
        {
            switch (t.name)
            {
                case "ToggleRecField":
                    toggleRecField = t;
                    toggleRecField.onValueChanged.AddListener((bool value) => { SetSelectedToggle(value, TestMethod.RecField); });
                    break;
                case "ToggleRecYN":
                    toggleRecYN = t;
                    toggleRecYN.onValueChanged.AddListener((bool value) => { SetSelectedToggle(value, TestMethod.RecYN); });
                    break;
                case "ToggleFreeType":
                    toggleFreeType = t;
                    toggleFreeType.onValueChanged.AddListener((bool value) => { SetSelectedToggle(value, TestMethod.FreeType); });
                    break;
                case "ToggleFreeRecord":
                    toggleFreeRecord = t;
                    toggleFreeRecord.onValueChanged.AddListener((bool value) => { SetSelectedToggle(value, TestMethod.FreeRecord); });
                    break;
                case "ToggleCued":
                    toggleCued = t;
                    toggleCued.onValueChanged.AddListener((bool value) => { SetSelectedToggle(value, TestMethod.Cued); });
                    break;
                default:
                    Debug.LogWarning("Toggle not matched: " + t.name);
                    break;
            }
        }
        // The first InputField on the test canvas holds the time limit, starting at 0.
        inputTestTimeLimit = canvasAddTest.GetComponentInChildren<InputField>();
        inputTestTimeLimit.text = "0";

        // Captured before being deactivated because GetComponentInChildren skips inactive objects;
        // SelectTestMethodAndEnv shows it again when a test is edited.
        parentRefTestFromEnvList = canvasAddTest.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
        parentRefTestFromEnvList.SetActive(false);
        foreach (Button b in canvasAddTest.GetComponentsInChildren<Button>())
        {
            switch (b.name)
            {
                case "ButtonAddTest":
                    b.onClick.AddListener(() => { AddElementToList(Type.Test); });
                    break;
                case "ButtonCancel":
                    b.onClick.AddListener(() => { DisableCanvasAndElemEdit(canvasAddTest); });
                    break;
                // No listener here: list buttons swap their labels into this one.
                case "ButtonTestFromEnv":
                    buttonTestFromEnv = b;
                    break;
                // Shows the distractor canvas without rebuilding it, so picks made earlier survive
                // reopening.
                case "ButtonAddDistractor":
                    b.onClick.AddListener(() => { canvasAddDistractor.enabled = true; });
                    break;
                default:
                    break;
            }
        }

        // The two distractor lists are told apart by the names of their layout group objects.
        foreach (VerticalLayoutGroup gr in canvasAddDistractor.GetComponentsInChildren<VerticalLayoutGroup>())
        {
            switch (gr.name)
            {
                case "AvailableObjects":
                    groupAvailableObjs = gr;
                    break;
                case "ChosenObjects":
                    groupChosenObjs = gr;
                    break;
                default:
                    break;
            }
        }
        foreach (Button b in canvasAddDistractor.GetComponentsInChildren<Button>())
        {
            switch (b.name)
            {
                // OK only hides the canvas; the chosen list stays as it is and is read when the
                // test is saved.
                case "ButtonAdd":
                    b.onClick.AddListener(() => { canvasAddDistractor.enabled = false; });
                    break;
                case "ButtonCancel":
                    // Cancel rebuilds both lists from selectedElem's stored info and hides the
                    // canvas, dropping unsaved moves.
                    b.onClick.AddListener(() => { PopulateDistractorCanvas(false); });
                    break;
                default:
                    break;
            }
        }
        // The path is relative to a Resources folder.
        gameObjectsAvailable = Resources.LoadAll<GameObject>("LevelObjects/");
        #endregion
    }

    /// <summary>
    /// Used by every Cancel button so the next OK on any add canvas adds rather than edits.
    /// </summary>
    private void DisableCanvasAndElemEdit(Canvas canvas)
    {
        canvas.enabled = false;
        isElementEditActive = false;
    }

    /// <summary>
    /// Shows an add canvas; Environment refreshes the loadable list first, and Test first needs at
    /// least one environment before the insertion point.
    /// </summary>
    private void EnableCanvasViaType(UIOrderOfEnvironments.Type type)
    {
        switch (type)
        {
            case UIOrderOfEnvironments.Type.Text:
                canvasAddText.enabled = true;
                break;
            case UIOrderOfEnvironments.Type.Environment:
                uiEnvironment.PopulateLoadableLevels(parentRefAddEnvs, true);
                canvasAddEnvironment.enabled = true;
                break;
            case UIOrderOfEnvironments.Type.Test:
                // Environments from the list start through the end of the selected element's
                // subtree, which is where a new test would be inserted.
                List<string> envs = GetSuitableEnvironments(selectedElem);
                if (envs.Count == 0)
                {
                    // With none, only a warning shows and the test canvas stays hidden.
                    popUp.ConfirmPopUp("WARNING!", "Please add at least one environment before testing method.");
                    return;
                }
                // Resets the environment choice to the last suitable environment and the
                // distractor lists to selectedElem's stored distractors before the canvas appears.
                PopulateListTestFromEnv(envs);
                PopulateDistractorCanvas(false);
                canvasAddTest.enabled = true;
                break;
            default:
                break;
        }
    }

    #endregion
    #region test-canvas-something

    /// <summary>
    /// Rebuilds both distractor lists from every level object: names already listed in
    /// selectedElem's info go to Chosen, the rest to Available, then canvas visibility is set.
    /// Destroy is deferred to the end of the frame, so the removal loops keep valid indices while
    /// running.
    /// </summary>
    void PopulateDistractorCanvas(bool enable = true)
    {
        //get rid of old list
        for (int i = 0; i < (groupAvailableObjs.transform).childCount; i++)
        {
            Destroy(groupAvailableObjs.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < (groupChosenObjs.transform).childCount; i++)
        {
            Destroy(groupChosenObjs.transform.GetChild(i).gameObject);
        }
        // When editing a test these are its saved distractors; for a new test selectedElem is only
        // the insertion point.
        List<string> distractors = GetDistractorsOfEnv(selectedElem);
        foreach (GameObject go in gameObjectsAvailable)
        {
            if (distractors.Contains(go.name))
            {
                InitDistractorButton(go.name, groupChosenObjs);
            }else
                InitDistractorButton(go.name, groupAvailableObjs);
        }
        canvasAddDistractor.enabled = enable;
    }

    /// <summary>
    /// Creates one distractor button labelled with the object name under the given list; clicking
    /// it moves it to the other list.
    /// </summary>
    void InitDistractorButton(string name, VerticalLayoutGroup group)
    {

        Button tempButton = Instantiate<Button>(buttonDistractorPrefab);
        Text text = tempButton.GetComponentInChildren<Text>();
        text.text = name;
        tempButton.transform.SetParent(group.transform, false);
        tempButton.onClick.AddListener(() => { SwapParents(tempButton); });
    }

    /// <summary>
    /// Decides the current list from the nearest VerticalLayoutGroup above the button and moves it
    /// to the other one.
    /// </summary>
    void SwapParents(Button tempButton)
    {
        if (tempButton.GetComponentInParent<VerticalLayoutGroup>().Equals(groupChosenObjs))
        {
            tempButton.transform.SetParent(groupAvailableObjs.transform, false);
        }
        else
        {
            tempButton.transform.SetParent(groupChosenObjs.transform, false);
        }
    }

    /// <summary>
    /// get distractor names from element string as list
    /// </summary>
    /// <param name="elem"></param>
    /// <returns></returns>
    private List<string> GetDistractorsOfEnv(string elem)
    {
        // Distractors are the comma fields from index 4 on, as appended by GetSelectedDistractors:
        // 'Cued,Room.lvl,0,30,Chair,Lamp' gives [Chair, Lamp]. A missing key or fewer than five
        // fields gives an empty list.
        if (dictElemInfo.ContainsKey(elem))
        {
            string info = dictElemInfo[elem];
            string[] txt = info.Split(',');
            int length = txt.Length;
            if (length < 5)
            {
                return new List<string>();
            }
            else
                return txt.ToList().GetRange(4, length - 4);
            
        }
        return new List<string>();
    }

    //test-canvas region ends 

    #endregion

    private void SetSelectedToggle(bool value, TestMethod testMethod)
    {
        // Turn-off events are ignored, so moving from one toggle to another leaves the method that
        // was turned on.
        if (value)
        {
            selectedTestMethod = testMethod;
            Debug.Log("Selected test method: " + testMethod.ToString());
        }
    }

    #region create-edit elements

    /// <summary>
    /// Shared entry point for the canvas OK buttons and the Ordered/Random buttons: in edit mode
    /// the selected element is updated, otherwise a new element is inserted.
    /// </summary>
    private void AddElementToList(UIOrderOfEnvironments.Type type)
    {
        if (isElementEditActive)
        {
            EditElementInfo(type);
        }
        else
            AddNewElementToList(type);
    }

    /// <summary>
    /// Rewrites selectedElem's info from the canvas EditElement opened; list position and tier stay
    /// the same.
    /// </summary>
    private void EditElementInfo(UIOrderOfEnvironments.Type type)
    {
        string name = selectedElem, info;
        switch (type)
        {
            case Type.Text:
                if (inputAddText.text.Equals(string.Empty))
                {
                    popUp.ConfirmPopUp("WARNGING!", "Please fill TEXT field!");
                    return;
                }
                // Newlines become <br/> so stored text stays on one line; 'a\nb' is stored as
                // 'a<br/>b', and EditElement reverses this.
                info = string.Join("<br/>", inputAddText.text.Split('\n'));
                dictElemInfo[name] = info;
                canvasAddText.enabled = false;
                break;
            case Type.Environment:
                // SelectEnvironmentButtonViaName preset selectedEnvironment to the current value,
                // so leaving the list untouched keeps the same info.
                dictElemInfo[name] = selectedEnvironment;
                // Tests linked to this environment get its new value in field 1 and its ID in
                // field 2, keeping their info consistent without reopening them.
                string[] testElems = GetTestElemsFromEnv(name);
                foreach (string s in testElems)
                {
                    string[] parts = dictElemInfo[s].Split(',');
                    parts[1] = dictElemInfo[name];
                    parts[2] = dictEnvID[name].ToString();
                    dictElemInfo[s] = string.Join(",", parts);
                }
                canvasAddEnvironment.enabled = false;
                break;
            case Type.Test:
                // The label reads 'Name(ID)'; the text before '(' plus .lvl becomes the file
                // field, so 'Room(2)' gives 'Room.lvl'.
                selectedTestFromEnv = buttonTestFromEnv.GetComponentInChildren<Text>().text.Split('(')[0] + ".lvl";
                // The environment element bound to the main button after any swaps made on the
                // canvas.
                string id = dictButtonRefToElem[buttonTestFromEnv];
                string timeUntilSkip = inputTestTimeLimit.text;
                if (timeUntilSkip.Equals(string.Empty))
                {
                    timeUntilSkip = "0";
                }
                // Info layout is method, environment file, environment ID, seconds, then
                // distractors: Cued, Room.lvl, ID 2 and 30 seconds give 'Cued,Room.lvl,2,30'.
                info = selectedTestMethod.ToString() + "," + selectedTestFromEnv + "," + dictEnvID[id] + "," + timeUntilSkip + GetSelectedDistractors();
                dictElemInfo[name] = info;
                // Usage moves from the old environment to the new one; incrementing before
                // decrementing nets zero when the environment did not change.
                dictIsEnvUsedForTest[id]++;
                string previousEnvId = dictTestRefToEnv[selectedElem];
                dictIsEnvUsedForTest[previousEnvId]--;
                dictTestRefToEnv[selectedElem] = id;
                canvasAddTest.enabled = false;
                break;
            default:
                break;
        }
        // Cleared so the next OK adds again.
        isElementEditActive = false;
        PopulateList();
        uiExperiment.ToggleInfoSaveCancel(true);
    }

    /// <summary>
    /// Creates a uniquely named element of the given type and places it relative to selectedElem:
    /// after a selected group's whole subtree one tier deeper, right after a selected leaf at the
    /// same tier, or at the end at tier 1 when the start row is selected.
    /// </summary>
    private void AddNewElementToList(UIOrderOfEnvironments.Type type)
    {
        string tempName = "noname", info;
        //Canvas skirtingas tipams

        switch (type)
        {
            case Type.Text:
                if (inputAddText.text.Equals(string.Empty))
                {
                    popUp.ConfirmPopUp("WARNGING!", "Please fill TEXT field!");
                    return;
                }
                // Post-increment: the first text element is text0 and leaves textCount at 1.
                tempName = "text" + textCount++;
                info = string.Join("<br/>", inputAddText.text.Split('\n'));
                dictElemInfo.Add(tempName, info);
                canvasAddText.enabled = false;
                break;
            case Type.Environment:
                // The counter value doubles as the environment's display ID.
                tempName = "env" + envCount;
                dictEnvID.Add(tempName, envCount);
                envCount++;
                dictElemInfo.Add(tempName, selectedEnvironment);
                // Starts unused; each Test linked to it raises the count.
                dictIsEnvUsedForTest.Add(tempName, 0);
                canvasAddEnvironment.enabled = false;
                break;
            case Type.Test:
                tempName = "test" + testCount++;
                // The test keeps the environment element itself, not only its file name, so later
                // edits and moves can check the pair.
                string id = dictButtonRefToElem[buttonTestFromEnv];
                selectedTestFromEnv = buttonTestFromEnv.GetComponentInChildren<Text>().text.Split('(')[0] + ".lvl";
                string timeUntilSkip = inputTestTimeLimit.text;
                if (timeUntilSkip.Equals(string.Empty))
                {
                    timeUntilSkip = "0";
                }
                info = selectedTestMethod.ToString() + "," + selectedTestFromEnv + "," + dictEnvID[id] + "," + timeUntilSkip + GetSelectedDistractors();
                dictElemInfo.Add(tempName, info);
                dictIsEnvUsedForTest[id]++;
                dictTestRefToEnv.Add(tempName, id);
                canvasAddTest.enabled = false;
                break;
            // Groups carry no info; their members are the elements later given a higher tier right
            // after them.
            case Type.Ordered:
                tempName = "ordered" + orderedCount;
                orderedCount++;
                break;
            case Type.Random:
                tempName = "random" + randomCount;
                randomCount++;
                break;
            default:
                break;
        }
        // A selected group takes the new element as its last child; a selected leaf takes it as
        // the next sibling.
        bool isElemCategory = IsElemGroup(selectedElem);

        if (!selectedElem.Equals(string.Empty))
        {
            // Example: [ordered0(1), text0(2), env0(2), text1(1)] with ordered0 selected:
            // FindRightSpotInList scans from index 1 and stops at text1 (tier 1), so the new
            // element goes to index 3 at tier 2, last inside the group.
            int j = elementsList.FindIndex(value => value == selectedElem);
            Debug.Log("selected elem: " + selectedElem);
            selectedTier = dictElemTier[selectedElem];
            if (isElemCategory)
            {
                j = FindRightSpotInList(elementsList, j, selectedTier);
            }
            else
            {
                j++;
            }
            elementsList.Insert(j, tempName);
        }
        else
        {
            // Start row selected: append at top level.
            selectedTier = 1;
            elementsList.Add(tempName);
        }
        // A selected group at tier 3 gives tier 3 instead of 4, capping depth; a selected leaf
        // gives its own tier.
        if (selectedTier == 3 || !isElemCategory)
        {
            dictElemTier.Add(tempName, selectedTier);
        }
        else
            dictElemTier.Add(tempName, selectedTier + 1);
        dictElemType.Add(tempName, type);

        PopulateList();
        uiExperiment.ToggleInfoSaveCancel(true);
    }

    /// <summary>
    /// Joins the labels in the Chosen list as ',Chair,Lamp', the leading comma letting it follow
    /// the four fixed test fields; returns empty when nothing is chosen.
    /// </summary>
    private string GetSelectedDistractors()
    {
        var buttons = groupChosenObjs.transform;
        List<string> list = new List<string>();
        for (int i = 0; i < buttons.childCount; i++)
        {
            var tempButton = buttons.GetChild(i).gameObject;
            string name = tempButton.GetComponentInChildren<Text>().text;
            list.Add(name);
        }
        if (list.Count != 0)
        {
            string result = "," + string.Join(",", list.ToArray());
            return result;
        }
        return string.Empty;
    }

    #endregion

    /// <summary>
    /// Rebuilds every row from elementsList. It walks the list backwards and makes each row the
    /// first sibling, so the final order matches the list, and each row's prefab depends on the row
    /// already placed below it through previousTier and previousStyle. Tests are skipped in CB
    /// experiments, and the row of selectedElem is coloured and stored as buttonPrevSelected.
    /// </summary>
    public void PopulateList()
    {
        Debug.Log("Populate list, elements= " + elementsList.Count);
        previousTier = 0;
        previousElem = string.Empty;
        // Starts at 1 to keep the first child; Destroy is deferred, so childCount and indices stay
        // put during the loop.
        for (int r = 1; r < parentRefOfList.transform.childCount; r++)
        {
            Destroy(parentRefOfList.transform.GetChild(r).gameObject);
        }

        for (int i = elementsList.Count - 1; i >= 0; i--)
        {
            var objName = elementsList[i];
            int tier = dictElemTier[objName];
            //do not show test canvases in CB mode!?
            if (uiExperiment.CurrentExp == UIExperiment.ExpType.CB && dictElemType[objName] == Type.Test)
                continue;
            GameObject tempObject = null;
            // A skipped test never becomes previousElem, so rows chain straight across it.
            if (!previousElem.Equals(string.Empty))
            {
                previousTier = dictElemTier[previousElem];
            }
            previousElem = objName;
            // previousTier 0 means this is the last visible element; a tier 1 element then uses
            // orderElem2 and sets style 0.
            if (previousTier == 0)
            {
                if (tier == 1)
                {
                    tempObject = Instantiate(orderElem2);
                    previousStyle = 0;
                }
                else if (tier == 2)
                {
                    tempObject = Instantiate(orderElem4_1);
                    previousStyle = 1;
                }
                else if (tier == 3)
                {
                    tempObject = Instantiate(orderElem6_3);
                    previousStyle = 3;
                }
            }
            else if (previousTier == 1)
            {
                if (tier == 1)
                {
                    tempObject = Instantiate(orderElem1);
                    previousStyle = 0;
                }
                else if (tier == 2)
                {
                    tempObject = Instantiate(orderElem4);
                    previousStyle = 0;
                }
                else if (tier == 3)
                {
                    tempObject = Instantiate(orderElem6_1);
                    previousStyle = 1;
                }
            }
            else if (previousTier == 2)
            {
                // From here on, previousStyle set by the row below also picks between prefab
                // variants.
                if (tier == 1)
                {
                    if (previousStyle == 0)
                    {
                        tempObject = Instantiate(orderElem1);
                        previousStyle = 0;
                    }
                    else
                    {
                        tempObject = Instantiate(orderElem2);
                        previousStyle = 0;
                    }
                }
                else if (tier == 2)
                {
                    if (previousStyle == 0)
                    {
                        tempObject = Instantiate(orderElem3);
                        previousStyle = 0;
                    }
                    else
                    {
                        tempObject = Instantiate(orderElem3_1);
                        previousStyle = 1;
                    }
                }
                else if (tier == 3)
                {
                    if (previousStyle == 0)
                    {
                        tempObject = Instantiate(orderElem6);
                        previousStyle = 0;
                    }
                    else
                    {
                        tempObject = Instantiate(orderElem6_2);
                        previousStyle = 2;
                    }
                }
            }
            else
            {
                // Remaining case: the row below is at tier 3.
                if (tier == 2)
                {
                    if (previousStyle == 0)
                    {
                        tempObject = Instantiate(orderElem3);
                        previousStyle = 0;
                    }
                    else if (previousStyle == 1)
                    {
                        tempObject = Instantiate(orderElem4);
                        previousStyle = 0;
                    }
                    else if (previousStyle == 2)
                    {
                        tempObject = Instantiate(orderElem3_1);
                        previousStyle = 1;
                    }
                    else
                    {
                        tempObject = Instantiate(orderElem4_1);
                        previousStyle = 1;
                    }
                }
                else if (tier == 3)
                {
                    if (previousStyle == 0)
                    {
                        tempObject = Instantiate(orderElem5);
                        previousStyle = 0;
                    }
                    else if (previousStyle == 1)
                    {
                        tempObject = Instantiate(orderElem5_1);
                        previousStyle = 1;
                    }
                    else if (previousStyle == 2)
                    {
                        tempObject = Instantiate(orderElem5_2);
                        previousStyle = 2;
                    }
                    else
                    {
                        tempObject = Instantiate(orderElem5_3);
                        previousStyle = 3;
                    }
                }
            }
            if (tempObject != null)
            {
                // The click handler captures the element name, so selecting a row needs no lookup.
                Button tempButton = tempObject.GetComponentInChildren<Button>();
                tempButton.onClick.AddListener(() => { SelectElemAndButton(objName, tempButton); });
                UIOrderOfEnvironments.Type objType = dictElemType[objName];
                Text[] texts = tempButton.GetComponentsInChildren<Text>();
                texts[0].text = objType.ToString();
                if (texts.Length > 1 && dictElemInfo.ContainsKey(objName))
                {
                    string envName = string.Empty;
                    string txt = dictElemInfo[objName];
                    if (objType == UIOrderOfEnvironments.Type.Environment || objType == UIOrderOfEnvironments.Type.Test)
                    {
                        // Label is the info up to its first '.', then the ID: environment
                        // 'Room.lvl' with ID 2 shows 'Room(2)', and test 'Cued,Room.lvl,2,30'
                        // linked to it shows 'Cued,Room(2),30(s)'.
                        envName = (txt.Split('.')[0]) + "(";
                        if (objType == UIOrderOfEnvironments.Type.Test)
                        {
                            string[] args = txt.Split(',');
                            // The ID comes from the linked environment's dictEnvID entry, not from
                            // field 2 of the test info.
                            envName += dictEnvID[dictTestRefToEnv[objName]] + "),"+ args[3] + "(s)";
                        }
                        else
                            envName += dictEnvID[objName] + ")";
                    }
                    texts[1].text = envName;
                }
                if (objName.Equals(selectedElem))
                {
                    ColorSelectedButton(tempButton, colorEnabled);
                    buttonPrevSelected = tempButton;
                }
                // Passing false keeps the prefab's local layout values under the list parent.
                tempObject.transform.SetParent(parentRefOfList.transform, false);
                tempObject.transform.SetAsFirstSibling();
            }
            else
            {
                Debug.LogError("Something wrong with tempObject!!!");
            }

        }
        // Done after the loop so the start row ends up above all element rows.
        orderStart.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Records a selection and recolours buttons; with isAddEnv the pick goes to the
    /// add-environment list and selectedEnvironment instead of the order list. It then sets which
    /// ordering buttons are usable from selectedElem's tier and type.
    /// </summary>
    public void SelectElemAndButton(string objName, Button btn, bool isAddEnv = false)
    {
        Debug.Log("Select button!" + objName + "; btn: " + btn.name);
        Button previousBtn;
        if (!isAddEnv)
        {
            selectedElem = objName;
            previousBtn = buttonPrevSelected;
        }
        else
        {
            selectedEnvironment = objName;
            previousBtn = buttonPrevSelectedEnv;
        }
        if (previousBtn != null)
        {
            ColorSelectedButton(previousBtn, colorDisabled);
        }
        ColorSelectedButton(btn, colorEnabled);
        if (isAddEnv)
        {
            buttonPrevSelectedEnv = btn;
        }
        else
            buttonPrevSelected = btn;

        //disable button add in environment's (or its children) foldout
        if (!selectedElem.Equals(string.Empty))
        {
            Type type = dictElemType[selectedElem];
            int tier = dictElemTier[selectedElem];
            // Adding a group here would create a group at tier 3 (beside a tier-3 element, or
            // inside a tier-2 group), so Add Ordered and Add Random are disabled, keeping new
            // groups at tiers 1 and 2.
            if (tier == 3 || (tier == 2 && (type == Type.Ordered || type == Type.Random)))
            {
                buttonAddRandom.interactable = false;
                buttonAddOrdered.interactable = false;
            }
            else
            {
                buttonAddRandom.interactable = true;
                buttonAddOrdered.interactable = true;
            }
            buttonDuplicate.interactable = true;
            buttonEdit.interactable = true;
            buttonDelete.interactable = true;
        }
        else
        {
            // Start row selected: nothing to edit or delete; duplicate keeps its current state,
            // and with nothing selected DuplicateElement copies the whole list.
            buttonAdd.interactable = true;
            buttonAddRandom.interactable = true;
            buttonAddOrdered.interactable = true;
            buttonEdit.interactable = false;
            buttonDelete.interactable = false;
        }
    }

    /// <summary>
    /// Derives the whole ColorBlock from one colour: normal two tones lighter, highlighted one tone
    /// lighter, disabled two tones darker. For colorDisabled (0.8 grey) that gives normal 1.0,
    /// highlighted 0.9, pressed 0.8 and disabled 0.6, alpha unchanged.
    /// </summary>
    public void ColorSelectedButton(Button buttonRef, Color color)
    {
        ColorBlock colors = buttonRef.colors;
        colors.normalColor = color + (2f * colorTone);
        colors.pressedColor = color;
        colors.highlightedColor = color + (colorTone);
        colors.disabledColor = color - (2f * colorTone);
        buttonRef.colors = colors;
    }

    /// <summary>
    /// Returns the index just past the subtree of the element at index: the first later element
    /// whose tier is not above tier, or Count when the subtree runs to the end.
    /// </summary>
    private int FindRightSpotInList(List<string> elementsList, int index, int tier)
    {
        for (int i = (index + 1); i < elementsList.Count; i++)
        {
            string obj = elementsList[i];
            int objTier = dictElemTier[obj];
            if (objTier <= tier)
            {
                return i;
            }
        }
        return elementsList.Count;
    }

    /// <summary>
    /// Collects Environment elements from the list start through the end of the selected element's
    /// subtree. Example: [env0(1), ordered0(1), env1(2), env2(1)] with ordered0 selected gives
    /// [env0, env1], stopping at env2 because tier 1 is not above 1. With nothing selected idx is
    /// Count, so every environment is returned.
    /// </summary>
    private List<string> GetSuitableEnvironments(string selectedElem)
    {
        List<string> res = new List<string>();
        int idx;
        int tier;
        if (selectedElem.Equals(string.Empty))
        {
            idx = elementsList.Count;
            tier = 0;
        }
        else
        {
            idx = elementsList.FindIndex(value => value == selectedElem);
            tier = dictElemTier[selectedElem];
        }
        for (int i = 0; i < elementsList.Count; i++)
        {
            string obj = elementsList[i];
            Type type = dictElemType[obj];
            if (i > idx)
            {
                int objTier = dictElemTier[obj];
                if (objTier <= tier)
                {
                    return res;
                }
            }
            if(type == Type.Environment)
            {
                res.Add(obj);
            }                
        }
        return res;
    }


    /// <summary>
    /// Puts the last suitable environment on buttonTestFromEnv as the default and one list button
    /// for each other environment, all labelled 'Name(ID)' and registered in dictButtonRefToElem.
    /// Expects a non-empty list, which EnableCanvasViaType ensures.
    /// </summary>
    private void PopulateListTestFromEnv(List<string> envs)
    {
        dictButtonRefToElem.Clear();
        int i = envs.Count - 1;
        buttonTestFromEnv.GetComponentInChildren<Text>().text = dictElemInfo[envs[i]].Split('.')[0] + "(" + dictEnvID[envs[i]] + ")";
        dictButtonRefToElem.Add(buttonTestFromEnv, envs[i]);

        // The old list buttons' mappings were cleared above; the objects themselves go at the end
        // of the frame.
        for (int r = 0; r < parentRefTestFromEnvList.transform.childCount; r++)
        {
            Destroy(parentRefTestFromEnvList.transform.GetChild(r).gameObject);
        }

        for (i = 0; i < (envs.Count - 1); i++)
        {
            Button tempButton = GameObject.Instantiate<Button>(buttonTestEnvPrefab);
            tempButton.onClick.AddListener(() => { SwapButtonTexts(tempButton, buttonTestFromEnv); });
            tempButton.GetComponentInChildren<Text>().text = dictElemInfo[envs[i]].Split('.')[0] + "(" + dictEnvID[envs[i]] + ")";
            dictButtonRefToElem.Add(tempButton, envs[i]);
            tempButton.transform.SetParent(parentRefTestFromEnvList.transform, false);
        }
    }

    /// <summary>
    /// when clicking on buttons in method test canvas, their texts will be swopped
    /// and also its reference (with full name)
    /// </summary>
    /// <param name="btn"></param>
    /// <param name="btn2"></param>
    private void SwapButtonTexts(Button btn, Button btn2)
    {
        Text text1 = btn.GetComponentInChildren<Text>();
        Text text2 = btn2.GetComponentInChildren<Text>();
        string s = text1.text;
        text1.text = text2.text;
        text2.text = s;

        // Mappings swap together with labels, so the main button's entry always names the
        // environment its label shows.
        string d = dictButtonRefToElem[btn];
        dictButtonRefToElem[btn] = dictButtonRefToElem[btn2];
        dictButtonRefToElem[btn2] = d;
    }

    /// <summary>
    /// Opens the matching canvas filled with the selected element's values and sets edit mode, so
    /// that canvas's OK calls EditElementInfo. Groups change at once instead: Ordered and Random
    /// are replaced by a new element of the other type at the same index and tier, keeping their
    /// children.
    /// </summary>
    private void EditElement()
    {
        if (!selectedElem.Equals(string.Empty))
        {
            UIOrderOfEnvironments.Type type = dictElemType[selectedElem];
            string elemInfo = string.Empty;
            if (dictElemInfo.ContainsKey(selectedElem))
            {
                elemInfo = dictElemInfo[selectedElem];
            }
            string elemNameReplacement = string.Empty;

            int idx = 0;
            //Some of the canvases have ok buttons, like class AddElementToList(Type type)
            isElementEditActive = true;
            switch (type)
            {
                case Type.Text:
                    // Reverses the <br/> join; RemoveEmptyEntries drops empty segments, so
                    // 'a<br/><br/>b' comes back as two lines.
                    string[] splitted = elemInfo.Split(new string[] { "<br/>" }, StringSplitOptions.RemoveEmptyEntries);
                    inputAddText.text = string.Join("\n", splitted);
                    EnableCanvasViaType(type);
                    break;
                case Type.Environment:
                    EnableCanvasViaType(type);
                    // Highlights the stored environment in the list and sets selectedEnvironment
                    // to it.
                    SelectEnvironmentButtonViaName(elemInfo, parentRefAddEnvs);
                    // Only a warning: EditElementInfo will rewrite the linked tests.
                    if (dictIsEnvUsedForTest[selectedElem] > 0)
                    {
                        popUp.ConfirmPopUp("WARNING!", "Changing environment will also change environment selected for testMethod.");
                    }
                    break;
                case Type.Test:
                    EnableCanvasViaType(type);
                    // Runs after EnableCanvasViaType has rebuilt the environment buttons, so the
                    // saved environment can be found among them and swapped into the main button.
                    SelectTestMethodAndEnv(elemInfo, parentRefTestFromEnvList);
                    break;
                case Type.Ordered:
                    // Names encode the type, so switching type needs a new name; groups have no
                    // info or test links to carry over.
                    elemNameReplacement = "random" + randomCount;
                    randomCount++;
                    idx = elementsList.FindIndex(value => value == selectedElem);
                    elementsList.RemoveAt(idx);
                    elementsList.Insert(idx, elemNameReplacement);
                    dictElemType.Add(elemNameReplacement, Type.Random);
                    dictElemTier.Add(elemNameReplacement, dictElemTier[selectedElem]);
                    dictElemType.Remove(selectedElem);
                    dictElemTier.Remove(selectedElem);
                    isElementEditActive = false;
                    selectedElem = elemNameReplacement;
                    PopulateList();
                    break;
                case Type.Random:
                    elemNameReplacement = "ordered" + orderedCount;
                    orderedCount++;
                    idx = elementsList.FindIndex(value => value == selectedElem);
                    elementsList.RemoveAt(idx);
                    elementsList.Insert(idx, elemNameReplacement);
                    dictElemType.Add(elemNameReplacement, Type.Ordered);
                    dictElemTier.Add(elemNameReplacement, dictElemTier[selectedElem]);
                    dictElemType.Remove(selectedElem);
                    dictElemTier.Remove(selectedElem);
                    isElementEditActive = false;
                    selectedElem = elemNameReplacement;
                    PopulateList();
                    break;
                default:
                    break;
            }
            uiExperiment.ToggleInfoSaveCancel(true);
        }
    }

    /// <summary>
    /// Copies the selected element and its whole subtree and inserts the copies right after that
    /// subtree with the same tiers. With nothing selected, tier 0 makes every element count as a
    /// descendant, so the whole list is copied and appended.
    /// </summary>
    private void DuplicateElement()
    {
        int childrenWithinTier;
        int tier;
        int index;
        int indexMove;
        List<string> listDuplicates = new List<string>();
        int focusIndex = elementsList.Count;

        //jei nepasirinktas ne vienas elementas, tai pradedam nuo pacio kairiausio lygio
        if (selectedElem == string.Empty)
        {
            tier = 0;
            index = 0;
            indexMove = 0;
        }
        else
        {
            tier = dictElemTier[selectedElem];
            listDuplicates.Add(DuplicateElemInfo(selectedElem));
            index = elementsList.FindIndex(value => value == selectedElem);
            indexMove = 1;
        }
        //sukam i desine, nes pasirinkto elemento kopija sukurta
        for (int i = (index + indexMove); i < elementsList.Count; i++)
        {
            string objName = elementsList[i];
            int objTier = dictElemTier[objName];
            if (objTier <= tier)
            {
                focusIndex = i;
                break;
            }
            listDuplicates.Add(DuplicateElemInfo(objName));
        }
        // Example: [ordered0(1), text0(2), text1(1)] with ordered0 selected, orderedCount 1 and
        // textCount 2 inserts ordered1 and text2 at index 2, before text1.
        elementsList.InsertRange(focusIndex, listDuplicates);
        uiExperiment.ToggleInfoSaveCancel(true);
        PopulateList();

    }

    /// <summary>
    /// Registers a copy of one element under a fresh name with the same type, tier and info. A
    /// copied test keeps the same environment link and raises its usage; a copied environment gets
    /// a new ID and starts unused, so copied tests still point at the original environment.
    /// </summary>
    private string DuplicateElemInfo(string elem)
    {
        Type type = dictElemType[elem];
        string elemNameReplacement = "noname";

        switch (type)
        {
            case Type.Text:
                elemNameReplacement = "text" + textCount;
                textCount++;
                dictElemInfo.Add(elemNameReplacement, dictElemInfo[elem]);
                break;
            case Type.Environment:
                elemNameReplacement = "env" + envCount;
                dictEnvID.Add(elemNameReplacement, envCount);
                dictElemInfo.Add(elemNameReplacement, dictElemInfo[elem]);
                dictIsEnvUsedForTest.Add(elemNameReplacement, 0);
                envCount++;
                break;
            case Type.Test:
                elemNameReplacement = "test" + testCount;
                dictElemInfo.Add(elemNameReplacement, dictElemInfo[elem]);
                dictTestRefToEnv.Add(elemNameReplacement, dictTestRefToEnv[elem]);
                dictIsEnvUsedForTest[dictTestRefToEnv[elem]]++;
                testCount++;
                break;
            case Type.Random:
                elemNameReplacement = "random" + randomCount;
                randomCount++;
                break;
            case Type.Ordered:
                elemNameReplacement = "ordered" + orderedCount;
                orderedCount++;
                break;
            default:
                break;
        }

        dictElemType.Add(elemNameReplacement, type);
        dictElemTier.Add(elemNameReplacement, dictElemTier[elem]);
        return elemNameReplacement;
    }

    /// <summary>
    /// Removes the selected element and its subtree, then selects the start row. It refuses with a
    /// warning if any environment in the subtree is still linked to a test, even a test inside the
    /// same subtree.
    /// </summary>
    private void DeleteElement()
    {
        if (!selectedElem.Equals(string.Empty))
        {
            int tier = dictElemTier[selectedElem];
            Type selectedType = dictElemType[selectedElem];
            int index = elementsList.FindIndex(value => value == selectedElem);
            int lastIndex = GetElemLastChildIdx(selectedElem);

            // This pass only checks, so a refusal leaves everything unchanged.
            for (int i = index; i < (lastIndex + 1); i++)
            {
                string objName = elementsList[i];
                if (dictElemType[objName] == Type.Environment && dictIsEnvUsedForTest[objName] > 0)
                {
                    popUp.ConfirmPopUp("WARNING!", "Delete test method connected to environment before deleting this.");
                    return;
                }
            }
            // Info is removed walking forward, then list entries from the back so earlier indices
            // stay valid.
            for (int i = index; i < elementsList.Count; i++)
            {
                string objName = elementsList[i];
                int objTier = dictElemTier[objName];
                // i != index keeps the selected element itself; the first later element at or
                // above its tier ends the subtree.
                if (i != index && objTier <= tier)
                {
                    lastIndex = (i - 1);
                    break;
                }
                DeleteElementInfo(objName);
            }
            for(int i = lastIndex; i >= index; i--)
            {
                elementsList.RemoveAt(i);
            }
            uiExperiment.ToggleInfoSaveCancel(true);
            selectedElem = string.Empty;
            PopulateList();
        }
    }

    /// <summary>
    /// Drops one element's dictionary entries, lowering its environment's usage count for a test;
    /// elementsList is left to the caller.
    /// </summary>
    private void DeleteElementInfo(string elem)
    {
        Type type = dictElemType[elem];
        switch (type)
        {
            case Type.Text:
                dictElemInfo.Remove(elem);
                break;
            case Type.Environment:
                dictElemInfo.Remove(elem);
                dictIsEnvUsedForTest.Remove(elem);
                break;
            case Type.Test:
                dictElemInfo.Remove(elem);
                string envId = dictTestRefToEnv[elem];
                dictTestRefToEnv.Remove(elem);
                dictIsEnvUsedForTest[envId]--;
                break;
            case Type.Random:
                break;
            case Type.Ordered:
                break;
            default:
                break;
        }
        dictElemType.Remove(elem);
        dictElemTier.Remove(elem);
    }

    /// <summary>
    /// Finds the add-environment button whose child Text named TextName equals the info up to its
    /// first '.', and selects it as the environment; only the first TextName of each button is
    /// compared.
    /// </summary>
    private void SelectEnvironmentButtonViaName(string elemInfo, GameObject parent)
    {
        Button[] buttons = parent.GetComponentsInChildren<Button>();
        foreach (Button b in buttons)
        {
            Text[] texts = b.GetComponentsInChildren<Text>();
            foreach (Text t in texts)
            {
                if (t.name.Equals("TextName"))
                {
                    if (t.text.Equals(elemInfo.Split('.')[0]))
                    {
                        SelectElemAndButton(elemInfo, b, true);
                    }
                    break;
                }
            }
        }
    }

    //funkcija su parametru bool, kad dar kartais galetum ne to nes luzti!
    private void MoveElement(bool moveUp = true)
    {
        // Moves the selected element with its subtree one step. Up: past its parent it leaves the
        // group (tiers down by one, parent moved after it); after a group sibling it joins that
        // group at the end (tiers up by one); otherwise it swaps with the previous sibling. Down
        // mirrors this, and at the list end it can only leave its group. MayElementBeMoved vetoes
        // moves that would put a test before its environment.
        if (selectedElem.Equals(string.Empty))
            return;

        // The block being moved spans startIndex to lastIndex: the element plus its descendants.
        int startIndex = elementsList.IndexOf(selectedElem);
        int lastIndex = GetElemLastChildIdx(selectedElem);
        Debug.Log("Last index: "+lastIndex);
        Debug.Log("Elements count: "+elementsList.Count);

        if ((moveUp && startIndex > 0)
            || (!moveUp && lastIndex < (elementsList.Count-1)))
        {
            //isejimas atstojus elementa
            if (moveUp)
            {
                string previousElem = elementsList[startIndex - 1];
                //check if consists or consisted by testable env
                if (!MayElementBeMoved(moveUp, selectedElem, previousElem, startIndex, lastIndex))
                {
                    popUp.ConfirmPopUp("WARNING!", "Test element cannot be moved before testable environment!");
                    return;
                }
                bool isPrevGroup = IsElemGroup(previousElem);
                bool isSelectedGroup = IsElemGroup(selectedElem);
                int index = startIndex;
                // The previous element has a lower tier only when it is the parent and the block
                // is its first child.
                if (dictElemTier[previousElem] < dictElemTier[selectedElem])
                {
                    //if its in parent list!
                    //decrease all everything in it
                    //and switch two selected objects places
                    for (int i = index; i < (lastIndex + 1); i++)
                    {
                        dictElemTier[elementsList[i]]--;
                    }
                    // Removing the parent shifts the block left by one, so inserting at lastIndex
                    // puts the parent right after it: [ordered0(1), text0(2), text1(2)] with text0
                    // moved up becomes [text0(1), ordered0(1), text1(2)].
                    elementsList.Remove(previousElem);
                    elementsList.Insert(lastIndex, previousElem);
                }
                else if ((dictElemTier[previousElem] > dictElemTier[selectedElem]) || isPrevGroup)
                {
                    //if widening, it doesn't mean, that newly selected element becomes parent element! otherwise!
                    if (isSelectedGroup)
                    {
                        // A group with a nested group inside cannot go deeper within tier limits;
                        // then it swaps with the whole previous sibling subtree, tiers unchanged.
                        // Example: ordered1(1) holding random1(2), after ordered0(1) whose last
                        // child is at tier 2: 2 - 1 <= 1 + 1 and 2 >= 3 - 1, so ordered0's subtree
                        // moves after ordered1's.
                        int childGroupTier = GetChildGroupTier(selectedElem);
                        bool isMovedPastParent = false;
                        if ((dictElemTier[previousElem]-dictElemTier[selectedElem])<=(1+ childGroupTier))
                        {
                            if (dictElemTier[previousElem] >= (3 - childGroupTier)
                                || (isPrevGroup && dictElemTier[previousElem] >= (2 - childGroupTier)))
                            {
                                // GetElemParent returns the nearest earlier element with the same
                                // tier; the range from it to the block is the previous sibling's
                                // subtree.
                                int elementParentIdx = GetElemParent(selectedElem);
                                List<string> removals = elementsList.GetRange(elementParentIdx, (index - elementParentIdx));
                                elementsList.RemoveRange(elementParentIdx, (index - elementParentIdx));
                                // With that range removed, the block starts at elementParentIdx,
                                // so adding the block length places the sibling right after it.
                                elementsList.InsertRange((elementParentIdx + (lastIndex-index) + 1), removals);
                                isMovedPastParent = true;
                            }
                        }
                        if (!isMovedPastParent)
                        {
                            for (int i = index; i < (lastIndex + 1); i++)
                            {
                                dictElemTier[elementsList[i]]++;
                            }
                        }
                    }
                    else
                    for (int i = index; i < (lastIndex + 1); i++)
                    {
                        // A non-group block joins the preceding group at its end by going one tier
                        // deeper.
                        dictElemTier[elementsList[i]]++;
                    }
                }
                else
                {
                    //piere aplinkui
                    elementsList.Remove(previousElem);
                    // Same tier and not a group: plain swap, the previous sibling ends up right
                    // after the block.
                    elementsList.Insert(lastIndex, previousElem);
                }
            }
            else
            {
                // The element after the block has a tier no higher than the selection's; a lower
                // one means the block is the last child of its group.
                string nextElem = elementsList[lastIndex + 1];
                //check if consists or consisted by testable env
                if (!MayElementBeMoved(moveUp, selectedElem, nextElem, startIndex, lastIndex))
                {
                    popUp.ConfirmPopUp("WARNING!", "Testable environment cannot be moved after test method!");
                    return;
                }
                bool isNextGroup = IsElemGroup(nextElem);
                bool isSelectedGroup = IsElemGroup(selectedElem);
                int index = startIndex;
                if (dictElemTier[nextElem] < dictElemTier[selectedElem])
                {
                    // Leaving the group needs no reordering; lower tiers make the block follow the
                    // group as its sibling.
                    for (int i = index; i < (lastIndex + 1); i++)
                    {
                        dictElemTier[elementsList[i]]--;
                    }
                }
                else if (isNextGroup)
                {
                    if (isSelectedGroup)
                    {
                        int childGroupTier = GetChildGroupTier(selectedElem);
                        bool isMovedPastGroup = false;
                        if(((dictElemTier[nextElem]+1)-dictElemTier[selectedElem]) <= (1 + childGroupTier))
                        {
                            if (dictElemTier[nextElem] >= (3 - childGroupTier)
                                || (isNextGroup && dictElemTier[nextElem] >= (2 - childGroupTier)))
                            {
                                // The block jumps over the next group's whole subtree with tiers
                                // unchanged. Removing the block (n elements) moves that subtree's
                                // end to newFirstIdx - n, so inserting at newFirstIdx - n + 1,
                                // which equals newFirstIdx - (lastIndex - index), lands right
                                // after it.
                                int newFirstIdx = GetElemLastChildIdx(nextElem);
                                Debug.Log(newFirstIdx);
                                List<string> adds = elementsList.GetRange(index, (lastIndex - index)+1);
                                elementsList.RemoveRange(index, (lastIndex - index) + 1);
                                elementsList.InsertRange(newFirstIdx -(lastIndex-index), adds);
                                isMovedPastGroup = true;
                            }
                        }
                        if (!isMovedPastGroup)
                        {
                            // Otherwise the block becomes the first child of the next group: its
                            // tiers rise and the group header moves in front of it.
                            for (int i = index; i < (lastIndex + 1); i++)
                            {
                                dictElemTier[elementsList[i]]++;
                            }
                            elementsList.Remove(nextElem);
                            elementsList.Insert(index, nextElem);
                        }
                    }
                    else
                    {
                        for (int i = index; i < (lastIndex + 1); i++)
                        {
                            dictElemTier[elementsList[i]]++;
                        }
                        elementsList.Remove(nextElem);
                        elementsList.Insert(index, nextElem);
                    }
                }
                else
                {
                    // Plain swap: the next sibling moves to just before the block.
                    elementsList.Remove(nextElem);
                    elementsList.Insert(index, nextElem);
                }
            }
        }else if (!moveUp)
        {
            //if selected element is parent elem
            Debug.Log("Last item tier" + dictElemTier[selectedElem]);
            // The block ends the list, so moving down can only take it out of its group; a tier-1
            // block stays where it is.
            if (dictElemTier[selectedElem] > 1)
            {
                for (int i = startIndex; i < (lastIndex + 1); i++)
                {
                    dictElemTier[elementsList[i]]--;
                }
            }
        }
        // The rebuild gave buttonPrevSelected a fresh button for selectedElem; selecting it again
        // refreshes colours and button states for the new tier.
        PopulateList();
        SelectElemAndButton(selectedElem, buttonPrevSelected);
        uiExperiment.ToggleInfoSaveCancel(true);
    }
    //got element from selected elem
    private int GetElemLastChildIdx(string selectedElem)
    {
        // Index of the element's last descendant, or its own index when it has none: [ordered0(1),
        // text0(2), text1(1)] gives 1 for ordered0.
        int tier = dictElemTier[selectedElem];
        int startIndex = elementsList.IndexOf(selectedElem);
        for (int i = (startIndex + 1); i < elementsList.Count; i++)
        {
            int newTier = dictElemTier[elementsList[i]];
            if (newTier <= tier)
            {
                return (i - 1);
            }
        }
        return (elementsList.Count - 1);
    }

    private int GetElemParent(string elem)
    {
        // Scans backwards for the nearest earlier element with the same tier; MoveElement and
        // MayElementBeMoved use it as the start of the previous sibling's subtree. Logs an error
        // and returns 0 when none exists.
        int tier = dictElemTier[elem];
        int startIndex = elementsList.IndexOf(elem);
        for (int i = (startIndex - 1); i >=0 ; i--)
        {
            int newTier = dictElemTier[elementsList[i]];
            if (newTier == tier)
            {
                return i;
            }
        }
        Debug.LogError("Why not here!");
        return 0;
    }

    private bool IsElemGroup(string elem)
    {
        // True only for Ordered and Random; the empty name of the start row is not looked up.
        if (!elem.Equals(string.Empty))
        {
            if(dictElemType[elem] == Type.Random || dictElemType[elem] == Type.Ordered)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Vetoes moves that would put a test before the environment it links to, checking only the
    /// elements MoveElement will carry past the block. Moves that only change tiers keep list order
    /// and pass.
    /// </summary>
    private bool MayElementBeMoved(bool moveUp, string selectedElem, string nextElem, int startIndex, int lastIndex)
    {
        if (moveUp)
        {
            bool isNextGroup = IsElemGroup(nextElem);
            bool isSelectedGroup = IsElemGroup(selectedElem);
            // Joining a group changes tiers only, except in the swap case checked below; any other
            // up move passes the previous element to the check.
            if ((dictElemTier[nextElem] > dictElemTier[selectedElem])
                || isNextGroup)
            {
                if (isSelectedGroup)
                {
                    int childGroupTier = GetChildGroupTier(selectedElem);
                    if ((dictElemTier[nextElem] - dictElemTier[selectedElem]) <= (1 + childGroupTier))
                    {
                        if (dictElemTier[nextElem] >= (3 - childGroupTier)
                            || (isNextGroup && dictElemTier[nextElem] >= (2 - childGroupTier)))
                        //if elementasList.GetRange(Parent, selected) consits or is consisted by test-able element
                        {
                            // Mirrors MoveElement's swap: the previous sibling's subtree will end
                            // up after the block, so an environment in it linked to a test in the
                            // block forbids the move.
                            int elementParentIdx = GetElemParent(selectedElem);
                            List<string> firstAdd = elementsList.GetRange(elementParentIdx, (startIndex - elementParentIdx));
                            foreach (string elemCheck in firstAdd)
                            {
                                if (NextConsistMatchingElem(elemCheck, startIndex, lastIndex, moveUp))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            else if (NextConsistMatchingElem(nextElem, startIndex, lastIndex, moveUp))
            {
                return false;
            }
        }
        else
        {
            //is _first_ test element 
            bool isNextGroup = IsElemGroup(nextElem);
            bool isSelectedGroup = IsElemGroup(selectedElem);
            // Leaving the group keeps list order, so nothing can break.
            if (dictElemTier[nextElem] < dictElemTier[selectedElem])
            {
                return true;
                //"free" to move
            }
            else if (isNextGroup)
            {
                if (isSelectedGroup)
                {
                    int childGroupTier = GetChildGroupTier(selectedElem);
                    bool isNextGroupChecked = false;
                    // Mirrors MoveElement's jump over the next group: its whole subtree will come
                    // before the block, so any test there linked to an environment in the block
                    // forbids the move.
                    if (((dictElemTier[nextElem] + 1) - dictElemTier[selectedElem]) <= (1 + childGroupTier))
                    {
                        if (dictElemTier[nextElem] >= (3 - childGroupTier)
                            || (isNextGroup && dictElemTier[nextElem] >= (2 - childGroupTier)))
                        {
                            //get all elements in next group
                            int newLastIdx = GetElemLastChildIdx(nextElem);
                            int newStartIdx = elementsList.IndexOf(nextElem);
                            Debug.Log(newStartIdx + " - " + newLastIdx);
                            List<string> nextGroupElems = elementsList.GetRange(newStartIdx, newLastIdx - newStartIdx + 1);
                            foreach (string elemInNextGroup in nextGroupElems)
                            {
                                Debug.Log(elemInNextGroup);
                                //check all the elements if they not consist or consisted by test-able env
                                //consist - inside this! consisted - inside some other!
                                //check if next group does not consist testable environment
                                if (NextConsistMatchingElem(elemInNextGroup, startIndex, lastIndex, moveUp))
                                {
                                    return false;
                                }
                            }
                            isNextGroupChecked = true;
                        }
                    }
                    //when moving when group elements are on the same level
                    if (!isNextGroupChecked && NextConsistMatchingElem(nextElem, startIndex, lastIndex, moveUp))
                    {
                        return false;
                    }
                }
                else
                {
                    if (NextConsistMatchingElem(nextElem, startIndex, lastIndex, moveUp))
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Plain swap down: the next sibling moves ahead of the block, so it must not be a
                // test of an environment inside it.
                if (NextConsistMatchingElem(nextElem, startIndex, lastIndex, moveUp))
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// to not repeat piece of code
    /// </summary>
    /// <returns></returns>
    private bool NextConsistMatchingElem(string nextElem, int startIndex, int lastIndex, bool moveUp)
    {
        // Up: true when nextElem is an environment linked to some test in the block. Down: true
        // when nextElem is a test whose environment lies in the block. Either way true means the
        // move would put that test ahead of its environment.
        if (moveUp)
        {
            if (dictElemType[nextElem] == Type.Environment)
            {
                for (int j = startIndex; j < (lastIndex + 1); j++)
                {
                    string elemInChild = elementsList[j];
                    if ((dictElemType[elemInChild] == Type.Test) && (dictTestRefToEnv[elemInChild] == nextElem))
                    {
                        return true;
                    }
                }
            }
        }
        else if (dictElemType[nextElem] == Type.Test)
        {
            string envName = dictTestRefToEnv[nextElem];
            for (int j = startIndex; j < (lastIndex + 1); j++)
            {
                string elemInChild = elementsList[j];
                if ((dictElemType[elemInChild] == Type.Environment) && (elemInChild == envName))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Depth offset of nested groups inside elem's subtree: the tier of the last group found there
    /// minus elem's tier, 0 when there is none. ordered0(1) containing random0(2) gives 1.
    /// </summary>
    private int GetChildGroupTier(string elem)
    {
        //first - get lowest tier of element
        int idx = elementsList.IndexOf(elem);
        int tier = dictElemTier[elem];
        int lowestTier = tier;
        for (int i = (idx + 1); i < elementsList.Count; i++)
        {
            string newElem = elementsList[i];
            int newTier = dictElemTier[newElem];
            if (IsElemGroup(newElem) && newTier > tier)
            {
                lowestTier = newTier;
                Debug.Log("Lowest tier!" + lowestTier);
            }
            if (newTier <= tier)
            {
                return (lowestTier - tier);
            }
        }
        Debug.Log("Return tier!" + (lowestTier - tier));
        return (lowestTier - tier);
    }
    /// <summary>
    /// Loads a test's info into the test canvas: turns on the method toggle by name, shows the
    /// environment list, fills the time limit and swaps the saved environment into the main button.
    /// 'Cued,Room.lvl,2,30' turns on Cued, looks for the label 'Room(2)' and sets 30.
    /// </summary>
    private void SelectTestMethodAndEnv(string elemInfo, GameObject parent)
    {
        string[] info = elemInfo.Split(',');
        string method = info[0];
        string env = info[1].Split('.')[0] + "(" + info[2] + ")";
        string timeUntilSkip = info[3];
        switch (method)
        {
            case "RecField":
                toggleRecField.isOn = true;
                break;
            case "RecYN":
                toggleRecYN.isOn = true;
                break;
            case "FreeType":
                toggleFreeType.isOn = true;
                break;
            case "FreeRecord":
                toggleFreeRecord.isOn = true;
                break;
            case "Cued":
                toggleCued.isOn = true;
                break;
            default:
                break;
        }
        parent.SetActive(true);
        inputTestTimeLimit.text = timeUntilSkip;
        Button[] buttons = parent.GetComponentsInChildren<Button>();
        foreach (Button b in buttons)
        {
            string txt = b.GetComponentInChildren<Text>().text;
            // Buttons from the previous build are still children until the frame ends but are no
            // longer in dictButtonRefToElem, so the ContainsKey check skips them; the first
            // current match is swapped into the main button.
            if (txt == env && dictButtonRefToElem.ContainsKey(b))
            {
                SwapButtonTexts(b, buttonTestFromEnv);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the names of every test whose link points at elem, in dictionary enumeration order.
    /// </summary>
    private string[] GetTestElemsFromEnv(string elem)
    {
        string[] keys = dictTestRefToEnv.Keys.ToArray<string>();
        List<string> testsOfEnv = new List<string>();

        foreach (string s in keys)
        {
            if (dictTestRefToEnv[s] == elem)
            {
                testsOfEnv.Add(s);
            }
        }
        return testsOfEnv.ToArray<string>();
    }

    /// <summary>
    /// Serialises the tree as '{' + elements + '}': siblings separated by '|', leaves as Type=info,
    /// groups as Type={...} closed when the tier drops. Test field 2 becomes the environment's
    /// position among all environments in list order, which LookForSuitableEnv reads on load. In CB
    /// experiments tests are deleted from the model, not just skipped. [text0(1), ordered0(1),
    /// env0(2), test0(2), text1(1)] gives
    /// '{Text=a|Ordered={Environment=R.lvl|Test=Cued,R.lvl,0,30}Text=b}'.
    /// </summary>
    public string ConvertOrderOfElementsToString()
    {
        List<string> listEnvs = GetEnvironments(elementsList);
        string elements = "{";//first line start sign

        int previousTier = 0, newTier;
        int totalBackSigns = 0;
        Type type;
        // lastGroup is true right after a group header was written; if the next element is not its
        // child, that group was empty and its '{' is closed first.
        bool lastGroup = false;

        foreach (string obj in elementsList.ToList())
        {
            //get informations of elements
            newTier = dictElemTier[obj];
            type = dictElemType[obj];

            // The loop runs over a ToList copy, so removing from elementsList here is allowed.
            if (type == Type.Test && uiExperiment.CurrentExp == UIExperiment.ExpType.CB)
            {
                DeleteElementInfo(obj);
                elementsList.Remove(obj);
                continue;
            }
            //put needed amount of redend signs
            if ((previousTier - newTier) == 1)
            {
                if (lastGroup)
                {
                    elements += "}";
                    totalBackSigns--;
                }
                elements += "}";
                totalBackSigns--;
            }
            else if ((previousTier - newTier) == 2)
            {
                if (lastGroup)
                {
                    elements += "}";
                    totalBackSigns--;
                }
                elements += "}}";
                totalBackSigns -= 2;
            }
            else if(previousTier == newTier)
            {
                //separate file paths by this sign
                if (lastGroup)
                {
                     elements += "}";
                    totalBackSigns--;
                }
                // No '|' follows a closing brace; the parser starts the next element right after
                // '}'.
                if (!lastGroup)
                {
                    elements += "|";
                }
            }

            previousTier = newTier;

            if (type == Type.Random || type == Type.Ordered)
            {
                elements += (type + "={");
                totalBackSigns++;
                lastGroup = true;
            }
            else
            {
                if (type == Type.Test)
                {
                    string[] args = dictElemInfo[obj].Split(',');
                    // With environments [env0, env3] in list order, a test linked to env3 saves 1
                    // whatever its dictEnvID value.
                    args[2] = listEnvs.IndexOf(dictTestRefToEnv[obj]).ToString();
                    elements += (type + "=" + string.Join(",", args));
                    lastGroup = false;
                }
                else
                {
                    elements += (type + "=" + dictElemInfo[obj]);
                    lastGroup = false;
                }
            }
        }
        // Closes the groups still open at the end, one or two of them.
        if (totalBackSigns == 2)
        {
            elements += "}}";
        }
        else if (totalBackSigns == 1)
        {
            elements += "}";
        }
        elements += "}";//last back

        Debug.Log(elements);

        return elements;
    }

    /// <summary>
    /// Environment names in list order; their positions are the indices tests are saved with.
    /// </summary>
    private List<string> GetEnvironments(List<string> elementsList)
    {
        List<string> listEnvs = new List<string>();
        foreach (string s in elementsList)
        {
            if (dictElemType.ContainsKey(s) && dictElemType[s] == Type.Environment)
            {
                listEnvs.Add(s);
            }
        }
        return listEnvs;
    }

    /// <summary>
    /// Builds an indented listing with one tab per nesting level for the log: groups print their
    /// type and raise the indent, leaves print 'Type - info'. Tests are left out in CB experiments
    /// but, unlike in the save string, stay in the model.
    /// </summary>
    public string ConvertOrderOfElementsToReadableString()
    {
        string elements = string.Empty;
        int previousTier = 0, newTier;
        int tabs = 0;
        Type type;

        foreach (string s in elementsList)
        {
            //get informations of elements
            newTier = dictElemTier[s];
            type = dictElemType[s];

            if(type == Type.Test && uiExperiment.CurrentExp == UIExperiment.ExpType.CB)
            {
                continue;
            }
            //put needed amount of tabs
            if ((previousTier - newTier) == 1)
            {
                elements += ("\n" + string.Concat(Enumerable.Repeat("\t", (tabs -= 1))));
            }
            else if ((previousTier - newTier) == 2)
            {
                tabs -= 2;
                elements += ("\n" + string.Concat(Enumerable.Repeat("\t", tabs)));
            }
            else if (previousTier == newTier)
            {
                //separate file paths by this sign
                elements += ("\n" + string.Concat(Enumerable.Repeat("\t", tabs)));
            }
            previousTier = newTier;

            if (type == Type.Random || type == Type.Ordered)
            {
                elements += (type + "\n" + string.Concat(Enumerable.Repeat("\t", (tabs += 1))));
            }
            else
                elements += (type + " - " + dictElemInfo[s] + "\n" + string.Concat(Enumerable.Repeat("\t", tabs)));
        }
        Debug.Log(elements);
        return elements;
    }

    /// <summary>
    /// Replaces the whole model with one parsed from a ConvertOrderOfElementsToString string, then
    /// rebuilds the rows. All dictionaries, counters and the selection are reset, so names and
    /// environment IDs are renumbered from 0 in load order.
    /// </summary>
    public void ConvertStringToOrderOfElements(string order)
    {
        
        elementsList.Clear();
        dictElemTier.Clear();
        dictElemType.Clear();
        dictElemInfo.Clear();
        dictIsEnvUsedForTest.Clear();
        dictTestRefToEnv.Clear();
        dictButtonRefToElem.Clear();
        dictEnvID.Clear();

        textCount = 0;
        envCount = 0;
        testCount = 0;
        orderedCount = 0;
        randomCount = 0;
        selectedTier = 0;
        previousTier = 0;

        previousStyle = -1;
        previousElem = string.Empty;
        selectedElem = string.Empty;

        string file = string.Empty;
        // Drops the leading '{'; the final '}' stays and closes tier 1.
        file = order.Substring(1, order.Length - 1);
        int tier = 1;
        int startIndex = 0;
        List<string> listEnvs = new List<string>();
        Debug.Log(file);
        // '{}' is an empty order.
        if (file.Equals("}"))
        {
            PopulateList();
            return;
        }
        // A running tier starts at 1: '{' adds the text before it as a group header and goes one
        // deeper, '|' ends a sibling, '}' ends the last element and goes back up.
        // 'Ordered={Text=a|Text=b}}' adds Ordered at tier 1 and both texts at tier 2.
        for (int i = 0; i < file.Length; i++)
        {
            if (file[i].Equals('{'))
            {
                AddOrderOfEnvElem(file.Substring(startIndex, i - startIndex), tier, ref listEnvs);
                startIndex = i + 1;
                tier++;
            }
            else if (file[i].Equals('|'))
            {
                //if not same symbol before it
                if ((i - startIndex) != 0)
                {
                    AddOrderOfEnvElem(file.Substring(startIndex, i - startIndex), tier, ref listEnvs);
                }
                else
                {
                    Debug.LogError("Does it makes here?");
                }
                startIndex = i + 1;
            }
            else if (file[i].Equals('}'))
            {
                //add the element only if it does not follow another } or an empty group
                if (!file[i - 1].Equals('}') && !file[i - 1].Equals('{'))
                {
                    AddOrderOfEnvElem(file.Substring(startIndex, i - startIndex), tier, ref listEnvs);
                }
                tier--;
                startIndex = i + 1;
            }
        }
        PopulateList();
    }

    /// <summary>
    /// Registers one parsed 'Type=info' piece at the given tier and appends it to elementsList, so
    /// list order follows the string. Environments also go into listEnvs so later tests can resolve
    /// their saved index.
    /// </summary>
    private void AddOrderOfEnvElem(string elem, int tier, ref List<string> listEnvs)
    {
        string[] argsEv = elem.Split('=');
        string type = argsEv[0];
        string tempName = "noname";
        Debug.Log("elem=" + elem);
        switch (type)
        {
            case "Text":
                tempName = "text" + textCount;
                textCount++;
                dictElemInfo.Add(tempName, argsEv[1]);
                dictElemType.Add(tempName, Type.Text);
                break;
            case "Environment":
                tempName = "env" + envCount;
                dictEnvID.Add(tempName, envCount);
                envCount++;
                dictElemInfo.Add(tempName, argsEv[1]);
                dictElemType.Add(tempName, Type.Environment);
                dictIsEnvUsedForTest.Add(tempName, 0);
                listEnvs.Add(tempName);
                break;
            case "Test":
                tempName = "test" + testCount;
                testCount++;
                dictElemInfo.Add(tempName, argsEv[1]);
                dictElemType.Add(tempName, Type.Test);
                string id = LookForSuitableEnv(tempName, listEnvs);
                dictTestRefToEnv.Add(tempName, id);
                dictIsEnvUsedForTest[id]++;
                break;
            case "Ordered":
                tempName = "ordered" + orderedCount;
                orderedCount++;
                dictElemType.Add(tempName, Type.Ordered);
                break;
            case "Random":
                tempName = "random" + randomCount;
                randomCount++;
                dictElemType.Add(tempName, Type.Random);
                break;
            default:
                break;
        }
        dictElemTier.Add(tempName, tier);
        elementsList.Add(tempName);
    }

    /// <summary>
    /// Maps a loaded test to an environment by reading field 2 as an index into the environments
    /// loaded so far. A value of -1 or one not below the loaded count falls back to the first
    /// environment with a warning; an empty list returns an empty string with an error.
    /// </summary>
    private string LookForSuitableEnv(string tempName, List<string> listEnvs)
    {
        string[] args = dictElemInfo[tempName].Split(',');
        int loadId = -1;
        int.TryParse(args[2], out loadId);
        if(listEnvs.Count == 0)
        {
            Debug.LogError("Environment list is empty (LookForSuitableEnv)");
            return string.Empty;
        }
        if (loadId == -1)
        {
            Debug.LogWarning("Save file structure wrong for some reason, could not parse envID");
            return listEnvs[0];
        }
        if (listEnvs.Count <= loadId)
        {
            Debug.LogWarning("Save file structure wrong for some reason, id bigger that loaded environments count");
            return listEnvs[0];
        }
        return listEnvs[loadId];
    }

    /// <summary>
    /// Sets whether adding, duplicating and selecting the start row are available.
    /// </summary>
    public void ToggleOrderOfEnvButtons(bool active)
    {
        buttonAdd.interactable = active;
        buttonDuplicate.interactable = active;
        orderStart.GetComponentInChildren<Button>().interactable = active;
    }

    /// <summary>
    /// Member names are written into saved strings such as 'Text=' and 'Ordered={' and matched as
    /// strings in AddOrderOfEnvElem, so renaming one stops existing strings from loading; they are
    /// also the row labels.
    /// </summary>
    private enum Type
    {
        Text, Environment, Test, Ordered, Random
    }
    /// <summary>
    /// Names are stored as field 0 of test info through ToString and matched as strings in
    /// SelectTestMethodAndEnv.
    /// </summary>
    private enum TestMethod
    {
        RecField, RecYN, FreeType, FreeRecord, Cued
    }
}
