/*
 * Draws the experiment's VR GUI and drives it through a set of boolean flags. Update runs each
 * frame: it handles the outro exit, the crosshair key, the selection confirm dialog and the
 * fade-out, load, fade-in sequence. OnVRGUI only draws what the flags currently select. Other
 * components switch the UI by setting these flags through the properties: CB_ObjectChanges sets
 * ShowConfirmDiag after a selection, and setting FadeIn starts the level change.
 */
using UnityEngine;

public class CB_UI : VRGUI
{	
	// adjustable variables
	[Header ("Crosshair settings")]
	public KeyCode crosshairKey = KeyCode.LeftAlt;
	public int crosshairSize = 32;
	public Color crosshairColor = Color.white;
	
	public GUISkin skin;
	public Texture2D crosshairTexture;

	CB_InputController inputCtlr;
	CB_LevelController lvlCtrl;
	CB_Utility util;
	CB_ObjectChanges objChanges;
	
	private bool showIntro, showOutro, showObjSelectInfo, showConfirmDiag,
				fadeIn, checkForIsFading, displayCrosshair;
	
	private FM_ScreenFadeOut[] screenFadeOut;
	
	private string introText = "Welcome to experiment!\n Press LMB to continue.";
	private string outroText = "Experiment is finished.\nPress any key to continue.";
	private string objSelectIntroText = "Press LMB to select.";
	private string objSelectConfText = "To confirm selection press LMB.\nTo select another object press RMB.";
	private string objSelectedText = "Selected objects ";
	
	private string levelEndTextPart1 = "Right answer(s): ";
	private string levelEndTextPart2 = "\nPress LMB to continue.";
	private string levelEndText2 = string.Empty;
	private string levelEndText3 = "Time's up. \nChanging objects are colored red.\nPress LMB to continue.";
	private string levelEndText4 = "Press LMB to skip this level! \nOr press 'N' to continue.";
	
	private void Awake ()
	{
		screenFadeOut = FindObjectsOfType<FM_ScreenFadeOut> ();
		util = FindObjectOfType<CB_Utility> ();
		lvlCtrl = FindObjectOfType<CB_LevelController> ();
		inputCtlr = FindObjectOfType<CB_InputController> ();
		objChanges = FindObjectOfType<CB_ObjectChanges> ();
	}

	// Use this for initialization
	void Start () 
	{	
		// Only the intro and outro texts are replaced; the selection and level-end texts keep
		// their defaults.
		if (util.CustomTexts)
		{
			introText = util.TextIntro;
			outroText = util.TextOutro;
		}
	}
	

	
	// reset all UI vars to default.
	public void ResetVarsToDefault ()
	{
		// showOutro is not cleared here, so an outro being shown survives a reset.
		showObjSelectInfo = false;
		showConfirmDiag = false;
		fadeIn = false;
		checkForIsFading = false;
		displayCrosshair = false;
		showIntro = false;
	}
	
	private void Update () 
	{
		toggleIntroOutro ();
		toggleCrosshair ();
		confirmDiag ();
		fadingIn ();
	}
	
	public override void OnVRGUI ()
	{	
		GUI.skin = skin;
		// show introductions
		introductions ();
		
		// objects selection text
		objSelectIntro ();

		// show crosshair in the middle of the screen if enabled (for hiding buttons)
		crosshair ();
	}
	
	private void introductions ()
	{
		if (showOutro)
		{
			// Divides the right answers by the total answers counted across levels, times 100; 6
			// of 8 gives 75.00%. With no answers counted both are 0, and float division gives NaN.
			float scoreInPercents = (float) objChanges.ScoreRightAnswers / (float) objChanges.ScoreTotalAnswer * 100;
			string scoreText = "Final score: " + scoreInPercents.ToString ("F2") + "%\n";
			GUI.Label (new Rect (Screen.width / 2 - 330, Screen.height / 2 - 50, 480, 340), scoreText + outroText);
		}	
	}
	
	private void objSelectIntro ()
	{
		// The selection hint wins over the confirm dialog. The dialog shows selected over changing
		// objects, for example "Selected objects 2/5", followed by the confirm instructions.
		if (showObjSelectInfo)
			GUI.Label (new Rect (Screen.width / 2 - 220, 400, 480, 540), objSelectIntroText);
		else if (showConfirmDiag)
			GUI.Label (new Rect (Screen.width / 2 - 220, 400, 600, 540), objSelectedText + objChanges.SelectedObjLength
				+ "/" + objChanges.ChangingObjectsSize + "\n" + objSelectConfText);		
	}
	
	private void toggleIntroOutro ()
	{
		// Any key leaves to "Mainmenu" and clears a pending confirm press so it does not act in
		// the next scene.
		if (showOutro && (Input.anyKeyDown))
		{
			showOutro = false;
			inputCtlr.IsConfirmKeyPressed = false;
			Application.LoadLevel ("Mainmenu");
		}
	}
	
	private void confirmDiag ()
	{
		// display confirm diag if allowed
		if (showConfirmDiag)
		{
			// if participant cancels selection, reset values
			if (inputCtlr.IsCancelKeyPressed)
			{
				// Each key flag is cleared as soon as it is handled, so one press acts only once.
				inputCtlr.IsCancelKeyPressed = false;
				inputCtlr.ContinueAfterPause ();
				showConfirmDiag = false;
			}
			// confirms selection, proceed to quiz
			else if (inputCtlr.IsConfirmKeyPressed)
			{
				// Ends the level normally. IsReadyForNextLvl is set first, and CB_ObjectChanges
				// checks it to stop taking confirm presses. Then all changing objects are
				// recolored with the selected shader to reveal them, and the level end is flagged.
				showConfirmDiag = false;
				inputCtlr.IsConfirmKeyPressed = false;
				inputCtlr.LevelEndType = CB_InputController.EndType.normal;
				inputCtlr.IsReadyForNextLvl = true;		
				objChanges.ShowCorrectObjects ();
				inputCtlr.IsLevelEnd = true;
			}
		}
	}
	
	private void toggleCrosshair ()
	{
		// GetKeyDown fires once per press, so holding the key flips the crosshair only once.
		if (Input.GetKeyDown (crosshairKey))
			displayCrosshair = !displayCrosshair;
	}
	
	private void crosshair ()
	{
		// we do not want to display crosshair in case we are in any ui state.
		if (crosshairTexture != null && displayCrosshair)
		{
			GUI.color = crosshairColor;
			// Centers the square; on a 1920 pixel wide screen with size 32, x is (1920 - 32) / 2 =
			// 944.
			GUI.DrawTexture (new Rect ((Screen.width - crosshairSize) / 2,
                            (Screen.height - crosshairSize) / 2,
                            crosshairSize,
                            crosshairSize), 
                            crosshairTexture, 
                            ScaleMode.StretchToFill);
		}
	}
	
	private void fadingIn ()
	{
		if (fadeIn)
		{
			// fadeIn is consumed at once so the fade-out coroutines start only once; completion is
			// then polled each frame through checkForIsFading.
			fadeIn = false;
			foreach (FM_ScreenFadeOut fade in screenFadeOut)
			{
				StartCoroutine (fade.FadeOut ());
			}
			
			checkForIsFading = true;
		}
		// Only the first fade component is checked, and indexing it needs at least one
		// FM_ScreenFadeOut in the scene.
		if (checkForIsFading && screenFadeOut [0].fadingFinished)
		{	
			Debug.Log ("Changing level!");
			checkForIsFading = false;
			// The next level is loaded while the screen is faded out, then every fade component
			// fades back in.
			lvlCtrl.LoadNextLevel ();
			foreach (FM_ScreenFadeOut fade in screenFadeOut)
			{
				StartCoroutine (fade.FadeIn ());
			}
		}
	}
	
	public bool ShowIntro {
		get {
			return showIntro;
		}
		set {
			showIntro = value;
		}
	}
	
	public bool ShowOutro {
		get {
			return showOutro;
		}
		set {
			showOutro = value;
		}
	}
	
	public bool ShowObjSelectInfo {
		get {
			return showObjSelectInfo;
		}
		set {
			showObjSelectInfo = value;
		}
	}
	
	public bool ShowConfirmDiag {
		get {
			return showConfirmDiag;
		}
		set {
			showConfirmDiag = value;
		}
	}
	
	public bool FadeIn {
		get {
			return fadeIn;
		}
		set {
			fadeIn = value;
		}
	}
	
	public bool CheckForIsFading {
		get {
			return checkForIsFading;
		}
		set {
			checkForIsFading = value;
		}
	}
	
	public bool DisplayCrosshair {
		get {
			return displayCrosshair;
		}
		set {
			displayCrosshair = value;
		}
	}
}
