/*
 * Draws on-screen text and a crosshair through the VRGUI OnVRGUI hook, and drives the level-end
 * flow together with FM_InputController. Flags set by other scripts choose what appears. When the
 * controller is ready for the next level, its end type picks one of four messages; the outro shows
 * a score and returns to "Mainmenu" on any key. Update handles the outro exit, crosshair toggle,
 * confirm dialog and fade, in that order. A fade request fades every FM_ScreenFadeOut out, and
 * once the first reports fadingFinished it loads the next level and fades them back in.
 */
using UnityEngine;

public class UI : VRGUI
{
	private bool showIntro;
	public bool ShowIntro
	{
		get { return showIntro; }
		set { showIntro = value; }
	}

	private bool showOutro;
	public bool ShowOutro
	{
		get { return showOutro;	}
		set { showOutro = value; }
	}

	private bool showObjSelectInfo;
	public bool ShowObjSelectInfo
	{
		get { return showObjSelectInfo; }
		set { showObjSelectInfo = value; }
	}

	private bool showConfirmDiag;
	public bool ShowConfirmDiag
	{
		get { return showConfirmDiag; }
		set { showConfirmDiag = value; }
	}

	private bool fadeIn;
	public bool FadeIn
	{
		get { return fadeIn; }
		set { fadeIn = value; }
	}

	private bool checkForIsFading;
	public bool CheckForIsFading
	{
		get { return checkForIsFading; }
		set { checkForIsFading = value; }
	}

	private bool displayCrosshair;
	public bool DisplayCrosshair
	{
		get { return displayCrosshair; }
		set { displayCrosshair = value; }
	}

	[Header("Crosshair settings")]
	public KeyCode crosshairKey = KeyCode.LeftAlt;
	public int crosshairSize = 32;
	public Color crosshairColor = Color.white;
	public GUISkin skin;
	public Texture2D crosshairTexture;

	FM_InputController inputCtlr;
	FM_LevelController lvlCtrl;
	FM_Utility util;
	FM_ScreenFadeOut[] screenFadeOut;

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


	// Use this for initialization
	void Awake()
	{
		screenFadeOut = FindObjectsOfType<FM_ScreenFadeOut>();
		util = FindObjectOfType<FM_Utility>();
		lvlCtrl = FindObjectOfType<FM_LevelController>();
		inputCtlr = FindObjectOfType<FM_InputController>();

	}

	void Start()
	{
		// With an intro, the level starts already ended with type intro, so OnVRGUI shows
		// introText through its level-end branch.
		if(util.Intro)
		{
			inputCtlr.LevelEndType = FM_InputController.EndType.intro;
			inputCtlr.IsReadyForNextLvl = true;
			inputCtlr.IsLevelEnd = true;
		}

		// CustomTexts replaces the built-in intro and outro strings with those from FM_Utility.
		if(util.CustomTexts)
		{
			//display one text element for intro and one for outro step...
			introText = util.TextIntro;
			outroText = util.TextOutro;
		}
	}

	/// <summary>
	/// showOutro is not cleared here, only by toggleIntroOutro.
	/// </summary>
	public void ResetVarsToDefault()
	{
		showObjSelectInfo = false;
		showConfirmDiag = false;
		fadeIn = false;
		checkForIsFading = false;
		displayCrosshair = false;
		showIntro = false;
	}

	// Update is called once per frame
	void Update()
	{

		toggleIntroOutro();

		toggleCrosshair();

		confirmDiag();

		fadingIn();

	}

	public override void OnVRGUI()
	{        	
		GUI.skin = skin;

		// The level-end boxes are 680 wide starting 240 left of centre, so on a 1920-wide screen
		// they span x 720 to 1400.
		if(inputCtlr.IsReadyForNextLvl)
		{
			switch(inputCtlr.LevelEndType)
			{
			case FM_InputController.EndType.normal:
				GUI.Label(new Rect(Screen.width / 2 - 240, Screen.height / 2 - 100, 680, 200), levelEndTextPart1 + levelEndTextPart2);
				break;
			case FM_InputController.EndType.time:
				GUI.Label(new Rect(Screen.width / 2 - 240, Screen.height / 2 - 100, 680, 200), levelEndText3);
				break;
			case FM_InputController.EndType.skipped:
				GUI.Box(new Rect(Screen.width / 2 - 240, Screen.height / 2 - 100, 680, 200), levelEndText4);
				break;
			case FM_InputController.EndType.intro:
				// 660 / 2 is 330, so on a 1920-wide screen the 600-wide intro label spans x 630 to
				// 1230.
				GUI.Label(new Rect(Screen.width / 2 - 660 / 2, Screen.height / 2 - 250, 600, 340), introText);
				break;
			}
		}

		introductions();
		objSelectIntro();


		crosshair();
	}

	void introductions()
	{
		if(showOutro)
		{
			// Format F2 gives two decimals, so this line reads "Final score: 0.00%".
			float score = 0;
			string scoreStr = "Final score: " + score.ToString("F2") + "%\n";
			GUI.Label(new Rect(Screen.width / 2 - 660 / 2, Screen.height / 2 - 50, 480, 340), scoreStr + outroText);
		}
	}

	void objSelectIntro()
	{
		// The selection hint takes priority over the confirm dialog when both flags are set.
		if(showObjSelectInfo)
			GUI.Label(new Rect(Screen.width / 2 - 880 / 4, 400, 480, 540), objSelectIntroText);
		else if(showConfirmDiag)
			GUI.Label(new Rect(Screen.width / 2 - 880 / 4, 400, 600, 540), objSelectedText + "20/small\n" + objSelectConfText);
	}

	void toggleIntroOutro()
	{
		// Any key ends the outro; the latched confirm flag is cleared before the main menu scene
		// loads.
		if(showOutro && Input.anyKeyDown)
		{
			showOutro = false;
			inputCtlr.IsConfirmKeyPressed = false;

			Application.LoadLevel("Mainmenu");
		}
	}

	void confirmDiag()
	{
		if(showConfirmDiag)
		{
			// Cancel is checked first. Cancel resumes play, with ContinueAfterPause adding the
			// paused time. Confirm ends the level with type normal, which OnVRGUI then shows. In
			// both branches, clearing the flag consumes the press.
			if(inputCtlr.IsCancelKeyPressed)
			{
				inputCtlr.IsCancelKeyPressed = false;
				inputCtlr.ContinueAfterPause();
				showConfirmDiag = false;
			}
			else if(inputCtlr.IsConfirmKeyPressed)
			{
				showConfirmDiag = false;
				inputCtlr.IsConfirmKeyPressed = false;
				inputCtlr.LevelEndType = FM_InputController.EndType.normal;
				inputCtlr.IsReadyForNextLvl = true;
				inputCtlr.IsLevelEnd = true;
			}
		}
	}

	void toggleCrosshair()
	{
		if(Input.GetKeyDown(crosshairKey))
			displayCrosshair = !displayCrosshair;
	}

	void crosshair()
	{
		if(crosshairTexture != null && displayCrosshair)
		{
			GUI.color = crosshairColor;
			// Centres the texture: with crosshairSize 32 on a 1920x1080 screen it is drawn at
			// (944, 524).
			GUI.DrawTexture(new Rect((Screen.width - crosshairSize) / 2, (Screen.height - crosshairSize) / 2, crosshairSize, crosshairSize), crosshairTexture, ScaleMode.StretchToFill, true);
		}
	}

	void fadingIn()
	{
		// fadeIn is a one-shot request, cleared at once so the fade-out coroutines start only
		// once.
		if(fadeIn)
		{
			fadeIn = false;
			foreach(FM_ScreenFadeOut sfO in screenFadeOut)
				StartCoroutine(sfO.FadeOut());
			checkForIsFading = true;
		}

		// Only the first fader's state is checked, and indexing it requires screenFadeOut to hold
		// at least one element once checkForIsFading is set.
		if(checkForIsFading && screenFadeOut[0].fadingFinished)
		{
			Debug.Log("Changing level!");
			checkForIsFading = false;
			lvlCtrl.LoadNextLevel();
			foreach(FM_ScreenFadeOut sfO in screenFadeOut)
				StartCoroutine(sfO.FadeIn());
		}
	}
}
