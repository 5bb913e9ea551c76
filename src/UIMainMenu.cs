/*
 * Runs a main menu whose buttons open one of four sub-menu canvases (experiment, environment,
 * about, options), with a quick-tour canvas shown while none is open. Start wires each button's
 * click, matched by name, to OpenMenu. OpenMenu swaps canvases through ToggleCanvas and
 * GetCanvasRef and records the open menu in selectedMenu. DisableMenuCanvases hides every sub-menu
 * and clears that selection. ToggleUImenu calls it before showing or hiding the main canvas
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UIMainMenu : MonoBehaviour {
    
    #region Editor fields
    public Canvas canvasMainMenu,
                  canvasEnvironment,
                  canvasExperiment,
                  canvasAbout,
                  canvasOptions,
                  canvasQuickTour;
    public Button buttonLoadLevel, buttonLoadLevelBase, buttonLoadEnvironment, buttonLoadExperiment;

    /// <summary>
    /// The none value has no canvas, so GetCanvasRef returns null for it and toggling it only logs
    /// a warning.
    /// </summary>
    enum SelectedMenu { experiment, environment, about, options, none };

    /// <summary>
    /// Holds the sub-menu whose canvas is currently enabled, or none; OpenMenu flips canvases
    /// instead of setting them, so this must match the canvases' real state.
    /// </summary>
    private SelectedMenu selectedMenu;

    #endregion Editor fields

    #region Fields

    private static Dictionary<string, int> highscore;
    private static UnityEngine.Events.UnityAction options;

    #endregion Fields

    #region Unity Event Functions

    private void Awake() {
        // set vr mode
        UnityEngine.VR.VRSettings.enabled = false;
        Debug.Log("VR enabled: " + UnityEngine.VR.VRSettings.enabled + "; loaded device: " + UnityEngine.VR.VRSettings.loadedDevice);
    }

    private void Start() {
        selectedMenu = SelectedMenu.none;
        InitializeMainMenu();
        // Starts with every sub-menu hidden and the quick tour shown, whatever the scene had
        // enabled.
        DisableMenuCanvases();
    }

    #endregion Unity Event Functions

    #region Functions

    private void InitializeMainMenu() {
        Debug.Log("Init menu");
        // Buttons are matched by GameObject name, so a renamed button gets no listener; by default
        // GetComponentsInChildren also skips inactive children.
        Button[] buttons = canvasMainMenu.GetComponentsInChildren<Button>();
        foreach (var button in buttons) {
            switch (button.name) {
                case "Experiment":
                    button.onClick.AddListener(() => { OpenMenu(SelectedMenu.experiment); });
                    break;
                case "Environment":
                    button.onClick.AddListener(() => { OpenMenu(SelectedMenu.environment); });
                    break;
                case "About":
                    button.onClick.AddListener(() => { OpenMenu(SelectedMenu.about); });
                    break;
                case "Options":
                    button.onClick.AddListener(() => { OpenMenu(SelectedMenu.options); });
                    break;
                case "Exit":
                    button.onClick.AddListener(() => { Application.Quit(); });
                    break;
                case "LoadOBJ":
                    // disable button for mesh loading
                    button.interactable = false;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Toggles the canvas display.
    /// </summary>
    /// <param name="selected">Selected.</param>
    private void OpenMenu(SelectedMenu selected) {
        // Clicking the button of the menu already open closes it; for example, with options open,
        // clicking Options hides all sub-menus and brings back the quick tour.
        if (selectedMenu == selected) {
            // menu currently opened, thus close
            DisableMenuCanvases();
        } else {
            // The first call turns the old canvas off and the second turns the new one on; with
            // none selected the first call only logs a warning. For example, with about open,
            // clicking Experiment disables about and enables experiment.
            ToggleCanvas(selectedMenu); // currently selected menu
            ToggleCanvas(selected); // new selected menu
            canvasQuickTour.enabled = false;
            selectedMenu = selected;
        }
    }

    /// <summary>
    /// Toggles the canvas.
    /// </summary>
    /// <param name="menu">Canvas.</param>
    private void ToggleCanvas(SelectedMenu menu) {
        Canvas canvas = GetCanvasRef(menu);
        if (canvas != null) {
            // Flipping rather than setting means a canvas enabled by other code would be switched
            // off here.
            canvas.enabled = !canvas.enabled;
        }
    }

    /// <summary>
    /// Gets the canvas reference.
    /// </summary>
    /// <returns>The canvas reference.</returns>
    /// <param name="selected">Selected.</param>
    private Canvas GetCanvasRef(SelectedMenu selected) {
        switch (selected) {
            case SelectedMenu.experiment:
                return canvasExperiment;
            case SelectedMenu.environment:
                return canvasEnvironment;
            case SelectedMenu.about:
                return canvasAbout;
            case SelectedMenu.options:
                return canvasOptions;
            default:
                Debug.LogWarning("Couldn't get canvas reference - " + selected);
                return null;
        }
    }

    /// <summary>
    /// Disable the unnecessary menu canvases.
    /// </summary>
    private void DisableMenuCanvases() {
        canvasExperiment.enabled = false;
        canvasEnvironment.enabled = false;
        canvasAbout.enabled = false;
        canvasOptions.enabled = false;

        // The quick tour shows whenever no sub-menu is open.
        canvasQuickTour.enabled = true;
        selectedMenu = SelectedMenu.none;
    }

    #endregion Functions

    #region Getter/ Setters

    public Canvas CanvasEnvironment {
        get { return canvasEnvironment; }
    }

    public Button ButtonLoadLevel {
        get { return buttonLoadLevel; }
    }

    public void ToggleUImenu() {
        DisableMenuCanvases();
        // Sub-menus are reset first, so the main menu always reopens with no selection and the
        // quick tour shown.
        canvasMainMenu.enabled = !canvasMainMenu.enabled;
    }

    public string SingleToMultilineText(string str) {
        // Empty pieces are dropped, so "a<br/><br/>b" splits to ["a", "b"] and joins to "a\nb"
        // with no blank line.
        string[] res = str.Split(new string[] { "<br/>" }, System.StringSplitOptions.RemoveEmptyEntries);
        return string.Join("\n", res);
    }

    #endregion Getter/ Setters
}
