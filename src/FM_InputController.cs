/*
 * Holds confirm and cancel presses as latched flags, along with level state shared with the UI:
 * whether the level has ended, whether it is ready to advance, why it ended, and pause timing.
 * keyController runs each frame. A press of either confirm key sets the confirm flag and clears
 * cancel, and the cancel keys do the reverse, so at most one flag is true. Flags stay set until
 * another script clears them. Other members measure elapsed level time against the utility's limit
 * plus pause time, toggle a skip with the next-level key, and place the object menu in front of
 * the camera.
 */
using UnityEngine;

public class FM_InputController : MonoBehaviour
{
	public bool introShown = false;
	public enum EndType { normal, time, skipped, intro};

	[Header("Keys")]
	public KeyCode confirmKey = KeyCode.Mouse0;
	public KeyCode confirmKey2 = KeyCode.Space;
	public KeyCode cancelKey = KeyCode.Mouse1;
	public KeyCode cancelKey2 = KeyCode.LeftControl;
	public KeyCode nextLevelKey = KeyCode.N;

	FM_UI UI;
	FM_Utility util;
	FM_ObjectChange objchanges;

	static string[] results;

	private bool isReadyForNextLvl;
	private bool isLevelEnd;
	private EndType endType;
	private EndType endTypePrev;

	private bool isPauseTimeAdded = true;

	private bool isConfirmKeyPressed;
	public bool IsConfirmKeyPressed
	{
		get { return isConfirmKeyPressed; }
		set { isConfirmKeyPressed = value; }
	}

	private bool isCancelKeyPressed;
	public bool IsCancelKeyPressed
	{
		get { return isCancelKeyPressed; }
		set { isCancelKeyPressed = value; }
	}

	private bool recallstage;
	/// <summary>
	/// ButtonScript uses this object as the key of its claims dictionary.
	/// </summary>
	public GameObject selected;

	private bool nochanges;

	private float pauseBegin;
	private float pauseDuration; 

	private float timePausedAt;

	private bool menuopen;

	private float levelLoadTime;

	public EndType LevelEndType
	{
		get { return endType; }
		set { endType = value; }
	}


	
	public bool IsReadyForNextLvl
	{
		get { return isReadyForNextLvl; }
		set { isReadyForNextLvl = value; }
	}
	
	public bool IsLevelEnd
	{
		get { return isLevelEnd; }
		set { isLevelEnd = value; }
	}

	public float PauseBegin
	{
		get { return pauseBegin; }
		set { pauseBegin = value; }
	}

	public float PauseDuration
	{
		get { return pauseDuration; }
		set { pauseDuration = value; }
	}

	public float TimePausedAt
	{
		get { return timePausedAt; }
		set { timePausedAt = value; }
	}

	public bool IsPauseTimeAdded
	{
		get { return isPauseTimeAdded; }
		set { isPauseTimeAdded = value; }
	}

	public float LevelLoadTime
	{
		get { return levelLoadTime; }
	}
	
	// Use this for initialization
	void Start()
	{
		UI = FindObjectOfType<FM_UI>();
		util = FindObjectOfType<FM_Utility>();
		objchanges = FindObjectOfType<FM_ObjectChange>();
		
		// The level clock starts here; ResetVarsToDefault restarts it along with pause time.
		levelLoadTime = Time.time;
	}

	public void ResetVarsToDefault()
	{
		isLevelEnd = false;
		isReadyForNextLvl = false;

		pauseDuration = 0;
		endType = EndType.normal;

		levelLoadTime = Time.time;

	}

	// Update is called once per frame
	void Update()
	{

		keyController();

	}
	
	void keyController()
	{
		// While the flag is already set, new presses are ignored until another script, such as
		// UI.confirmDiag, clears it.
		if(!isConfirmKeyPressed)
		{
			if(Input.GetKeyDown(confirmKey) || Input.GetKeyDown(confirmKey2))
			{
				isConfirmKeyPressed = true;
				isCancelKeyPressed = false;
			}
		}
		if(!isCancelKeyPressed)
		{
			if(Input.GetKeyDown(cancelKey) || Input.GetKeyDown(cancelKey2))
			{
				isCancelKeyPressed = true;
				isConfirmKeyPressed = false;
			}
		}
	}

	/**
	 * 	Check time since level of experiment loaded..
	 */ 
	void checkTime()
	{

		// Time is not checked after the level has ended or while the intro or outro is shown.
		if(!isLevelEnd && !UI.ShowIntro && !UI.ShowOutro)
		{
			// Pauses extend the limit. With a TimeLimit of 60 and 10 seconds paused, the level
			// ends by time only after more than 70 seconds since levelLoadTime.
			float limit = util.TimeLimit + pauseDuration;

			if(limit < Time.time - levelLoadTime)
			{
				isReadyForNextLvl = true;
				endType = EndType.time;

				isLevelEnd = true;
			}
		}
	}

	public void ContinueAfterPause()
	{
		isPauseTimeAdded = true;
		// Adds the time since PauseBegin, so PauseBegin must be set when the pause starts. Each
		// pause adds to pauseDuration until ResetVarsToDefault zeroes it.
		pauseDuration += Time.time - pauseBegin;

		

		UI.ShowObjSelectInfo = false;
		UI.DisplayCrosshair = false;
	}

	void SkipToNextLevel()
	{
		if(Input.GetKeyDown(nextLevelKey) && !isLevelEnd)
		{
			// Each press toggles the skip; endTypePrev saves the prior end type so a second press
			// restores it. While skipped, a confirm press ends the level and consumes the confirm
			// flag.
			isReadyForNextLvl = !isReadyForNextLvl;

			if(isReadyForNextLvl)
			{
				endTypePrev = endType;
				endType = EndType.skipped;
			}
			else
			{
				endType = endTypePrev;
			}
		}
		else if(isConfirmKeyPressed && endType == EndType.skipped && !isLevelEnd)
		{
			Debug.LogWarning("FADE IN!!!!");
			isConfirmKeyPressed = false;
			isLevelEnd = true;
		}
	}
	
	void FMcontroller()
	{
		if(recallstage)
		{
			if(!objchanges.objectschanged)
			{
				objchanges.objectschanged = true;
			}
			if(nochanges)
			{
				objchanges.teleenabled = true;
			}
		}
		
	}
	
	void OpenMenu()
	{
		GameObject obj = GameObject.FindGameObjectWithTag("ObjMenu");
		
		// The menu opens only on confirmKey2, placed two units along the main camera's forward
		// direction.
		if(Input.GetKeyDown(confirmKey2))
		{
			obj.SetActive(true);
			//position in front of camera
			obj.transform.position =
				Camera.main.transform.position + Camera.main.transform.forward * 2;
			
			menuopen = true;
		}
	}
	
	public int BoolToInt(bool b)
	{
		return b ? 1 : 0;
	}
}
