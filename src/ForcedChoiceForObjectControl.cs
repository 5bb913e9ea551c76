/*
 * Runs a recognition test in which previously seen objects and distractors are spawned at given
 * connection points, and the player marks the ones they recognise by looking at them and pressing
 * a key. StartControl loads each named prefab through the OriginalObjects map, attaches it to a
 * connection, and files its Unit as seen or distractor. Each frame, Update casts a ray from
 * UIAnchor and toggles the chosen state and outline shader of the Unit it hits. The submit key or
 * TriggerEnd runs Control once, guarded by the shared first flag. Control sorts the choices into
 * hits, false alarms, misses and correct rejections, and appends one summary line to a log file.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI; // UI Library
using System.IO;

public class ForcedChoiceForObjectControl : MonoBehaviour {

	public Shader outlineShader;
	public Shader defaultShader;
	public Transform UIAnchor;
	public GameObject canvas;
	public string expName = string.Empty;
	public string instructions = "None needed!";
	public bool randomize = true;
	public float visionDistance = 5f;
	public KeyCode registrationKey = KeyCode.Mouse0;
	public KeyCode SubmitKey = KeyCode.Return;
	/// <summary>
	/// Prefab names from originalObjects are appended to this prefix and loaded with
	/// Resources.Load, so the prefabs must sit in this folder under a Resources directory.
	/// </summary>
	private string levelObjects = "LevelObjects/";
    private string expResultPath = string.Empty;
    private string expResultTestPath = string.Empty;
    private string expTag = string.Empty;
    private bool controlStarted;
    /// <summary>
    /// Shared by the submit-key path in Update and by TriggerEnd, so Control and SaveResults run at
    /// most once whichever comes first.
    /// </summary>
    private bool first = true;
    private string initialObjectsThatUserSaw;
    private string initialDistractors;
    private List<Unit> correctObjects = new List<Unit>();
    private List<Unit> incorrectObjects = new List<Unit>();
    private List<Unit> chosenToBeCorrect = new List<Unit>();
    private List<Unit> correctlyChosen = new List<Unit>();
    private List<Unit> incorrectlyChosen = new List<Unit>();
    private List<Unit> listObjectsMiss = new List<Unit>();
    private List<Unit> listObjectsHit = new List<Unit>();
    private List<Unit> listObjectsCorrectlyRej = new List<Unit>();
    private List<Unit> listObjectsFalseAlarm = new List<Unit>();
    private int distractorsCount;
    /// <summary>
    /// Maps the object names used in the seen and distractor lists to prefab names; it must be set
    /// before StartControl, whose indexer throws on a missing key.
    /// </summary>
    private Dictionary<string, string> originalObjects = new Dictionary<string, string>();
    private MEMExpManager expManager;

	// Use this for initialization
	void Start () {
        expManager = FindObjectOfType<MEMExpManager> ();
        // Both shaders are looked up here, so any shader assigned in the inspector is replaced.
        defaultShader = Shader.Find ("Standard");
        outlineShader = Shader.Find ("Outlined/Silhouetted Bumped Diffuse");

        expTag = expManager.TextTag;

        // Only one of the two result paths is filled, and SaveResults picks between them by the
        // same flag, so the flag must not change during a test.
        if (SharedVariables.testModeActivated) {
            expResultTestPath = "Results/Test/" + expTag + "/";
        } else {
            expResultPath = "Results/Main/" + expTag + "/";
        }
        Debug.Log ("Anchor: " + UIAnchor);
	}
	
	// Update is called once per frame
	void Update () {
		if (UIAnchor != null) {
			Vector3 rayOrigin = UIAnchor.position;
			Vector3 rayDirection = Vector3.forward;
			// Rotating the forward axis by the anchor's rotation and scaling it gives a segment of
			// visionDistance along the anchor's facing; with an unrotated anchor and
			// visionDistance 5, the end is 5 units along +z.
			rayDirection = UIAnchor.rotation * rayDirection * visionDistance;
			Vector3 rayEnd = rayOrigin + rayDirection;
			Debug.DrawLine (rayOrigin, rayEnd);
			RaycastHit rayHit = new RaycastHit ();
			// Linecast reports the first collider on the segment, so an object hidden behind
			// another cannot be selected.
			if (Physics.Linecast (rayOrigin, rayEnd, out rayHit)) {
				GameObject foundObj = rayHit.collider.gameObject;
				// The Unit must be on the collider's own GameObject; a hit on a child collider
				// without a Unit selects nothing.
				Unit unit = foundObj.GetComponent<Unit> ();
				if (unit != null) {
					// Correct selection if key pressed
					if (controlStarted && Input.GetKeyDown (registrationKey)) {
						// A second press on a chosen Unit deselects it, which keeps
						// chosenToBeCorrect in step with the isChosen flags.
						if (unit.isChosen == true) {
							unit.isChosen = false;
                            chosenToBeCorrect.Remove (unit);
							ChangeShader (foundObj, defaultShader);
						} else {
							unit.isChosen = true;
                            chosenToBeCorrect.Add (unit);
							ChangeShader (foundObj, outlineShader);
						}
					}
				}
			}
		}

		// Trigger Results at end time
		if (controlStarted && Input.GetKeyDown (SubmitKey)) {
            if (first) {
                first = false;
                Control ();
                // TimeIsUp is sent to a child PlayerManager only on the submit-key path;
                // TriggerEnd skips it.
                PlayerManager playerControlManager = GetComponentInChildren<PlayerManager>();
                if (playerControlManager != null) {
                    playerControlManager.TimeIsUp ();
                }
            }
		}
	}

    public void TriggerEnd () {
        if (first) {
            first = false;
            Control ();
        }
    }

    public Dictionary<string, string> OriginalObjects {
        set { originalObjects = value; }
        get { return originalObjects; }
    }

	/// <summary>
	/// connections is indexed by position in the shuffled list, so it needs at least as many
	/// entries as seen objects plus distractors.
	/// </summary>
	public void StartControl( List<string> objectsThatUserSaw, List<string> distractors, Innerconnection[] connections ) {
        Debug.Log ("Starts control!!");
		if (canvas.activeSelf) {
			canvas.GetComponentInChildren<Text>().text = instructions;
		}
        initialObjectsThatUserSaw = string.Join(",", objectsThatUserSaw.ToArray());
        initialDistractors = string.Join(",", distractors.ToArray());
        controlStarted = true;
        List<string> all = new List<string>();
        all.AddRange(objectsThatUserSaw);
        // The distractor count is taken before shuffling and is written to the results line.
        distractorsCount = distractors.Count;
        Debug.Log (distractorsCount);
        all.AddRange(distractors);
		if (randomize) {
			shuffle(all);
		}
        Debug.Log ("All objects count: " + all.Count);
        for (int i = 0; i < all.Count; i++) {
            Debug.Log (all[i]);
            Debug.Log (originalObjects.ContainsKey (all [i]));
            Debug.Log (string.Join (",", originalObjects.Keys.ToArray ()));
            GameObject obj = Instantiate(Resources.Load(levelObjects + originalObjects[all[i]])) as GameObject;
            obj.SetActive(true);

            Connector connector = new Connector ();
            Innerconnection[] connsObj = obj.GetComponentsInChildren<Innerconnection> ();
            // Picks the last Innerconnection that is not small, or falls back to the first one if
            // all are small; a prefab with none throws here.
            Innerconnection connObj = connsObj [0];
            for (int j = 0; j < connsObj.Length; j++) {
                if (!connsObj [j].isSmall) {
                    connObj = connsObj [j];
                }
            }
            connector.joinInnerconnections (connections [i], connObj);

            // A name that appears in both lists counts as seen only.
            if (objectsThatUserSaw.Contains (all [i])) {
                	correctObjects.Add (obj.GetComponentInChildren<Unit> ());
            } else if (distractors.Contains (all [i])) {
                	incorrectObjects.Add (obj.GetComponentInChildren<Unit> ());
            }
        }
	}

    /// <summary>
    /// Fisher–Yates shuffle: Random.Range with int bounds excludes the maximum, so k falls in 0..n.
    /// For three items, n=2 swaps slot 2 with a slot in 0..2, then n=1 swaps slot 1 with a slot in
    /// 0..1.
    /// </summary>
    private void shuffle<T>( IList<T> list ) {
        int n = list.Count;
        while (n > 1) {
            n--;
            int k = Random.Range (0, n + 1);
            T value = list [k];
            list [k] = list [n];
            list [n] = value;
        }
    }

	private void Control() {
        // The test's objects go when it ends; Destroy waits for the frame's end, so SaveResults still reads their names.
        foreach (Unit unit in correctObjects.Concat (incorrectObjects)) Destroy (unit.transform.root.gameObject);
        // Each chosen Unit is removed from its source list, so the leftovers are the unchosen ones
        // and become misses and correct rejections.
        for (int i = 0; i < chosenToBeCorrect.Count; i++) {
            if (correctObjects.Contains (chosenToBeCorrect [i])) {
                listObjectsHit.Add (chosenToBeCorrect [i]);
                correctObjects.Remove (chosenToBeCorrect [i]);
            } else if (incorrectObjects.Contains (chosenToBeCorrect [i])) {
                listObjectsFalseAlarm.Add (chosenToBeCorrect [i]);
                incorrectObjects.Remove (chosenToBeCorrect [i]);
            }
        }
        listObjectsMiss.AddRange (correctObjects);
        listObjectsCorrectlyRej.AddRange (incorrectObjects);
        SaveResults ();
	}

	// Save results to a .log file
    private void SaveResults() {
        string resultPath = expResultPath;
        if (SharedVariables.testModeActivated) {
            resultPath = expResultTestPath;
        }
        string datetime = string.Format("{0:yy-MM-dd HH.mm.ss}", System.DateTime.Now);
        string path = resultPath + expTag + " - General results.log";
        string objHit = GetSavableLine (listObjectsHit);
        string objMiss = GetSavableLine (listObjectsMiss);
        string objCorrRej = GetSavableLine (listObjectsCorrectlyRej);
        string objFalseAl = GetSavableLine (listObjectsFalseAlarm);
        // The environment name comes from two dictionary lookups starting at the current
        // environment name; a missing key at either step throws before anything is written.
        string envName = expManager.DictEnvInfo [expManager.DictTestRefToEnv [expManager.CurrentEnvName ()]];
        int order = expManager.TestOrder;
        // Twelve comma-separated fields: two NA placeholders, the experiment start time, the
        // environment name, the test order, the test label, the distractor count, the seconds
        // since the test started, then the counts of hits, false alarms, misses and correct
        // rejections.
        File.AppendAllText (path, string.Format ("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10},{11}\r\n", 
        				"NA", expManager.TimeExpStart, envName, order, "Recognition Field", "NA", 
        				distractorsCount, (Time.time - expManager.TimeTestStart), listObjectsHit.Count, 
        				listObjectsFalseAlarm.Count, listObjectsMiss.Count, listObjectsCorrectlyRej.Count));
    }

    /// <summary>
    /// Keeps the text before the first '(', so an instance named "Cup(Clone)" becomes "Cup"; an
    /// empty list yields "NA".
    /// </summary>
    private string GetSavableLine (List<Unit> units) {
        string temp = string.Empty;
        string[] names = new string[units.Count];
        for (int i = 0; i < units.Count; i++) {
            names [i] = units [i].name.Split ('(') [0];
        }
        temp = string.Join (",", names);
        if (temp.Equals(string.Empty)) {
            temp = "NA";
        }
        return temp;
    }

	/* Shader of an object is changed */
	private Material[] ChangeShader(GameObject obj, Shader newShader) {
		// Renderer.materials returns this renderer's own material instances, so recolouring one
		// object leaves the others alone. An object without a Renderer reaches the throw below, so
		// every selectable Unit needs a Renderer on the collider's GameObject.
		if (obj != null && obj.GetComponent<Renderer>() != null)  { 
			Material[] materials = obj.GetComponent<Renderer>().materials;
			int counter = 0;
			foreach(Material mat in materials) {
				mat.shader = newShader;
				materials[counter] = mat;
				counter++;
			}
			return materials;
		}
		Debug.Log("Exception!!! Obj: " + obj);
		Debug.Log(obj.name);
		throw new UnityException();
	}



}
