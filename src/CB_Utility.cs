/*
 * Loads an experiment's settings when the scene starts. Awake turns VR on, finds the
 * CB_LevelController, then reads the first line of the chosen experiment file. That line's
 * semicolon-separated key:value fields set the name, time limit and tag. The Envs field is passed
 * to the level controller, which builds the environment order that LevelsCount is then taken from.
 * The remaining members turn object lists into display strings and expose the loaded values
 * through read-only properties.
 */
using UnityEngine;
using UnityEngine.VR;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class CB_Utility : MonoBehaviour
{
	string pathExperiments = "Experiments/";

	bool testMode;

	string textExpName;
	string textCreatedAt;

	int beginDelay;
	int timeLimit;

	int envsCount;

	bool demo;
	bool intro;
	bool outro;
	bool random;
	bool customTexts;

	string textIntro;
	string textOutro;
	string textTag; //optional..

	CB_LevelController lvlCtrl;

	// dictionary with benchmark
	static Dictionary<string, int> bm;
	
	void Awake()
	{
		VRSettings.enabled = true;
		Debug.Log("VR device/enabled: " + VRSettings.loadedDevice + "/" + VRSettings.enabled);
		Debug.Log(VRSettings.enabled);

		// The level controller must be found before InitVariables runs, because the Envs field
		// calls InitLevels on it while the file is parsed.
		lvlCtrl = FindObjectOfType<CB_LevelController>();
		InitVariables();

		
	}
	
	void InitVariables()
	{
		string loadfile;
		loadfile = SharedVariables.fileNameExperiment;
		testMode = SharedVariables.testModeActivated;

		// With no experiment chosen in SharedVariables, the file "Experiments/1.exp" is loaded, as
		// a path relative to the working directory.
		if(loadfile == null)
			loadfile = "1.exp";
		
		LoadExperimentVars(pathExperiments + loadfile);
	}
	
	void LoadExperimentVars(string loadableFile)
	{
		string line;	
		// Only the first line is read; every setting lives on that single line.
		System.IO.StreamReader reader = new System.IO.StreamReader(loadableFile, System.Text.Encoding.Default);
		
		//exp file
		line = reader.ReadLine();
		reader.Close();
		Debug.Log(line);
		GetExpInfoFromLine(line);
	}
	
	void GetExpInfoFromLine(string line)
	{
		// Splits only at a semicolon followed by a word and a colon, so semicolons inside a value
		// survive: "Exp_name:A;B;Time_limit:30" gives "Exp_name:A;B" and "Time_limit:30".
		string[] lineInfo = Regex.Split(line, ";(?=\\w+:)");
		foreach(string loadableInfo in lineInfo)
		{
			// Splits at the first colon only, so a value may itself contain colons; a piece with
			// no colon yields a one-element array.
			string[] keyValue = loadableInfo.Split(new char[] { ':' }, 2);
			
			switch(keyValue[0])
			{
			case "Exp_name": textExpName = keyValue[1]; break;
			case "Time_limit": 
				timeLimit = GetIntFromString(keyValue[1]);
				break;
			case "Tag": textTag = keyValue[1]; break;
			case "Envs": 
				Debug.LogError(keyValue[1]);
				lvlCtrl.InitLevels(keyValue[1]);
				// Read after InitLevels has filled EnvsOrdered, so LevelsCount reflects the parsed
				// Envs list.
				envsCount = lvlCtrl.EnvsOrdered.Count;
				break;
			case "Type": break;
			default : Debug.LogWarning("No such level info matched. " + keyValue[0]);  break;
			}
		}
	}
	
	/// <summary>
	/// Unparsable text yields 0, because TryParse leaves the out value at 0 on failure; "abc"
	/// therefore becomes a time limit of 0.
	/// </summary>
	int GetIntFromString(string str)
	{
		int integer = 0;
		int.TryParse(str, out integer);
		return integer;
	}
	
	/// <summary>
	/// Only the exact, case-sensitive text "True" counts as true; "true" or "1" give false.
	/// </summary>
	bool GetBoolFromString(string str)
	{
		if(str.Equals("True"))
			return true;
		return false;
	}
	
	/// <summary>
	/// Joins the names with ", " and then cuts the trailing separator: ["A","B"] builds "A, B, "
	/// and returns "A, B"; an empty array returns "No objects!".
	/// </summary>
	public string GameObjectsToString(GameObject[] list)
	{
		string names = string.Empty;
		
		if(list.Length != 0)
		{
			foreach(GameObject obj in list)
				names += obj.name + ", ";
			
			//remove last comma..
			names = names.Substring(0, names.Length - 2);
			
		}
		else
			names = "No objects!";
		
		return names;
	}
	
	public string GameObjectsToString(List<GameObject> list)
	{
		string names = string.Empty;
		
		if(list.Count != 0)
		{
			foreach(GameObject obj in list)
				names += obj.name + ", ";
			
			//remove last comma..
			names = names.Substring(0, names.Length - 2);
			
		}
		
		// The list version returns "NA" when the list is empty, and also when its only object has
		// an empty name.
		if(names.Equals(string.Empty))
			names = "NA";
		
		return names;
	}
	
	/// <summary>
	/// Split already returns a new array, and ToList copies it, so the caller's list does not share
	/// storage with anything else.
	/// </summary>
	List<string> LoadLevelStack(string str)
	{
		//Need to be copied, not referenced!!
		return str.Split(',').ToList();
	}

	public string TextExpName
	{
		get { return textExpName; }
	}
	
	public string TextCreatedAt
	{
		get { return textCreatedAt; }
	}
	
	public int BeginDelay
	{
		get { return beginDelay; }
	}
	
	public int TimeLimit
	{
		get { return timeLimit; }
	}

	public int LevelsCount
	{
		get { return envsCount; }
	}

	public bool Demo
	{
		get { return demo; }
	}
	
	public bool Intro
	{
		get { return intro; }
	}
	
	public bool Outro
	{
		get { return outro; }
	}
	
	public bool Random
	{
		get { return random; }
	}
	
	public bool CustomTexts
	{
		get { return customTexts; }
	}
	
	public bool TestMode
	{
		get { return testMode; }
	}
	
	public string TextIntro
	{
		get { return textIntro; }
	}
	
	public string TextOutro
	{
		get { return textOutro; }
	}
	
	public string TextTag
	{
		get { return textTag; }
	}

}
