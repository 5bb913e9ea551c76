/*
 * Collects one result line per level and writes them to log files under a Results folder. Start
 * finds its collaborators, sizes the results array to util.LevelsCount, and picks the Test or Main
 * folder from util.TestMode. It also prepares a Temp log. SaveResults builds a line from the
 * selection and change arrays in CB_ObjectChanges and the timing in CB_InputController. It stores
 * the line in that level's fixed slot and appends it to the Temp log at once. SaveFinalResults
 * later appends every stored slot to the main log, so a level's line appears there only if
 * SaveResults ran for it first.
 */
using System;
using System.IO;
using UnityEngine;

public class CB_SaveResults : MonoBehaviour
{
	private const string header = "Subject ID, Experiment Started, Environment, Order, Test Type, Score, Number of Changes, Target Object(s), Choice(s), Time\r\n";

	private string resultsTempFilePath, resultsFilePath;
	private string[] results;
	
	private CB_InputController inputCtrl;
	private CB_ObjectChanges objChanges;
	private CB_Utility util;
	private CB_LevelController levelCtrl;

	private string expTag; // unique indentifier for this experiment
	string startTime;
	
	private void Start ()
	{
		inputCtrl = FindObjectOfType<CB_InputController> ();
		util = FindObjectOfType<CB_Utility> ();
		levelCtrl = FindObjectOfType<CB_LevelController> ();
		objChanges = FindObjectOfType<CB_ObjectChanges> ();

		results = new string[util.LevelsCount];
		expTag = util.TextTag;
		// Captured once in Start, so every line written in one run carries the same start stamp.
		startTime = string.Format ("{0:yy-MM-dd HH.mm.ss}", DateTime.Now);
		
		if (util.TestMode)
		{
			resultsFilePath = "Results/Test/" + expTag + "/" + expTag +
				" - General results.log";
			if (!Directory.Exists ("Results/Test/" + expTag + "/"))
			{
				Directory.CreateDirectory ("Results/Test/" + expTag + "/");
				// The header is written only when the folder is newly created, so a later run with
				// the same tag appends rows under the existing header.
				File.AppendAllText (resultsFilePath, header);
			}
		}
		else
		{
			resultsFilePath = "Results/Main/" + expTag + "/" + expTag +
				"- General results.log";
			
			if (!Directory.Exists ("Results/Main/" + expTag + "/"))
			{
				Directory.CreateDirectory ("Results/Main/" + expTag + "/");
				File.AppendAllText (resultsFilePath, header);
			}
		}

		// create temp dir in case of crash
		if (!Directory.Exists ("Results/Temp/" + expTag + "/"))
		    Directory.CreateDirectory ("Results/Temp/" + expTag + "/");
		
		resultsTempFilePath = "Results/Temp/" + expTag + "/" +
								expTag + " - General results.log";
		// Unlike the main log, the Temp log gets a header on every Start, so each run's rows
		// follow their own header.
		File.AppendAllText (resultsTempFilePath, header);	
		
	}

	private void Update ()
	{
	
	}

	public void SaveResults ()
	{
		// Closes an open pause at most once: the elapsed time since PauseBegin is added and the
		// flag is set, so a second call does not add it again.
		if (!inputCtrl.IsPauseTimeAdded) 
		{
			inputCtrl.IsPauseTimeAdded = true;
			inputCtrl.PauseDuration += (Time.time - inputCtrl.PauseBegin);                            
		}
		
		string selectedObj = "no object selected";

		Debug.Log ("Results saved!!! Time elapsed: " + (Time.time - inputCtrl.LevelLoadTime - inputCtrl.PauseDuration) + " name " + selectedObj);
		
		// Several fields are lists that contain commas themselves, so a row splits into more
		// columns than the header names. The last field is level time without pauses: loaded at 10
		// s, now 70 s, paused 15 s gives 45.
		string resultLine = string.Format ("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}\r\n",
		                                "NA",
		                                startTime,
		                                levelCtrl.CurrentEnvFileName (),
		                                levelCtrl.EnvironmentNumber,
		                                "NA",
		                                BoolsToNumbers (objChanges.IsRightObjects),
		                                IntsToString (objChanges.ChangeCounts),
		                                util.GameObjectsToString (objChanges.ChangingObjects),
		                                util.GameObjectsToString (objChanges.SelectedObjects),
		                                Time.time - inputCtrl.LevelLoadTime - inputCtrl.PauseDuration);
		int levelIndex = levelCtrl.CurrentLevelFixedPosition ();
		Debug.Log ("Results index: " + levelIndex);
		// Slots are indexed by the level's fixed position, not play order, so SaveFinalResults
		// writes rows in fixed order whatever order the levels were played in.
		results [levelIndex] = resultLine;
		
		// in case of crash race. Append partial results to temporal file.
		if (resultsTempFilePath != null)
		{
			File.AppendAllText (resultsTempFilePath, resultLine);
		}
	}
	
	/// <summary>
	/// Joins with ", " and trims the trailing separator, so {2, 0, 3} gives "2, 0, 3"; an empty
	/// array gives an empty string.
	/// </summary>
	private string IntsToString (int[] list)
	{
		string str = string.Empty;
		Debug.Log ("List length:" + list.Length);
		if (list.Length != 0)
		{
			foreach (int num in list)
			{
				str += num.ToString () + ", ";			
			}	
			str = str.Substring (0, str.Length - 2);
		}		
		return str;
	}
	
	/// <summary>
	/// Same joining as IntsToString, but an empty array gives "False".
	/// </summary>
	private string BoolsToString (bool[] list)
	{
		string str = string.Empty;
		foreach (bool val in list)
		{
			str += val.ToString () + ", ";			
		}		
		if (str != string.Empty)
			str = str.Substring (0, str.Length - 2);
		else
			str = "False";
		return str;
	}

	/// <summary>
	/// Maps true to "1" and false to "0" joined with a bare comma, so {true, false, true} gives
	/// "1,0,1".
	/// </summary>
	private string BoolsToNumbers (bool[] list)
	{
		string[] numbers = new string[list.Length];
		int i = 0;
		foreach (bool val in list)
		{
			if (val)
				numbers [i] = "1";
			else
				numbers [i] = "0";
			i ++;
		}	
		return String.Join (",", numbers);
	}
	
	// gets the final score of this experiment.
	private string GetScore ()
	{		
		// Counts true entries against all entries and adds both to the running totals that CB_UI
		// shows as the final score. For example, 2 of 5 gives "40.00%". Each call adds to the
		// totals again.
		bool[] selList = objChanges.IsRightObjects;
		
		int right = 0;
		int total = 0;
		foreach (bool val in selList)
		{
			if (val)
				right++;			
			total++;
		}
		
		objChanges.ScoreRightAnswers += right;
		objChanges.ScoreTotalAnswer += total;

		return ((float) right / (float) total * 100).ToString ("F2") + "%";
	}
	
	
	// save results to file
	public void SaveFinalResults ()
	{
		if (resultsFilePath != null)
		{
			// Appends every slot in index order.
			foreach (string res in results)
			{
				File.AppendAllText (resultsFilePath, res);
			}			
		}
	}
	
	
}
