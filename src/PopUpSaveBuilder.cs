/*
 * Drives the save dialog of the room builder. Awake finds the SaveLevel, PopUp and UIRoomBuilder
 * instances. Start then finds the name, tag and description fields and wires the buttons by their
 * child object names, so OpenPopUp relies on Start having run before it focuses the name field.
 * Saving requires a name and a tag, picks an unused file name under the Levels folder, passes the
 * current environment to SaveLevel, closes the dialog and may then change scene. Closing the
 * dialog returns the builder to its previous type.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PopUpSaveBuilder : MonoBehaviour {
    
    public Canvas canvasPopUp;
    
    private SaveLevel saveLevel;
    private InputField inputName;
    private InputField inputTag;
    private InputField inputDesc;
    private PopUp popUp;
    /// <summary>
    /// Set by OpenPopUp. When it is true, a plain save (not save-and-edit) loads the MainMenu scene
    /// afterwards.
    /// </summary>
    private bool exitToMainMenu;
    private UIRoomBuilder uiRoomBuilder;
    /// <summary>
    /// Relative folder prefix used only by GetFreeName for its existence check; ".lvl" is appended
    /// to each candidate name.
    /// </summary>
    private string path = "Levels/";

    public void OpenPopUp(bool exit = false)
    {
        if (canvasPopUp == null)
        {
            Debug.LogWarning("No popup canvas");
        }
        exitToMainMenu = exit;
        canvasPopUp.enabled = true;
        if (!UnityEngine.EventSystems.EventSystem.current.alreadySelecting)
        {
            // Focuses the name field so typing can start at once; this is skipped while the event
            // system is in the middle of a selection.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inputName.gameObject);
        }
    }

    void Awake()
    {
        saveLevel = FindObjectOfType<SaveLevel>();
        popUp = FindObjectOfType<PopUp>();
        uiRoomBuilder = FindObjectOfType<UIRoomBuilder>();
    }

    void Start () {
        InitInputsAndButtons();
	}

    void InitInputsAndButtons()
    {
        Text[] texts = canvasPopUp.GetComponentsInChildren<Text>();
        InputField[] inputFields = canvasPopUp.GetComponentsInChildren<InputField>();
        
        // Fields are matched by exact GameObject name. A field with any other name is ignored, and
        // a missing one leaves its reference null.
        foreach (InputField inputField in inputFields)
        {
            switch (inputField.name)
            {
                case "InputFieldName":
                    inputName = inputField;
                break;
                case "InputFieldTag":
                    inputTag = inputField;
                break;
                case "InputFieldDesc":
                    inputDesc = inputField;
                break;
                default:
                break;
            }
        }

        Button[] buttons = canvasPopUp.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            switch (button.name)
            {
                case "ButtonSave":
                    // The bool chooses whether the saved level is opened in the level editor
                    // afterwards.
                    button.onClick.AddListener(() => { SaveCurrentLevel(false); });
                break;
                case "ButtonSaveAndEdit":
                    button.onClick.AddListener(() => { SaveCurrentLevel(true); });
                break;
                case "ButtonCancel":
                    button.onClick.AddListener(() => { ClosePopUp(); });
                break;
                default:
                    Debug.LogWarning("No such button matched: " + button.name);
                break;
            }
        }
    }

    private void SaveCurrentLevel(bool loadEdit)
    {
        // Only name and tag are required, so the description may be empty. On the warning the
        // dialog stays open.
        if (inputName.text.Equals(string.Empty ) || inputTag.text.Equals(string.Empty))
        {
            popUp.ConfirmPopUp("WARNING!", "Please fill Name and Tag fields.");
            return;
        }

        string filename = GetFreeName(inputName.text);
        
        EnvironmentGeneration envGeneration = FindObjectOfType<EnvironmentGeneration>();
        saveLevel.SaveEnvironment(envGeneration.ListCurrentEnvironment, envGeneration.DictUnitDoors,
            filename, inputTag.text,
            inputDesc.text);
        uiRoomBuilder.ToggleEnvSaveState(true);
        
        ClosePopUp();
        if (loadEdit)
        {
            // These shared values are written before LoadLevel so the LevelEditor scene can read
            // which file to open and in which mode.
            SharedVariables.testModeActivated = false;
            SharedVariables.fileNameLevelBase = null;
            SharedVariables.fileNameLevel = filename + ".lvl";
            SharedVariables.editorType = SharedVariables.EditorType.levelEditor;
            Debug.Log("Next load file! " + filename);
            Application.LoadLevel("LevelEditor");
        }
        else if(exitToMainMenu)
        {
            Application.LoadLevel("MainMenu");
        }
    }

    private string GetFreeName(string text)
    {
        string freeName = text;
        int cnt = 0;
        // Appends a counter until no file exists: if Hall.lvl exists it tries Hall0, then Hall1,
        // and so on. The counter is always appended to the original text, not to the previous
        // attempt.
        while (File.Exists(path + freeName + ".lvl"))
        {
            freeName = text + cnt;
            cnt++;
        }
        return freeName;
    }

    public void ClosePopUp()
    {
        canvasPopUp.enabled = false;
        // Both cancel and save restore the builder type that was active before the dialog opened.
        uiRoomBuilder.CurrentType = uiRoomBuilder.PreviousType;
    }
}
