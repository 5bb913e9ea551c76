/*
 * Wires the editor's buttons, sliders and toggles to EnvironmentGeneration and RoomBuilderManager.
 * It finds each control by its GameObject name under the UIAutoGen panel, the UIManual panel and
 * the UIRoomBuilder canvas. It also tracks which builder mode is active and whether all changes
 * are saved. When changes are unsaved, leaving the screen or switching modes opens a confirmation
 * popup instead of acting at once, and the popups call back into SaveAndExit, SwitchTo or the
 * public properties.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIRoomBuilder : MonoBehaviour {
	// Reference needed objects.
	private Canvas
	canvasUIRoomBuilder;

	private GameObject
	uiAutoGen,
	uiManual;

	private PopUpExit
	popUpExit;

	private PopUpSaveBuilder
	popUpSave;

	private PopUpSwapType
	popUpSwapType;

	public enum BuilderType
	{
		Auto,
		Manual,
		PopUp
	}

	private BuilderType
	currentType,
	previousType;

	private Button
	buttonSave,
	buttonAutoGen,
	buttonManual,
	buttonType1, // Auto
	buttonType2, // Auto
	buttonType3, // Auto
	buttonUp, // Manual
	buttonDown, // Manual
	buttonLeft, // Manual
	buttonRight, // Manual
	buttonRotateCCW, // Manual
	buttonRotateCW, // Manual
	buttonInsertDoor, // Manual
	buttonDeleteDoor, // Manual
	buttonSet; // Manual

	private Text
	textRooms,
	textObjects;

	private Slider
	sliderRooms,
	sliderObjects;

	private Color
	colorSelected = Color.white,
	colorNotSelected = Color.gray,
	colorTone = new Color(0.1f, 0.1f, 0.1f, 0),
	colorToneNull = new Color(0, 0, 0, 0);

	private Toggle
	toggle1x1,
	toggle1x1_5,
	toggle1x2;

	private EnvironmentGeneration
	envGenerator;

	private RoomBuilderManager
	roomBuilderMngr;

	private bool
	isAllChangesSaved;

	/// <summary>
	/// The order matters: the init methods store the buttons, and ToggleEnvSaveState needs
	/// buttonSave, which only InitUIRoomBuilder assigns. The screen therefore starts in the saved
	/// state with Save disabled.
	/// </summary>
	private void Awake() {
		// Find needed instances.
		popUpExit = FindObjectOfType<PopUpExit>();
		popUpSave = FindObjectOfType<PopUpSaveBuilder>();
		popUpSwapType = FindObjectOfType<PopUpSwapType>();
		envGenerator = FindObjectOfType<EnvironmentGeneration>();
		roomBuilderMngr = FindObjectOfType<RoomBuilderManager>();

		// Init UI.
		InitUIAutoGen();
		InitUIManual();
		InitUIRoomBuilder();

		// Set buttonSave as interactable.
		ToggleEnvSaveState(true);
	}

	private void Start() {
	}

	private void Update() {
	}

	private void InitUIAutoGen() {
		// GameObject.Find only returns active objects, so this panel must be active in the scene
		// at load; the stored reference is what SwitchTo later uses to show or hide it.
		uiAutoGen = GameObject.Find("UIAutoGen");

		// Init all texts.
		Text[] texts = uiAutoGen.GetComponentsInChildren<Text>();
		foreach (Text txt in texts)
		{
			switch (txt.name)
			{
			case "TextRooms":
				textRooms = txt;
				break;
			case "TextObjects":
				textObjects = txt;
				break;
			default:
				break;
			}
		}

		// Init all sliders.
		Slider[] sliders = uiAutoGen.GetComponentsInChildren<Slider>();
		foreach (Slider sdr in sliders)
		{			switch (sdr.name)
			{
			case "SliderRooms":
				sliderRooms = sdr;
				// Each slider keeps its label text in sync, and GetRoomsCount reads that label
				// rather than the slider value.
				sliderRooms.onValueChanged.AddListener(
					delegate(float value) {
						textRooms.text = value.ToString();
					});
				break;
			case "SliderObjects":
				sliderObjects = sdr;
				sliderObjects.onValueChanged.AddListener(
					delegate(float value) {
						textObjects.text = value.ToString();
					});
				break;
			default:
				break;
			}
		}

		// Init all buttons.
		Button[] buttons = uiAutoGen.GetComponentsInChildren<Button>();
		foreach (Button btn in buttons)
		{
			switch (btn.name)
			{
			// Generate environment
			case "ButtonBuild":
				btn.onClick.AddListener(
					delegate {
						// The room count and the list of allowed sizes are read at click time, so
						// they reflect the current slider and toggles.
						envGenerator.PrepareToGenerateEnvironment(GetRoomsCount(), GetSuitableRooms());
					});
				break;
			// Generate environment objects
			case "ButtonFurnish":
				btn.onClick.AddListener(
					delegate {
						envGenerator.GenerateObjects(envGenerator.ListCurrentEnvironment);
					});
				break;
			// Remove generated environment objects
			case "ButtonRemoveFurnish":
				btn.onClick.AddListener(
					delegate {
						envGenerator.DeleteGeneratedObjects(envGenerator.ListCurrentEnvironment);
					});
				break;
			default:
				break;
			}
		}

		// Init all toggles.
		Toggle[] toggles = uiAutoGen.GetComponentsInChildren<Toggle>();
		foreach (Toggle toggle in toggles)
		{
			switch (toggle.name)
			{
			case "Toggle1x1":
				toggle1x1 = toggle;
				toggle1x1.onValueChanged.AddListener(
					delegate(bool value) {
						CheckIfLastToggle(value, toggle1x1);
					});
				break;
			case "Toggle1x1.5":
				toggle1x1_5 = toggle;
				toggle1x1_5.onValueChanged.AddListener(
					delegate(bool value) {
						CheckIfLastToggle(value, toggle1x1_5);
					});
				break;
			case "Toggle1x2":
				toggle1x2 = toggle;
				toggle1x2.onValueChanged.AddListener(
					delegate(bool value) {
						CheckIfLastToggle(value, toggle1x2);
					});
				break;
			default:
				break;
			}
		}

	} // End InitUIAutoGen.

	/// <summary>
	/// A label of "5" gives 5, while one that is no whole number, such as "5.5" from a
	/// non-whole-number slider, gives 1.
	/// </summary>
	public int GetRoomsCount() {
		int result;

		if (!int.TryParse(textRooms.text, out result)) {
			result = 1;
		}

		return result;
	}

	/// <summary>
	/// Toggles map to baseRooms by position: 1x1 to index 0, 1x1.5 to 1, 1x2 to 2. The list keeps
	/// that order, and baseRooms must hold at least three entries.
	/// </summary>
	List<Unit> GetSuitableRooms() {
		List<Unit> suitableRooms = new List<Unit>();
		List<Unit> baseRooms = envGenerator.baseRooms;

		if (toggle1x1.isOn)
		{
			suitableRooms.Add(baseRooms[0]);
		}

		if (toggle1x1_5.isOn)
		{
			suitableRooms.Add(baseRooms[1]);
		}

		if (toggle1x2.isOn)
		{
			suitableRooms.Add(baseRooms[2]);
		}
		
		return suitableRooms;
	}

	/// <summary>
	/// When the user unticks the only size still ticked, it is ticked back on, so at least one size
	/// stays selected once one was on. Re-ticking fires onValueChanged again with true, which this
	/// check ignores.
	/// </summary>
	private void CheckIfLastToggle(bool value, Toggle toggle) {

		if (
			!value &&
			!toggle1x1.isOn &&
			!toggle1x1_5.isOn &&
			!toggle1x2.isOn)
		{
			toggle.isOn = true;
		}

	}

	/// <summary>
	/// After its buttons are stored, the manual panel is hidden, so the screen opens showing the
	/// auto-generation panel.
	/// </summary>
	private void InitUIManual() {

		uiManual = GameObject.Find("UIManual");

		// Init all buttons.
		Button[] buttons = uiManual.GetComponentsInChildren<Button>();

		// Init all the buttons.
		foreach (Button btn  in buttons)
		{
			switch (btn.name)
			{
			// These strings name the room sizes that RoomBuilderManager.AddNewRoom receives.
			case ("ButtonType1"):
				buttonType1 = btn;
				buttonType1.onClick.AddListener(
					delegate {
						roomBuilderMngr.AddNewRoom("1x1");
					});
				break;
			case ("ButtonType2"):
				buttonType2 = btn;
				buttonType2.onClick.AddListener(
					delegate {
						roomBuilderMngr.AddNewRoom("1x1.5");
					});
				break;
			case ("ButtonType3"):
				buttonType3 = btn;
				buttonType3.onClick.AddListener(
					delegate {
						roomBuilderMngr.AddNewRoom("1x2");
					});
				break;
			// Up and Left both pass -1, and Down and Right both pass 1, so each pair moves the
			// room the same way.
			case("ButtonUp"):
				buttonUp = btn;
				buttonUp.onClick.AddListener(
					delegate {
						roomBuilderMngr.MoveRoom(-1);
					});
				break;
			case("ButtonLeft"):
				buttonLeft = btn;
				buttonLeft.onClick.AddListener(
					delegate {
						roomBuilderMngr.MoveRoom(-1);
					});
				break;
			case("ButtonDown"):
				buttonDown = btn;
				buttonDown.onClick.AddListener(
					delegate {
						roomBuilderMngr.MoveRoom(1);
					});
				break;
			case("ButtonRight"):
				buttonRight = btn;
				buttonRight.onClick.AddListener(
					delegate {
						roomBuilderMngr.MoveRoom(1);
					});
				break;
			// Counter-clockwise passes 1 and clockwise passes -1.
			case("ButtonRotateCCW"):
				buttonRotateCCW = btn;
				buttonRotateCCW.onClick.AddListener(
					delegate {
						roomBuilderMngr.RotateRoom(1);
					});
				break;
			case("ButtonRotateCW"):
				buttonRotateCW = btn;
				buttonRotateCW.onClick.AddListener(
					delegate {
						roomBuilderMngr.RotateRoom(-1);
					}
				);
				break;
			case("ButtonInsertDoor"):
				buttonInsertDoor = btn;
				buttonInsertDoor.onClick.AddListener(
					delegate {
						roomBuilderMngr.InsertExit();
					});
				break;
			case("ButtonDeleteDoor"):
				buttonDeleteDoor = btn;
				buttonDeleteDoor.onClick.AddListener(
					delegate {
						roomBuilderMngr.RemoveExit();
					});
				break;
			case ("ButtonSet"):
				buttonSet = btn;
				buttonSet.onClick.AddListener(
					delegate {
						roomBuilderMngr.SetCurrentRoom();
					});
				break;
			case "ButtonFurnish":
				btn.onClick.AddListener(
					delegate {
						envGenerator.GenerateObjects(envGenerator.ListCurrentEnvironment);
					});
				break;
			case "ButtonRemoveFurnish":
				btn.onClick.AddListener(
					delegate {
						envGenerator.DeleteGeneratedObjects(envGenerator.ListCurrentEnvironment);
					});
				break;
			default:
				break;
			}
		}

		// Init UI.
		uiManual.SetActive(false);

	} // End InitUIManual.

	private void InitUIRoomBuilder()
	{
		canvasUIRoomBuilder =
			GameObject.Find("UIRoomBuilder").
				GetComponentInChildren<Canvas>();

		Button[] buttons = canvasUIRoomBuilder.GetComponentsInChildren<Button>();

		foreach (Button btn in buttons)
		{
			switch (btn.name)
			{
			// Back to Main Menu.
			case ("ButtonBackToMainMenu"):
				btn.onClick.AddListener(
					delegate {
						ExitToMainMenu();
					});
				break;
			// Save.
			case ("ButtonSave"):
				buttonSave = btn;
				buttonSave.onClick.AddListener(
					delegate {
						SaveAndExit();
					});
				break;
			// Auto generate.
			case ("ButtonAutoGen"):
				buttonAutoGen = btn;
				buttonAutoGen.onClick.AddListener(
					delegate {
						SwitchTo(BuilderType.Auto);
					});
				break;
			// Manual generate.
			case ("ButtonManual"):
				buttonManual = btn;
				buttonManual.onClick.AddListener(
					delegate {
						SwitchTo(BuilderType.Manual);
					});
				// Only the manual button is greyed at start. currentType defaults to Auto, the
				// enum's first value, so pressing Auto first just logs "Same type" and returns.
				ColorSelectedButton(buttonManual, colorNotSelected, colorToneNull);
				break;
			default:
				break;
			}
		}

	} // End InitUIRoomBuilder.

	/// <summary>
	/// Exits directly only when everything is saved; otherwise the exit popup asks first.
	/// </summary>
	private void ExitToMainMenu() {
		if (!isAllChangesSaved)
		{
			popUpExit.OpenPopUp("Warning!", "Exit to Main Menu without saving?");
		}
		else
		{
			Application.LoadLevel("MainMenu");
		}
	}

	/// <summary>
	/// The current mode is stored in previousType and replaced by PopUp, so the popup can restore
	/// it. While PopUp is active, a switch to either mode is never treated as the same type. The
	/// unset room is removed before the save popup opens. The Save button calls this with exit
	/// false.
	/// </summary>
	public void SaveAndExit(bool exit = false) {
		previousType = currentType;
		currentType = BuilderType.PopUp;

		roomBuilderMngr.RemoveUnsetRoom();
		popUpSave.OpenPopUp(exit);
	}

	/// <summary>
	/// skipCheck lets a caller such as the swap popup, once the user has confirmed, bypass both the
	/// same-mode test and the unsaved-changes prompt.
	/// </summary>
	public void SwitchTo(BuilderType type, bool skipCheck = false) {
		if (!skipCheck)
		{
			if (type == currentType)
			{
				Debug.Log("Same type as previously!");
				return;
			}

			if (!isAllChangesSaved)
			{
				popUpSwapType.OpenPopUp(
					"WARNING!",
					"All unsaved progress will be lost. Continue anyway?",
					type);
				return;
			}
		}

		// Set before the switch, so passing PopUp only records the mode and changes nothing else.
		currentType = type;

		Debug.Log("Current type: " + currentType);
		switch (type)
		{
		
		case BuilderType.Auto:
			// Auto.
			ColorSelectedButton(buttonAutoGen, colorSelected, colorTone);
			ColorSelectedButton(buttonManual, colorNotSelected, colorToneNull);

			uiManual.SetActive(false);
			uiAutoGen.SetActive(true);
			
			// Either mode discards the current environment and marks the state saved. Auto also
			// resets the room builder, while Manual places a starting room.
			envGenerator.DeleteCurrentEnvironment();
			ToggleEnvSaveState(true);
			roomBuilderMngr.ResetRoomBuilder();
		break;
		
		case BuilderType.Manual:
			// Manual.
			ColorSelectedButton(buttonManual, colorSelected, colorTone);
			ColorSelectedButton(buttonAutoGen, colorNotSelected, colorToneNull);

			uiAutoGen.SetActive(false);
			uiManual.SetActive(true);

			
			envGenerator.DeleteCurrentEnvironment();
			roomBuilderMngr.SetStartRoom();
			ToggleEnvSaveState(true);
		break;
		
		default:
		break;
		}
		
	} // End SwitchTo.

	/// <summary>
	/// Normal gets two steps of tone, highlighted one and pressed none. For example, gray at 0.5
	/// with tone 0.1 gives normal 0.7, highlighted 0.6 and pressed 0.5. With colorToneNull all
	/// three match, and tone alpha is 0, so alpha is unchanged.
	/// </summary>
	private void ColorSelectedButton(Button buttonRef, Color color, Color tone)
	{
		ColorBlock cb = buttonRef.colors;
		cb.normalColor = color + 2 * tone;
		cb.pressedColor = color;
		cb.highlightedColor = color + tone;
		buttonRef.colors = cb;
	} // End ColorSelectedButton.

	public BuilderType CurrentType {
		get {
			return currentType;
		}
		set {
			currentType = value;
		}
	}

	/// <summary>
	/// When saved is true, only the room type buttons work; otherwise only the move, rotate and Set
	/// buttons do. The door buttons are left as they are.
	/// </summary>
	public void ToggleActiveButtons(bool saved) {
		Debug.Log("Toggle active buttons!" + saved);

		// Set room type buttons.
		buttonType1.interactable = saved;
		buttonType2.interactable = saved;
		buttonType3.interactable = saved;

		// Set manipulation buttons.
		buttonLeft.interactable = !saved;
		buttonRight.interactable = !saved;
		buttonUp.interactable = !saved;
		buttonDown.interactable = !saved;
		buttonRotateCW.interactable = !saved;
		buttonRotateCCW.interactable = !saved;

		buttonSet.interactable = !saved;
	}

	/// <summary>
	/// True means saved and disables Save. Calling this with no argument marks changes unsaved and
	/// enables Save.
	/// </summary>
	public void ToggleEnvSaveState(bool value = false) {
		// If true, button save is not interactable.
		// Else, it is.
		buttonSave.interactable = !value;
		isAllChangesSaved = value;
	}

	/// <summary>
	/// Read by the save popup to return to the mode that was active before SaveAndExit.
	/// </summary>
	public BuilderType PreviousType {
		get { return previousType; }
	}

	public bool IsAllChangesSaved {
		get { return isAllChangesSaved; }
		set { isAllChangesSaved = value; }
	}

} // End UIRoomBuilder.
