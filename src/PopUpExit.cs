using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PopUpExit : MonoBehaviour {

    public Canvas canvasPopUpYN;

    Text textTitle, textDesc;
    Button buttonNo;

    UI_levEditor uiLevEditor;
    UIRoomBuilder uiRoomBuilder;

    void Start() {
        uiLevEditor = FindObjectOfType<UI_levEditor>();
        uiRoomBuilder = FindObjectOfType<UIRoomBuilder>();

        InitTextsAndButtons();
    }

    void InitTextsAndButtons() {
        //get all texts from child - NOTE THIS MUST NOT BE CHANGED
        Text[] childs = canvasPopUpYN.GetComponentsInChildren<Text>();
        foreach (Text text in childs) {

            //assign the correct texts
            switch (text.name) {
                case "TextTitle":
                    textTitle = text;
                    break;

                case "TextDesc":
                    textDesc = text;
                    break;

                default:
                    break;
            }
        }

        //get all buttons from child
        Button[] buttonChilds = canvasPopUpYN.GetComponentsInChildren<Button>();
        foreach (Button b in buttonChilds) {
            //assign respective listeners and buttons
            switch (b.name) {
                case "ButtonSaveAndExit":
                    b.onClick.AddListener(() => ExitToMenu(true));
                    break;

                case "ButtonExit":
                    b.onClick.AddListener(() => ExitToMenu(false));
                    break;

                case "ButtonNo":
                    buttonNo = b;
                    buttonNo.onClick.AddListener(() => {
                        canvasPopUpYN.enabled = false;
                    });
                    break;

                default:
                    Debug.LogWarning("No such button matched: " + b.name);
                    break;
            }
        }
    }

    public void OpenPopUp(string title, string desc) {
        //make sure canvas is there 
        if (canvasPopUpYN == null) {
            Debug.LogWarning("No popup canvas");
        }

        textTitle.text = title;
        textDesc.text = desc;

        canvasPopUpYN.enabled = true;
        //set the selected state to no by default
        if (!EventSystem.current.alreadySelecting) {
            EventSystem.current.SetSelectedGameObject(buttonNo.gameObject);
        }
    }

    void ExitToMenu(bool save) {
        //close the popup window
        canvasPopUpYN.enabled = false;
        //save the current level if save param is true
        if (save) {
            if (uiLevEditor) {
                uiLevEditor.SaveCurrentRoom();
                Application.LoadLevel("MainMenu");
            } else if (uiRoomBuilder) {
                uiRoomBuilder.SaveAndExit(true);
            }
        }
        else {
            //Load main menu scene
            Application.LoadLevel("MainMenu");
        }
    }

}
