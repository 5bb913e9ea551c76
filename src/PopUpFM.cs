/*
 * Yes/No popup that also collects four toggle states and three text values into public fields for
 * other code to read. Start finds every child control by object name. Each toggle writes its new
 * state into its bool, and the inputs named RedIn, GreenIn and BlueIn write their text into the
 * same-named strings, with "10" standing in for empty text. OpenPopUpFM sets the title and
 * description, re-attaches the button listeners, shows the canvas and focuses No. Yes calls
 * UIExperiment.Delete and hides the canvas; No only hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopUpFM : MonoBehaviour
{
    public Canvas canvasPopUpFM;
    private UIExperiment uiExperiment;
    private Button buttonYes;
    private Button buttonNo;

    private Text textTitle;
    private Text textDesc;

    /// <summary>
    /// Updated only from the toggles' change events and never read from the toggles at start, so
    /// each keeps its Inspector value until the user flips the matching toggle.
    /// </summary>
    public bool colorenabled ;
    public bool swapenabled;
    public bool translenabled;
    public bool delenabled;

    InputField[] inputs;
    /// <summary>
    /// Set during Start from each field's current text and on every later edit; before Start runs
    /// they hold their Inspector values.
    /// </summary>
    public string RedIn;
    public string GreenIn;
    public string BlueIn;

    Toggle toggColor;
    Toggle toggSwap;
    Toggle toggTransl;
    Toggle toggleDel;


    private void Awake()
    {
        uiExperiment = FindObjectOfType<UIExperiment>();
    }

    // Use this for initialization
    void Start()
    {
        InitTextsAndButtons();
    }

    private void SubmitName(string arg0)
    {
        Debug.Log(arg0);
    }

    void InitTextsAndButtons()
    {
        Button[] buttons = canvasPopUpFM.GetComponentsInChildren<Button>();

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
                        canvasPopUpFM.enabled = false;
                    });
                    break;
                default:
                    Debug.LogWarning("No such button matched: " + button.name);
                    break;
            }
        }

        Text[] texts = canvasPopUpFM.GetComponentsInChildren<Text>();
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


        // Toggle names map to fields as ColorToggle to colorenabled, TranslToggle to
        // translenabled, SwapToggle to swapenabled and RemoveToggle to delenabled; other toggles
        // are ignored.
        Toggle[] toggles = canvasPopUpFM.GetComponentsInChildren<Toggle>();
        foreach (Toggle toggle in toggles)
        {
            switch (toggle.name)
            {
                case "ColorToggle":
                    toggle.onValueChanged.AddListener(delegate (bool value) {
                        colorenabled = MyListener(value);
                    });   
                    break;
                case "TranslToggle":
                    toggle.onValueChanged.AddListener(delegate (bool value) {
                        translenabled = MyListener(value);
                    });
                    break;
                case "SwapToggle":
                    toggle.onValueChanged.AddListener(delegate (bool value) {
                        swapenabled = MyListener(value);
                    });
                    break;
                case "RemoveToggle":
                    toggle.onValueChanged.AddListener(delegate (bool value) {
                        delenabled = MyListener(value);

                    });
                    break;
                default:
                    break;
            }
        }

        inputs = canvasPopUpFM.GetComponentsInChildren<InputField>();
        foreach (InputField input in inputs)
        {
            switch (input.name)
            {
                case "RedIn":
                    // Empty text falls back to "10": a blank field gives RedIn == "10", while text
                    // "5" gives "5". The text is not checked to be a number.
                    if (input.text.Equals(string.Empty))
                    {
                        RedIn = "10";
                    }
                    else
                    {
                        RedIn = input.text;
                    }
                    input.onValueChanged.AddListener(delegate (string value) {
                        // The same fallback applies on each edit, so clearing the field sets RedIn
                        // back to "10" rather than to an empty string.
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
                default:
                    break;
            }
        }

    }

    /// <summary>
    /// Returns its argument unchanged, so each toggle listener simply stores the toggle's new
    /// state.
    /// </summary>
    public bool MyListener(bool value)
    {
        if (value)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    public void OpenPopUpFM(string title, string desc)
    {

        if (canvasPopUpFM == null)
            Debug.LogWarning("No popup canvas");


        textTitle.text = title;
        textDesc.text = desc;
        // Only script-added listeners are removed, and both are re-added, so each click runs one
        // handler however often the popup is opened.
        buttonNo.onClick.RemoveAllListeners();
        buttonYes.onClick.RemoveAllListeners();

        buttonYes.onClick.AddListener(delegate {
            Delete();
        });
        buttonNo.onClick.AddListener(delegate {
            canvasPopUpFM.enabled = false;
        });
        canvasPopUpFM.enabled = true;
        // Focus starts on No, so a keyboard or gamepad submit cancels; the check avoids selecting
        // while the event system is already changing selection.
        if (!EventSystem.current.alreadySelecting)
            EventSystem.current.SetSelectedGameObject(buttonNo.gameObject);
    }

    private void Delete()
    {
        // Delete runs first, so the canvas stays visible if that call throws.
        uiExperiment.Delete();
        canvasPopUpFM.enabled = false;
    }
}
