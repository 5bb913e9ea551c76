/*
 * Ends a round when Timer calls TimeIsUp, or when N is pressed after the experiment has started. N
 * before the start moves on with empty data, and M on the last level returns to MainMenu. Ending
 * broadcasts TriggerEnd to this object's components, gathers the seen objects and screenshots, and
 * passes them to the experiment manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour {
	private DetectObjects detectObjects;
	private MEMExpManager expManager;
	private TakeScreenshot screenshotSave;
	private bool ended;

	// Use this for initialization
	void Start () {
		detectObjects = GetComponentInChildren<DetectObjects>();
		screenshotSave = GetComponentInChildren<TakeScreenshot>();
		expManager = GameObject.FindObjectOfType<MEMExpManager>();
		ended=false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!expManager.ExpFinished && Input.GetKeyDown(KeyCode.N)){
			Debug.Log("N key pressed:"+expManager.ExpStarted);
			if(expManager.ExpStarted){
				EndExperiment();
			}else{
				expManager.SaveObjectsAndLoadNextLevel(new List<String>(),new Dictionary<String,Texture2D>());
			}
		}else if(Input.GetKeyDown(KeyCode.M) && expManager.IsLast()){
			Application.LoadLevel("MainMenu");
		}
	}

	public void TimeIsUp(){
		EndExperiment();
	}

	private void EndExperiment(){
		// The ended flag lets the round end once until setEnded clears it.
		if(!ended){
			SendMessage("TriggerEnd", SendMessageOptions.DontRequireReceiver);
			ended=true;
		
			List<String> objectsThatSaw = new List<String>();
			Dictionary<String,Texture2D> screenshots = new Dictionary<String,Texture2D>();

			if(detectObjects != null){
				objectsThatSaw = detectObjects.getObjectsThatTheUserSaw();
			}

			if(screenshotSave != null){
				screenshots = screenshotSave.getScreenShots();
			}
			
			expManager.SaveObjectsAndLoadNextLevel(objectsThatSaw,screenshots);

			if(detectObjects != null){
				detectObjects.ObjectsThatUserSaw.Clear();
			}
		}
	}


	public void setEnded(bool value){
		ended = value;
	}
}
