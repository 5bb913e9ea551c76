/*
 * Loads the experiment settings at scene start and offers them as read-only properties. It also
 * has helpers that turn object lists into text. Awake turns VR on, finds the level controller and
 * reads the first line of the experiment file named in SharedVariables. GetExpInfoFromLine parses
 * that line and hands the environment list to the level controller, so that controller must be in
 * the scene when this Awake runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine.VR;

public class FM_Utility : MonoBehaviour {
	
	private bool testMode;
	private string textExpName;

	private string textCreatedAt;
	private int beginDelay;
	private int timeLimit;
	private int envsCount;

	private bool demo;
	private bool intro;
	private bool outro;
	private bool random;
	private bool customTexts;
	private string textIntro;
	private string textOutro;
	private string textTag;
	private string pathExperiments = "Experiments/";

	private FM_LevelController lvlCtrl;

	static Dictionary<String, int> bo;

	public string TextExpName { get { return textExpName; } }
	public string TextCreatedAt { get { return textCreatedAt; } }
	public int BeginDelay { get { return beginDelay; } }
	public int TimeLimit { get { return timeLimit; } }
	public int LevelsCount { get{ return envsCount; } }

	public bool Demo { get { return demo; } }
	public bool Intro { get { return intro; } }
	public bool Outro { get { return outro; } }
	public bool Random { get { return random; } }
	public bool CustomTexts { get { return customTexts; } }
	public bool TestMode { get { return testMode; } }

	/*
	 * These properties relate to text elements
	 */
	public string TextIntro { get { return textIntro; } }
	public string TextOutro { get { return textOutro; } }
	public string TextTag { get { return textTag; } }
	
	void Awake() {
		VRSettings.enabled = true;
		Debug.Log ("VR device/enabled: " + VRSettings.loadedDevice + "/" + VRSettings.enabled);
		Debug.Log (VRSettings.enabled);
		lvlCtrl = FindObjectOfType<FM_LevelController>();
		InitVariables ();
	}

	//Init variables from Shared variables
	private void InitVariables() {
		string testFile = SharedVariables.fileNameExperiment;
		testMode = SharedVariables.testModeActivated;
		// With no experiment chosen, Experiments/1.exp is used.
		if (testFile == null) {
			testFile = "1.exp";
		}
		LoadExperimentVars(pathExperiments + testFile);
	}

	private void LoadExperimentVars(string loadableFile) {
		string line;
		// Only the first line is read, so every setting must be on it.
		StreamReader theReader = new StreamReader (loadableFile, System.Text.Encoding.Default);
		line = theReader.ReadLine ();
		theReader.Close ();
		Debug.Log (line);
		GetExpInfoFromLine (line);
	}

	// loaded expfile's line content transferred to variables
	private void GetExpInfoFromLine(string line) {
		// The line holds key:value pairs split by semicolons; for example
		// "Exp_name:A;Time_limit:60" sets textExpName to "A" and timeLimit to 60. A pair ends only at
		// a semicolon that starts the next key, and its value is all after its first colon.
		string[] arr = Regex.Split (line, ";(?=\\w+:)");
		foreach(string s in arr) {
			string[] opArr = s.Split (new char[] { ':' }, 2);
			switch (opArr[0]) {
			case "Exp_name":
				textExpName = opArr [1];
				break;
			case "Time_limit":
				timeLimit = GetIntFromString (opArr [1]);
				break;
			case "Tag":
				textTag = opArr [1];
				break;
			case "Envs":
				// The level controller parses the environment list; the count is read from its
				// ordered list afterwards, so it matches what InitLevels built.
				lvlCtrl.InitLevels(opArr [1]);
				envsCount = lvlCtrl.EnvsOrdered.Count;
				break;
			// Type is accepted but ignored, which keeps it out of the warning branch.
			case "Type":
				break;
			default:
				Debug.LogWarning ("No such level info matched. " + opArr [0]);
				break;
			}
		}
	}
	
	//String transfer helpers
	private int GetIntFromString(string str) {
		// Text that does not parse gives 0 rather than an error.
		int value = 0;
		int.TryParse (str, out value);
		return value;
	}
	
	private bool GetBoolFromString(string str) {
		// Case-sensitive: only exactly "True" is true, so "true" or "1" give false.
		if (str.Equals ("True")) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Names joined with ", ", for example "Cup, Lamp"; an empty array gives "No objects!".
	/// </summary>
	public string GameObjectsToString(GameObject[] list) {
		string strRes = string.Empty;
		if (list.Length != 0) {
			foreach (GameObject obj in list) {
				strRes += obj.name + ", ";
			}
			strRes = strRes.Substring(0, strRes.Length - 2);
		}
		else {
			strRes = "No objects!";
		}
		return strRes;
	}

	/// <summary>
	/// Same joining for lists, but an empty list gives "NA".
	/// </summary>
	public string GameObjectsToString(List<GameObject> list) {
		string strRes = string.Empty;
		if (list.Count != 0) {
			foreach (GameObject obj in list) {
				strRes += obj.name + ", ";
			}
			strRes = strRes.Substring(0, strRes.Length - 2);
		}
		if (strRes.Equals(string.Empty)) {
			strRes = "NA";
		}
		return strRes;
	}

	/// <summary>
	/// Splits on commas without trimming, so "a, b" gives "a" and " b".
	/// </summary>
	private List<String> LoadLevelStack(string str) {
		return str.Split (',').ToList<String> ();
	}
}
