/*
 * Drives the level editor's on-screen interface. It finds its canvases, fields, toggles and
 * buttons by GameObject name, wires their events to handlers, and keeps them in step with the
 * object selected in ObjectController. Awake gathers script references, the canvases and the menu,
 * and Start wires the modify, add-object and behaviour panels. Update refreshes the selected
 * object's fields only when objCtrl.RenewObjInfo is set, and it polls shortcut keys. Edits write
 * to the selected object's transform or to ObjectController's name-keyed dictionaries, and most of
 * them call ToggleLevelSaved(false) so the title gains an asterisk until SaveCurrentRoom runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System.IO;

/// <summary>
/// Script for controlling the 3DLevelEditor-UI
/// </summary>
public class UI_levEditor : MonoBehaviour
{
    /// <summary>
    /// Prefix of the title text; InitMenuCanvas and ToggleLevelSaved append envName and, for
    /// unsaved changes, an asterisk, e.g. "VREX Toolbox - env*".
    /// </summary>
    private const string vREXToolbox = "VREX Toolbox - ";
    /// <summary>
    /// Label of buttonToggle3D while the editing view is shown; editIn3D is its label while the
    /// test view is shown.
    /// </summary>
    private const string showIn3D = "Show in 3D";
    private const string editIn3D = "Edit in 3D";
    
    /// <summary>
    /// Filled once in InitScriptReferences with FindObjectOfType; later calls use them directly, so
    /// each of these components is expected in the scene when Awake runs.
    /// </summary>
    private Controller controller;
    private CameraController cameraController;
    private ObjectController objCtrl;
    private PopUpSave popUpSave;
    private PopUpExit popUpExit;
    private PopUp popUp;

    // Value gets set to Resources.LoadAll; see function InitAddableObjects
    private GameObject[] addableObjects;

    /// <summary>
    /// Assigned in the Inspector; InitCanvasReferences searches its children for the three layout
    /// canvases, so it must be set before Awake.
    /// </summary>
    public CanvasGroup UILevelEditor;
    // The canvas of left side - Modify object and input asset fields
    Canvas CanvasModifyObject;
    // The canvas of right side - Adding new objects
    Canvas CanvasAddObject;
    // The canvas of top side - Save new asset and general interface options
    Canvas CanvasMenu;
    // The canvas for test view
    Canvas CanvasTestButton;

    // Scene/room loading script
    private RoomLoad roomLoad;
    // Saving script
    private SaveLevel saveLevel;

    private Button buttonTestRoom;
    private Button buttonModifyRoom;
    // Buttons for canvasAddObject
    private Button buttonAdd;
    /// <summary>
    /// Assigned in InitAddObjectsCanvas during Start; the menu listeners added in Awake read
    /// buttonAdd and buttonMoveTo only when clicked, so they see the assigned values.
    /// </summary>
    private Button buttonMoveTo;
    // Keep track of previously clicked button on CanvasAddObject
    private Button buttonPreviousButton;

    // Test buttons in CanvasModifyObject
    private Button buttonTestCB;
    /// <summary>
    /// TestObjectCB flips these two so that starting a test leaves only Stop clickable and stopping
    /// leaves only Test clickable.
    /// </summary>
    private Button buttonStopCB;
    // Advanced edit 
    private Button buttonScaleAdv;
    private Button buttonPosAdv;
    private Button buttonRotAdv;

    // Buttons for canvasMenu
    private Button buttonSave;
    private Button buttonEdit;
    private Button buttonObjects;
    private Button buttonToggle3D;
    private Button buttonDelete;

    // Public button for creating buttons on the fly
    public Button addObjectButton;
    /// <summary>
    /// Both are reassigned from the AudioSelect panel on every InitAudioSelectionCanvas pass, so
    /// any Inspector value is replaced once that panel has buttons with these names.
    /// </summary>
    public Button listenButton;
    public Button selectButton;

    /// <summary>
    /// Options hold .ogg file names in the same order as audioFiles, so the dropdown's value
    /// indexes the matching full path.
    /// </summary>
    [SerializeField] private Dropdown pickAudio;

    private Color colorEnabled = Color.yellow;
    private Color colorDisabled = new Color(0.8f, 0.8f, 0.8f, 1f);
    /// <summary>
    /// Added to a base colour to derive the pressed and highlighted shades; alpha is zero so the
    /// base alpha is kept, e.g. colorDisabled 0.8 grey gives 0.9 pressed and 1.0 highlighted.
    /// </summary>
    private Color colorTone = new Color(0.1f, 0.1f, 0.1f, 0.0f);
    /// <summary>
    /// Tag for plain editable objects; InitAddableObjects gives it to loaded prefabs and ChangeTAG
    /// restores it when the Normal toggle is chosen.
    /// </summary>
    private string addedObjTAG = "addedObject";
    /// <summary>
    /// Objects with this tag are special-cased: ChangeTAG refuses to retag them and
    /// MoveObjectToGround lifts them by half their capsule height.
    /// </summary>
    private string startPointObjTAG = "StartPoint";

    private GameObject audioTab;

    /// <summary>
    /// Full paths of the .ogg files; index i matches dropdown option i.
    /// </summary>
    string[] audioFiles;

    // Set and get infromation from/to moddify canvas' InputField
    InputField inputName;
    InputField inputTag;
    /// <summary>
    /// Shared X/Y/Z fields whose meaning follows controller.toggledButton: they show and edit the
    /// selected object's position, rotation or scale.
    /// </summary>
    InputField pX, pY, pZ;
    /// <summary>
    /// Target position for the "position" behaviour; it is stored in objCtrl.DictObjPositionsCB,
    /// not on the transform.
    /// </summary>
    InputField pX_CB, pY_CB, pZ_CB;
    // rotation
    InputField rX, rY, rZ;
    // scale
    InputField sX, sY, sZ;

    // Toggles for changing objects tag
    Toggle toggleFlickerFX;
    Toggle toggleColorFX;
    Toggle toggleNormalFX;
    Toggle togglePositionFX;

    // Toggles for changingCATEGORIES
    Toggle toggleAZ;
    Toggle toggleCategory;
    Toggle togglePlus;

    // Toggles for object movement
    Toggle togglePos;
    /// <summary>
    /// Mode toggles; turning one on sets controller.toggledButton through ChangeControlMode, which
    /// decides what the X/Y/Z fields mean.
    /// </summary>
    Toggle toggleRot;
    Toggle toggleScale;

    // Texts in LevelEditor
    Text textEnvName;
    /// <summary>
    /// Title of the advanced X/Y/Z panel, set to Position, Rotation or Size according to the active
    /// mode.
    /// </summary>
    Text textAdvTitle;

    // for changing situasional color to picked color
    public HSVPicker colorPickerMain;
    // for changing situasional color to picked color
    public HSVPicker colorPickerCB;

    /*
     * Canvas object info fields
    */
    GameObject gColorPickerCB;
    /// <summary>
    /// ChangeTAG shows these panels per behaviour tag: the colour picker for "color", the target
    /// position for "position", and the test buttons for any of the three behaviours.
    /// </summary>
    GameObject gPositionCB;
    GameObject gTestCB;
    // Game objects for showing advanced changes
    GameObject gAdvancedChangePanel;
    // Game object for showing time between settings
    GameObject gCBTimeBetween;
    // Game objects for toggling object added list so the other can come visible
    GameObject gPanelFileMenu;
    /// <summary>
    /// Found in InitMenuCanvas before being hidden, since GameObject.Find only returns active
    /// objects.
    /// </summary>
    GameObject gPanelObjectsMenu;
    // Object that contains all added objects to level
    GameObject gAddObjects;
    // Game object that contains all moveTo -buttons
    GameObject gShowObjects;
    // Scrollbar in CanvasModifyObject
    Scrollbar scrollbarModify;
    // Vertical list for showing all the added object buttons
    VerticalLayoutGroup listMoveTo;

    /// <summary>
    /// Key that drops the selected object to the ground through MoveObjectToGround.
    /// </summary>
    [Header("Input keys")]
    public KeyCode keyMoveToGround = KeyCode.G;

    /// <summary>
    /// Level name shown in the title and passed to SaveLevel as the save name; Awake replaces it
    /// with SharedVariables.fileNameLevel without its extension.
    /// </summary>
    private string envName = "env";
    /// <summary>
    /// Becomes false after a recorded edit; ExitLevelEditor then asks for confirmation before
    /// leaving.
    /// </summary>
    private bool isAllChangesSaved = true;
    /// <summary>
    /// True only while CheckTAG mirrors an object's existing tag on the toggles; ChangeTAG reads it
    /// to skip side effects that belong only to a user change.
    /// </summary>
    private bool isCheckingTAG = false;

    /// <summary>
    /// Behaviour kinds passed by the modify canvas toggles; normal has no case of its own in
    /// ChangeTAG and falls to its default branch.
    /// </summary>
    enum TogglesCB {
        flicker,
        color,
        normal,
        position
    }

    enum TogglesCat {
        toggleAZ,
        toggleCategory,
        togglePlus
   }

    //Startingfunctions
    void Awake()
    {
        //get references to other scripts
        InitScriptReferences();
        // Canvas references must exist before InitMenuCanvas, which reads CanvasMenu.
        InitCanvasReferences();

        // The title uses the text before the first dot, e.g. "room.v2.json" becomes "room"; with
        // no stored file name the default "env" stays.
        if(SharedVariables.fileNameLevel != null) {
            envName = SharedVariables.fileNameLevel;
            envName = envName.Split('.')[0];
        }
        // Runs after envName is settled so that the title shows the loaded level's name.
        InitMenuCanvas();

        gAddObjects = GameObject.Find("AddObjects");
        gShowObjects = GameObject.Find("ShowObjects");
        // Looked up while the ShowObjects panel is still active and hidden only afterwards,
        // because GameObject.Find does not return inactive objects.
        listMoveTo = gShowObjects.GetComponentInChildren <VerticalLayoutGroup>();
        // Hide showObjectsPanel
        gShowObjects.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // Start runs after every Awake, so these methods can rely on the canvases and objCtrl
        // gathered there.
        InitModifyCanvasFields();
        InitAddObjectsCanvas();
        InitAdditionalCBFields();    
    }

    void Update()
    {
        // Reads objCtrl every frame, so the modify canvas appears or hides as soon as the
        // selection changes.
        DisplaySelectedObjInfo();
        CheckShortCutKeys();
    }

    private void InitScriptReferences()
    {
        controller = FindObjectOfType<Controller>();
        cameraController = FindObjectOfType<CameraController>();
        objCtrl = FindObjectOfType<ObjectController>();
        popUpSave = FindObjectOfType<PopUpSave>();
        popUpExit = FindObjectOfType<PopUpExit>();
        popUp = FindObjectOfType<PopUp>();
        roomLoad = FindObjectOfType<RoomLoad>();
        saveLevel = FindObjectOfType<SaveLevel>();
    }

    private void InitCanvasReferences()
    {
        // Each child canvas is matched by GameObject name, including UILevelEditor itself if it
        // carries a Canvas; unmatched names are only logged, so a renamed layout in the scene
        // leaves its field null.
        Canvas[] canvases = UILevelEditor.GetComponentsInChildren<Canvas>();
        foreach (Canvas c in canvases) {
            Debug.Log(c);
            switch(c.name) {
                case "Modify Layout":
                    Debug.Log("HERE! Modify layout!");
                    CanvasModifyObject = c;
                    break;
                case "Add Layout":
                    CanvasAddObject = c;
                    break;
                case "Menu Layout":
                    CanvasMenu = c;
                    break;
                default:
                    Debug.LogWarning("Some canvas referance missing - " + c);
                    break;
            }            
        }
    }

    private void InitModifyCanvasFields()
    {
        InputField[] inputFields;
        // Fields are matched by GameObject name, and each listener reads its field's text when
        // editing ends. Decimal validation limits input to number characters; text that still
        // fails float.TryParse is ignored by the handlers.
        inputFields = CanvasModifyObject.GetComponentsInChildren<InputField>();
        foreach (InputField i in inputFields) {
            switch (i.name) {
                case "NameField":
                    inputName = i;
                    inputName.characterValidation = InputField.CharacterValidation.Alphanumeric;
                    inputName.onEndEdit.AddListener(delegate { SubmitName(inputName.text); });
                    break;
                case "TagField":
                    inputTag = i;
                    inputTag.characterValidation = InputField.CharacterValidation.Alphanumeric;
                    inputTag.onEndEdit.AddListener(delegate { SubmitTag(value: inputTag.text); });
                    break;
                case "X":
                    pX = i;
                    pX.characterValidation = InputField.CharacterValidation.Decimal;
                    // X, Y and Z go through SubmitAdvChange, which applies the value as position,
                    // rotation or scale depending on the current mode.
                    pX.onEndEdit.AddListener(delegate { SubmitAdvChange(value: pX.text, axis: "X"); });
                    break;
                case "Y":
                    pY = i;
                    pY.characterValidation = InputField.CharacterValidation.Decimal;
                    pY.onEndEdit.AddListener(delegate { SubmitAdvChange(value: pY.text, axis: "Y"); });
                    break;
                case "Z":
                    pZ = i;
                    pZ.characterValidation = InputField.CharacterValidation.Decimal;
                    pZ.onEndEdit.AddListener(delegate { SubmitAdvChange(value: pZ.text, axis: "Z"); });
                    break;
                case "PosX_CB":
                    pX_CB = i;
                    pX_CB.characterValidation = InputField.CharacterValidation.Decimal;
                    pX_CB.onEndEdit.AddListener(delegate { SubmitPosCB(value: pX_CB.text, axis: "X"); });
                    break;
                case "PosY_CB":
                    pY_CB = i;
                    pY_CB.characterValidation = InputField.CharacterValidation.Decimal;
                    pY_CB.onEndEdit.AddListener(delegate { SubmitPosCB(value: pY_CB.text, axis: "Y"); });
                    break;
                case "PosZ_CB":
                    pZ_CB = i;
                    pZ_CB.characterValidation = InputField.CharacterValidation.Decimal;
                    pZ_CB.onEndEdit.AddListener(delegate { SubmitPosCB(value: pZ_CB.text, axis: "Z"); });
                    break;

                default:
                    Debug.LogWarning("Couldn't match inputfield. " + i.name);
                    break;
            }
        }

        Toggle[] toggles;
        // Each behaviour toggle passes its new state and kind to ChangeTAG; turning one on sets
        // the tag, while turning one off changes nothing.
        toggles = CanvasModifyObject.GetComponentsInChildren<Toggle>();
        foreach(Toggle t in toggles) {
            switch (t.name) {
                // Add togglefunctions to chip toggles
                case "ToggleFlickerFX":
                    toggleFlickerFX = t;
                    toggleFlickerFX.onValueChanged.AddListener(delegate { ChangeTAG(value: toggleFlickerFX.isOn, type: TogglesCB.flicker); });
                    break;
                case "ToggleColorFX":
                    toggleColorFX = t;
                    toggleColorFX.onValueChanged.AddListener(delegate { ChangeTAG(value: toggleColorFX.isOn, type: TogglesCB.color); });
                    break;
                case "TogglePositionFX":
                    togglePositionFX = t;
                    togglePositionFX.onValueChanged.AddListener(delegate { ChangeTAG(value: togglePositionFX.isOn, type: TogglesCB.position); });
                    break;
                case "ToggleNormalFX":
                    toggleNormalFX = t;
                    toggleNormalFX.onValueChanged.AddListener(delegate { ChangeTAG(value: toggleNormalFX.isOn, type: TogglesCB.normal); });
                    break;

               
                // Add functions to appicable -toggles
                case "TogglePos":
                    togglePos = t;
                    // Only the toggle turned on acts; the one turned off calls ChangeControlMode
                    // with false, which returns without changes.
                    togglePos.onValueChanged.AddListener(delegate { ChangeControlMode(togglePos.isOn, moveMode: Controller.ToggledButton.Move); });
                    break;
                case "ToggleRot":
                    toggleRot = t;
                    toggleRot.onValueChanged.AddListener(delegate { ChangeControlMode(toggleRot.isOn, moveMode: Controller.ToggledButton.Rotate); });
                    break;
                case "ToggleScale":
                    toggleScale = t;
                    toggleScale.onValueChanged.AddListener(delegate { ChangeControlMode(toggleScale.isOn, moveMode: Controller.ToggledButton.Scale); });
                    break;
                default:
                    Debug.LogWarning("Couldn't match toggle. " + t.name);
                    break;
            }
        }

        Button[] buttons;
        buttons = CanvasModifyObject.GetComponentsInChildren<Button>();
        foreach (Button b in buttons) {
            switch (b.name) {
                case "ButtonPosAdv":
                    buttonPosAdv = b;
                    buttonPosAdv.onClick.AddListener(delegate { ToggleAdvancedMenu(Controller.ToggledButton.Move); });
                    break;
                case "ButtonRotAdv":
                    buttonRotAdv = b;
                    buttonRotAdv.onClick.AddListener(delegate { ToggleAdvancedMenu(Controller.ToggledButton.Rotate); });
                    break;
                case "ButtonScaleAdv":
                    buttonScaleAdv = b;
                    buttonScaleAdv.onClick.AddListener(delegate { ToggleAdvancedMenu(Controller.ToggledButton.Scale); });
                    break;
                case "ButtonResetColor":
                    // Reset buttons pass a key to ResetObject: the whole color, position, rotation
                    // or scale, or a single axis of whichever property the current mode edits.
                    b.onClick.AddListener(delegate { ResetObject("color"); });
                    break;
                case "ButtonResetPos":
                    b.onClick.AddListener(delegate { ResetObject("pos"); });
                    break;
                case "ButtonResetRot":
                    b.onClick.AddListener(delegate { ResetObject("rot"); });
                    break;
                case "ButtonResetScale":
                    b.onClick.AddListener(delegate { ResetObject("scale"); });
                    break;
                case "ButtonResetX":
                    b.onClick.AddListener(delegate { ResetObject("x"); });
                    break;
                case "ButtonResetY":
                    b.onClick.AddListener(delegate { ResetObject("y"); });
                    break;
                case "ButtonResetZ":
                    b.onClick.AddListener(delegate { ResetObject("z"); });
                    break;
                case "ButtonGround":
                    b.onClick.AddListener(delegate { MoveObjectToGround(); });
                    break;
                default:
                    Debug.LogWarning("Couldn't match button " + b.name);
                    break;
            }
        }

        // Initialize advanced changes panel
        gAdvancedChangePanel = GameObject.Find("FieldsChangeAdv");
        // The panel must be active here for GameObject.Find to locate it; it is hidden only after
        // its title Text has been cached.
        textAdvTitle = gAdvancedChangePanel.GetComponentInChildren<Text>();
        gAdvancedChangePanel.SetActive(false);

        // Panel for toggling cooldown between optionts
        gCBTimeBetween = GameObject.Find("CBTimeBetween");
        gCBTimeBetween.SetActive(false);

        //get reference to scrollbar (slider)
        scrollbarModify = CanvasModifyObject.GetComponentInChildren<Scrollbar>();        
    }

    private void InitMenuCanvas()
    {
        // Both panels are found before they are hidden at the end of this method, since
        // GameObject.Find skips inactive objects.
        gPanelFileMenu = GameObject.Find("PanelFileMenu");
        gPanelObjectsMenu = GameObject.Find("PanelObjectsMenu");

        // Change "non editable" object text to reflect environments name
        Text[] texts = CanvasMenu.GetComponentsInChildren<Text>();
        foreach(Text t in texts) {
            if (t.name == "EnvName") {
                textEnvName = t;
                textEnvName.text = vREXToolbox + envName;
                Debug.Log("envName: " + envName);
            }
        }

        Button[] buttons;
        buttons = CanvasMenu.GetComponentsInChildren<Button>();
        foreach(Button b in buttons) {
            switch (b.name) {
                case "ButtonSave":
                    buttonSave = b;
                    buttonSave.onClick.AddListener(delegate { SaveCurrentRoom(); });
                    break;
                case "ButtonExit":
                    // Passes confirm false, so the exit prompt appears only when there are unsaved
                    // changes.
                    b.onClick.AddListener(delegate { ExitLevelEditor(confirm: false); });
                    break;
                case "ButtonAddMenu":
                    // buttonAdd and buttonMoveTo are still null during Awake; these lambdas read
                    // the fields when clicked, after Start has assigned them.
                    b.onClick.AddListener(delegate { ToggleObjectsList(buttonAdd); });
                    break;
                case "ButtonMoveToMenu":
                    b.onClick.AddListener(delegate { ToggleObjectsList(buttonMoveTo); });
                    break;
                case "ButtonDelete":
                    buttonDelete = b;
                    buttonDelete.onClick.AddListener(delegate { DeleteSelectedObject(); });
                    break;
                case "ButtonToggle3D":
                    buttonToggle3D = b;
                    buttonToggle3D.onClick.AddListener(delegate { Toggle3Dview(); });
                    // When the scene is entered in test mode, the toggle starts with the edit
                    // label to match the view being shown.
                    if (SharedVariables.testModeActivated) {
                        buttonToggle3D.GetComponentInChildren<Text>().text = editIn3D;
                    }
                    break;
                case "ButtonEdit":
                    buttonEdit = b;
                    break;
                case "ButtonObjects":
                    buttonObjects = b;
                    break;
                default:
                    Debug.LogWarning("Could not match control Mode Button - " + b);
                    break;
            }
        }
        // Hide these panels by default.
        gPanelFileMenu.SetActive(false);
        gPanelObjectsMenu.SetActive(false);        
    }

    // Initializes additional canvas fields like color picker and cooldown test buttons
    private void InitAdditionalCBFields() {
        // The main picker recolours the selected object at once; the behaviour picker records the
        // target colour for the "color" behaviour.
        colorPickerMain.onValueChanged.AddListener(delegate (Color color) { objCtrl.ChangeColor(color); });
        colorPickerCB.onValueChanged.AddListener(delegate (Color color) { objCtrl.AddColorToDict(color); });
        // Gives the behaviour colour a defined starting value, which ChangeTAG stores when an
        // object is switched to "color".
        colorPickerCB.AssignColor(Color.white);

        // Found while active and hidden at the end of this method; ChangeTAG shows them again
        // according to the tag.
        gColorPickerCB = GameObject.Find("ColorPickerSmallCB");
        gPositionCB = GameObject.Find("PositionCB");
        gTestCB = GameObject.Find("TestCB");

        Button[] buttons = gTestCB.GetComponentsInChildren<Button>();
        foreach(Button b in buttons) {
            switch (b.name) {
                case "ButtonTestCB":
                    buttonTestCB = b;
                    buttonTestCB.onClick.AddListener(delegate { TestObjectCB(startTesting: true); });
                    break;
                case "ButtonStopCB":
                    buttonStopCB = b;
                    buttonStopCB.onClick.AddListener(delegate { TestObjectCB(startTesting: false); });
                    // Stop starts disabled because no test is running yet.
                    buttonStopCB.interactable = false;
                    break;
                default:
                    break;
            }
        }

        gColorPickerCB.SetActive(false);
        gPositionCB.SetActive(false);
        gTestCB.SetActive(false);
    }


    // Initialize testing room canvas fields
    private void InitTestModeCanvas()
    {
        // Wires the test view's button back to the editing view.
        buttonModifyRoom = CanvasTestButton.GetComponentInChildren<Button>();
        buttonModifyRoom.onClick.AddListener(delegate { ChangeToModifyRoomView(); });
    }

    private void ChangeControlMode(bool b, Controller.ToggledButton moveMode)
    {
        // Only the toggle turned on matters. Setting RenewObjInfo makes the next Update reload the
        // X/Y/Z fields with the new mode's vector, e.g. switching to Rotate replaces position
        // values with Euler angles.
        if (b) {
            controller.toggledButton = moveMode;
            objCtrl.RenewObjInfo = true;
            if (moveMode == Controller.ToggledButton.Move) {
                textAdvTitle.text = "Position";
            }
            else if (moveMode == Controller.ToggledButton.Rotate) {
                textAdvTitle.text = "Rotation";
            }
            else {
                textAdvTitle.text = "Size";
            }
        }
    }

    /// <summary>
    /// Keeps one highlighted button: the previously chosen one is painted colorDisabled before the
    /// new one is painted colorEnabled and remembered.
    /// </summary>
    private void ChangeButtonColor(Button button)
    {
        // Color previously picked button back to "disabled"
        if (buttonPreviousButton != null) {
            ColorSelectedButton(buttonPreviousButton, colorDisabled);
        }

        // Color button to "enabled"
        ColorSelectedButton(button, colorEnabled);

        // Change pointer
        buttonPreviousButton = button;
    }

    private void InitAddObjectsCanvas()
    {
        // Container, ie. the vertical layout
        VerticalLayoutGroup cont = gAddObjects.GetComponentInChildren<VerticalLayoutGroup>();
        Button[] buttons = CanvasAddObject.GetComponentsInChildren<Button>();

        foreach (Button b in buttons) {
            switch (b.name) {
                case "ButtonAdd":
                    buttonAdd = b;
                    buttonAdd.onClick.AddListener(delegate { ToggleObjectsList(buttonAdd); });
                    // The add list is the initial choice, so its button starts highlighted and is
                    // recorded as previous for ChangeButtonColor.
                    ColorSelectedButton(buttonAdd, colorEnabled);
                    buttonPreviousButton = buttonAdd;
                    break;
                case "ButtonMoveTo":
                    buttonMoveTo = b;
                    buttonMoveTo.onClick.AddListener(delegate { ToggleObjectsList(buttonMoveTo); });
                    ColorSelectedButton(buttonMoveTo, colorDisabled);
                    break;
                default:
                    Debug.LogWarning("Could not match control Mode Button - " + b);
                    break;
            }
        }
       
        // Initializes addable object list 
        InitAddableObjects();
        // One add button per loaded prefab, in the order Resources.LoadAll returned them.
        foreach(GameObject obj in addableObjects) {
            InitAddObjectButtons(parent: cont, obj: obj);
        }
    }

    private void InitAddableObjects()
    {
        // Loads every GameObject under Resources/LevelObjects and retags all of them as
        // addedObjTAG except StartPoint and moveSpot objects, whose tags ChangeTAG and
        // MoveObjectToGround test.
        addableObjects = Resources.LoadAll<GameObject>("LevelObjects/");
        if (addableObjects != null) {
            foreach (GameObject g in addableObjects) {
                string tag = g.tag;
                bool startPoint = tag.Equals(this.startPointObjTAG);
                if (startPoint || g.tag.Equals("moveSpot")) {
                    continue;
                }
                // Set every object to the addable object
                g.tag = addedObjTAG;

            }
        }
        else {
            Debug.LogError("No objects to addable list!!!");
        }
    }

    private void InitAddObjectButtons(VerticalLayoutGroup parent, GameObject obj)
    {
        // The template is cloned and parented with worldPositionStays false so the layout group
        // places it; obj is a parameter, so each click handler keeps its own prefab.
        Button btn = Instantiate(addObjectButton);
        Text text = btn.GetComponentInChildren<Text>();
        text.text = obj.name;
        btn.transform.SetParent(parent.transform, false);
        
        btn.onClick.AddListener(delegate { objCtrl.AddObject(obj); });
    }

    /// <summary>
    /// Field values are rewritten only when objCtrl.RenewObjInfo is set, and the flag is cleared
    /// first, so text being typed is not overwritten every frame; the canvas visibility is set on
    /// every call.
    /// </summary>
    private void DisplaySelectedObjInfo()
    {
        // Initializing audio canvas here for some reason
        InitAudioSelectionCanvas();

        if (objCtrl.IsObjSelected) {
            GameObject obj = objCtrl.SelectedObj;
            if (objCtrl.RenewObjInfo) {             
                objCtrl.RenewObjInfo = false;
                inputName.text = obj.name;
                Vector3 objPos;
                // MOVE
                if (controller.toggledButton == Controller.ToggledButton.Move) {
                    objPos = obj.transform.position;
                }
                // ROT
                else if (controller.toggledButton == Controller.ToggledButton.Rotate) {
                    // Rotation shows eulerAngles, which Unity reports in the 0 to 360 range, e.g.
                    // a rotation of -90 appears as 270.
                    objPos = obj.transform.eulerAngles;
                }
                // SCALE
                else if (controller.toggledButton == Controller.ToggledButton.Scale) {
                    // Scale shows lossyScale, the world scale, which equals localScale only when
                    // the parents are unscaled.
                    objPos = obj.transform.lossyScale;
                }
                // CAMERA!!! Shouldn't happen
                else {
                    // Any other mode shows zeros.
                    objPos = Vector3.zero;
                }

                pX.text = objPos.x.ToString();
                pY.text = objPos.y.ToString();
                pZ.text = objPos.z.ToString();

                // CB Pos
                Vector3 objPosCB = Vector3.zero;
                // The behaviour target falls back to the object's current position when none is
                // stored yet.
                if (objCtrl.DictObjPositionsCB.ContainsKey(obj.name)) {
                    objPosCB = objCtrl.DictObjPositionsCB[obj.name];
                }
                else {
                    objPosCB = obj.transform.position;
                }
                pX_CB.text = objPosCB.x.ToString();
                pY_CB.text = objPosCB.y.ToString();
                pZ_CB.text = objPosCB.z.ToString();

                // Mirrors the tag on the behaviour toggles with isCheckingTAG set, so ChangeTAG
                // only shows the matching panels.
                CheckTAG(obj.tag);
            }

            if (CanvasModifyObject != null) {
                CanvasModifyObject.enabled = true;
            }
        }
        // If no object selected disable modify canvas
        else {
            if (CanvasModifyObject != null) {
                CanvasModifyObject.enabled = false;
            }
        }
    }

    private void ToggleObjectsList(Button btn) {
        bool showAddList = true;
        // Only a button named ButtonAdd shows the add list; any other button shows the move-to
        // list.
        if (!btn.name.Equals("ButtonAdd")) {
            showAddList = false;
        }

        gAddObjects.SetActive(showAddList);
        gShowObjects.SetActive(!showAddList);

        // Toggle buttoncolor to reflect the picked option
        ChangeButtonColor(btn);

        // Hide objects menu
        gPanelObjectsMenu.SetActive(false);
    }

    private void ColorSelectedButton(Button buttonRef, Color color)
    {
        // ColorBlock is a struct, so it is copied, changed and assigned back; changing a member of
        // buttonRef.colors directly would not affect the button.
        ColorBlock cb = buttonRef.colors;
        cb.normalColor = color;
        // Increase in color value
        cb.pressedColor = color + colorTone;
        cb.highlightedColor = color + 2 * colorTone;
        buttonRef.colors = cb;
    }

    // After object has been added to level, create a SHOW button that enables the user to return to added object easily
    public void InitMoveToListButton(GameObject obj)
    {
        // The label text equals obj.name, which GetListMoveToButton later matches; SubmitName
        // renames this label together with the object.
        Button btn = Instantiate(addObjectButton);
        Text text = btn.GetComponentInChildren<Text>();
        text.text = obj.name;
        btn.transform.SetParent(listMoveTo.transform, false);
        Debug.Log("Object added to list SHOW " + obj.name + " " + listMoveTo.name);

        btn.onClick.AddListener(delegate { MoveToAndSelectObject(obj); });
    }

    public void RemoveListMoveToButton(string objName)
    {
        Button moveToButton;
        moveToButton = GetListMoveToButton(objName);
        // Nothing is destroyed when no label matches.
        if (moveToButton != null) {
            Debug.Log("Destroy button");
            Destroy(moveToButton.gameObject);
        }
    }


    // Find a match of button with same name in listMoveTo and return it
    private Button GetListMoveToButton(string objName)
    {
        string buttonText = string.Empty;
        Button button = null;
        // Matches on the first Text of each child, including inactive ones, rather than on the
        // child's GameObject name; the first match wins and null means none matched.
        for (int i = 0; i < listMoveTo.transform.childCount; i++) {
            Transform trsf = listMoveTo.transform.GetChild(i);
            if (trsf) {
                Debug.Log(trsf.name);
                Text[] texts = (trsf.gameObject.GetComponentsInChildren<Text>(true));
                if (texts.Length > 0) {
                    buttonText = texts[0].text;

                    if (buttonText.Equals(objName)) {
                        button = trsf.GetComponent<Button>();
                        return button;
                    }
                }
            }            
        }
        return button;
    }

    // Moves camera in fron of selected object and also selects the object
    private void MoveToAndSelectObject(GameObject obj)
    {
        cameraController.MoveCameraInFrontOfObj(obj);
        objCtrl.SelectObject(obj);
    }

    // add advanced setting if user wishes, ie. choose which way to change story behaviour
    private void ToggleAdvancedMenu(Controller.ToggledButton mode)
    {
        // One panel is shared by the three modes: each button flips its visibility and all three
        // labels together, and also turns on the mode toggle, whose listener updates
        // controller.toggledButton. Pressing Rotate's button while the panel is open therefore
        // closes it and selects Rotate.
        bool isPanelShown = gAdvancedChangePanel.activeSelf;
        Text tposAdv = buttonPosAdv.GetComponentInChildren<Text>();
        Text trotAdv = buttonRotAdv.GetComponentInChildren<Text>();
        Text tscaleAdv = buttonScaleAdv.GetComponentInChildren<Text>();
        if (isPanelShown) {
            gAdvancedChangePanel.SetActive(false);
            tposAdv.text = "+";
            trotAdv.text = "+";
            tscaleAdv.text = "+";
        }
        else {
            gAdvancedChangePanel.SetActive(true);
            tposAdv.text = "-";
            trotAdv.text = "-";
            tscaleAdv.text = "-";
        }
        switch (mode) {
            case Controller.ToggledButton.Move:
                togglePos.isOn = true;
                textAdvTitle.text = "Position";
                break;
            case Controller.ToggledButton.Rotate:
                toggleRot.isOn = true;
                textAdvTitle.text = "Rotation";
                break;
            case Controller.ToggledButton.Scale:
                toggleScale.isOn = true;
                textAdvTitle.text = "Size";
                break;
            default:
                break;
        }
    }

    /*
     * Toggle the state of the 3D view
     * Bool tells weater the mode is changed to testmode. This control is use later on
     */
    private void Toggle3Dview()
    {
        // Must reset the selection as it's still active for some reason
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        // isLevelEditorActive is flipped by ToggleUILevelEditor inside StartRoomTesting and
        // ChangeToModifyRoomView, so successive clicks alternate views; base objects get colliders
        // in the test view and lose them in the editing view.
        if (controller.isLevelEditorActive) {
            StartRoomTesting();
            buttonToggle3D.GetComponentInChildren<Text>().text = editIn3D;
            ToggleBaseObjectsColliders(true);
        }
        else {
            ChangeToModifyRoomView();
            buttonToggle3D.GetComponentInChildren<Text>().text = showIn3D;
            ToggleBaseObjectsColliders(false);
        }
    }

    // Sets the camera to room testing mode
    private void StartRoomTesting()
    {
        // Deselecting keeps DisplaySelectedObjInfo from re-enabling the modify canvas while the
        // test view is shown.
        cameraController.SwapCameras("Test");
        ToggleUILevelEditor(value: false);
        ToggleUITest(value: true);
        objCtrl.DeselectObject();
    }

    // Changes camera to main view
    private void ChangeToModifyRoomView()
    {
        cameraController.SwapCameras("Main");
        ToggleUITest(value: false);
        ToggleUILevelEditor(value: true);
    }

    /// <summary>
    /// Hides the file menu, saves under envName through SaveLevel, then clears the unsaved mark;
    /// Ctrl+S reaches it as well.
    /// </summary>
    public void SaveCurrentRoom()
    {
        Debug.Log("Save level");
        gPanelFileMenu.SetActive(false);
        saveLevel.Save(levelName: envName);
        ToggleLevelSaved(isSaved: true);
    }

    public void TestObjectCB(bool startTesting)
    {
        // Ignored without a selection; otherwise flips the Test and Stop buttons before telling
        // objCtrl to start or stop the behaviour test.
        if (objCtrl.SelectedObj != null) {
            if (startTesting) {
                buttonTestCB.interactable = false;
                buttonStopCB.interactable = true;
            }
            else {
                buttonTestCB.interactable = true;
                buttonStopCB.interactable = false;
            }
            objCtrl.InitTestObjectCB(startTesting);
        }
    }

    private void CheckShortCutKeys()
    {
        // Press escape to go back to main menu
        if (Input.GetKeyDown(KeyCode.Escape) && !IsInputFieldSelected()) {
            ExitLevelEditor(confirm: true);
        }
        if (Input.GetKeyDown(keyMoveToGround)) {
            MoveObjectToGround();
        }
        // Press CTRL + S to save
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
            if (Input.GetKeyDown(KeyCode.S)) {
                Debug.Log("Saving room with shortcut keys");
                SaveCurrentRoom();
            }
        }
    }

    private void ExitLevelEditor(bool confirm = false)
    {
        // Ask user if they are sure they want to exit the level editor
        if (!isAllChangesSaved || confirm) {
            popUpExit.OpenPopUp(title: "Warning!", 
                desc: "Exit to Main Menu without saving?");
        }
        else {
            Application.LoadLevel("MainMenu");
        }
    }

    private void SubmitName(string newName)
    {
        Debug.Log("SubmitName!!");
        // Names key ObjectController's dictionaries, so a new name must be unique and moved in
        // every dictionary before the object itself is renamed; uniqueness is checked against
        // DictObjPrefabNames only.
        bool nameExists = NameExists (newName: newName);

        // Empty and taken names skip the rename; entering the current name also counts as taken
        // but matches the field, so no warning follows.
        if (! (newName.Equals(string.Empty)) && !nameExists) {
            if (objCtrl.IsObjSelected) {
                // Each dictionary moves its entry from the old name to newName; these calls and
                // the button lookup below need SelectedObj.name to still hold the old name.
                objCtrl.SwapDictonaryKey(objCtrl.DictObjPrefabNames, objCtrl.SelectedObj.name, newName);
                objCtrl.SwapDictonaryKey(objCtrl.DictObjColorsCB, objCtrl.SelectedObj.name, newName);
                objCtrl.SwapDictonaryKey(objCtrl.DictObjPositionsCB, objCtrl.SelectedObj.name, newName);
                objCtrl.SwapDictonaryKey(objCtrl.DictObjOriginalColor, objCtrl.SelectedObj.name, newName);
                objCtrl.SwapDictonaryKey(objCtrl.DictObjOriginalPos, objCtrl.SelectedObj.name, newName);
                objCtrl.SwapDictonaryKey(objCtrl.DictObjOriginalRot, objCtrl.SelectedObj.name, newName);
                objCtrl.SwapDictonaryKey(objCtrl.DictObjOriginalScale, objCtrl.SelectedObj.name, newName);

                // Rename listMoveTo button - enables one to jump to object added in time
                Button b = GetListMoveToButton(objCtrl.SelectedObj.name);
                if (b != null) {
                    b.GetComponentsInChildren<Text>(true)[0].text = newName;
                }

                // Renamed last, after every name-keyed lookup has used the old name.
                objCtrl.SelectedObj.name = newName;
                ToggleLevelSaved(isSaved: false);
                Debug.Log("Name changed to " + objCtrl.SelectedObj.name);
            }
        }
        // A taken name is undone in the field and reported, e.g. typing "Box2" while another
        // object has that name restores the previous name.
        if (nameExists && inputName.text != objCtrl.SelectedObj.name) {
            inputName.text = objCtrl.SelectedObj.name;
            popUp.ConfirmPopUp(title: "WARNING!", 
                infomsg: "Object's name already in use! (changed back to previous)");
        }
    }

    private void SubmitTag(string value)
    {
        // Only marks the level unsaved; the tag text is not applied to the object here.
        Debug.Log("SubmitTag");
        ToggleLevelSaved(isSaved: false);
    }

    private void SubmitAdvChange(string value, string axis)
    {
        // Routes the shared X/Y/Z fields by the current mode; the level is marked unsaved even
        // when the text does not parse.
        switch (controller.toggledButton) {
            case Controller.ToggledButton.Move:
                SubmitPos(value, axis);
                break;
            case Controller.ToggledButton.Rotate:
                SubmitRot(value, axis);
                break;
            case Controller.ToggledButton.Scale:
                SubmitScale(value, axis);
                break;
            default:
                break;
        }
        ToggleLevelSaved(isSaved: false);
    }


    private void SubmitPos(string value, string axis)
    {
        float num = 0;
        // Text that does not parse leaves the object unchanged; only the named axis is replaced,
        // e.g. "Y" with 2 turns (1, 5, 3) into (1, 2, 3).
        if (float.TryParse(value, out num)) {
            Vector3 oldPos = objCtrl.SelectedObj.transform.position;
            if (objCtrl.IsObjSelected) {
                switch (axis) {
                    case "X":
                        objCtrl.SelectedObj.transform.position = new Vector3(num, oldPos.y, oldPos.z);
                        break;
                    case "Y":
                        objCtrl.SelectedObj.transform.position = new Vector3(oldPos.x, num, oldPos.z);
                        break;
                    case "Z":
                        objCtrl.SelectedObj.transform.position = new Vector3(oldPos.x, oldPos.y, num);
                        break;
                    default:
                        break;
                }
                ToggleLevelSaved(isSaved: false);
            }
        }
    }

    private void SubmitPosCB(string value, string axis)
    {
        float num = 0;
        // Reads the stored target and replaces one axis. TryGetValue leaves val at zero when no
        // target exists, so a first entry of 3 on X stores (3, 0, 0); ChangeTAG seeds all three
        // axes when "position" is chosen.
        if (float.TryParse(value, out num)) {
            Debug.Log("Position CB " + axis + " value: " + num);
            if (objCtrl.IsObjSelected) {
                GameObject obj = objCtrl.SelectedObj;

                Vector3 val;
                objCtrl.DictObjPositionsCB.TryGetValue(obj.name, out val);

                switch (axis) {
                    case "X":
                        val.x = num;
                        break;
                    case "Y":
                        val.y = num;
                        break;
                    case "Z":
                        val.z = num;
                        break;
                    default:
                        break;
                }
                objCtrl.AddPositionToDict(val);
                ToggleLevelSaved(isSaved: false);
            }
        }
    }

    private void SubmitRot(string value, string axis)
    {
        float num = 0;
        // Rebuilds the rotation from the current Euler angles with one component replaced; this
        // method does not mark the level unsaved itself, SubmitAdvChange does that after it
        // returns.
        if (float.TryParse(value, out num)) {
            Debug.Log("Rotation " + axis + " value: " + num);
            Vector3 oldRot = objCtrl.SelectedObj.transform.eulerAngles;
            if (objCtrl.IsObjSelected) {
                switch (axis) {
                    case "X":
                        objCtrl.SelectedObj.transform.rotation = Quaternion.Euler(num, oldRot.y, oldRot.z);
                        break;
                    case "Y":
                        objCtrl.SelectedObj.transform.rotation = Quaternion.Euler(oldRot.x, num, oldRot.z);
                        break;
                    case "Z":
                        objCtrl.SelectedObj.transform.rotation = Quaternion.Euler(oldRot.x, oldRot.y, num);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void SubmitScale(string value, string axis)
    {
        float num = 0;
        if (float.TryParse(value, out num)) {
            // Replaces one axis of localScale, e.g. "X" with 2 turns (1, 1, 1) into (2, 1, 1);
            // SubmitAdvChange marks the level unsaved afterwards.
            Vector3 oldScale = objCtrl.SelectedObj.transform.localScale;
            if (objCtrl.IsObjSelected) {
                switch (axis) {
                    case "X":
                        objCtrl.SelectedObj.transform.localScale = new Vector3(num, oldScale.y, oldScale.z);
                        break;
                    case "Y":
                        objCtrl.SelectedObj.transform.localScale = new Vector3(oldScale.x, num, oldScale.z);
                        break;
                    case "Z":
                        objCtrl.SelectedObj.transform.localScale = new Vector3(oldScale.x, oldScale.y, num);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    // Change object tag to enable desired behaviour
    private void ChangeTAG(bool value, TogglesCB type)
    {
        // Start points never change tag, so any turn-on for them is ignored; a turn-off only
        // reaches the log below, since the toggle turned on carries the new behaviour.
        bool isStartPoint = false;
        if (objCtrl.SelectedObj != null) {
            isStartPoint = objCtrl.SelectedObj.tag.Equals(startPointObjTAG);
        }
        // Don't change starting point tag so need to check wont room gets changed
        if (value == true && isStartPoint == false) {
            // Only a user change stops a running behaviour test and marks the level unsaved; both
            // are skipped while CheckTAG is only mirroring the tag.
            if (!isCheckingTAG) {
                TestObjectCB(startTesting: false);
                ToggleLevelSaved(isSaved: false);
            }
            switch (type) {
                case TogglesCB.flicker:
                    // Flicker needs no extra data, so only the test and timing panels are shown.
                    objCtrl.SelectedObj.tag = "flicker";
                    gColorPickerCB.SetActive(false);
                    gPositionCB.SetActive(false);
                    gTestCB.SetActive(true);
                    gCBTimeBetween.SetActive(true);
                    break;
                case TogglesCB.color:
                    objCtrl.SelectedObj.tag = "color";
                    gColorPickerCB.SetActive(true);
                    gPositionCB.SetActive(false);
                    gTestCB.SetActive(true);
                    gCBTimeBetween.SetActive(true);
                    // Stores the behaviour picker's current colour as the target, so a newly
                    // chosen color behaviour has one.
                    if (!isCheckingTAG) {
                        objCtrl.AddColorToDict(colorPickerCB.currentColor);
                    }
                    break;
                case TogglesCB.position:
                    objCtrl.SelectedObj.tag = "position";
                    gColorPickerCB.SetActive(false);
                    gPositionCB.SetActive(true);
                    gTestCB.SetActive(true);
                    gCBTimeBetween.SetActive(true);

                    // Seeds the target with the current position on all three axes, so the stored
                    // target starts complete instead of zero-filled by SubmitPosCB.
                    if (!isCheckingTAG) {
                        Vector3 oldPos = objCtrl.SelectedObj.transform.position;
                        SubmitPosCB(value: oldPos.x.ToString(), axis: "X");
                        SubmitPosCB(value: oldPos.y.ToString(), axis: "Y");
                        SubmitPosCB(value: oldPos.z.ToString(), axis: "Z");
                    }
                    break;
                default:
                    // The Normal toggle lands here: moveSpot objects keep their tag, every other
                    // object returns to addedObjTAG, and all behaviour panels are hidden.
                    if (objCtrl.SelectedObj.tag.Equals("moveSpot")) {
                        gColorPickerCB.SetActive(false);
                        gPositionCB.SetActive(false);
                        gTestCB.SetActive(false);
                        gCBTimeBetween.SetActive(false);
                    }
                    else {
                        Debug.LogError(objCtrl.SelectedObj.name);
                        // AddedObjTag
                        objCtrl.SelectedObj.tag = addedObjTAG;
                        gColorPickerCB.SetActive(false);
                        gPositionCB.SetActive(false);
                        gTestCB.SetActive(false);
                        gCBTimeBetween.SetActive(false);
                    }
                    break;
            }
        }
        // Logged on every call, turn-offs included.
        Debug.Log(objCtrl.SelectedObj.name + " tag is " + objCtrl.SelectedObj.tag);
    }

    private void CheckTAG(string tag)
    {
        // Shows the object's tag on the toggles; ChangeTAG then changes nothing
        isCheckingTAG = true;
        switch (tag) {
            case "flicker":
                toggleFlickerFX.isOn = true;
                break;
            case "color":
                toggleColorFX.isOn = true;
                break;
            case "position":
                togglePositionFX.isOn = true;
                break;
            default:
                toggleNormalFX.isOn = true;
                break;
        }
        isCheckingTAG = false;
    }

    private bool NameExists(string newName)
    {
        // Only keys of DictObjPrefabNames are consulted; names held in the other dictionaries are
        // not checked.
        if (objCtrl.DictObjPrefabNames.ContainsKey(newName)) {
            return true;
        }
        return false;
    }

    private bool IsInputFieldSelected()
    {
        // True when the focused UI object has an InputField on itself or on a child.
        GameObject selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (selected != null && selected.GetComponentInChildren<InputField>() != null) {
            return true;
        }
        return false;
    }
    public void ToggleUILevelEditor(bool value)
    {
        // Also sets controller.isLevelEditorActive, which Toggle3Dview reads to choose the next
        // view.
        CanvasModifyObject.enabled = value;
        CanvasAddObject.enabled = value;
        buttonEdit.interactable = value;
        buttonObjects.interactable = value;

        controller.isLevelEditorActive = value;
    }

    public void ToggleUITest(bool value)
    {
        // Only flips the Controller flag; no UI element changes here.
        controller.isLevelTestingActive = value;
    }

    public void setActiveCBtoggles(bool value) {
        // Enables or disables all four behaviour toggles together.
        toggleFlickerFX.interactable = value;
        toggleColorFX.interactable = value;
        toggleNormalFX.interactable = value;
        togglePositionFX.interactable = value;
    }

    // Templates for which objects can be added
    public string StartPointObjTAG {
        // Exposes the start point tag to other scripts.
        get { return startPointObjTAG; }
    }

    // List of button which you can select to return to added object
    public VerticalLayoutGroup ListMoveTo {
        get { return listMoveTo; }
    }

    private void ResetObject(string value)
    {
        Debug.Log("Reset: " + value);

        // Keys "color", "pos", "rot" and "scale" reset a whole property; "x", "y" and "z" reset
        // one axis of the property that the current mode edits.
        GameObject obj = objCtrl.SelectedObj;

        Controller.ToggledButton type = controller.toggledButton;

        string axis = "NULL";
        Debug.Log("Type: " + type);
        if (obj == null) {
            return;
        }
        // Change x,y or z axis
        if (value.Equals("x") || value.Equals("y") || value.Equals("z")) {
            axis = value;
            value = ToggledButtonToString(type);
        }

        if (value.Equals("color")) {
            // Original values come from ObjectController's name-keyed dictionaries; the indexers
            // require an entry under the object's current name.
            Color colr = objCtrl.DictObjOriginalColor[obj.name];
            objCtrl.ChangeColor(colr);
            colorPickerMain.AssignColor(colr);
        }
        else if (value.Equals("pos")) {
            Vector3 v = objCtrl.DictObjOriginalPos[obj.name];
            Vector3 objPos = obj.transform.position;
            if (axis.Equals("x")) {
                objPos.x = v.x;
                obj.transform.position = objPos;
            }
            else if (axis.Equals("y")) {
                objPos.y = v.y;
                obj.transform.position = objPos;
            }
            else if (axis.Equals("z")) {
                objPos.z = v.z;
                obj.transform.position = objPos;
            }
            else {
                obj.transform.position = v;
            }
        }
        else if (value.Equals("scale")) {
            Vector3 v = objCtrl.DictObjOriginalScale[obj.name];
            Vector3 objScale = obj.transform.localScale;
            if (axis.Equals("x")) {
                objScale.x = v.x;
                obj.transform.localScale = objScale;
            }
            else if (axis.Equals("y")) {
                objScale.y = v.y;
                obj.transform.localScale = objScale;
            }
            else if (axis.Equals("z")) {
                objScale.z = v.z;
                obj.transform.localScale = objScale;
            }
            else {
                obj.transform.localScale = v;
            }
        }
        else if (value.Equals("rot")) {
            Vector3 v = objCtrl.DictObjOriginalRot[obj.name];
            // Only one Euler component is replaced, e.g. original (0, 45, 0), current (10, 90, 0)
            // and axis y give (10, 45, 0).
            Vector3 objRot = obj.transform.rotation.eulerAngles;
            if (axis.Equals("x")) {
                objRot.x = v.x;
                obj.transform.rotation = Quaternion.Euler(objRot);
            }
            else if (axis.Equals("y")) {
                objRot.y = v.y;
                obj.transform.rotation = Quaternion.Euler(objRot);
            }
            else if (axis.Equals("z")) {
                objRot.z = v.z;
                obj.transform.rotation = Quaternion.Euler(objRot);
            }
            else {
                obj.transform.rotation = Quaternion.Euler(v);
            }
        }

        // Refesh UI
        objCtrl.RenewObjInfo = true;
        ToggleLevelSaved(isSaved: false);
    }

    private string ToggledButtonToString(Controller.ToggledButton type)
    {
        if (type == Controller.ToggledButton.Move)
            return "pos";
        if (type == Controller.ToggledButton.Rotate)
            return "rot";
        if (type == Controller.ToggledButton.Scale)
            return "scale";
        // Camera or any other mode maps to "cam", which ResetObject handles in none of its
        // branches.
        return "cam";
    }

    private void MoveObjectToGround()
    {
        GameObject obj = objCtrl.SelectedObj;
        if (obj != null) {
            Vector3 objPos = obj.transform.position;
            if (obj.tag.Equals(this.startPointObjTAG)) {
                // A start point is lifted by half its capsule's height, e.g. height 2 gives y 1;
                // other objects go to y 0. X and Z are kept.
                objPos.y = obj.GetComponentInChildren<CapsuleCollider>().height / 2;
            }
            else {
                objPos.y = 0;
            }
            obj.transform.position = objPos;
            objCtrl.RenewObjInfo = true;
            ToggleLevelSaved(isSaved: false);
        }
    }

    /// <summary>
    /// Defaults to false; SaveCurrentRoom is the caller that passes true. The title asterisk
    /// mirrors isAllChangesSaved.
    /// </summary>
    public void ToggleLevelSaved(bool isSaved = false)
    {
        Debug.Log("Level saved toggled to " + isSaved);
        isAllChangesSaved = isSaved;
        if (isSaved) {
            textEnvName.text = vREXToolbox + envName;
        }
        else {
            textEnvName.text = vREXToolbox + envName + "*";
        }
    }

    private void DeleteSelectedObject()
    {
        // Closes the objects menu before ObjectController removes the object.
        gPanelObjectsMenu.SetActive(false);
        objCtrl.DeleteSelectedObject();
    }

    public void ToggleBaseObjectsColliders(bool b)
    {
        Debug.Log("Enable colliders: " + b);
        // Only active objects tagged "base" are found, and all of their child colliders are
        // switched together.
        GameObject[] oList = GameObject.FindGameObjectsWithTag("base");

        foreach(GameObject o in oList) {
            Collider[] cList = o.GetComponentsInChildren<Collider>();
            foreach(Collider c in cList) {
                c.enabled = b;
            }
        }
    }

    // Button to deleting selected object in level scene
    public Button ButtonDelete
    {
        get { return buttonDelete; }
    }

    private void InitAudioSelectionCanvas()
    {
        // Runs every frame through DisplaySelectedObjInfo: the dropdown is refilled and both
        // listeners are cleared and re-added, so each button holds at most one handler, and none
        // when the selection lacks an AudioSource.
        audioTab = GameObject.Find("AudioSelect");
        bool hasAudio = isThereAudio();
        // Get audio files
        audioFiles = getAudioFiles();
        pickAudio.options.Clear();
        // And add them to dropdown menu
        foreach (string file in audioFiles) {
            // Only file names are shown; audioFiles keeps the full paths for loading.
            pickAudio.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(file) });
        }

        Button[] buttons = audioTab.GetComponentsInChildren<Button>();
        foreach(Button b in buttons) {
            switch(b.name) {
                case "ListenButton":            // Listen button, also works as stop button
                    listenButton = b;
                    listenButton.onClick.RemoveAllListeners();
                    if (hasAudio) {
                        listenButton.onClick.AddListener(turnOnAudioTest);
                    }
                    break;
                case "SelectButton":            // Select button for changing audio of object
                    selectButton = b;
                    selectButton.onClick.RemoveAllListeners();
                    if (hasAudio) {
                        selectButton.onClick.AddListener(selectChosenAudio);
                    }
                    break;
                default:
                    Debug.LogWarning(b.name + " DEFAULT CASE");
                    break;
            }
        }
    }

    private void selectChosenAudio()
    {
        // The dropdown index picks the path; only the file name is stored on the selected object's
        // MusicScript, and no clip is assigned to the AudioSource here.
        WWW aClip = new WWW("file://" + audioFiles[pickAudio.value]);
        GameObject obj = objCtrl.SelectedObj;
        AudioSource audio = obj.GetComponent<AudioSource>();
        if (audio == null) {
            Debug.LogError("CANT HAPPEN");
        }
        else {
            Debug.LogWarning("Audio source audio clip changed");
            obj.GetComponent<MusicScript>().audioPath = Path.GetFileName(audioFiles[pickAudio.value]);
        }
    }

    private void turnOnAudioTest()
    {
        // One button both starts and stops: a playing source is stopped and the label returns to
        // Listen; otherwise the label becomes Stop and playback starts once the file has loaded.
        WWW aClip = new WWW("file://" + audioFiles[pickAudio.value]);
        GameObject obj = objCtrl.SelectedObj;
        AudioSource audio = obj.GetComponent<AudioSource>();
        if (audio == null) {
            Debug.LogWarning("No audio source");
        }
        else {
            Debug.LogWarning("Launching audio clip");
            if (audio.isPlaying) {
                listenButton.GetComponentInChildren<Text>().text = "Listen";
                audio.Stop();
            } else {
                listenButton.GetComponentInChildren<Text>().text = "Stop";
                StartCoroutine(PlayWhenLoaded(audio, aClip));
            }
        }
    }

    // The clip is ready to play only once its file has loaded
    private IEnumerator PlayWhenLoaded(AudioSource audio, WWW aClip)
    {
        // Waits one frame at a time until the WWW request finishes, then assigns its clip and
        // plays it.
        while (!aClip.isDone) {
            yield return null;
        }
        audio.clip = aClip.audioClip;
        audio.Play();
    }

    private bool isThereAudio() {
        // False with no selection or when the selected object has no AudioSource.
        if (objCtrl.IsObjSelected) {
            GameObject obj = objCtrl.SelectedObj;
            if (obj.GetComponent<AudioSource>() != null) {
                return true;
            }
            return false;
        }
        return false;
    }

    private string[] getAudioFiles()
    {
        // Looks for .ogg files in Resources/AudioFiles under Application.dataPath;
        // Directory.GetFiles throws if that folder is absent.
        string path = Application.dataPath + "/Resources/AudioFiles";
        string[] files = Directory.GetFiles(path, "*.ogg");
        return files;
    }
}
