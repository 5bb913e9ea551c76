/*
 * Draws the experiment's on-screen messages through the VRGUI base and drives level changes. Each
 * frame, Update polls keys and flags: any key on the outro returns to the main menu, and the
 * crosshair key toggles the crosshair. Confirm or cancel answers the selection dialog, and a set
 * FadeIn starts the fade-out, load and fade-in sequence. OnVRGUI draws the level-end message
 * picked by the input controller's end type, then the outro, selection prompts and crosshair.
 * State is shared with FM_InputController through flags that both classes set and clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class FM_UI : VRGUI {

	private bool showIntro;
	private bool showOutro;
	private bool showObjSelectInfo;
	private bool showConfirmDiag;
	private bool fadeIn;
	private bool checkForIsFading;
	private bool displayCrosshair;

	private string introText = "Welcome to experiment!\n Press LMB to continue.";
	private string outroText = "Experiment is finished.\nPress any key to continue.";
	private string objSelectIntroText = "Press LMB to select.";
	private string objSelectConfText = "To confirm selection press LMB.\nTo select another object press RMB.";
	private string objSelectedText = "Selected objects ";

	private string levelEndTextPart1 = "Right answer(s): ";
	private string levelEndTextPart2 = "\nPress LMB to continue.";
	private string levelEndText2 = string.Empty;
	private string levelEndTimeText = "Time's up. \nChanging objects are colored red.\nPress LMB to continue.";
	private string levelEndSkipText = "Press LMB to skip this level! \nOr press 'N' to continue.";

	public GUISkin skin;

	public Texture2D crosshairTexture;

	[Header("Crosshair settings")]
	public KeyCode crosshairKey = KeyCode.LeftAlt;
	public int crosshairSize = 32;
	public Color crosshairColor = Color.white;

	public bool ShowIntro { set { showIntro = value; } get { return showIntro; } }
	public bool ShowOutro { set { showOutro = value; } get { return showOutro; } }
	public bool ShowObjSelectInfo { set { showObjSelectInfo = value; } get { return showObjSelectInfo; } }
	public bool ShowConfirmDiag { set { showConfirmDiag = value; } get { return showConfirmDiag; } }
	public bool FadeIn { set { fadeIn = value; } get { return fadeIn;} }
	public bool CheckForIsFading { set { checkForIsFading = value; } get { return checkForIsFading; } }
	public bool DisplayCrosshair { set { displayCrosshair = value; } get { return displayCrosshair; } }

	/// <summary>
	/// script dependencies
	/// </summary>
	private FM_InputController inputCtlr;
	private FM_LevelController lvlCtrl;
	private FM_Utility util;

	private FM_ScreenFadeOut[] screenFadeOut;

	private void Awake() {
		// Every fader in the scene is collected, so a level change darkens all of them together.
		screenFadeOut = FindObjectsOfType<FM_ScreenFadeOut> ();
		util = FindObjectOfType<FM_Utility> ();
		lvlCtrl = FindObjectOfType<FM_LevelController> ();
		inputCtlr = FindObjectOfType<FM_InputController> ();
	}

	private void Start() {
		// The intro reuses the level-end path: setting end type intro with the ready and level-end
		// flags makes OnVRGUI draw introText as it would a level-end message.
		if (util.Intro) {
			inputCtlr.LevelEndType = FM_InputController.EndType.intro;
			inputCtlr.IsReadyForNextLvl = true;
			inputCtlr.IsLevelEnd = true;
		}
		// Custom texts replace the built-in intro and outro only when the utility says so.
		if (util.CustomTexts) {
			introText = util.TextIntro;
			outroText = util.TextOutro;
		}
	}

	/// <summary>
	/// Clears every panel flag except showOutro, so an outro being shown stays up.
	/// </summary>
	public void ResetVarsToDefault() {
		showObjSelectInfo = false;
		showConfirmDiag = false;
		fadeIn = false;
		checkForIsFading = false;
		displayCrosshair = false;
		showIntro = false;
	}

	void Update() {
		toggleIntroOutro ();
		toggleCrosshair ();
		confirmDiag ();
		fadingIn ();
	}

	/// <summary>
	/// Main UI function.
	/// When active, play is paused.
	/// </summary>
	public override void OnVRGUI() {
		GUI.skin = skin;
		// Level-end messages are drawn only while the input controller reports ready for the next
		// level; LevelEndType picks which message.
		if (inputCtlr.IsReadyForNextLvl) {
			switch (inputCtlr.LevelEndType) {
				case FM_InputController.EndType.normal:
					GUI.Label (new Rect ( Screen.width / 2-240,
						Screen.height / 2 - 100,
						680,
						200),levelEndTextPart1 + levelEndTextPart2);
					break;
				case FM_InputController.EndType.time:
					GUI.Label (new Rect ( Screen.width / 2-240,
					                      Screen.height / 2 - 100,
					                      680,
					                      200),levelEndTimeText);
					break;
				// A skipped level uses a box rather than a bare label, so it gets the skin's box
				// background.
				case FM_InputController.EndType.skipped:
					GUI.Box (new Rect ( Screen.width / 2-240,
						Screen.height / 2 - 100,
						680,
						200),levelEndSkipText);
					break;
				case FM_InputController.EndType.intro:
					GUI.Label (new Rect ( Screen.width / 2-330,
					                      Screen.height / 2 - 250,
					                      600,
					                      340),introText);
					break;
				default:
					break;
			}
		}
		introductions ();
		objSelectIntro ();
		crosshair ();
	}

	private void introductions() {
		if (showOutro) {
			float score = 0;
			string textBox = "Final score: " + score.ToString ("F2") + "%\n";
			GUI.Label (new Rect (Screen.width / 2 - 330,
			                    Screen.height / 2 - 50,
			                    480,
			                    340), textBox + outroText);
		}
	}

	private void objSelectIntro() { 
		// The selection prompt wins over the confirm dialog when both flags are set.
		if (showObjSelectInfo) { 
			GUI.Label (new Rect (Screen.width / 2 - 220,
			                    400,
			                    480,
			                    540), objSelectIntroText);
		}
		else if (showConfirmDiag) {
			GUI.Label (new Rect (Screen.width / 2 - 220,
								400,
								600,
								540), objSelectedText +
								"20/small\n" + objSelectConfText);
		}
	}

	private void toggleIntroOutro() {
		// Any key leaves the outro for the Mainmenu scene; the confirm flag is cleared so it does
		// not stay set.
		if (showOutro && Input.anyKeyDown) {
			showOutro = false;
			inputCtlr.IsConfirmKeyPressed = false;
			Application.LoadLevel("Mainmenu");
		}
	}

	//which conditions to check for before mvoing to new level
	private void confirmDiag() {
		// Cancel is checked first, so when both keys are flagged the dialog closes and play
		// resumes instead of the level ending.
		if (showConfirmDiag) { 
			if (inputCtlr.IsCancelKeyPressed) { 
				inputCtlr.IsCancelKeyPressed = false;
				inputCtlr.ContinueAfterPause();
				showConfirmDiag = false;
			}
			else if (inputCtlr.IsConfirmKeyPressed) { 
				// Confirm ends the level normally; setting ready and level-end together makes
				// OnVRGUI show the normal end message.
				showConfirmDiag = false;
				inputCtlr.IsConfirmKeyPressed = false;
				inputCtlr.LevelEndType = FM_InputController.EndType.normal;
				inputCtlr.IsReadyForNextLvl = true;
				inputCtlr.IsLevelEnd = true;
			} 
		}
	}
	public void toggleCrosshair() {
		if (Input.GetKeyDown(crosshairKey)) {
			displayCrosshair = !displayCrosshair;
		}
	}

	private void crosshair() { 
		if (crosshairTexture != null && displayCrosshair) { 
			GUI.color = crosshairColor;
			GUI.DrawTexture (new Rect ((Screen.width - crosshairSize) / 2, ((Screen.height - crosshairSize) / 2), crosshairSize, crosshairSize),crosshairTexture);
		}
	}

	/// <summary>
	/// Two-stage change: setting FadeIn starts FadeOut on all faders. Then, on each frame once the
	/// first fader reports fadingFinished, the next level is loaded and every fader fades back in;
	/// the load waits on that first fader alone.
	/// </summary>
	private void fadingIn() {
		if (fadeIn) {
			// Cleared at once so the fade-out coroutines start only one time.
			fadeIn = false;
			foreach (FM_ScreenFadeOut t in screenFadeOut) {
				StartCoroutine (t.FadeOut ());
			}
			checkForIsFading = true;
		}
		if (checkForIsFading && screenFadeOut[0].fadingFinished) {
			Debug.Log ("Changing level!");
			checkForIsFading = false;
			lvlCtrl.LoadNextLevel ();
			foreach (FM_ScreenFadeOut t in screenFadeOut) {
				StartCoroutine (t.FadeIn ());
			}
		}
	}
}
