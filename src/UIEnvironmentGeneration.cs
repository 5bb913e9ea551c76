/*
 * Binds the environment generation panel. It finds the canvas under "UIRoomGen" and looks up its
 * texts, sliders and buttons by child name. Sliders are wired to mirror their value into the
 * matching text; buttons generate objects or leave the scene. Initial room and object counts come
 * from SharedVariables strings and are parsed back into the sliders.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEnvironmentGeneration : MonoBehaviour
{
    private Canvas canvasEnvGen;
    private Button buttonGenRoom;
    private Button buttonGenObj;
    private Button buttonSave;
    private Text textRooms;
    private Text textObjects;
    private Text textEnvName;

    private Slider sliderRooms;
    private Slider sliderObjects;

    private string envName = "temp";

    private SaveLevel saveLevel;
    private EnvironmentGeneration envGenerator;

    // Use this for initialization
    void Awake()
    {
        canvasEnvGen = GameObject.Find("UIRoomGen").GetComponentInChildren<Canvas>();
        saveLevel = FindObjectOfType<SaveLevel>();
        envGenerator = FindObjectOfType<EnvironmentGeneration>();

        if (SharedVariables.fileNameLevel != null)
        {
            envName = SharedVariables.fileNameLevel;
            // Keeps only the part before the first dot, so "level.xml" becomes "level".
            envName = envName.Split('.')[0];
        }

        // The text fields are bound here before they are assigned below.
        InitUIElements();
        
        textRooms.text = SharedVariables.envGenRooms;
        // Setting the slider fires its listener when the value changes, which rewrites the text
        // with the slider value.
        sliderRooms.value = GetRoomsCount();

        textObjects.text = SharedVariables.envGenObjects;
        sliderObjects.value = GetObjectsCount();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void InitUIElements()
    {
        Text[] texts = canvasEnvGen.GetComponentsInChildren<Text>();

        foreach (Text text in texts)
        {
            switch (text.name)
            {
                case "TextEnvName":
                    textEnvName = text;
                    textEnvName.text = envName;
                    break;
                case "TextRooms":
                    textRooms = text;
                    break;

                case "TextObjects":
                    textObjects = text;
                    break;

                default:
                    break;
            }
        }

        Slider[] sliders = canvasEnvGen.GetComponentsInChildren<Slider>();

        foreach (Slider slider in sliders)
        {
            switch (slider.name)
            {
                case "SliderRooms":
                    sliderRooms = slider;
                    // The listeners use the text fields, which is why texts are bound before
                    // sliders.
                    sliderRooms.onValueChanged.AddListener((float value) => { textRooms.text = value.ToString(); });
                    break;

                case "SliderObjects":
                    sliderObjects = slider;
                    sliderObjects.onValueChanged.AddListener((float value) => { textObjects.text = value.ToString(); });
                    break;

                default:
                    break;
            }
        }

        Button[] buttons = canvasEnvGen.GetComponentsInChildren<Button>();

        foreach (Button button in buttons)
        {
            switch (button.name)
            {
                case "ButtonGenObj":
                    buttonGenObj = button;
                    // Generates objects in whatever rooms the generator currently holds.
                    buttonGenObj.onClick.AddListener(() => { envGenerator.GenerateObjects(envGenerator.ListCurrentEnvironment); });
                    break;
                // Only stored here; this script adds no click listener to it.
                case "ButtonGenRoom":
                    buttonGenRoom = button;
                    break;
                case "ButtonSave":
                    buttonSave = button;
                    buttonSave.onClick.AddListener(() => { SaveAndExit(); });
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Logs an error and loads the main menu; nothing is saved.
    /// </summary>
    private void SaveAndExit()
    {
        Debug.LogError("Saving deactivated!");

        Application.LoadLevel("MainMenu");
    }

    public void ToggleButtonState(bool active)
    {
        buttonGenObj.interactable = active;
        buttonGenRoom.interactable = active;
        buttonSave.interactable = active;
    }

    /// <summary>
    /// Falls back to 1 when the text is not an integer, such as a fractional slider value like
    /// "2.5".
    /// </summary>
    public int GetRoomsCount()
    {
        int val;
        if (!int.TryParse(textRooms.text, out val))
        {
            val = 1;
        }
        return val;
    }

    public int GetObjectsCount()
    {
        int val = 0;
        // int.TryParse sets val to 0 on failure, so unparsable text yields 0 objects.
        int.TryParse(textObjects.text, out val);

        return val;
    }
}
