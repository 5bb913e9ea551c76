/*
 * Sets up the room editor scene and switches it between editing, testing and generation views.
 * Awake disables VR, caches the object, camera, room-load and editor-UI components, picks the Move
 * tool and reads test mode from SharedVariables. Start loads the room and then applies
 * SharedVariables.editorType, so the mode chosen before the scene loaded decides which UI and
 * camera appear.
 */
using UnityEngine;

public class Controller : MonoBehaviour {

	// view: main camera, test camera
	public bool isLevelTestingActive;
	// publics
	public ToggledButton toggledButton;

	//dependancies
	private UI_levEditor ui_levelEditor;
	private ObjectController objectController;
	private CameraController cameraController;
	private RoomLoad roomLoad;

	public enum ToggledButton {
		Move,
		Rotate,
		Scale,
		CameraMove
	}

	public bool isLevelEditorActive = true;
	
	private void Awake() {
		UnityEngine.VR.VRSettings.enabled = false; //no VR here
		objectController = FindObjectOfType<ObjectController> ();
		cameraController = FindObjectOfType<CameraController> ();
		roomLoad = FindObjectOfType<RoomLoad> ();
		ui_levelEditor = FindObjectOfType<UI_levEditor> ();
		toggledButton = ToggledButton.Move;
		isLevelTestingActive = SharedVariables.testModeActivated;
	}

	private void Start() {
		roomLoad.InitLevel ();
		// Outside testing, the base objects' colliders are switched off.
		if (!isLevelTestingActive) {
			ui_levelEditor.ToggleBaseObjectsColliders(false);
		}
		SwapEditorMode (SharedVariables.editorType);
	}

	/// <summary>
	/// switches between level-editor and generation modes
	/// </summary>
	/// <param name="editorType">Editor type.</param>
	public void SwapEditorMode(SharedVariables.EditorType editorType) {
		// In level-editor mode, testing shows the test UI with the Test camera and editing shows
		// the editor UI with the Main camera; the hidden UI is turned off before the other is
		// shown. Other editor types change nothing.
		if (editorType == SharedVariables.EditorType.levelEditor) {
			isLevelEditorActive = true;
			if (isLevelTestingActive) {
				ui_levelEditor.ToggleUILevelEditor (false);
				ui_levelEditor.ToggleUITest (true);
				cameraController.SwapCameras("Test");
			} 
			else  {
				ui_levelEditor.ToggleUITest (false);
				ui_levelEditor.ToggleUILevelEditor (true);
				cameraController.SwapCameras("Main");
			} 
		}
		else if (editorType == SharedVariables.EditorType.levelGeneration) {
			// Generation hides both UIs, drops any selected object and returns to the Main camera.
			isLevelEditorActive = false;
			ui_levelEditor.ToggleUILevelEditor (false);
			ui_levelEditor.ToggleUITest (false);
			objectController.DeselectObject ();
			cameraController.SwapCameras ("Main");
		}
	}
}
