using UnityEngine;
using System;
using System.Collections.Generic;

public class CB_ObjectChanges : MonoBehaviour
{
	private GameObject changingObject, selectedObj;
	private bool[] seenObjects;
	private float[] nextChangeTimes;
	private List<GameObject> selectedObjects;
	private bool[] isRightObjects;
	
	private List<GameObject> changingObjects;
	private int[] changeCounts;
	private int changingObjectsSize;
	private int selectedObjLength;
	
	[Header ("Shaders")]
	public Shader transdiffShader;
	public Shader outlineShader;
	public Shader selectedObjShader;
	public int framesToToggle = 15;
	
	// Dictionaries.
	private Dictionary<GameObject, List<Shader>> dictObjectMaterial = new Dictionary<GameObject, List<Shader>> ();
	private Dictionary<GameObject, List<Shader>> dictSelectedObjMaterial = new Dictionary<GameObject, List<Shader>> ();
	private Dictionary<string, Color> dictColorCB;
	private Dictionary<string, Vector3> dictPosCB;
	private Dictionary<string, GameObject> dictPosChangingObjects;
	private int scoreRightAnswers, 	scoreTotalAnswer;
	
	// Tags.
	private string flickerTAG= "flicker";
	private string colorTAG = "color"; 
	private string positionTAG = "position";
	
	private int frameCount;
	GameObject lastObject;
	bool isObjSelected, isObjSelectingEnabled, isChangingPaused;
	private int secondsToNextObject = 1, secondsBetweenChanges = 1;
	
	public Transform UIAnchor;
	
	CB_InputController inputCtrl;
	CB_UI UI;
	CB_Utility util;


	private void Awake ()
	{
		inputCtrl = FindObjectOfType<CB_InputController> ();
		UI = FindObjectOfType<CB_UI> ();
		util = FindObjectOfType<CB_Utility> ();
		dictColorCB = new Dictionary<string, Color> ();
		dictPosCB = new Dictionary<string, Vector3> ();
		dictPosChangingObjects = new Dictionary<string, GameObject> ();
		changingObjects = new List<GameObject> ();
	}

	// reset changing objects to default
	public void ResetVarsToDefault ()
	{
		isChangingPaused = false;
		isObjSelected = false;
		isObjSelectingEnabled = false;
		
		frameCount = 0;
		lastObject = null;
		selectedObj = null;
		changingObject = null;
		
		dictColorCB.Clear ();
		dictPosCB.Clear ();
		
		changingObjects.Clear ();
		changingObjectsSize = 0;
		
		foreach (string key in dictPosChangingObjects.Keys)
			Destroy (dictPosChangingObjects [key]);
		
		dictPosChangingObjects.Clear ();
		
	}
	

	// Update is called once per frame
	private void Update ()
	{
		if (!isChangingPaused)
		{
			if (changingObjectsSize != 0)
			{
				Change ();
				CheckObjectSeen ();
			}
		}
		if (isObjSelectingEnabled)
		{
			SelectObject ();
		}
	}

	public void InitRoomChanges ()
	{
		GameObject[] houseObjects = GameObject.FindGameObjectsWithTag (flickerTAG);
		foreach (GameObject obj in houseObjects) 
		{
			dictObjectMaterial.Add (obj, GetObjectShaderList (obj));
		}
		
		// position objects
		GameObject[] posObjects = GameObject.FindGameObjectsWithTag (positionTAG);
		foreach (GameObject obj in posObjects)
		{
			GameObject clone = (GameObject)Instantiate (obj, dictPosCB [obj.name],
				obj.transform.rotation);
			
			dictObjectMaterial.Add (obj, GetObjectShaderList (obj));
			dictObjectMaterial.Add (clone, GetObjectShaderList (obj));
			
			clone.GetComponent<Renderer> ().materials = ChangeShader (clone, transdiffShader);
			clone.GetComponent<Renderer> ().materials = ChangeAlpha (clone, 0);
			clone.GetComponent<Collider> ().enabled = false;
			clone.tag = "Untagged";
			
			dictPosChangingObjects.Add (obj.name, clone);
		}
		
		// color objects
		GameObject[] colorObjects = GameObject.FindGameObjectsWithTag (colorTAG);
		foreach (GameObject obj in colorObjects) 
		{
			dictObjectMaterial.Add (obj, GetObjectShaderList (obj));
		}
		
		changingObjects.AddRange (houseObjects);
		changingObjects.AddRange (colorObjects);
		changingObjects.AddRange (posObjects);
		
		changingObjectsSize = changingObjects.Count;
		
		seenObjects = new bool[changingObjectsSize];
		nextChangeTimes = new float[changingObjectsSize];
		changeCounts = new int[changingObjectsSize];
		isRightObjects = new bool[changingObjectsSize];
		selectedObjects = new List<GameObject> ();
		
		for (int i = 0; i < changingObjects.Count; i++) 
		{	
			seenObjects[i] = false;
			isRightObjects[i] = false;
			changeCounts[i] = 0;
			nextChangeTimes [i] = Time.time + util.BeginDelay;
		}
		
		if (changingObjectsSize != 0)
			changingObject = changingObjects [0];
		else
			Debug.LogWarning ("No objects changing!!!");

		if (UIAnchor == null)
			Debug.LogError ("No UIAnchor attached to variable!");
	}
	
	
	/// <summary>
	/// In this level, changes objects in house: flickers, colorchange, or repositions it.
	/// </summary>
	private void Change()
	{
		int j = 0;
		foreach (GameObject obj in changingObjects)
		{
			if (!obj.GetComponent<Renderer>().isVisible && seenObjects[j] && 
			    !selectedObjects.Contains(obj) && (nextChangeTimes[j] < Time.time))
			{	
				bool hasChanged = true;
				switch (obj.tag)
				{
				case "flicker":
					Flicker (obj);
					break;
				case "color":
					RecolorObject (obj);
					break;
				case "position":
					hasChanged = RepositionObject (obj);
					break;
				default:
					break;
				}
				if (hasChanged)
				{
					nextChangeTimes [j] = Time.time + secondsBetweenChanges;
					seenObjects[j] = false;
					changeCounts [j]++;
				}
			}
			j++;
		}
	}
	
	private void Flicker(GameObject obj)
	{
		Color color = obj.GetComponent<Renderer>().material.color;
		int alpha = 0;
		if (color.a == 0)
		{
			alpha = 1;
			ChangeShader (obj, dictObjectMaterial [obj]);
		}
		else
			ChangeShader (obj, transdiffShader);

		obj.GetComponent<Renderer>().materials = ChangeAlpha(obj, alpha);
	}
	
	private void RecolorObject (GameObject obj)
	{
		Color oldColor = obj.GetComponent<Renderer>().material.color;
		Color newColor = dictColorCB [obj.name];
		dictColorCB[obj.name] = oldColor;
		
		obj.GetComponent<Renderer>().material.color = newColor;
		
		dictObjectMaterial [obj] = GetObjectShaderList (obj);
	}
	
	/// <summary>
	/// Exchange positions between OriginalObj and positionedObj and swaps their data.
	/// </summary>
	/// <param name="obj">Object that was looked at.</param>
	private bool RepositionObject (GameObject obj)
	{
		GameObject objectWithPos = dictPosChangingObjects[obj.name];
		if (objectWithPos.GetComponent<Renderer>().isVisible) // NOT TO CHANGE IN FRONT OF CAMERA
			return false;

		// save data
		Vector3 objPos    = obj.transform.position;
		Vector3 objPosPos = dictPosCB[obj.name];
		
		// change positions
		obj.transform.position = objPosPos;
		objectWithPos.transform.position = objPos;

		// update dictionary
		dictPosCB[obj.name] = objPos;
		return true;
	}

	private void CheckObjectSeen ()
	{
		int j = 0;
		foreach (bool seen in seenObjects)
		{
			if (!seen)
			{
				GameObject changingObject = changingObjects [j];

				if (changingObject.GetComponent<Renderer> ().isVisible)
					seenObjects [j] = true;
			}
			j++;
		}		
	}

	/// <summary>
	/// Changes object material shader to param newShader 
	/// </summary>
	/// <returns>The new material.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="newShader">New shader.</param>
	private Material[] ChangeShader (GameObject obj, Shader newShader)
	{
		if (obj != null)
		{
			Material[] mats = obj.GetComponent<Renderer>().materials;
			int j = 0;
			foreach (Material mat in mats)
			{
				mat.shader = newShader;
				mats[j] = mat;
				j++;
			}
			obj.GetComponent<Renderer>().materials = mats;
			return mats;
		}
		Debug.LogWarning ("object for some reason null.");
		return null;
	}

	private Material[] ChangeShader (GameObject obj, List<Shader> shaders)
	{
		if (obj != null)
		{
			Material[] mats = obj.GetComponent<Renderer>().materials;
			int j = 0;
			foreach (Material mat in mats)
			{
				mat.shader = shaders [j] ;
				mats[j] = mat;
				j++;
			}
			obj.GetComponent<Renderer>().materials = mats;
			return mats;
		}
		Debug.LogWarning ("object for some reason null.");
		return null;
	}

	/// <summary>
	/// Flicker functionality. Change alpha of object in the scene from 0 to 1
	/// and vice versa.
	/// </summary>
	/// <param name="obj">Flickering object.</param>
	/// <param name="alpha">Alpha.</param>
	private Material[] ChangeAlpha (GameObject obj, int alpha)
	{
		Color color;
		Material[] mats = obj.GetComponent<Renderer>().materials;
		int j = 0;
		foreach (Material mat in mats)
		{
			color = mat.color;
			color.a = alpha;
			mat.color = color;
			mats[j] = mat;
			j++;
		}
		return mats;
	}
	
	/// <summary>
	/// Uses raycast from middle of head and computes if there is an object there.
	/// If object is on the line for a long enough period of time, we could say that
	/// her decided participant will select an object.
	/// </summary>
	private void SelectObject ()
	{
		Vector3 middleHeadPos = UIAnchor.position;
		Vector3 fwdDirection = Vector3.forward;
		fwdDirection = UIAnchor.rotation *  fwdDirection * 10;
		Vector3 fwdDirectionCalculated =  middleHeadPos + fwdDirection;
		RaycastHit hit = new RaycastHit ();

		// compute is there any object to select
		if ( Physics.Linecast (middleHeadPos, fwdDirectionCalculated, out hit) )
		{
			// next line needed so that while last object is being looked at next line doesn't overwrite the last object.
			if (lastObject == hit.collider.gameObject)
				frameCount ++;
			else
			{
				lastObject = hit.collider.gameObject;
				if (selectedObj != null)
				{
					// if different object is looked at selection should be deselected (reset parameters to default)
					if (isObjSelected)
					{
						frameCount = 0;
						isObjSelected = false;
						if (selectedObjects.Contains (selectedObj))
						{
							AddNewMatToSelectObjectDictionary ();
							ChangeShader (selectedObj, selectedObjShader);
							Debug.Log ("change shader to selected obj: " + dictSelectedObjMaterial [selectedObj] [0].name);
						}
						else
						{
							ChangeShader (selectedObj, dictSelectedObjMaterial [selectedObj]);
						}
					}
				}
			}
		}
		
		// if object was visible a long enough period, we can select it. Though don't select 'Untagged' objects or BASE object
		if (frameCount >= framesToToggle && !lastObject.CompareTag ("Untagged") && !lastObject.CompareTag("base")) 
		{
			selectedObj = lastObject;
			AddNewMatToSelectObjectDictionary ();
			ChangeShader (selectedObj, outlineShader);
			isObjSelected = true;
		}
		
		// if object is selected and confirm key has been pressed then highlight object and save its index in array
		if (isObjSelected && inputCtrl.IsConfirmKeyPressed && !inputCtrl.IsReadyForNextLvl)
		{
			inputCtrl.IsConfirmKeyPressed = false;
			// reset
			frameCount = 0;
			isObjSelected = false;
			isObjSelectingEnabled = false;
			
			// if object is already highlighted, then its now uncliked so we remove it from list. Thuss making participant able to select a different object
			if (selectedObjects.Contains (selectedObj))
			{
				selectedObjects.Remove (selectedObj);
				ChangeShader (selectedObj, dictSelectedObjMaterial [selectedObj]);
			}
			else
			{
				selectedObjects.Add (selectedObj);
				AddNewMatToSelectObjectDictionary ();
				// change material to cyanish color for better visibility.
				ChangeShader (selectedObj, selectedObjShader);
			}
			selectedObjLength = selectedObjects.Count;
			
			// update true, false array when new clicked object is found in list changingobject.
			int selectedObjInstanceID = selectedObj.GetComponent<Collider>().GetInstanceID();
			int k = 0;
			foreach (GameObject obj in changingObjects)
			{
				if (selectedObjInstanceID == obj.GetComponent<Collider>().GetInstanceID())
				{
					isRightObjects[k] = !isRightObjects[k];
					break;
				}
				k++;
			}

			// after confirmed selection show confirm message and disable selection mode
			UI.DisplayCrosshair = false;
			UI.ShowObjSelectInfo = false;
			UI.ShowConfirmDiag = true;
		}
	}

	public void ShowCorrectObjects ()
	{
		foreach (GameObject obj in changingObjects)
		{
			ChangeShader (obj, selectedObjShader);
		}
	}


	/// <summary>
	/// After level time is up and participant has not still decided if he wants to
	/// answer to quiz. Deselect current selected object. (if it was not confirmed)
	/// </summary>
	public void ClearShader ()
	{
		if (selectedObj != null)
		{	
			if (!selectedObjects.Contains (selectedObj))
			{
				selectedObj.GetComponentInChildren<Renderer> ().materials = ChangeShader (selectedObj, dictSelectedObjMaterial [selectedObj]);
				Debug.Log (dictSelectedObjMaterial [selectedObj] [0].name);
			}
			frameCount = 0;
		}
	}

	private Material[] AddNewMatToSelectObjectDictionary ()
	{
		string shaderName = selectedObj.GetComponentInChildren<Renderer> ().material .shader.name;
		if (shaderName.Equals (outlineShader.name) || shaderName.Equals (selectedObjShader.name))
			return null;

		Debug.Log(shaderName + " swap!");
		Material[] mats = selectedObj.GetComponentInChildren<Renderer> ().materials;
		Debug.Log (mats [0].shader.name);

		if (dictSelectedObjMaterial.ContainsKey (selectedObj))
			dictSelectedObjMaterial [selectedObj] = GetObjectShaderList (selectedObj);
		else
			dictSelectedObjMaterial.Add (selectedObj, GetObjectShaderList (selectedObj));
	
		return mats;
	}

	private List<Shader> GetObjectShaderList (GameObject obj)
	{
		Material[] mats = obj.GetComponentInChildren<Renderer> ().materials;
		List<Shader> shaders = new List<Shader> ();
		foreach (Material mat in mats)
		{
			shaders.Add (mat.shader);
		}
		return shaders;
	}

	/// <summary>
	/// Gets a value indicating whether this instance is obj selected.
	/// </summary>
	/// <value><c>true</c> if this instance is obj selected; otherwise, <c>false</c>.</value>
	public bool IsObjSelected {
		get {
			return isObjSelected;
		}
		set {
			isObjSelected = value;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is obj selecting enabled.
	/// </summary>
	/// <value><c>true</c> if this instance is obj selecting enabled; otherwise, <c>false</c>.</value>
	public bool IsObjSelectingEnabled {
		get {
			return isObjSelectingEnabled;
		}
		set {
			isObjSelectingEnabled = value;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is changing paused.
	/// </summary>
	/// <value><c>true</c> if this instance is changing paused; otherwise, <c>false</c>.</value>
	public bool IsChangingPaused {
		get {
			return isChangingPaused;
		}
		set {
			isChangingPaused = value;
		}
	}

	/// <summary>
	/// Gets or sets the selected objects.
	/// </summary>
	/// <value>The selected objects.</value>
	public List<GameObject> SelectedObjects {
		get {
			return selectedObjects;
		}
		set {
			selectedObjects = value;
		}
	}

	/// <summary>
	/// Gets or sets the is right objects.
	/// </summary>
	/// <value>The is right objects.</value>
	public bool[] IsRightObjects {
		get {
			return isRightObjects;
		}
		set {
			isRightObjects = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the changing objects.
	/// </summary>
	/// <value>The changing objects.</value>
	public List<GameObject> ChangingObjects {
		get {
			return changingObjects;
		}
		set {
			changingObjects = value;
		}
	}

	/// <summary>
	/// Gets or sets the change counts.
	/// </summary>
	/// <value>The change counts.</value>
	public int[] ChangeCounts {
		get {
			return changeCounts;
		}
		set {
			changeCounts = value;
		}
	}

	/// <summary>
	/// Gets the changing objects size.
	/// </summary>
	/// <value>The changing objects size.</value>
	public int ChangingObjectsSize {
		get {
			return changingObjectsSize;
		}
	}

	/// <summary>
	/// Gets the selected object length.
	/// </summary>
	/// <value>The length of the selected object.</value>
	public int SelectedObjLength {
		get {
			return selectedObjLength;
		}
	}

	/// <summary>
	/// Gets or sets the dic color CB.
	/// </summary>
	/// <value>The dic color CB.</value>
	public Dictionary<string, Color> DicColorCB {
		get {
			return dictColorCB;
		}
		set {
			dictColorCB = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the dic position CB.
	/// </summary>
	/// <value>The dic posiyion CB.</value>
	public Dictionary<string, Vector3> DicPosCB {
		get {
			return dictPosCB;
		}
		set {
			dictPosCB = value;
		}
	}

	/// <summary>
	/// Gets or sets the score for right answers.
	/// </summary>
	/// <value>The score right answers.</value>
	public int ScoreRightAnswers {
		get {
			return scoreRightAnswers;
		}
		set {
			scoreRightAnswers = value;
		}
	}

	/// <summary>
	/// The total amount of given answers.
	/// </summary>
	/// <value>The score total answers.</value>
	public int ScoreTotalAnswer {
		get {
			return scoreTotalAnswer;
		}
		set {
			scoreTotalAnswer = value;
		}
	}

}
