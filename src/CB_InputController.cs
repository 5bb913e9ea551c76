/*
 * Turns player input into the pause-and-select cycle of a room and ends the room by time limit or
 * skip. Each frame keyController latches a confirm or cancel press, and Update consumes it:
 * confirm pauses changes and enables object selection on the shared CB_ObjectChanges, cancel
 * resumes, and confirm after the room has ended makes CB_UI fade in. Paused seconds build up in
 * pauseDuration, which extends CB_Utility.TimeLimit. The level controller calls ResetVarsToDefault
 * between rooms.
 */
using UnityEngine;

public class CB_InputController : MonoBehaviour
{
    public enum EndType
    {
        normal,
        time,
        skipped,
        intro
    }

    [Header("Keys")]
    public KeyCode confirmKey = KeyCode.Mouse0;
    public KeyCode confirmKey2 = KeyCode.Space;
    public KeyCode cancelKey = KeyCode.Mouse1;
    public KeyCode cancelKey2 = KeyCode.LeftControl;
    public KeyCode nextLevelKey = KeyCode.N;

    private bool isReadyForNextLvl;
    private bool isLevelEnd;
    private EndType endType;
    private EndType endTypePrev;
    private bool isConfirmKeyPressed;
    private bool isCancelKeyPressed;

    private float pauseBegin;
    /// <summary>
    /// Total seconds paused in this room. Adding it to the limit keeps pauses from using up the
    /// allowed time.
    /// </summary>
    private float pauseDuration;
    /// <summary>
    /// Room time at the moment of pausing, with earlier pauses subtracted.
    /// </summary>
    private float timePausedAt;
    private bool isPauseTimeAdded = true;
    private float levelLoadTime;

    private CB_ObjectChanges objChanges;
    private CB_UI UI;
    private CB_Utility util;

    private static string[] results;

    void Start()
    {
        objChanges = FindObjectOfType<CB_ObjectChanges>();
        UI = FindObjectOfType<CB_UI>();
        util = FindObjectOfType<CB_Utility>();

        levelLoadTime = Time.time;
    }

    /// <summary>
    /// Key latches, pauseBegin and isPauseTimeAdded are kept across rooms.
    /// </summary>
    public void ResetVarsToDefault()
    {
        isLevelEnd = false;
        isReadyForNextLvl = false;
        pauseDuration = 0;
        endType = EndType.normal;

        levelLoadTime = Time.time;
    }

    void Update()
    {
        keyController();
        
        // The timer is checked only while not paused, and a TimeLimit of 0 means no limit.
        if (!objChanges.IsChangingPaused && util.TimeLimit != 0)
        {
            checkTime();
        }

        // While a dialog, intro or outro is shown, latched presses stay pending and are not
        // consumed.
        if (!UI.ShowConfirmDiag && !UI.ShowIntro && !UI.ShowOutro)
        {
            // While a skip is armed, the confirm press is left latched for SkipToNextLevel to
            // consume.
            if (endType != EndType.skipped)
            {
                if (isConfirmKeyPressed && !objChanges.IsObjSelectingEnabled)
                {
                    isConfirmKeyPressed = false;

                    if (isLevelEnd)
                    {
                        if (!UI.CheckForIsFading)
                        {
                            UI.FadeIn = true;
                        }
                    }
                    else if (!objChanges.IsChangingPaused)
                    {
                        isPauseTimeAdded = false;
                        pauseBegin = Time.time;
                        timePausedAt = Time.time - levelLoadTime - pauseDuration;

                        UI.DisplayCrosshair = true;
                        objChanges.IsChangingPaused = true;
                        objChanges.IsObjSelectingEnabled = true;
                        //is showing obj select info
                        UI.ShowObjSelectInfo = true;
                    }
                }
                else if (objChanges.IsChangingPaused && isCancelKeyPressed)
                {
                    isCancelKeyPressed = false;
                    ContinueAfterPause();
                }
            }
            
        }

        SkipToNextLevel();
    }

    /// <summary>
    /// A press stays latched until Update or SkipToNextLevel clears it. A new press of one kind
    /// clears the other, so confirm and cancel are never pending together.
    /// </summary>
    void keyController()
    {
        if (!isConfirmKeyPressed)
        {
            if (Input.GetKeyDown(confirmKey) || Input.GetKeyDown(confirmKey2))
            {
                isConfirmKeyPressed = true;
                isCancelKeyPressed = false;
            }
        }

        if (!isCancelKeyPressed)
        {
            if (Input.GetKeyDown(cancelKey) || Input.GetKeyDown(cancelKey2))
            {
                isCancelKeyPressed = true;
                isConfirmKeyPressed = false;
            }
        }
    }

    void checkTime()
    {
        if (!isLevelEnd && !UI.ShowIntro && !UI.ShowOutro)
        {
            // With a 60 second limit and 10 seconds paused, the room ends once more than 70
            // seconds have passed since it started.
            float totalTime = util.TimeLimit + pauseDuration;

            if (totalTime < (Time.time - levelLoadTime))
            {
                isReadyForNextLvl = true;
                objChanges.IsChangingPaused = true;
                objChanges.ShowCorrectObjects();

                endType = EndType.time;
                isLevelEnd = true;
            }
        }
    }

    public void ContinueAfterPause()
    {
        isPauseTimeAdded = true;
        // Adds this pause to the total so checkTime pushes the deadline back by the same amount.
        pauseDuration += (Time.time - pauseBegin);
        objChanges.ClearShader();

        objChanges.IsChangingPaused = false;
        objChanges.IsObjSelectingEnabled = false;
        UI.ShowObjSelectInfo = false;
        UI.DisplayCrosshair = false;
    }

    void SkipToNextLevel()
    {
        // Pressing the skip key again cancels the skip and restores the previous end type.
        if (Input.GetKeyDown(nextLevelKey) && !isLevelEnd)
        {
            isReadyForNextLvl = !isReadyForNextLvl;

            if (isReadyForNextLvl)
            {
                endTypePrev = endType;
                endType = EndType.skipped;
            }
            else
            {
                endType = endTypePrev;
            }

            // A pause in progress is added up to now and counted on from here, so each of its
            // seconds is counted once.
            if (objChanges.IsChangingPaused)
            {
                pauseDuration += (Time.time - pauseBegin);
                pauseBegin = Time.time;
                UI.ShowObjSelectInfo = false;
                UI.DisplayCrosshair = false;
            }
        }
        else if (isConfirmKeyPressed && endType == EndType.skipped && !isLevelEnd)
        {
            Debug.LogWarning("FADE IN!!!!");
            isConfirmKeyPressed = false;

            isLevelEnd = true;
            objChanges.IsChangingPaused = true;
            UI.FadeIn = true;
        }
    }

    public int BoolToInt(bool b)
    {
        if (b == true)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    #region GETTERS AND SETTERS
    public bool IsConfirmKeyPressed
    {
        get { return isConfirmKeyPressed; }
        set { isConfirmKeyPressed = value; }
    }

    public bool IsCancelKeyPressed
    {
        get { return isCancelKeyPressed; }
        set { isCancelKeyPressed = value; }
    }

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

    /// <summary>
    /// Set from Time.time in Start and ResetVarsToDefault; checkTime measures room time from it.
    /// </summary>
    public float LevelLoadTime
    {
        get { return levelLoadTime; }
    }
    #endregion
}
