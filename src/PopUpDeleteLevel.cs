/*
 * Confirmation popup that deletes through UIEnvironment. Start finds the Yes and No buttons and
 * the title and description texts by object name. OpenPopUp fills the texts, re-attaches
 * listeners, shows the canvas and focuses No. Yes hides the canvas and calls UIEnvironment.Delete,
 * on the instance found in Awake; No only hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopUpDeleteLevel : MonoBehaviour
{
    public Canvas canvasPopUpYN;
    private UIEnvironment uiEnvironment;
    private Button buttonYes;
    private Button buttonNo;

    private Text textTitle;
    private Text textDesc;

    private void Awake()
    {
        uiEnvironment = FindObjectOfType<UIEnvironment>();
    }

    // Use this for initialization
    void Start()
    {
        InitTextsAndButtons();
    }

    void InitTextsAndButtons()
    {
        Button[] buttons = canvasPopUpYN.GetComponentsInChildren<Button>();

        foreach (Button button in buttons)
        {
            switch (button.name)
            {
                case "ButtonYes":
                    buttonYes = button;
                    buttonYes.onClick.AddListener(delegate {
                        Delete();
                    });
                    break;
                case "ButtonNo":
                    buttonNo = button;
                    buttonNo.onClick.AddListener(delegate {
                        canvasPopUpYN.enabled = false;

                    });
                    break;
                default:
                    Debug.LogWarning("No such button matched: " + button.name);
                    break;
            }
        }

        // Any Text under the canvas not named TextTitle or TextDesc logs a warning; both fields
        // must be found before OpenPopUp writes to them.
        Text[] texts = canvasPopUpYN.GetComponentsInChildren<Text>();
        foreach (Text text in texts)
        {
            switch (text.name)
            {
                case "TextTitle":
                    textTitle = text;
                    break;
                case "TextDesc":
                    textDesc = text;
                    break;
                default:
                    Debug.LogWarning("No such text matched: " + text.name);
                    break;
            }
        }
    }


    public void OpenPopUp(string title, string desc)
    {
        if (canvasPopUpYN == null)
            Debug.LogWarning("No popup canvas");


        textTitle.text = title;
        textDesc.text = desc;
        // Clearing before re-adding keeps one handler per button, so repeated openings do not make
        // a single click call Delete several times.
        buttonNo.onClick.RemoveAllListeners();
        buttonYes.onClick.RemoveAllListeners();

        buttonYes.onClick.AddListener(delegate {
            Delete();
        });
        buttonNo.onClick.AddListener(delegate {
            canvasPopUpYN.enabled = false;
        });
        canvasPopUpYN.enabled = true;
        if (!EventSystem.current.alreadySelecting)
            EventSystem.current.SetSelectedGameObject(buttonNo.gameObject);
    }

    private void Delete()
    {
        Debug.LogWarning("Delete popUp" + name + "  " + GetInstanceID());
        // The canvas is hidden before UIEnvironment.Delete runs, so it closes even if that call
        // throws.
        canvasPopUpYN.enabled = false;
        uiEnvironment.Delete();
    }
}
