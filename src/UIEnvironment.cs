/*
 * Drives the main menu's environment screen. It scans the Levels folder for .lvl files and builds
 * one list button per file from the file's single-line header and its line counts. It also shows
 * the selected file's name, tag and description for editing. Awake creates the folders and gathers
 * scene references, and Start wires the named child controls and fills the list. After that, save,
 * duplicate, create and delete rewrite files and call PopulateLoadableLevels to rebuild the
 * buttons and dictionaries. The fields envFileName, envTag, rooms, objects and lastModified carry
 * one file's data from GetEnvironmentButtonInfo into InitLoadLevelButton, while loadableFileName
 * holds the selection that the edit, show, save and delete actions work on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text.RegularExpressions;

public class UIEnvironment : MonoBehaviour {

    /// <summary>
    /// Column the list is sorted by. Tag is the first member, so it is also the default value of
    /// sortedBy.
    /// </summary>
    public enum sortButtons
    {
        Tag,
        Name,
        Rooms,
        Objects,
        LastModified,
    }

    /// <summary>
    /// Relative to the process working directory, and Awake creates both folders if they are
    /// absent. Paths are built by plain concatenation with file names, so the trailing slash is
    /// needed.
    /// </summary>
    private string pathLoadableLevels = "Levels/";
    private string pathLoadableBases = "LevelBases/";
    private FileInfo[] loadableLevels;
    private Canvas canvasQuickEnvironment;
    private Canvas canvasCustomEnvironment;









    /// <summary>
    /// Name with extension of the selected level file, e.g. "Lab.lvl". Empty means nothing is
    /// selected, which LoadRoom, ShowPopUp and Delete check before acting.
    /// </summary>
    private string loadableFileName = string.Empty;

    /// <summary>
    /// Flipped when the same sort column is chosen twice in a row, and reset to true when a
    /// different column is chosen.
    /// </summary>
    private bool isAscending = true;
    /// <summary>
    /// While true, the next list button built is selected automatically. The first button sets it
    /// false, and it is set true again by Delete and by populating in add-environment mode.
    /// </summary>
    private bool isFirstButton = true;

    private string levelName;
    private string levelBase;
    /// <summary>
    /// Level base file name picked in the custom dialog. While it is empty, CreateNewEnvironment
    /// refuses to create a file.
    /// </summary>
    private string selectedLevelBase = string.Empty;

    Color colorEnabled = Color.yellow;
    Color colorDisabled = new Color(0.8f, 0.8f, 0.8f, 1f);


    private Canvas canvasEnvironment;

    private Button buttonLoadEnvironment;

    private GameObject parentLoadableLevels;

    private PopUpDeleteLevel popUpDelete;

    private PopUp popUp;

    private UIMainMenu uiMainMenu;

    private UIExperiment uiExperiment;

    private UIOrderOfEnvironments uiOrderOfEnvs;

    //id-fields
    private string envFileName, envTag, desc;
    /// <summary>
    /// Scratch values for the file currently being read. GetEnvironmentButtonInfo sets them and
    /// InitLoadLevelButton reads them right after, so the two calls must stay paired for each file.
    /// </summary>
    private int rooms, objects;
    private string lastModified;

    //current fields
    private Text textRooms = null, textObjects = null, textExperimentsUsingThis = null;
    private InputField inputName = null, inputTag = null, inputDesc = null;
    private Button buttonNew = null,buttonEdit = null, buttonShow = null, buttonDuplicate = null, buttonDelete = null, buttonSave = null, buttonCancel = null;
    private Button buttonName = null, buttonTag = null, buttonRooms = null, buttonObjects = null, buttonLastModified = null;
    /// <summary>
    /// Starts at the default Tag, so the first Tag sort made while wiring buttons counts as a
    /// repeat and flips isAscending to false.
    /// </summary>
    private sortButtons sortedBy;
    private Button buttonPrevSort = null;
    /// <summary>
    /// Keyed by exact file name with extension as read from disk, and cleared and refilled on every
    /// populate.
    /// </summary>
    private Dictionary<string, int> dictEnvRoomsCount = null;
    private Dictionary<string, int> dictEnvObjectsCount = null;
    /// <summary>
    /// Keyed by lower-cased file name with extension, e.g. "lab.lvl", which makes name checks
    /// case-insensitive. It is only filled when not in add-environment mode.
    /// </summary>
    private Dictionary<string, Button> dictEnvButtons = null;







    //custom
    private FileInfo[] loadableLevelBases;
    private InputField inputNameCustom = null, inputTagCustom = null, inputDescCustom = null;
    private GameObject parentLevelBases;
    private Button pButtonLoadLevelBase;














    //quick
    private InputField inputNameQuick = null, inputTagQuick = null, inputDescQuick = null;
    private Text textRoomsQuick, textObjectsQuick;
    private Slider sliderRoomsQuick, sliderObjectsQuick;
    /// <summary>
    /// Button currently drawn in colorEnabled, kept so it can be reset to colorDisabled when
    /// another one is selected.
    /// </summary>
    private Button buttonPrevSelected = null;


    /// <summary>
    /// Runs before Start, so the references, the dictionaries and both folders are in place before
    /// the first scan.
    /// </summary>
    private void Awake()
    {
        InitReferences();

        dictEnvRoomsCount = new Dictionary<string, int>();
        dictEnvObjectsCount = new Dictionary<string, int>();
        dictEnvButtons = new Dictionary<string, Button>();

        if (!Directory.Exists(pathLoadableBases))
        {
            Directory.CreateDirectory(pathLoadableBases);
        }
        if (!Directory.Exists(pathLoadableLevels))
        {
            Directory.CreateDirectory(pathLoadableLevels);
        }
    }

    // Use this for initialization
    void Start()
    {
        InitializeLoadRoom();
    }

    private void InitReferences()
    {
        uiMainMenu = FindObjectOfType<UIMainMenu>();
        canvasEnvironment = uiMainMenu.canvasEnvironment;
        buttonLoadEnvironment = uiMainMenu.buttonLoadEnvironment;
        pButtonLoadLevelBase = uiMainMenu.buttonLoadLevelBase;
        parentLoadableLevels = canvasEnvironment.GetComponentInChildren<VerticalLayoutGroup>().gameObject;


        popUpDelete = FindObjectOfType<PopUpDeleteLevel>();

        popUp = FindObjectOfType<PopUp>();

        uiExperiment = FindObjectOfType<UIExperiment>();

        uiOrderOfEnvs = FindObjectOfType<UIOrderOfEnvironments>();
    }


    /// <summary>
    /// The controls must be found before PopulateLoadableLevels. Populating toggles them, and
    /// auto-selecting the first file writes into the input fields.
    /// </summary>
    private void InitializeLoadRoom()
    {

        InitEnvironmentInfoTexts();
        InitEnvironmentButtons();

        PopulateLoadableLevels(parentLoadableLevels);
    }

    /// <summary>
    /// Recursively deletes the Temp subfolders under both paths and then recreates them empty.
    /// </summary>
    private void DeleteTempFolderFiles()
    {
        string tempDirName = "Temp";
        DirectoryInfo levelsTemp = new DirectoryInfo(pathLoadableLevels + tempDirName);
        DirectoryInfo levelsBaseTemp = new DirectoryInfo(pathLoadableBases + tempDirName);

        levelsBaseTemp.Delete(true);
        levelsTemp.Delete(true);

        Directory.CreateDirectory(pathLoadableLevels + tempDirName);
        Directory.CreateDirectory(pathLoadableBases + tempDirName);

    }

    /*
      * Get Loadable Files
      * Populate Parent With Buttons
        */
    public void PopulateLoadableLevels(GameObject parentRef, bool populateAddEnv = false)
    {

        loadableLevels = GetLoadableLevels(pathLoadableLevels);
        Debug.LogWarning("Populate: " + loadableLevels.Length);

        //Environment info
        dictEnvObjectsCount.Clear();
        dictEnvRoomsCount.Clear();

        // In add-environment mode the name-to-button dictionary is kept as it is, and
        // isFirstButton is reset so that list also gets a first selection.
        if(!populateAddEnv)
        {
            dictEnvButtons.Clear();
        }
        else
        {
            isFirstButton = true;
        }
       
        // Destroy takes effect at the end of the frame, so the old buttons disappear from view
        // while the new ones are added in this same pass.
        for (int i = 0; i < parentRef.transform.childCount; i++)
        {
            Destroy(parentRef.transform.GetChild(i).gameObject);
        }

        // With no level files, the info fields are cleared and every edit control except New is
        // disabled.
        if(loadableLevels.Length == 0)
        {
            ToggleEnvironmentButtons(false);
        }
        else
        {
            ToggleEnvironmentButtons(true);
        }


        // Order matters here: GetEnvironmentButtonInfo fills the shared fields that
        // InitLoadLevelButton writes onto the new button.
        foreach (FileInfo fileInfo in loadableLevels)
        {
            GetEnvironmentButtonInfo(fileInfo);

            InitLoadLevelButton(fileInfo, parentRef, populateAddEnv);
        }
    }

    /// <summary>
    /// Returns the *.lvl files directly inside the folder, without subfolders. If the lookup
    /// throws, it logs the path and returns null.
    /// </summary>
    private FileInfo[] GetLoadableLevels(string path)
    {
        try
        {
            DirectoryInfo directory = new DirectoryInfo(path);

            FileInfo[] files = directory.GetFiles("*.lvl");

            return files;

        }
        catch (System.Exception)
        {
            Debug.LogWarning("Given path not available: " + path);

        }

        return null;

    }

    /// <summary>
    /// Clones the button prefab and fills its labels, matched by child Text name, from the shared
    /// fields. It then parents the clone with worldPositionStays false so the layout group places
    /// it.
    /// </summary>
    private void InitLoadLevelButton(FileInfo fileInfo, GameObject parent, bool populateAddEnv)
    {

        //Init Loadbuttons
        Button tempButton = Instantiate(buttonLoadEnvironment) as Button;

        Text[] texts = tempButton.GetComponentsInChildren<Text>();

        foreach (Text t in texts)
        {
            switch (t.name)
            {
                case "TextTag":
                    t.text = envTag;
                    break;
                case "TextName":
                    // Keeps only the text before the first dot, so "Lab.lvl" shows as "Lab" and
                    // "Lab.v2.lvl" would also show as "Lab".
                    t.text = envFileName.Split('.')[0];

                    break;

                case "TextRooms":

                    t.text = rooms + "";
                    break;
                case "TextObjects":

                    t.text = objects + "";
                    break;
                case "TextLastModified":
                    t.text = lastModified;
                    break;
                default:


                    break;
            }
        }


        tempButton.transform.SetParent(parent.transform, false);

        // In add-environment mode clicks go to UIOrderOfEnvironments. Otherwise they go to this
        // class's own selection and the button is registered for name lookups.
        if (populateAddEnv)
        {
            // The lambda captures this call's fileInfo and tempButton, so each button selects its
            // own file.
            tempButton.onClick.AddListener(() => uiOrderOfEnvs.SelectElemAndButton(fileInfo.Name, tempButton, true));

            if (isFirstButton)
            {

                isFirstButton = false;

                uiOrderOfEnvs.SelectElemAndButton(fileInfo.Name, tempButton, true);
            }
        }
        else
        {
            tempButton.onClick.AddListener(() => SelectButtonAndLoadInfo(tempButton, fileInfo.Name));

            dictEnvButtons.Add(envFileName.ToLower(), tempButton);

            if (isFirstButton)
            {

                isFirstButton = false;


                SelectButtonAndLoadInfo(tempButton, fileInfo.Name);
            }
        }

    }

    /// <summary>
    /// Reads the header line and counts every remaining line as one object. A header plus 12 lines
    /// gives objects = 12, and a header-only file gives 0.
    /// </summary>
    private void GetEnvironmentButtonInfo(FileInfo fileInfo)
    {

        //Get info from file
        envFileName = fileInfo.Name;

        try
        {
            string firstLine;
            using (StreamReader sr = new StreamReader(fileInfo.FullName, System.Text.Encoding.Default))
            {
                // Read the first line from the file.
                firstLine = sr.ReadLine();

                // Parsing the header also sets rooms from the listed level base, so both counts
                // are ready before they are stored.
                GetEnvironmentButtonInfoFromLine(firstLine);


                objects = 0;
                // Continue to read until you reach end of file.
                while (sr.ReadLine() != null)
                {
                    objects++;
                }
                // close the stream.
                sr.Close();


                // Both dictionaries were cleared at the start of the populate, so each file name
                // is added once per scan.
                dictEnvObjectsCount.Add(envFileName, objects);
                dictEnvRoomsCount.Add(envFileName, rooms);
            }




        }
        catch (IOException e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// The header is key:value pairs joined by ';'. The regex splits only on a semicolon followed
    /// by word characters and a colon, so "Tag:A;Desc:x;y" gives "Tag:A" and "Desc:x;y" and keeps
    /// the lone semicolon inside the value. Splitting each pair with a count of 2 keeps any later
    /// colons in the value.
    /// </summary>
    private void GetEnvironmentButtonInfoFromLine(string line)
    {
        string listedBase = string.Empty;
        string[] keyValues = Regex.Split(line, ";(?=\\w+:)");
        foreach (string kValue in keyValues)
        {
            string[] kv = kValue.Split(new char[] { ':' }, 2);

            switch (kv[0])
            {
                case "Tag":
                    envTag = kv[1];
                    break;
                case "LevelBase":
                    listedBase = kv[1];
                    break;
                case "Desc":
                    desc = kv[1];
                    break;
                case "Modified":
                    lastModified = kv[1];
                    break;

                default:

                    break;
            }

           
        }

        //Gets rooms count from the listed file's levelBase file
        GetEnviromentsRoomCount(listedBase);
    }

    /// <summary>
    /// rooms is the number of lines after the first line of the level base file. If that file is
    /// missing, rooms is set to 0 and the method logs and returns.
    /// </summary>
    private void GetEnviromentsRoomCount(string levelBase)
    {
        if (!File.Exists(pathLoadableBases + levelBase))
        {
            rooms = 0;
            Debug.Log("Level base not found: " + levelBase);
            return;
        }

        StreamReader sr = new StreamReader(pathLoadableBases + levelBase, System.Text.Encoding.Default);
        sr.ReadLine();

        rooms = 0;
        // Continue to read until you reach end of file.
        while (sr.ReadLine() != null)
        {
            rooms++;
        }
        // close the stream.
        sr.Close();
    }

    /// <summary>
    /// Stores the file as the current selection, fills the info panel from its header, then
    /// disables Save and Cancel. That last step is needed because filling the input fields fires
    /// their change listeners, which would otherwise leave the panel in edit mode.
    /// </summary>
    private void LoadLevelInfo(string fileName)
    {
        loadableFileName = fileName;

        try
        {
            string firstLine;
            using (StreamReader sr = new StreamReader(pathLoadableLevels + fileName, System.Text.Encoding.Default))
            {
                // Read the first line from the file and write it the textbox.
                firstLine = sr.ReadLine();

                GetLevelInfoFromLine(firstLine);


                sr.Close();
            }
        }
        catch (IOException e)
        {
            Debug.Log(e.Message);
        }

        ToggleInfoSaveCancel(false);
    }

    /// <summary>
    /// Unlike the list parse, this writes into the input fields and keeps levelBase so a later save
    /// can rewrite the header with the same base.
    /// </summary>
    private void GetLevelInfoFromLine(string line)
    {
        string[] keyValues = Regex.Split(line, ";(?=\\w+:)");
        foreach (string kValue in keyValues)
        {
            string[] kv = kValue.Split(new char[] { ':' }, 2);
            
            switch (kv[0])
            {
                case "LevelName":
                    inputName.text = kv[1];
                    break;
                case "LevelBase":
                    levelBase = kv[1];
                    break;
                case "Modified":
                    
                    break;
                case "Desc":
                    // The write methods store Desc with its line breaks encoded as "<br/>". The
                    // value is passed through UIMainMenu.SingleToMultilineText before it is shown.
                    inputDesc.text = uiMainMenu.SingleToMultilineText(kv[1]);
                    break;
                case "Tag":
                    inputTag.text = kv[1];
                    break;
                default:
                    Debug.LogWarning("No such level info matched.");
                    break;
            }
        }

        // The counts come from the dictionaries filled during the last populate, so
        // loadableFileName must match a listed file's exact name.
        textRooms.text = dictEnvRoomsCount[loadableFileName] + "";
        textObjects.text = dictEnvObjectsCount[loadableFileName] + "";

    }

    /// <summary>
    /// Finds controls by GameObject name among all children of the environment canvas. Any edit in
    /// the three input fields switches the panel into edit mode.
    /// </summary>
    private void InitEnvironmentInfoTexts()
    {
        Text[] texts = canvasEnvironment.GetComponentsInChildren<Text>();
        foreach (Text t in texts)
        {
            switch (t.name)
            {
                case "TextRooms":
                    textRooms = t;

                    break;
                case "TextObjects":
                    textObjects = t;

                    break;
                case "TextExperimentsUsingThis":
                    textExperimentsUsingThis = t;

                    break;
                default:

                    break;
            }
        }

        InputField[] inputFields = canvasEnvironment.GetComponentsInChildren<InputField>();
        foreach (InputField inp in inputFields)
        {
            switch (inp.name)
            {
                case "InputFieldName":
                    inputName = inp;
                    inputName.onValueChange.AddListener((string value) => ToggleInfoSaveCancel(true));
                    break;
                case "InputFieldTag":
                    inputTag = inp;
                    inputTag.onValueChange.AddListener((string value) => ToggleInfoSaveCancel(true));
                    break;
                case "InputFieldDesc":
                    inputDesc = inp;
                    inputDesc.onValueChange.AddListener((string value) => ToggleInfoSaveCancel(true));
                    break;

                default:
                    Debug.Log("No such inputfield matched - " + inp.name);
                    break;
            }
        }
    }

    /// <summary>
    /// Each button is matched by GameObject name. The sort headers all pass parentLoadableLevels,
    /// and ButtonTag also sorts at once when wired, which happens before the list is populated.
    /// </summary>
    private void InitEnvironmentButtons()
    {
        Button[] buttons = canvasEnvironment.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            switch (button.name)
            {
                case "ButtonNew":
                    buttonNew = button;
                    buttonNew.onClick.AddListener(() => LoadRoomBuilder());
                    break;
                case "ButtonDuplicate":
                    buttonDuplicate = button;
                    buttonDuplicate.onClick.AddListener(() => DuplicateEnvironmentFile());
                    break;
                case "ButtonEdit":
                    buttonEdit = button;
                    buttonEdit.onClick.AddListener(() => LoadRoom(false));
                    break;
                case "ButtonShow":
                    buttonShow = button;
                    buttonShow.onClick.AddListener(() => LoadRoom(true));
                    break;
                case "ButtonDelete":
                    buttonDelete = button;
                    buttonDelete.onClick.AddListener(() => ShowPopUp());
                    break;
                case "ButtonSave":
                    buttonSave = button;
                    buttonSave.onClick.AddListener(() => SaveEnvironmentInfo());
                    break;
                case "ButtonCancel":
                    buttonCancel = button;
                    buttonCancel.onClick.AddListener(() => LoadEnvironmentInfo());
                    break;

                    //Sort buttons
                case "ButtonName":
                    buttonName = button;
                    buttonName.onClick.AddListener(() => SortLoadableEnvList(sortButtons.Name, buttonName, parentLoadableLevels));
                    break;
                case "ButtonTag":
                    buttonTag = button;
                    buttonTag.onClick.AddListener(() => SortLoadableEnvList(sortButtons.Tag, buttonTag, parentLoadableLevels));
                    SortLoadableEnvList(sortButtons.Tag, buttonTag, parentLoadableLevels);

                    break;
                case "ButtonRooms":
                    buttonRooms = button;
                    buttonRooms.onClick.AddListener(() => SortLoadableEnvList(sortButtons.Rooms, buttonRooms, parentLoadableLevels));
                    break;
                case "ButtonObjects":
                    buttonObjects = button;
                    buttonObjects.onClick.AddListener(() => SortLoadableEnvList(sortButtons.Objects, buttonObjects, parentLoadableLevels));
                    break;
                case "ButtonLastModified":
                    buttonLastModified = button;
                    buttonLastModified.onClick.AddListener(() => SortLoadableEnvList(sortButtons.LastModified, buttonLastModified, parentLoadableLevels));
                    break;

                default:

                    break;
            }
        }
    }

    /// <summary>
    /// Restores the previous selection's color, highlights the new button and loads its file's
    /// header into the info panel.
    /// </summary>
    private void SelectButtonAndLoadInfo(Button btn, string name)
    {
        if (buttonPrevSelected != null)
        {
            uiOrderOfEnvs.ColorSelectedButton(buttonPrevSelected, colorDisabled);
        }

        buttonPrevSelected = btn;
        uiOrderOfEnvs.ColorSelectedButton(btn, colorEnabled);
        LoadLevelInfo(name);
    }

    /// <summary>
    /// Wires the custom-environment dialog: its three input fields, Cancel hiding the canvas, and
    /// Create calling CreateNewEnvironment with "custom". It then lists the level bases.
    /// </summary>
    private void InitCustomEnvironment()
    {
        InputField[] inputFields = canvasCustomEnvironment.GetComponentsInChildren<InputField>();

        foreach (InputField inp in inputFields)
        {

            switch (inp.name)
            {

                case "InputFieldName":
                    inputNameCustom = inp;

                    break;
                case "InputFieldTag":
                    inputTagCustom = inp;

                    break;
                case "InputFieldDesc":
                    inputDescCustom = inp;

                    break;
                default:

                    break;
            }
        }

        Button[] buttons = canvasCustomEnvironment.GetComponentsInChildren<Button>();
        foreach (Button btn in buttons)
        {
            switch (btn.name)
            {
                case "ButtonCancel":
                    btn.onClick.AddListener(() => canvasCustomEnvironment.enabled = false);
                    break;
                case "ButtonCreate":
                    btn.onClick.AddListener(() => CreateNewEnvironment("custom"));
                    break;
                default:

                    break;
            }
        }

        PopulateLoadableLevelbases();
    }

    private void PopulateLoadableLevelbases()
    {
        loadableLevelBases = GetLoadableLevels(pathLoadableBases);

        HorizontalLayoutGroup[] horGroups = canvasCustomEnvironment.GetComponentsInChildren<HorizontalLayoutGroup>();
        // The first horizontal layout group in the canvas hierarchy receives the level base
        // buttons.
        HorizontalLayoutGroup parent = horGroups[0];

        foreach (FileInfo file in loadableLevelBases)
        {
            InitSelectBaseButton(file, parent);
        }

    }

    /// <summary>
    /// Builds one button per level base showing its file name. Clicking it records that name as
    /// selectedLevelBase, and a matching .png preview is loaded into the button's RawImage when one
    /// exists.
    /// </summary>
    private void InitSelectBaseButton(FileInfo fileInfo, HorizontalLayoutGroup parent)
    {
        //Init Loadbuttons
        Button tempButton = Instantiate(pButtonLoadLevelBase) as Button;

        Text text = tempButton.GetComponentInChildren<Text>();
        text.text = fileInfo.Name;

        tempButton.transform.SetParent(parent.transform, false);

        tempButton.onClick.AddListener(() => ChangeSelectedLevelBase(fileInfo.Name));



        RawImage image = tempButton.GetComponentInChildren<RawImage>();

        // Drops the last four characters (".lvl") and appends ".png", so "LevelBases/Office.lvl"
        // becomes "LevelBases/Office.png".
        string imageFileName = fileInfo.FullName.Substring(0, fileInfo.FullName.Length - 4) + ".png";

        if (File.Exists(imageFileName))
        {
            WWW imageLoader = new WWW("file://" + imageFileName);
            Texture2D tempTexture = new Texture2D(512, 512, TextureFormat.DXT5, false);
            imageLoader.LoadImageIntoTexture(tempTexture);

            image.texture = tempTexture;
        }
        else
        {
            Debug.Log("Does not exist: " + imageFileName);
        }


    }

    private void ChangeSelectedLevelBase(string name)
    {
        selectedLevelBase = name;
    }

    /// <summary>
    /// Checks in this order: a base is chosen (custom only), the name is free, and name and tag are
    /// filled. Any failure shows a popup and returns before anything is written.
    /// </summary>
    private void CreateNewEnvironment(string type)
    {

        string nameCreate = string.Empty, tagCreate = string.Empty, descCreate = string.Empty;
        if (type.Equals("custom"))
        {
            nameCreate = inputNameCustom.text;
            tagCreate = inputTagCustom.text;
            descCreate = inputDescCustom.text;

            if (selectedLevelBase.Equals(string.Empty))
            {
                popUp.ConfirmPopUp("WARNING!", "Level base not selected!");
                return;
            }
        }
        else
        {
            Debug.Log("No such type!!");
        }

        // Passing false makes any existing file with this name count, case-insensitively, since no
        // selected file is being renamed.
        if (IsNameInUse(nameCreate, false))
        {
            popUp.ConfirmPopUp("WARNING!", "Environment name already in use!");
            return;
        }

        if (IsNameOrTagEmpty(nameCreate, tagCreate))
        {
            popUp.ConfirmPopUp("WARNING!", "Please fill Name and Tag input fields!");
            return;
        }

        CreateNewEnvironmentFile(nameCreate, tagCreate, descCreate, selectedLevelBase);

        if (type.Equals("custom"))
        {
            canvasCustomEnvironment.enabled = false;

            // This lookup works because CreateNewEnvironmentFile repopulated the list, registering
            // the new button under its lower-cased name.
            SelectButtonAndLoadInfo(dictEnvButtons[nameCreate.ToLower() + ".lvl"], nameCreate + ".lvl");
        }
        else if(type.Equals("quick"))
        {
            SharedVariables.fileNameLevel = nameCreate + ".lvl";
            SharedVariables.fileNameLevelBase = null;

            SharedVariables.envGenRooms = textRoomsQuick.text;
            SharedVariables.envGenObjects = textObjectsQuick.text;

        }
        
    }

    /// <summary>
    /// Edit mode when active: Save and Cancel are on, while New, Edit, Duplicate and the list
    /// buttons are off, so the selection cannot change while unsaved text is pending.
    /// </summary>
    private void ToggleInfoSaveCancel(bool active)
    {

        buttonSave.interactable = active;
        buttonCancel.interactable = active;

        buttonNew.interactable = !active;
        buttonEdit.interactable = !active;
        buttonDuplicate.interactable = !active;

        ToggleListButtons(!active);
    }

    private void ToggleEnvironmentButtons(bool active)
    {
        // Clearing the inputs fires their change listeners, which call ToggleInfoSaveCancel(true).
        // The assignments below then reset New, Save and Cancel, so this order must stay.
        if(!active)
        {
            inputName.text = string.Empty;
            inputTag.text = string.Empty;
            inputDesc.text = string.Empty;
            textRooms.text = "-";
            textObjects.text = "-";

        }


        buttonNew.interactable = true;

        buttonEdit.interactable = active;
        buttonShow.interactable = active;
        
        buttonDuplicate.interactable = active;
        buttonDelete.interactable = active;

        buttonCancel.interactable = false;
        buttonSave.interactable = false;


        inputName.interactable = active;
        inputTag.interactable = active;
        inputDesc.interactable = active;
    }

    private void ToggleListButtons(bool active)
    {
        Button[] buttons = parentLoadableLevels.GetComponentsInChildren<Button>();


        foreach (Button button in buttons)
        {
            button.interactable = active;
        }
    }

    private void SaveEnvironmentInfo()
    {
        // An unchanged name saves in place because IsNameInUse ignores the selected file's own
        // name, compared case-insensitively.
        bool emptyNameOrTag = IsNameOrTagEmpty(inputName.text, inputTag.text);

        bool nameAlreadyInUse = IsNameInUse(inputName.text);

        if (!nameAlreadyInUse && !emptyNameOrTag)
        {
            ChangeEnvButtonInfo();

            OverwriteEnvironmentFile(true);

            Debug.Log(loadableFileName + " " + dictEnvButtons.ContainsKey(loadableFileName.ToLower()));
            // loadableFileName now holds the new name set by OverwriteEnvironmentFile, and the
            // rebuilt dictionary holds that file's button.
            SelectButtonAndLoadInfo(dictEnvButtons[loadableFileName.ToLower()], loadableFileName);
            ToggleInfoSaveCancel(false);
        }
        else
        {
            if(emptyNameOrTag)
            {
                popUp.ConfirmPopUp("WARNING!", "Please fill Name and Tag fields.");
            }
            else
            {
                popUp.ConfirmPopUp("WARNING!", "Chosen name is already in use (" + inputName.text + ")");
            }
        }
    }

    private void LoadEnvironmentInfo()
    {
        // Cancel reloads the header from disk, which discards the pending edits in the input
        // fields.
        SelectButtonAndLoadInfo(dictEnvButtons[loadableFileName.ToLower()], loadableFileName);
    }

    /// <summary>
    /// test true opens the editor in test mode (Show) and false opens it for editing.
    /// fileNameLevelBase is cleared so the editor receives only the level file.
    /// </summary>
    private void LoadRoom(bool test)
    {
        if (!loadableFileName.Equals(string.Empty))
        {

            if (test)
            {
                SharedVariables.testModeActivated = true;
            }
            else
            {
                SharedVariables.testModeActivated = false;
            }

            SharedVariables.fileNameLevelBase = null;
            SharedVariables.fileNameLevel = loadableFileName;

            SharedVariables.editorType = SharedVariables.EditorType.levelEditor;

            Debug.Log("Next load file! " + loadableFileName);

            Application.LoadLevel("LevelEditor");
        }
        else
        {
            Debug.Log("File name empty for some reason!!");
        }
    }

    //Activate Popup
    private void ShowPopUp()
    {
        if (!loadableFileName.Equals(string.Empty))
        {
            
            popUpDelete.OpenPopUp("WARNING", "Do You want to delete level: " + loadableFileName + "?");
        }

    }

    //Delete function to be accessed from popup
    public void Delete()
    {
        if (!loadableFileName.Equals(string.Empty))
        {
            Debug.LogWarning("Delete: " + loadableFileName);


            File.Delete(pathLoadableLevels + loadableFileName);
            loadableFileName = string.Empty;

            isFirstButton = true;
            PopulateLoadableLevels(parentLoadableLevels);


            //update Loadable on experiment as well
            uiExperiment.PopulateLoadableExperiments();
        }
    }

    /// <summary>
    /// Updates the labels on the selected button. The PopulateLoadableLevels inside
    /// OverwriteEnvironmentFile rebuilds all buttons afterwards.
    /// </summary>
    private void ChangeEnvButtonInfo()
    {
        Button button = dictEnvButtons[loadableFileName.ToLower()];
        Text[] texts = button.GetComponentsInChildren<Text>();
        
        foreach (Text t in texts)
        {
            switch (t.name)
            {
                case "TextName":
                    t.text = inputName.text;
                    break;
                case "TextTag":
                    t.text = inputTag.text;
                    break;
                default:

                    break;
            }
        }

        dictEnvButtons[loadableFileName.ToLower()] = button;
    }

    private void OverwriteEnvironmentFile(bool deleteOld)
    {
        string description = inputDesc.text;
        // Encoding newlines keeps the header on a single line, so "a\nb" becomes "a<br/>b".
        description = string.Join("<br/>", description.Split('\n'));

        string[] lines = File.ReadAllLines(pathLoadableLevels + loadableFileName);

        // Month-day-year_hour.minute.second, with no colons in the value.
        string date = string.Format("{0:MM-dd-yy_HH.mm.ss}", System.DateTime.Now);

        string levelInfo = string.Format("LevelName:{0};LevelBase:{1};Tag:{2};Desc:{3};Modified:{4}", inputName.text, levelBase, inputTag.text, description, date);
        lines[0] = levelInfo;
        if(deleteOld)
        {
            File.Delete(pathLoadableLevels + loadableFileName);
        }

        
        loadableFileName = inputName.text + ".lvl";

        //then write the file
        File.WriteAllLines(pathLoadableLevels + inputName.text + ".lvl", lines);

        PopulateLoadableLevels(parentLoadableLevels);

    }

    /// <summary>
    /// Writes a header-only file, so the new environment lists with 0 objects. Name clashes are
    /// checked by CreateNewEnvironment before this is called.
    /// </summary>
    private void CreateNewEnvironmentFile(string name, string tag, string desc, string levelBase)
    {

        desc = string.Join("<br/>", desc.Split('\n'));

        string date = string.Format("{0:MM-dd-yy_HH.mm.ss}", System.DateTime.Now);

        string levelInfo = string.Format("LevelName:{0};LevelBase:{1};Tag:{2};Desc:{3};Modified:{4}", name, levelBase, tag, desc, date);

        Debug.LogWarning(levelInfo);
        string[] firstLine = { levelInfo };

        File.WriteAllLines(pathLoadableLevels + name + ".lvl", firstLine);

        PopulateLoadableLevels(parentLoadableLevels);

    }

    /// <summary>
    /// Picks a free name, then writes a copy of the selected file under it and leaves the original
    /// in place.
    /// </summary>
    private void DuplicateEnvironmentFile()
    {
        // Setting the text fires the change listeners. The final SelectButtonAndLoadInfo takes the
        // panel out of edit mode again.
        inputName.text = GetNameForDuplicate(inputName.text);

        string name = inputName.text + ".lvl";

        //then write the file
        OverwriteEnvironmentFile(false);

        PopulateLoadableLevels(parentLoadableLevels);

        SelectButtonAndLoadInfo(dictEnvButtons[name.ToLower()], name);
    }

    /*
    * Sort 01-09 asc desc
    * Sort aA-zZ asc desc
    * Sort rooms 1-9 asc desc
        */
    //name, tag, rooms, objects, lastModified
    public void SortLoadableEnvList(sortButtons sortBy, Button btn, GameObject parentRef)
    {
        // The chosen header label turns bold and the previous one normal. Choosing the same column
        // twice toggles the direction.
        if (buttonPrevSort != null)
        {
            buttonPrevSort.GetComponentInChildren<Text>().fontStyle = FontStyle.Normal;
        }

        btn.GetComponentInChildren<Text>().fontStyle = FontStyle.Bold;     
        
        buttonPrevSort = btn;

        if(sortedBy == sortBy)
        {
            isAscending = !isAscending;
        }
        else
        {
            isAscending = true;
        }

        sortedBy = sortBy;
        
        switch (sortBy)
        {
            case sortButtons.Name:
                SortList("TextName", isAscending, parentRef);
                break;
            case sortButtons.Tag:
                SortList("TextTag", isAscending, parentRef);
                break;
            case sortButtons.Rooms:
                SortList("TextRooms", isAscending, parentRef);
                break;
            case sortButtons.Objects:
                SortList("TextObjects", isAscending, parentRef);
                break;
            case sortButtons.LastModified:
                SortList("TextLastModified", isAscending, parentRef);
                break;
            default:
                break;
        }

        
    }

    public void LoadRoomBuilder()
    {
        Application.LoadLevel("RoomBuilder");
    }

    /// <summary>
    /// Detaches every list button and reattaches them in sorted order, so the sibling order, and
    /// therefore the layout order, follows the sort.
    /// </summary>
    private void SortList(string textType, bool isAscending, GameObject parentRef)
    {

        List<string> txtInfoList = new List<string>();

        List<string> sortedList = new List<string>();
        List<Button> buttonsList = new List<Button>();


        Button[] buttons = parentRef.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            button.transform.SetParent(null);

            Text[] texts = button.GetComponentsInChildren<Text>();
            foreach (Text t in texts)
            {
                if (t.name == textType)
                {
                    // sortedList holds the values to sort, while txtInfoList and buttonsList stay
                    // parallel in original order so values can be matched back to buttons.
                    sortedList.Add(t.text);

                    buttonsList.Add(button);

                    txtInfoList.Add(t.text);
                }
            }
        }

        //try to parse into int for numbers
        //if numeral = roomsText or objectsText -> sort with numbers
        bool wasSortedByNumbers = false;



        //For rooms and objects --> sort by numbers
        //if sort by numbers fails --> fallback to generic string sorting
        if (textType == "TextRooms" || textType == "TextObjects")
        {
            // Numbers are compared as ints: "10", "9", "2" sort as strings to "10", "2", "9", but
            // as ints to 2, 9, 10.
            List<int> numbersList = new List<int>();
            foreach (string s in txtInfoList)
            {

                int temp = -1;
                int.TryParse(s, out temp);
                numbersList.Add(temp);

            }

            if (!numbersList.Contains(-1))
            {
                numbersList.Sort();

                sortedList.Clear();
                sortedList.AddRange(numbersList.ConvertAll<string>(delegate (int value) { return value.ToString(); }));

                wasSortedByNumbers = true;

                Debug.Log("sorted by numbers!");
            }



        }

        if (!wasSortedByNumbers)
        {
            sortedList.Sort();
        }

        // Descending order is the ascending result reversed.
        if (!isAscending)
        {
            sortedList.Reverse();
        }


        // Each sorted value finds the first remaining label equal to it, reattaches that button
        // and removes the pair, so equal values go to different buttons in their original order.
        foreach (string s in sortedList)
        {

            string sTemp = s;
            int index = txtInfoList.FindIndex(value => value == sTemp);


            buttonsList[index].transform.SetParent(parentRef.transform, false);
            txtInfoList.RemoveAt(index);
            buttonsList.RemoveAt(index);
        }
    }

    /// <summary>
    /// True when a listed file already has this name, compared case-insensitively. With
    /// checkLoadableFileName, the selected file itself does not count, so renaming "Lab.lvl" to
    /// "LAB" returns false.
    /// </summary>
    private bool IsNameInUse(string name, bool checkLoadableFileName = true)
    {
        string lvlName = name + ".lvl";
        if (dictEnvButtons.ContainsKey(lvlName.ToLower()))
        {
            if(checkLoadableFileName)
            {
                if (!lvlName.Equals(loadableFileName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only exactly empty strings count, so a name of spaces passes as filled.
    /// </summary>
    private bool IsNameOrTagEmpty(string name, string tag)
    {
        if (name.Equals(string.Empty) || tag.Equals(string.Empty))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tries suffixes from 0 upward against lower-cased keys, so "Lab" with lab0.lvl already listed
    /// returns "Lab1".
    /// </summary>
    private string GetNameForDuplicate(string name)
    {
        int i = 0;

        while (true)
        {
            if (!dictEnvButtons.ContainsKey(name.ToLower() + i + ".lvl"))
            {
                return name + i;
            }

            i++;
        }

    }

}
