using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PopUp : MonoBehaviour {

    public Canvas canvasPopUp;

    Text textTitle, textDesc;
    Button buttonOK;

    void Start() {
        InitTextsAndButtons();
    }

    void InitTextsAndButtons() {
        //get all texts from child
        Text[] childs = canvasPopUp.GetComponentsInChildren<Text>();
        foreach (Text text in childs) {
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

        //the one button closes the message
        Button[] buttonChilds = canvasPopUp.GetComponentsInChildren<Button>();
        foreach (Button b in buttonChilds) {
            switch (b.name) {
                case "ButtonOK":
                    buttonOK = b;
                    buttonOK.onClick.AddListener(() => {
                        canvasPopUp.enabled = false;
                    });
                    break;

                default:
                    Debug.LogWarning("No such button matched: " + b.name);
                    break;
            }
        }
    }

    /// <summary>
    /// Shows a message that the user dismisses; the caller carries on at once.
    /// </summary>
    public void ConfirmPopUp(string title, string infomsg) {
        //make sure canvas is there
        if (canvasPopUp == null) {
            Debug.LogWarning("No popup canvas");
        }

        textTitle.text = title;
        textDesc.text = infomsg;

        canvasPopUp.enabled = true;
        //select the button by default
        if (!EventSystem.current.alreadySelecting) {
            EventSystem.current.SetSelectedGameObject(buttonOK.gameObject);
        }
    }

}
