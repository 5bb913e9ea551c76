/*
 * Runs a yes/no recognition test that shows one object at a time on a placement object and records
 * the player's answer to each. triggerYesNoButtons stores the seen and candidate name lists and
 * shows the first object. TriggerYes or TriggerNo classifies the shown name as a hit, false alarm,
 * miss or correct rejection, removes it from the candidates and shows the next. Each frame, Update
 * casts a ray from UIAnchor, colours the yes or no button it hits, answers on a key press, and
 * times how long the object has been shown. When the candidates run out, or TriggerEnd is called,
 * the placement is hidden and one summary line is appended to the log.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

/* Yes No component links MonoBehavior to GUI Buttons */
public class YesNo : MonoBehaviour {

    /* Public fields in inspector */
    public float heightFromPlacement = 0.1f;
    public string instructions = "Do like this...";
    public bool useRandomObjects = true;
    public float visionDistance = 2f; // Vision distance for raycast from UIAnchor
    public KeyCode Key = KeyCode.Mouse0; // Keycode for identificator press
    public string expName = string.Empty;
    public bool rotating;

    private float startTime;
    private float currentTime;
    private float waitTime;
    private bool objIsVisible;
    private GameObject childObject;
    private string pickUpObj;
    private List<string> objectsThatUserSaw = new List<string>();
    /// <summary>
    /// Holds the remaining candidate names and is the same list instance passed to
    /// triggerYesNoButtons, so each answer removes a name from the caller's list too.
    /// </summary>
    private List<string> objects = new List<string>();
    private GameObject placement;
    private Dictionary<string, string> originalObjects = new Dictionary<string, string>();
    private List<string> listObjectsMiss = new List<string>();
    private List<string> listObjectsHit = new List<string>();
    private List<string> listObjectsCorrectlyRej = new List<string>();
    private List<string> listObjectsFalseAlarm = new List<string>();
    private MEMExpManager expManager;
    private string expTag;
    private string levelObjects = "LevelObjects/";
    /// <summary>
    /// Start replaces only the default that matches the test mode with a folder named by the
    /// experiment tag.
    /// </summary>
    private string expResultPath = "Results/Main/";
    private string expResultTestPath = "Results/Test/";
    private int distractorsCount;
    public Transform UIAnchor;
    private Image button;

    // Use this for initialization
    void Start () {
        expManager = FindObjectOfType<MEMExpManager> ();

        expTag = expManager.TextTag;

        if (SharedVariables.testModeActivated) {
            expResultTestPath = "Results/Test/" + expTag + "/";
        } else {
            expResultPath = "Results/Main/" + expTag + "/";
        }
    }
	
	// Update is called once per frame
	void Update () {
        // startTime is reset while no object exists and after each answer, so waitTime measures
        // how long the current object has been up. An object shown at 10.0 and answered at 10.8
        // gives a waitTime of 0.8, and the answer is ignored.
        currentTime = Time.time;
        waitTime = currentTime - startTime;
        if (childObject == null) {
            objIsVisible = false;
            startTime = currentTime;
        } else {
            objIsVisible = true;
        }
        if (UIAnchor != null) {
            Vector3 rayOrigin = UIAnchor.position;
            Vector3 rayDirection = Vector3.forward;
            rayDirection = UIAnchor.rotation * rayDirection * visionDistance;
            Vector3 rayEnd = rayOrigin + rayDirection;
            Debug.DrawLine (rayOrigin, rayEnd);
            RaycastHit rayHit = new RaycastHit ();
            if (Physics.Linecast (rayOrigin, rayEnd, out rayHit)) {
                Identification[] ids = rayHit.collider.GetComponents<Identification> ();
                Identification noId = null;
                Identification yesId = null;

                // Only Identification components on the hit collider's own GameObject count; if
                // both tags are present, yes wins.
                foreach (Identification id in ids) {
                    if (id.tags.Contains ("yes")) {
                        yesId = id;
                    } else if (id.tags.Contains ("no")) {
                        noId = id;
                    }
                }

                // previous holds the image highlighted last frame, so it returns to white when the
                // ray moves to the other button or to a collider without a button.
                Image previous = button;
                button = null;
                if ( yesId != null ) {
                    button = yesId.GetComponentInChildren<Image> ();
                    if (button.color != Color.green) {
                        button.color = Color.green;
                    }

                    if (Input.GetKeyDown (Key)) {
                        TriggerYes ();
                    }

                } else if (noId != null) {
                    button = noId.GetComponentInChildren<Image> ();
                    if (button.color != Color.red) {
                        button.color = Color.red;
                    }

                    if (Input.GetKeyDown (Key)) {
                        TriggerNo ();
                    }
                }
                if (previous != null && previous != button) {
                    previous.color = Color.white;
                }
            } else {
                // button is kept rather than cleared here, so it becomes previous on the next hit
                // and is reset to white then if needed.
                if (button != null) {
                    if (button.color != Color.white) {
                        button.color = Color.white;
                    }
                }
            }
        } else {
            Debug.LogWarning ("UIAnchor null for some reason!");
        }
    }

    public Dictionary<string, string> OriginalObjects {
        set { this.originalObjects = value; }
        get { return this.originalObjects; }
    }

    /* Show next object if there is one */
    private void nextObject () {
        // Answered names are removed from objects, so random picking never repeats an object; with
        // useRandomObjects off, names are shown in list order.
        if (useRandomObjects && objects.Count > 0) {
            pickUpObj = objects [Random.Range (0, objects.Count)];
            ShowObject ();
        } else if (objects.Count > 0) {
            pickUpObj = objects [0];
            ShowObject ();
        } else if (placement.activeSelf) {
            placement.SetActive (false);
            // Save result
            saveResults ();
            Destroy (childObject);
        }
    }

    /* Instantiate respective object to placement and position it */ 
    private void ShowObject () {
        if (childObject != null) {
            Destroy (childObject);
        }
        // A name missing from originalObjects throws here; if Resources.Load finds nothing, no new
        // object is created.
        Object loaded = Resources.Load (levelObjects + originalObjects [pickUpObj]);
        if (loaded != null) {
            childObject = Instantiate (loaded) as GameObject;
            childObject.SetActive (true);
            // Places the object heightFromPlacement above the placement's position; setting the
            // parent afterwards keeps that world position.
            childObject.transform.position = new Vector3 (placement.transform.position.x, 
                placement.transform.position.y + heightFromPlacement, placement.transform.position.z);
            childObject.transform.parent = placement.transform;
            if (rotating) {
                childObject.AddComponent<Rotater> ();
            }
        }
    }

    /* Game object instantiated, text set, ready for CLICKS!! */
    public void triggerYesNoButtons (List<string> correctObj, List<string> obj, GameObject placementObj) {
        placement = placementObj;
        Text instructionText = placement.GetComponentInChildren<Text> ();
        instructionText.text = instructions;
        objectsThatUserSaw = correctObj; 	/* User saw these objects */
        objects = obj;			 			/* There are correct objects (objectsThatUserSaw), plus distractor objects */
        // Counts distractors as candidates minus seen objects, so seen objects are expected to be
        // among the candidates: 10 candidates with 4 seen gives 6.
        distractorsCount = obj.Count - correctObj.Count;
        nextObject ();
    }

    /* Triggered from GameEvents script or inputKey */
    public void TriggerYes () {
        // Both answers require a visible object shown for more than one second, which also blocks
        // the same key press from answering the next object.
        if (objIsVisible && waitTime > 1) {
            if (objectsThatUserSaw.Contains (pickUpObj)) {
                listObjectsHit.Add (pickUpObj);
            } else {
                listObjectsFalseAlarm.Add (pickUpObj);
            }
            objects.Remove (pickUpObj);
            startTime = currentTime;
            nextObject ();
        }
    }

    /* Triggered from GameEvents script or inputKey */
    public void TriggerNo () {
        if (objIsVisible && waitTime > 1) {
            startTime = currentTime;
            if (objectsThatUserSaw.Contains (pickUpObj)) {
                listObjectsMiss.Add (pickUpObj);
            } else {
                listObjectsCorrectlyRej.Add (pickUpObj);
            }
            objects.Remove (pickUpObj);
            startTime = currentTime;
            nextObject ();
        }
    }

    /* Triggered by GameEvents script */
    public void TriggerEnd () {
        // A Unity object tests false when null or destroyed, so this is skipped before
        // triggerYesNoButtons has run and after the test has already been saved.
        if (placement && placement.activeSelf) {
            placement.SetActive (false);
            saveResults ();
            Destroy (childObject);
        }
    }

    private void saveResults () {
        string resultPath = expResultPath;
        if (SharedVariables.testModeActivated) {
            resultPath = expResultTestPath;
        }
        string datetime = string.Format("{0:yy-MM-dd HH.mm.ss}", System.DateTime.Now);
        string path = resultPath + expTag + " - General results.log";
        string envName = expManager.DictEnvInfo [expManager.DictTestRefToEnv [expManager.CurrentEnvName ()]];
        int order = expManager.TestOrder;
        // Same twelve-field layout as the forced-choice test, with "Recognition Yes/No" as the
        // label and the four answer counts at the end.
        File.AppendAllText (path, string.Format ("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}\r\n", 
        				"NA", expManager.TimeExpStart, envName, order, "Recognition Yes/No", "NA", 
        				distractorsCount, (Time.time - expManager.TimeTestStart), listObjectsHit.Count, 
        				listObjectsFalseAlarm.Count, listObjectsMiss.Count, listObjectsCorrectlyRej.Count));
    }
}
