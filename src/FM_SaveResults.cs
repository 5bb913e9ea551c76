/*
 * Records one CSV row per finished level and writes the rows to result logs under Results/Test or
 * Results/Main, plus Results/Temp, each in a subfolder named by expTag. Start finds the input,
 * utility, level and object-change components and prepares the folders and headers. At each
 * level's end, SaveResultsInner closes any open pause and builds a row from the level and
 * object-change counters. It stores that row at the level's fixed position and appends it to the
 * temp log at once. SaveFinalResults later appends all stored rows to the main log, so the temp
 * log holds play order and the main log holds fixed-position order.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

public class FM_SaveResults : MonoBehaviour {
	/// <summary>
	/// Header row put at the top of a log; rows from SaveResultsInner are comma-joined the same way
	/// and end with CRLF.
	/// </summary>
	private const string header = "Subject ID, Experiment Started, Environment, Order, Correct guess(es), False guess(es), Not guessed, Changed object(s), Choice(s), Time\r\n";
	private string resultsTempFilePath;
	private string resultsFilePath;
	private string[] results;
	private FM_InputController inputCtrl;
	private FM_Utility util;
	private FM_ObjectChange objChanges;
	private FM_LevelController levelCtrl;
	private string expTag;
	private string startTime;

	public Dictionary<GameObject, int> claims;

	private Dictionary<GameObject, int> guesses;
	private Dictionary<GameObject, int> actual;

	//Changed objects and their claimed/actual modification:
	public int swap = 1;
	public int delete = 2;
	public int move = 3;
	public int color = 4;
	// Use this for initialization
	void Start () {
		inputCtrl = FindObjectOfType<FM_InputController> ();
		util = FindObjectOfType<FM_Utility> ();
		levelCtrl = FindObjectOfType<FM_LevelController> ();
		objChanges = FindObjectOfType<FM_ObjectChange> ();
		results = new string[util.LevelsCount];
		expTag = util.TextTag;
		// Session stamp as two-digit year, month and day, then hour.minute.second with dots; it
		// holds no commas, so it stays in one CSV column.
		startTime = string.Format ("{0:yy-MM-dd HH.mm.ss}", DateTime.Now);

		// The header goes in only when the folder did not yet exist, so later sessions add rows to
		// the same log without a second header.
		if (util.TestMode) {
			resultsFilePath = "Results/Test/" + expTag + "/" + expTag + " - General results.log";
			if (!Directory.Exists ("Results/Test/" + expTag + "/")) {
				Directory.CreateDirectory ("Results/Test/" + expTag + "/");
				File.AppendAllText (resultsFilePath, header);
			}
		} else {
			resultsFilePath = "Results/Main/" + expTag + "/" + expTag + "- General results.log";
			if (!Directory.Exists ("Results/Main/" + expTag + "/")) {
				Directory.CreateDirectory ("Results/Main/" + expTag + "/");
				File.AppendAllText (resultsFilePath, header);
			}
		}

		if (!Directory.Exists ("Results/Temp/" + expTag + "/")) {
			Directory.CreateDirectory ("Results/Temp/" + expTag + "/");
		}
		resultsTempFilePath = "Results/Temp/" + expTag + "/" + expTag + " - General results.log";
		// Unlike the main logs, the temp log gets a header on every start, so each session's rows
		// follow their own header.
		File.AppendAllText (resultsTempFilePath, header);
	}

	void Update () {		
	}

	//Methods for saving results
	public void SaveResultsInner() {
		// Closes a pause still open at level end: the time since PauseBegin is added once, and the
		// flag stops a second call from adding it again.
		if (!inputCtrl.IsPauseTimeAdded) {
			inputCtrl.IsPauseTimeAdded = true;
			inputCtrl.PauseDuration += Time.time - inputCtrl.PauseBegin;
		}
		string objName = "no object selected";

		Debug.Log ("Results saved!!! Time elapsed: " +
			(Time.time - inputCtrl.LevelLoadTime - inputCtrl.PauseDuration) + " name " + objName);
		
		string currentStrToSave = string.Format(
			                           "{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}\r\n",
			                           "NA",
			                           startTime,
			                           levelCtrl.CurrentEnvFileName (),
			                           levelCtrl.EnvironmentNumber,
			                           objChanges.Correct (),
			                           objChanges.Wrong(),
			                           objChanges.NotGuessed(),
			                           objChanges.Done(),
			                           objChanges.Chosen(),
			                           Time.time - inputCtrl.LevelLoadTime - inputCtrl.PauseDuration);
		

		// Rows are stored by the level's fixed position rather than by play order, so
		// SaveFinalResults writes them in that fixed order.
		int index = levelCtrl.CurrentLevelFixedPosition();
		Debug.Log ("Results index: " + index);
		results [index] = currentStrToSave;
		// The row also goes straight to the temp log, so it is on disk before SaveFinalResults
		// runs.
		if (resultsTempFilePath != null)
			File.AppendAllText  (resultsTempFilePath, currentStrToSave);
	}

	/// <summary>
	/// Joins with ", " and then cuts the trailing separator: {3, 7} gives "3, 7, " and then "3, 7";
	/// an empty array gives an empty string.
	/// </summary>
	private string IntsToString(int[] list) {
		string strRes = string.Empty;
		Debug.Log ("List length:" + list.Length);
		if (list.Length != 0) {
			foreach (int value in list) {
				strRes += value + ", ";
			}
			strRes = strRes.Substring(0, strRes.Length - 2);
		}
		return strRes;
	}

	/// <summary>
	/// Same joining as IntsToString, but an empty array gives "False"; {true, false} gives "True,
	/// False".
	/// </summary>
	private string BoolsToString(bool[] list) {
		string strRes = string.Empty;
		foreach (bool value in list) {
			strRes += value + ", ";
		}
		if (strRes != string.Empty) {
			strRes = strRes.Substring(0, strRes.Length - 2);
		}
		else {
			strRes = "False";
		}
		return strRes;
	}

	/// <summary>
	/// Writes each flag as 1 or 0 joined by bare commas, so {true, false, true} gives "1,0,1" and
	/// an empty array gives an empty string.
	/// </summary>
	private string BoolsToNumbers(bool[] list) {
		string[] digits = new string[list.Length];
		int i = 0;
		foreach (bool value in list) {
			if (value)
				digits [i] = "1";
			else
				digits [i] = "0";
			i++;
		}
		return String.Join (",", digits);
	}


	private string GetScore() {
		int correctAnswers = 0;
		int testCount = 0;
		float score = (float)correctAnswers / testCount * 100;
		return score.ToString("F2") + "%";
	}

	/// <summary>
	/// Appends every stored row to the main log in array order; nothing is written when no main
	/// path is set.
	/// </summary>
	public void SaveFinalResults() {
		if (resultsFilePath != null) {
			foreach(string result in results) {
				File.AppendAllText (resultsFilePath, result);
			}
		}
	}

	public string Answer() {
		string str = string.Empty;
		foreach (KeyValuePair<GameObject, int> pair in guesses) {
			if (actual.ContainsKey(pair.Key)) {
				if (pair.Value == actual [pair.Key]) {
				}
			}
		}
		return str;
	}
}
