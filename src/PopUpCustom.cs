/*
 * Drives a yes/no popup canvas holding two input fields that other code reads. Start finds the
 * canvas's child buttons and input fields by object name, makes both buttons hide the canvas,
 * hides the popup and gives focus to the No button. OpenPopUp shows it again, and InputIntro and
 * InputOutro hand out the fields that were found.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopUpCustom : MonoBehaviour
{
    public Canvas canvasPopUpYNCustom;
    private UIExperiment uiExperiment;

    private InputField inputIntro;
    private InputField inputOutro;

    private Button buttonNo;

    private void Awake()
    {
        uiExperiment = FindObjectOfType<UIExperiment>();
    }

    // Use this for initialization
    void Start()
    {
        if (canvasPopUpYNCustom == null)
            Debug.LogWarning("No popup canvas");


        // This must run before the selection below, because it is what assigns buttonNo.
        InitButtonsAndInputs();
        // Hidden after the wiring, so the popup starts closed until OpenPopUp is called.
        canvasPopUpYNCustom.enabled = false;
        if (!EventSystem.current.alreadySelecting)
            EventSystem.current.SetSelectedGameObject(buttonNo.gameObject);
    }

    void InitButtonsAndInputs()
    {
        // Buttons are matched by GameObject name only, so a renamed button stays unwired and just
        // logs a warning.
        Button[] buttons = canvasPopUpYNCustom.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            switch (button.name)
            {
                case "ButtonYES":
                    button.onClick.AddListener(delegate {
                        canvasPopUpYNCustom.enabled = false;
                     });
                    break;
                case "ButtonNO":
                    buttonNo = button;
                    buttonNo.onClick.AddListener(delegate {
                        canvasPopUpYNCustom.enabled = false;
                    });
                    break;
                default:
                    Debug.LogWarning("No such button matched: " + button.name);
                    break;
            }
        }

        InputField[] inputFields = canvasPopUpYNCustom.GetComponentsInChildren<InputField>();
        // Fields with other names are skipped silently; if no child carries the expected name, the
        // matching property returns null.
        foreach (InputField inputField in inputFields)
        {
            switch (inputField.name)
            {
                case "InputFieldIntro":
                    inputIntro = inputField;
                    break;
                case "InputFieldOutro":
                    inputOutro = inputField;
                    break;
                default:
                    break;
            }
        }

    }


    public void OpenPopUp()
    {
        canvasPopUpYNCustom.enabled = true;
    }

    private void UntoggleCustom()

    {
        canvasPopUpYNCustom.enabled = false;
    }

    public InputField InputIntro { get { return inputIntro; } }
    public InputField InputOutro { get { return inputOutro; } }

}
