/*
 * Drives the experiment menu: it lists the ".exp" files in a local folder as buttons, shows the
 * selected file's settings in editable fields, and writes edits, duplicates, new files and
 * deletions back to that folder. Each file holds one line of "Key:value" pairs joined by
 * semicolons, which PopulateLoadableExperiments reads for the list and LoadExpInfo reads in full
 * for the selected entry. loadableFileName is shared state naming the selected file; saving,
 * duplicating, deleting and launching all act on it. Edits put the UI into a mode where only Save
 * and Cancel are usable. Awake must run first, because it builds the button dictionary that
 * Start's first population fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class UIExperiment : MonoBehaviour
{
    /// <summary>
    /// Result of the last folder scan, refreshed by each PopulateLoadableExperiments call.
    /// </summary>
    private FileInfo[] loadableExps;
    private string levelName;
    private string levelBase;
    public enum ExpType { MEM, CB, FLY, FM };

    private Canvas pCanvasExperiment;
    private Button pButtonLoadExperiment;
    private UIMainMenu pUIMainMenu;
    private UIOrderOfEnvironments uiOrderOfEnvironments;
    /// <summary>
    /// Scratch values filled by GetExperimentButtonInfoFromLine and read straight away by
    /// InitLoadExpButton when it labels the next list button.
    /// </summary>
    private string expName;
    private string expTag;
    private string lastModified;
    /// <summary>
    /// Relative path, so it resolves against the process's working directory; every file path here
    /// is built by plain concatenation with it.
    /// </summary>
    private string pathLoadableExps = "Experiments/";
    /// <summary>
    /// File name with extension of the selected experiment; empty means nothing is selected, which
    /// LoadExp, ShowPopUp and Delete check before acting.
    /// </summary>
    private string loadableFileName = String.Empty;
    private InputField inputName;
        private InputField inputTag;
        private InputField inputDesc;
    private InputField inputTimeLimit;
    private Toggle toggleFM;
        private Toggle toggleMEM;
        private Toggle toggleCB;
    /// <summary>
    /// Highlight for the selected list button and restore colour for the one it replaces.
    /// </summary>
    private Color colorEnabled = Color.yellow;
    private Color colorDisabled = new Color(0.8f, 0.8f, 0.8f, 1.0f);
    /// <summary>
    /// Type used when saving (formatted by enum name, e.g. "MEM") and when choosing which scene
    /// LoadExp opens.
    /// </summary>
    private ExpType currentExp;
    private GameObject parentRefLoadableExps;
    /// <summary>
    /// Sort direction, flipped when the same column is sorted twice in a row.
    /// </summary>
    private bool isAscending = true;
    /// <summary>
    /// When true, the next list button created is auto-selected, which loads its full info and sets
    /// loadableFileName.
    /// </summary>
    private bool isFirstButton = true;
    private Canvas canvasNewExperiment;
    /// <summary>
    /// Type code written into new files by CreateNewExperiment, chosen from the dropdown label.
    /// </summary>
    private string expType = "MEM";

    private PopUpDeleteExp popUpDelete;
        private PopUp popUp;
        private Button buttonNew;
        private Button buttonDuplicate;
        private Button buttonDelete;
    private Button buttonTest;
    private Button buttonRun;
        private Button buttonSave;
        private Button buttonCancel;
        private Button buttonTag;
        private Button buttonName;
        private Button buttonLastModified;
    private InputField inputNameNew;
    private InputField inputTagNew;
    private InputField inputDescNew;
    private string chosenExp;
    /// <summary>
    /// Its option indices must line up with experimentList, because CreateNewExperiment indexes
    /// that array with the dropdown value.
    /// </summary>
    [SerializeField] private Dropdown selectExp;
    private string[] experimentList;
    private Button buttonCreateNew;
    private Button buttonCancelNew;
    
    
    private enum SortButton { Tag, Name, Rooms, Objects, LastModified };
    /// <summary>
    /// Defaults to Tag, the first enum member, so the first Tag sort flips the direction instead of
    /// starting ascending.
    /// </summary>
    private SortButton sortedBy;
    private Button buttonPrevSort;
    
    /// <summary>
    /// Keys are lower-cased file names with the ".exp" extension, so every lookup lower-cases its
    /// key first.
    /// </summary>
    private Dictionary<string, Button> dictExpButtons;
    private Button buttonPrevSelected;

    [SerializeField]
    private Text typeTextField;
    
    public Canvas canvasFMCanvas;
    private UIExperiment uiExperiment;

    private Button buttonYes;
    private Button buttonNo;

    private Text textTitle;
    private Text textDesc;

    private InputField[] inputs;

    private Toggle toggColor;
    private Toggle toggSwap;
    private Toggle toggTransl;


    /// <summary>
    /// Settings of the False Memory options canvas, updated by the listeners InitFMCanvas attaches.
    /// </summary>
    public bool colorbool = true;
    public bool swapbool = true;
    public bool translbool = true;
    
    /// <summary>
    /// Colour inputs kept as strings; InitFMCanvas replaces an empty input with "10".
    /// </summary>
    public string RedIn = "10";
    public string GreenIn = "0";
    public string BlueIn = "0";
    
    private Toggle toggleDel;
    public bool delbool = true;

    GameObject FMcanv;
    
    /// <summary>
    /// Runs before Start, so the UI references and the button dictionary are in place before the
    /// first population.
    /// </summary>
    private void Awake()
    {


        InitReferences();

        // The FM object is found by name; if no such object is active, Find returns null and the
        // next line throws.
        FMcanv = GameObject.Find("FM");
        canvasFMCanvas = FMcanv.GetComponentInChildren<Canvas>();
        
        dictExpButtons = new Dictionary<string, Button>();

        // Makes sure the experiments folder exists so the later scan and file writes have a
        // target.
        if (!Directory.Exists(pathLoadableExps))
        {
            Directory.CreateDirectory(pathLoadableExps); //Create directory
        }

    }

    /// <summary>
    /// Gathers scene objects by type and by name, then wires the UI; parentRefLoadableExps is set
    /// before InitializeExperimentUI because the initial Tag sort it triggers reads that list
    /// parent.
    /// </summary>
    private void InitReferences()
    {
        pUIMainMenu = FindObjectOfType<UIMainMenu>();

        popUpDelete = FindObjectOfType<PopUpDeleteExp>();
        uiOrderOfEnvironments = FindObjectOfType<UIOrderOfEnvironments>();
        popUp = FindObjectOfType<PopUp>();

        pCanvasExperiment = pUIMainMenu.canvasExperiment;
        pButtonLoadExperiment = pUIMainMenu.buttonLoadExperiment;

        parentRefLoadableExps = GameObject.Find("ListItemsExperiment");

        canvasNewExperiment = GameObject.Find("CanvasNewExperiment").GetComponentInChildren<Canvas>();


        InitializeExperimentUI();
    }

    // Use this for initialization
    void Start()
    {
        // Builds the list first, so a file (if any) is already auto-selected before the dropdown
        // is filled.
        PopulateLoadableExperiments();
        // Order matters: CreateNewExperiment maps the dropdown index back through this array to
        // pick the type code.
        experimentList = new string[3] { "Memory", "Change Blindness", "False Memory" };

        // Initialize list of levels in dropdown-menu
        selectExp.options.Clear();
        foreach (string level in experimentList)
        {
            selectExp.options.Add(new Dropdown.OptionData() { text = level });
        }
        // Moves the selection one entry forward from whatever index the dropdown already holds.
        selectExp.value = selectExp.value + 1;
    }

    /// <summary>
    /// Hooks up the main canvas buttons, its fields and toggles, then the new-experiment canvas, in
    /// that order.
    /// </summary>
    private void InitializeExperimentUI()
    {
        InitExperimentButtons();
        InitExperimentFieldsToggles();
        InitExperimentCreateCanvas();
    }

    /// <summary>
    /// Rebuilds the list from disk: it clears the name-to-button map, destroys the old list
    /// buttons, sets the action buttons for an empty or non-empty folder, then reads each file's
    /// header and creates its button.
    /// </summary>
    public void PopulateLoadableExperiments()
    {
        //Load path, get each file with exp extension, create buttons for each to load
        loadableExps = GetLoadableExps();
        dictExpButtons.Clear();

        // Destroy is deferred to the end of the frame, so the old children are still present while
        // this loop runs and the child count stays stable.
        for (int i = 0; i < parentRefLoadableExps.transform.childCount; i++)
        {
            Destroy(parentRefLoadableExps.transform.GetChild(i).gameObject);
        }

        // With no files the fields are cleared and locked; otherwise they are made editable.
        if (loadableExps.Length == 0)
        {
            ToggleExperimentButtons(false);
        }
        else
        {
            ToggleExperimentButtons(true);
        }
        foreach (FileInfo expFile in loadableExps)
        {
            // Must precede InitLoadExpButton, which labels the button from the fields this call
            // fills.
            LoadExpInfo(expFile.Name, true);
            InitLoadExpButton(expFile, parentRefLoadableExps);
        }
    }

    /// <summary>
    /// Reads only the first line of the file. With isInfoForButton it fills the list-label scratch
    /// fields; otherwise it fills the edit fields and makes the file the selected one. Read errors
    /// are logged and leave the earlier values in place.
    /// </summary>
    private void LoadExpInfo(string fileName, bool isInfoForButton)
    {
        try
        {
            string line;
            using (StreamReader theReader = new StreamReader(pathLoadableExps + fileName, System.Text.Encoding.Default))
            {
                line = theReader.ReadLine();
                if (isInfoForButton)
                    GetExperimentButtonInfoFromLine(line);
                else
                {
                    GetExperimentInfoFromLine(line);
                    // Set only after the fields load, so a failed read keeps the previous
                    // selection.
                    loadableFileName = fileName;
                }
                theReader.Close();
            }
        }
        catch (IOException e)
        {
            Debug.Log(e.Message);
        }

        // Filling the input fields fires their change listeners, which enable Save/Cancel; this
        // call, made afterwards, returns the UI to the unedited state.
        ToggleInfoSaveCancel(false);
    }

    private void GetExperimentButtonInfoFromLine(string line)
    {
        // The semicolon only splits when it is followed by a word and a colon, so a value may hold
        // semicolons: "Desc:a;b;Tag:x" gives "Desc:a;b" and "Tag:x".
        string[] experimentInfo = Regex.Split(line, ";(?=\\w+:)");
        foreach (string info in experimentInfo)
        {
            // The count of 2 splits on the first colon only, so a value keeps any colons it
            // contains.
            string[] splitByColon = info.Split(new char[] { ':' }, 2);
            switch (splitByColon[0])
            {
                case "Exp_name":
                    expName = splitByColon[1];
                    break;
                case "Tag":
                    expTag = splitByColon[1];
                    break;
                case "Modified":
                    lastModified = splitByColon[1];
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Lists only files ending in ".exp" directly in the experiments folder; on any exception it
    /// logs a warning and returns null.
    /// </summary>
    private FileInfo[] GetLoadableExps()
    {
        try
        {
            DirectoryInfo parentDir = new DirectoryInfo(pathLoadableExps);
            FileInfo[] fileInfo = parentDir.GetFiles("*.exp");
            return fileInfo;
        }
        catch (Exception)
        {
            Debug.LogWarning("Given path not available: " + pathLoadableExps);
        }
        return null;
    }
    
    /// <summary>
    /// Clones the template button, fills its text children from the scratch fields, puts it under
    /// the list parent and registers it under the lower-cased file name.
    /// </summary>
    private void InitLoadExpButton(FileInfo fileInfo, GameObject parent)
    {
        Button tempButton = Instantiate(pButtonLoadExperiment) as Button;

        Text[] textFields = tempButton.GetComponentsInChildren<Text>();

        foreach (Text textField in textFields)
        {
            switch (textField.name)
            {
                case "TextTag":
                    textField.text = expTag;
                    break;
                case "TextName":
                    // Shows the text before the first dot: "Trial.v2" is shown as "Trial".
                    textField.text = expName.Split('.')[0];
                    break;
                case "TextLastModified":
                    textField.text = lastModified;
                    break;
                default:
                    break;
            }
        }
        tempButton.transform.SetParent(parent.transform, false);
        // Each lambda captures its own button and file, so a click selects the matching file.
        tempButton.onClick.AddListener(() =>
        {
            SelectButtonAndLoadInfo(tempButton, fileInfo.Name, false);
        });

        // The flag is cleared before selecting, so only one button per batch is auto-selected.
        if (isFirstButton)
        {
            isFirstButton = false;
            SelectButtonAndLoadInfo(tempButton, fileInfo.Name, false);
        }
        // Dictionary.Add throws if the key already exists, so each lower-cased file name can
        // appear only once.
        dictExpButtons.Add(fileInfo.Name.ToLower(), tempButton);
    }

    /// <summary>
    /// Fills the edit panel from one file line; keys with no matching case log a warning, and the
    /// listed keys with empty cases are accepted but ignored.
    /// </summary>
    private void GetExperimentInfoFromLine(string line)
    {
        string[] splitBySemiColon = Regex.Split(line, ";(?=\\w+:)");
        // Cleared first because new files are written without a Time_limit key, so such a file
        // shows an empty field instead of the previous file's value.
        inputTimeLimit.text = string.Empty;
        foreach (string element in splitBySemiColon)
        {
            string[] splitByColon = element.Split(new char[] { ':' }, 2);
            switch (splitByColon[0])
            {
                case "Exp_name":
                    inputName.text = splitByColon[1];
                    break;
                case "Type":
                    // Also switches the type toggle, whose listener marks the panel as edited;
                    // LoadExpInfo resets that afterwards.
                    AssignCurrentExp(splitByColon[1]);
                    typeTextField.text = splitByColon[1];
                    break;
                case "Modified":
                    break;
                case "Desc":
                    // Saved descriptions store line breaks as "<br/>"; the main menu's converter
                    // turns the stored single line back into field text.
                    inputDesc.text = pUIMainMenu.SingleToMultilineText(splitByColon[1]);
                    break;
                case "Tag":
                    inputTag.text = splitByColon[1];
                    break;
                case "Envs":
                    uiOrderOfEnvironments.ConvertStringToOrderOfElements(splitByColon[1]);
                    break;
                case "Time_limit":
                    inputTimeLimit.text = splitByColon[1];
                    break;
                case "begin_delay":
                    break;
                case "levels":
                    break;
                case "exp_time_limit":
                    break;
                case "between_time_limit":
                    break;
                case "answer_time_limit":
                    break;
                case "instructions":
                    break;
                case "player_name":
                    break;
                case "distractors":
                    break;
                default:
                    Debug.LogWarning("No such level info matched.");
                    break;

            }
        }
    }

    /// <summary>
    /// Matches fields and toggles by object name. Any change to the four fields enables Save/Cancel
    /// and locks the rest; the MEM and CB toggles switch the current type.
    /// </summary>
    private void InitExperimentFieldsToggles()
    {
        InputField[] inputFields = pCanvasExperiment.GetComponentsInChildren<InputField>();

            foreach (InputField inputField in inputFields)
            {
                switch (inputField.name)
                {
                    case "InputFieldName":
                        inputName = inputField;
                        inputName.onValueChange.AddListener(delegate (string value)
                        {
                            ToggleInfoSaveCancel(true);
                        });

                        break;
                    case "InputFieldTag":
                        inputTag = inputField;
                        inputTag.onValueChange.AddListener(delegate (string value)
                        {
                            ToggleInfoSaveCancel(true);
                        });
                        break;
                    case "InputFieldDesc":
                        inputDesc = inputField;
                        inputDesc.onValueChange.AddListener(delegate (string value)
                        {
                            ToggleInfoSaveCancel(true);
                        });
                        break;
                    case "InputFieldTimeLimit":
                        inputTimeLimit = inputField;
                        inputTimeLimit.onValueChange.AddListener(delegate (string value)
                        {
                            ToggleInfoSaveCancel(true);
                        });
                        break;
                    default:
                        Debug.Log("No such inputfield matched - " + inputField.name);
                        break;
                }
            }

                // Only MEM and CB have toggles here; FLY and FM types are set from the file
                // without a toggle.
                Toggle[] toggles = pCanvasExperiment.GetComponentsInChildren<Toggle>();


                foreach (Toggle toggle in toggles)
                {
                    switch (toggle.name)
                    {
                        case "ToggleMEM":
                            toggleMEM = toggle;
                            toggleMEM.onValueChanged.AddListener(delegate (bool value)
                            {
                                ToggleExpType(value, ExpType.MEM);
                            });
                            break;
                        case "ToggleCB":
                            toggleCB = toggle;
                            toggleCB.onValueChanged.AddListener(delegate (bool value)
                            {
                                ToggleExpType(value, ExpType.CB);
                            });
                            break;
                        default:
                            Debug.Log("No such toggle matched - " + toggle.name);
                            break;
                    }
                }
    }

    /// <summary>
    /// Wires the new-experiment canvas, which has its own ButtonCancel and input fields, separate
    /// from the main canvas's controls of the same names.
    /// </summary>
    private void InitExperimentCreateCanvas()
    {
        Debug.LogWarning("Started init exp creat");
        Debug.LogWarning(selectExp);

        Button[] buttons = canvasNewExperiment.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            switch (button.name)
            {
                case "ButtonCreate":
                    // Creation checks the name and tag and then writes the file (see
                    // CreateNewExperiment).
                    button.onClick.AddListener(() =>
                    {
                        CreateNewExperiment();
                    });
                    
                    break;
                case "ButtonCancel":
                    button.onClick.AddListener(() =>
                    {
                        canvasNewExperiment.enabled = false;
                    });
                    break;
                default:
                    break;
            }
        }

        // The three fields are only read when Create is pressed; nothing here reacts to their
        // edits.
        InputField[] inputFields = canvasNewExperiment.GetComponentsInChildren<InputField>();
        foreach (InputField inputField in inputFields)
        {
            switch (inputField.name)
            {
                case "InputFieldName":
                    inputNameNew = inputField;
                    break;
                case "InputFieldTag":
                    inputTagNew = inputField;
                    break;
                case "InputFieldDesc":
                    inputDescNew = inputField;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Matches buttons by object name and attaches the actions; unmatched buttons are ignored.
    /// </summary>
    private void InitExperimentButtons()
    {

        Button[] buttons = pCanvasExperiment.GetComponentsInChildren<Button>();

        foreach (Button button in buttons)
        {
            switch (button.name)
            {
                case "ButtonNew":
                    buttonNew = button;
                    buttonNew.onClick.AddListener(() =>
                    {
                        canvasNewExperiment.enabled = true;
                    });
                    break;
                case "ButtonDuplicate":
                    buttonDuplicate = button;
                    buttonDuplicate.onClick.AddListener(() =>
                    {
                        DuplicateExperimentFile();
                    });
                    break;
              
                case "ButtonTest":
                    buttonTest = button;
                    buttonTest.onClick.AddListener(() =>
                    {
                        LoadExp(true);
                    });
                    break;
                case "ButtonRun":
                    buttonRun = button;
                    buttonRun.onClick.AddListener(() =>
                    {
                        LoadExp(false);
                    });
                    break;
                case "ButtonDelete":
                    buttonDelete = button;
                    buttonDelete.onClick.AddListener(() =>
                    {
                        // Delete only opens the confirmation popup; the file is removed by the
                        // public Delete method.
                        ShowPopUp();
                    });
                    break;
                case "ButtonSave":
                    buttonSave = button;
                    buttonSave.onClick.AddListener(() =>
                    {
                        SaveExperimentInfo();
                    });
                    break;
                case "ButtonCancel":
                    buttonCancel = button;
                    buttonCancel.onClick.AddListener(() =>
                    {
                        UndoExperimentInfo();
                    });
                    break;
                case "ButtonName":
                    buttonName = button;
                    buttonName.onClick.AddListener(() =>
                    {
                        SortLoadableExpList(SortButton.Name, buttonName);
                    });
                    break;
                case "ButtonTag":
                    buttonTag = button;
                    buttonTag.onClick.AddListener(() =>
                    {
                        SortLoadableExpList(SortButton.Tag, buttonTag);
                    });
                    // Applies the Tag sort once at setup so the Tag header starts bold; the
                    // default sortedBy is already Tag, so this first call sets isAscending to
                    // false.
                    SortLoadableExpList(SortButton.Tag, buttonTag);
                    break;
                case "ButtonLastModified":
                    buttonLastModified = button;
                    buttonLastModified.onClick.AddListener(() =>
                    {
                        SortLoadableExpList(SortButton.LastModified, buttonLastModified);
                    });
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Moves the highlight from the previously selected button to this one, then loads the file
    /// into the edit panel.
    /// </summary>
    private void SelectButtonAndLoadInfo(Button btn, string name, bool isInfoForButton)
    {

        if (buttonPrevSelected != null)
            uiOrderOfEnvironments.ColorSelectedButton(buttonPrevSelected, colorDisabled);
        buttonPrevSelected = btn;

        uiOrderOfEnvironments.ColorSelectedButton(btn, colorEnabled);

        LoadExpInfo(name, isInfoForButton);
    }

    /// <summary>
    /// Passing true enters edit mode: Save and Cancel become usable while New, Test, Run, Duplicate
    /// and every list button are locked; false does the reverse. Delete is left as it is.
    /// </summary>
    public void ToggleInfoSaveCancel(bool active)
    {
        buttonSave.interactable = active;
        buttonCancel.interactable = active;
        buttonNew.interactable = !active;
        buttonTest.interactable = !active;
        buttonRun.interactable = !active;
        buttonDuplicate.interactable = !active;

        ToggleListButtons(!active);
    }

    /// <summary>
    /// Sets the panel for an empty (false) or non-empty (true) folder; New stays usable in both
    /// cases and Save/Cancel always start disabled.
    /// </summary>
    private void ToggleExperimentButtons(bool active)
    {
        if (active == false)
        {
            // If clearing the fields fires their change listeners, the assignments below still set
            // the final button states, because they run afterwards.
            inputName.text = string.Empty;
            inputTag.text = string.Empty;
            inputDesc.text = string.Empty;
            inputTimeLimit.text = string.Empty;
            // "{}" is the same empty environment list that CreateNewExperiment writes into new
            // files.
            uiOrderOfEnvironments.ConvertStringToOrderOfElements("{}");
        }
        buttonNew.interactable = true;
        buttonTest.interactable = active;
        buttonRun.interactable = active;
        buttonDuplicate.interactable = active;
        buttonDelete.interactable = active;
        buttonCancel.interactable = false;
        buttonSave.interactable = false;

        inputName.interactable = active;
        inputTag.interactable = active;
        inputDesc.interactable = active;
        inputTimeLimit.interactable = active;

        uiOrderOfEnvironments.ToggleOrderOfEnvButtons(active);
    }

    /// <summary>
    /// Covers every button under the list parent, i.e. each experiment entry.
    /// </summary>
    private void ToggleListButtons(bool active)
    {
        Button[] buttons = parentRefLoadableExps.GetComponentsInChildren<Button>();

        foreach (Button button in buttons)
        {
            button.interactable = active;
        }
    }

    /// <summary>
    /// Saves only when the name and tag are filled and the name belongs to no other file; the
    /// selected file itself is exempt, so saving under the same name is allowed.
    /// </summary>
    private void SaveExperimentInfo()
    {
        bool emptyNameOrTag = IsNameOrTagEmpty(inputName.text, inputTag.text);

        if (!IsNameInUse(inputName.text) && !emptyNameOrTag)
        {
            // Relabels the list button first; OverwriteExperimentFile then rewrites the file,
            // updates loadableFileName to the new name and rebuilds the list, so the lookup below
            // uses the new key.
            ChangeExpButtonInfo();
            OverwriteExperimentFile(true);
            SelectButtonAndLoadInfo(dictExpButtons[loadableFileName.ToLower()], loadableFileName, false);
        }
        else if (emptyNameOrTag)
        {
            popUp.ConfirmPopUp("WARNING!", "Please fill Name and Tag fields.");
        }
        else
        {
            popUp.ConfirmPopUp("WARNING!", "Chosen name is already in use (" + inputName.text + ")");
        }
    }

    /// <summary>
    /// Discards edits by reloading the selected file from disk into the fields.
    /// </summary>
    private void UndoExperimentInfo()
    {
        LoadExpInfo(loadableFileName, false);
    }

    /// <summary>
    /// Copies the edited name and tag onto the selected button and moves its dictionary entry to
    /// the new lower-cased name plus ".exp".
    /// </summary>
    private void ChangeExpButtonInfo()
    {
        
        Button tempButton = dictExpButtons[loadableFileName.ToLower()];
        Text[] textFields = tempButton.GetComponentsInChildren<Text>();

        foreach (Text textField in textFields)
        {
            switch (textField.name)
            {
                case "TextName":
                    textField.text = inputName.text;
                    break;
                case "TextTag":
                    textField.text = inputTag.text;
                    break;
                default:
                    break;
            }
        }

        dictExpButtons.Remove(loadableFileName.ToLower());
        dictExpButtons.Add(inputName.text.ToLower() + ".exp", tempButton);
    }

    /// <summary>
    /// Writes the panel contents as one line under the name typed in the field. With deleteOld the
    /// selected file is deleted first, so a rename leaves no old copy; without it the old file
    /// stays, which is how duplication works.
    /// </summary>
    private void OverwriteExperimentFile(bool deleteOld)
    {

        string description = inputDesc.text;

        string timelimitValue = inputTimeLimit.text;

        if (timelimitValue.Equals(string.Empty))
        {
            // An empty time limit is stored as "0".
            timelimitValue = "0";
        }

        description = string.Join("<br/>", description.Split('\n'));
        // Month-day-year then hour.minute.second, each two digits, using dots rather than colons
        // in the time.
        string modified = string.Format("{0:MM-dd-yy_HH.mm.ss}", System.DateTime.Now);
        string expInfo = string.Format("Exp_name:{0};Type:{1};Tag:{2};Desc:{3};Modified:{4};Time_limit:{5};Envs:{6}",
                                                        inputName.text, currentExp,
                                                        inputTag.text, description, modified, timelimitValue, uiOrderOfEnvironments.ConvertOrderOfElementsToString());
        string[] lines = { expInfo };

        if (deleteOld)
            File.Delete(pathLoadableExps + loadableFileName);
        // The selected file becomes the newly written one, even when the name changed.
        loadableFileName = inputName.text + ".exp";

        File.WriteAllLines(pathLoadableExps + loadableFileName, lines);
        PopulateLoadableExperiments();
    }

    /// <summary>
    /// Gives the field an unused name, writes the panel contents as a new file while keeping the
    /// original, then selects the copy.
    /// </summary>
    private void DuplicateExperimentFile()
    {
        inputName.text = GetNameForDuplicate(inputName.text);
        string fileName = inputName.text + ".exp";
        OverwriteExperimentFile(false);
        SelectButtonAndLoadInfo(dictExpButtons[fileName.ToLower()], fileName, false);
    }

    /// <summary>
    /// Validates the dialog input, maps the dropdown choice to a type code, writes a minimal file
    /// with an empty environment list and no time limit, then rebuilds the list and selects the new
    /// entry.
    /// </summary>
    private void CreateNewExperiment()
    {
        Debug.LogWarning(    "Starting creation");
        string name = inputNameNew.text;
        string tag = inputTagNew.text;
        string desc = inputDescNew.text;

        // Unlike saving, any existing file with this name counts as a clash, including the
        // selected one.
        if (IsNameInUse(name, false))
        {
            popUp.ConfirmPopUp("WARNING!", "Chosen name is already in use (" + name + ")");
        }
        else if (IsNameOrTagEmpty(name, tag))
        {
            popUp.ConfirmPopUp("WARNING!", "Please fill Name and Tag fields.");
        }
        else
        {
            // Maps the label shown in the dropdown to the type code stored in the file; an unknown
            // label falls back to "MEM".
            switch (experimentList[selectExp.value])
            {
                case "Change Blindness":
                    expType = "CB";
                    break;
                case "Memory":
                    expType = "MEM";
                    break;
                case "FlyExp":
                    expType = "FLY";
                    break;
                case "False Memory":
                    isFirstButton = false;
                    expType = "FM";
                    InitFMCanvas();
                    break;
                default:
                    Debug.LogError("No such EXP case. Not implemented or something went wrong");
                    Debug.LogError(experimentList[selectExp.value]);
                    expType = "MEM";
                    break;
            }

            desc = string.Join("<br/>", desc.Split('\n'));
            string modified = string.Format("{0:MM-dd-yy_HH.mm.ss}", System.DateTime.Now);
            string expInfo = string.Format("Exp_name:{0};Type:{1};Tag:{2};Desc:{3};Modified:{4};Envs:{5}",
                                                        name, expType, tag, desc, modified, "{}");

            System.IO.File.WriteAllText(pathLoadableExps + name + ".exp", expInfo);

            canvasNewExperiment.enabled = false;
            // Cleared so the rebuild does not auto-select the first entry; the new file is
            // selected explicitly below.
            isFirstButton = false;
            PopulateLoadableExperiments();
            Debug.LogError(name);
            // The key must match how InitLoadExpButton registered the file: lower-cased name plus
            // ".exp".
            SelectButtonAndLoadInfo(dictExpButtons[name.ToLower() + ".exp"], name + ".exp", false);
        }
    }

    /// <summary>
    /// Bolds the clicked header and resets the previous one. Clicking the same column again flips
    /// the direction; a different column starts ascending. The list is then reordered by the
    /// matching text field of each button.
    /// </summary>
    private void SortLoadableExpList(SortButton sortBy, Button btn)
    {
        if (buttonPrevSort != null)
            buttonPrevSort.GetComponentInChildren<Text>().fontStyle = FontStyle.Normal;
        btn.GetComponentInChildren<Text>().fontStyle = FontStyle.Bold;

        buttonPrevSort = btn;

        if (sortedBy == sortBy)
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
            case SortButton.Name:
                
                SortList("TextName", isAscending);

                break;
            case SortButton.Tag:
                
                SortList("TextTag", isAscending);

                break;
            case SortButton.LastModified:
                
                SortList("TextLastModified", isAscending);

                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Detaches every list button, records each one's text for the chosen field in parallel lists,
    /// sorts the texts, then reattaches the buttons in that order. A reattached button becomes the
    /// last child, so sibling order follows the sorted list.
    /// </summary>
    private void SortList(string textType, bool isAscending)
    {
        List<string> sortedList = new List<string>();
        List<string> sortingList = new List<string>();
        List<Button> buttons = new List<Button>();

        Button[] buttonsComponents = parentRefLoadableExps.GetComponentsInChildren<Button>();

        //detach all buttons from parent
        foreach (Button button in buttonsComponents)
        {
            button.transform.SetParent(null);
            Text[] textFields = button.GetComponentsInChildren<Text>();
            foreach (Text textField in textFields)
            {
                if (textField.name == textType)
                {
                    sortingList.Add(textField.text);
                    buttons.Add(button);
                    sortedList.Add(textField.text);

                }
            }
        }

        // Plain string order, so "LastModified" sorts by the stored text, month first.
        sortedList.Sort();

        if (!isAscending)
            sortedList.Reverse();

        foreach (string element in sortedList)
        {
            string elem = element;
            // Equal texts are handled one at a time: the first match is taken and removed, so the
            // next equal text finds the next button.
            int index = sortingList.FindIndex(value => value == elem);
            buttons[index].transform.SetParent(parentRefLoadableExps.transform, false);
            sortingList.RemoveAt(index);
            buttons.RemoveAt(index);
        }
    }

    /// <summary>
    /// Appends ".exp" and checks the map in lower case. By default the selected file does not
    /// count: with "Alpha.exp" selected, "alpha" returns false, while "Beta" returns true if
    /// Beta.exp is listed.
    /// </summary>
    private bool IsNameInUse(string name, bool checkLoadableFileName = true)
    {
        name = name + ".exp";
        if (dictExpButtons.ContainsKey(name.ToLower()))
        {
            if (checkLoadableFileName)
            {
                if (!name.Equals(loadableFileName, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only exactly empty strings count; a name made of spaces passes.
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
    /// Appends the first unused counter from 0 upward: "Test" returns "Test0", or "Test1" if
    /// "test0.exp" is already listed.
    /// </summary>
    private string GetNameForDuplicate(string name)
    {
        int counter = 0;
        while (true)
        {
            if (!dictExpButtons.ContainsKey(name.ToLower() + counter + ".exp"))
            {
                return name + counter;
            }
            counter++;
        }
    }

    /// <summary>
    /// Sets the current type from the stored code. MEM and CB also switch their toggle, and only
    /// MEM allows adding tests; unknown codes leave the previous type in place.
    /// </summary>
    private void AssignCurrentExp(string type)
    {
        switch (type)
        {


            case "CB":
                currentExp = ExpType.CB;
                toggleCB.isOn = true;
                uiOrderOfEnvironments.ButtonAddTest.interactable = false;
                break;
            case "MEM":
                currentExp = ExpType.MEM;
                toggleMEM.isOn = true;
                uiOrderOfEnvironments.ButtonAddTest.interactable = true;
                break;
            case "FLY":
                currentExp = ExpType.FLY;
                uiOrderOfEnvironments.ButtonAddTest.interactable = false;
                break;
            case "FM":
                currentExp = ExpType.FM;
                uiOrderOfEnvironments.ButtonAddTest.interactable = false;
                break;
    
            default:
                break;
        }
    }

    /// <summary>
    /// Publishes the test flag and selected file name through SharedVariables, then opens the scene
    /// that matches the current type; it does nothing but log when no file is selected.
    /// </summary>
    private void LoadExp(bool test)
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
            SharedVariables.fileNameLevelBase = null;
            SharedVariables.fileNameExperiment = loadableFileName;
            Debug.Log("Next load file! " + loadableFileName);

            switch (currentExp)
            {
                case ExpType.MEM:
                    Application.LoadLevel("MEMExp");
                    break;
                case ExpType.CB:
                    Application.LoadLevel("CBExp");
                    break;
                case ExpType.FLY:
                    Application.LoadLevel("NewExp");
                    break;
                case ExpType.FM:
                    Application.LoadLevel("FMExp");
                    break;
                default:
                    break;
            }
        }
        else
        {
            Debug.Log("File name empty for some reason!!");
        }

    }

    /// <summary>
    /// Asks for confirmation naming the selected file; with no selection nothing opens.
    /// </summary>
    private void ShowPopUp()
    {
        if (!loadableFileName.Equals(string.Empty))
        {
            popUpDelete.OpenPopUp("WARNING", "Do You want to delete experiment: " + loadableFileName + "?");
        }
    }

    /// <summary>
    /// Removes the selected file, clears the selection and rebuilds the list; with isFirstButton
    /// reset, the first remaining file is auto-selected, and an empty folder clears and locks the
    /// panel.
    /// </summary>
    public void Delete()
    {
        if (!loadableFileName.Equals(string.Empty))
        {
            File.Delete(pathLoadableExps + loadableFileName);
            loadableFileName = string.Empty;
            isFirstButton = true;
            PopulateLoadableExperiments();
        }
    }


    public GameObject ParentRefLoadableExps
    {
        get { return parentRefLoadableExps; }
    }

    /// <summary>
    /// Only the toggle being switched on acts, so the off event from the other toggle is ignored.
    /// It sets the type, sets whether tests may be added, refreshes the environment list and marks
    /// the panel as edited.
    /// </summary>
    private void ToggleExpType(bool value, ExpType type)
    {
        if (value)
        {
            switch (type)
            {
                case ExpType.CB:
                    currentExp = ExpType.CB;
                    uiOrderOfEnvironments.ButtonAddTest.interactable = false;
                    uiOrderOfEnvironments.PopulateList();

                    break;
                case ExpType.MEM:
                    currentExp = ExpType.MEM;
                    uiOrderOfEnvironments.ButtonAddTest.interactable = true;
                    uiOrderOfEnvironments.PopulateList();
                    break;
                case ExpType.FLY:
                    currentExp = ExpType.FLY;
                    uiOrderOfEnvironments.ButtonAddTest.interactable = false;
                    uiOrderOfEnvironments.PopulateList();
                    break;
                case ExpType.FM:
                    currentExp = ExpType.FM;
                    uiOrderOfEnvironments.ButtonAddTest.interactable = false;
                    uiOrderOfEnvironments.PopulateList();
                    break;
                default:
                    break;
            }
            ToggleInfoSaveCancel(true);
        }
    }
    public ExpType CurrentExp
    {
        get { return currentExp; }
    }

    
    /// <summary>
    /// Wires the False Memory options canvas: Yes and No both just hide it, the toggles update the
    /// public flags, and the colour inputs fill RedIn, GreenIn and BlueIn. It runs each time a
    /// False Memory experiment is created.
    /// </summary>
    private void InitFMCanvas()
    {
        
        Button[] buttonsfm = canvasFMCanvas.GetComponentsInChildren<Button>();

        foreach (Button button in buttonsfm)
        {
            switch (button.name)
            {
                case "ButtonYes":
                    buttonYes = button;
                    buttonYes.onClick.AddListener(() =>
                    {
                        canvasFMCanvas.enabled = false;
                    });
                    break;
                case "ButtonNo":
                    buttonNo = button;
                    buttonNo.onClick.AddListener(() =>
                    {
                        canvasFMCanvas.enabled = false;
                    });
                    break;

                default:
                    Debug.LogWarning("No such button matched: " + button.name);
                    break;
            }
        }

        // Toggles are matched by object name; toggles with other names are ignored.
        Toggle[] toggles = canvasFMCanvas.GetComponentsInChildren<Toggle>();

        foreach (Toggle toggle in toggles)
        {
            switch (toggle.name)
            {
                case "ColorToggle":
                    toggle.onValueChanged.AddListener(delegate (bool value)
                    {
                        colorbool = BoolListener(value);
                    });
                    break;
                case "TranslToggle":
                    toggle.onValueChanged.AddListener(delegate (bool value)
                    {
                        translbool = BoolListener(value);
                    });
                    break;
                case "SwapToggle":
                    toggle.onValueChanged.AddListener(delegate (bool value)
                    {
                        swapbool = BoolListener(value);
                    });
                    break;
                case "RemoveToggle":
                    toggle.onValueChanged.AddListener(delegate (bool value) {
                        
                        delbool = value;
                    });
                    break;
                default:
                    break;
            }
        }
        inputs = canvasFMCanvas.GetComponentsInChildren<InputField>();

        foreach (InputField input in inputs)
        {
            switch (input.name)
            {
                case "RedIn":
                    // An empty input stores "10" both at setup and on each later edit, so the
                    // stored values are never empty.
                    if (input.text.Equals(string.Empty))
                    {
                        RedIn = "10";
                    }
                    else
                    {
                        RedIn = input.text;
                    }
                    input.onValueChanged.AddListener(delegate (string value) {
                        RedIn = value.Equals(string.Empty) ? "10" : value;
                    });
                    break;

                case "GreenIn":
                    if (input.text.Equals(string.Empty))
                    {
                        GreenIn = "10";
                    }
                    else
                    {
                        GreenIn = input.text;
                    }
                    input.onValueChanged.AddListener(delegate (string value) {
                        GreenIn = value.Equals(string.Empty) ? "10" : value;
                    });
                    break;

                case "BlueIn":
                    if (input.text.Equals(string.Empty))
                    {
                        BlueIn = "10";
                    }
                    else
                    {
                        BlueIn = input.text;
                    }
                    input.onValueChanged.AddListener(delegate (string value) {
                        BlueIn = value.Equals(string.Empty) ? "10" : value;
                    });
                    break;



            }

        }
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    public bool BoolListener(bool value)
    {
        if (value)
        {
            return true;
        }
        return false;
    }
}
