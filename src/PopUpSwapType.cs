/*
 * Shows a yes/no confirmation before the room builder switches to another type. Start finds the
 * Yes and No buttons and the title and description texts by their child names. OpenPopUp fills in
 * the texts, remembers the requested type and shows the canvas. Yes calls UIRoomBuilder.SwitchTo
 * with that type and hides the canvas, while No only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpSwapType : MonoBehaviour
{
    
    private UIRoomBuilder uiRoomBuilder;
    public Canvas canvasPopUpYN;

    Button buttonYes;
    Button buttonNo;

    Text textTitle;
    Text textDesc;

    /// <summary>
    /// Target type, held between OpenPopUp and the Yes click.
    /// </summary>
    UIRoomBuilder.BuilderType type;

    void Awake()
    {
        uiRoomBuilder = FindObjectOfType<UIRoomBuilder>();
    }
    
    void Start()
    {
        InitTextsAndButtons();
    }
    
    private void InitTextsAndButtons()
    {
        Button[] buttons = canvasPopUpYN.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            switch (button.name)
            {
                case "ButtonYes":
                    buttonYes = button;
                    buttonYes.onClick.AddListener(() => { Swap(); });
                    break;
                case "ButtonNo":
                    buttonNo = button;
                    buttonNo.onClick.AddListener(() => { canvasPopUpYN.enabled = false; });
                    break;
                default:
                    Debug.LogWarning("No such button matched: " + button.name);
                    break;
            }
        }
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
                    break;
            }
        }
    }

    public void OpenPopUp(string title, string desc, UIRoomBuilder.BuilderType newType)
    {
        if (canvasPopUpYN == null)
        {
            Debug.LogWarning("No popup canvas");
        }
        textTitle.text = title;
        textDesc.text = desc;
        type = newType;

        // Clearing the listeners added in code before adding them again keeps one handler on each
        // button, however many times the popup is opened.
        buttonNo.onClick.RemoveAllListeners();
        buttonYes.onClick.RemoveAllListeners();

        buttonYes.onClick.AddListener(() => { Swap(); });
        buttonNo.onClick.AddListener(() => { canvasPopUpYN.enabled = false; });
        
        canvasPopUpYN.enabled = true;
        if (!UnityEngine.EventSystems.EventSystem.current.alreadySelecting)
        {
            // Default focus goes to No, so pressing submit straight after opening hides the popup
            // instead of switching type.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(buttonNo.gameObject);
        }
    }

    private void Swap()
    {
        uiRoomBuilder.SwitchTo(type, true);
        // The canvas is hidden only after SwitchTo returns.
        canvasPopUpYN.enabled = false;
    }
}
