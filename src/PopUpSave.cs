/*
 * Shows a save dialog. YES saves the level under the name typed into its input field and returns
 * to the main menu, and NO only hides the dialog. Start fills textTitle, so OpenPopUp must not run
 * before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PopUpSave : MonoBehaviour {

    public Canvas canvasPopUpSave;

    Text textTitle;
    InputField inputLvlName;
    SaveLevel saveLevel;

    public void OpenPopUp(string title) {
        if (canvasPopUpSave == null) {
            Debug.LogWarning("No popup canvas");
        }

        textTitle.text = title;

        canvasPopUpSave.enabled = true;
        // SaveCurrentLevel reads this field, so it needs the dialog to have been opened first.
        inputLvlName = canvasPopUpSave.GetComponentInChildren<InputField>();

        // Focuses the name field so the user can type at once; skipped while the event system is
        // already selecting.
        if (!EventSystem.current.alreadySelecting) {
            EventSystem.current.SetSelectedGameObject(inputLvlName.gameObject);
        }

    }

    /// <summary>
    /// SaveLevel is found in Awake so it is set before any button can be clicked.
    /// </summary>
    void Awake() {
        saveLevel = FindObjectOfType<SaveLevel>();
    }

    void Start() {
        InitTextsAndButtons();
    }

    void InitTextsAndButtons() {
        //get all texts from child
        Text[] childs = canvasPopUpSave.GetComponentsInChildren<Text>();
        foreach (Text text in childs) {

            //assign the correct texts
            switch (text.name) {
                case "TextTitle":
                    textTitle = text;
                    break;

                default:
                    // Any other Text child only logs a warning.
                    Debug.LogWarning("No such text matched: " + text.name);
                    break;
            }
        }

        //get all buttons from child
        Button[] buttonChilds = canvasPopUpSave.GetComponentsInChildren<Button>();
        foreach (Button b in buttonChilds) {
            //assign respective listeners and buttons
            switch (b.name) {
                case "ButtonYES":
                    b.onClick.AddListener(() => SaveCurrentLevel());
                    break;

                case "ButtonNO":
                    b.onClick.AddListener(() => {
                        canvasPopUpSave.enabled = false;
                    });
                    break;

                default:
                    Debug.LogWarning("No such button matched: " + b.name);
                    break;
            }
        }
    }

    void SaveCurrentLevel() {
        saveLevel.Save(inputLvlName.text);
        canvasPopUpSave.enabled = false;
        Application.LoadLevel("MainMenu");
    }
}
