/*
 * Counts trigger entries on its collider and logs each entry together with the parent's name. At
 * start it gathers every object tagged "addedObject".
 */
using UnityEngine;
using System.Collections.Generic;

public class Trigger : MonoBehaviour {
	public List<GameObject> listOfObjects, retrn;
	public int luger;
	// Use this for initialization
	void Start () {
		listOfObjects = new List<GameObject> ();
		listOfObjects.AddRange (GameObject.FindGameObjectsWithTag ("addedObject"));
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log (retrn.Count);
	}

	void OnTriggerEnter(Collider c)
	{
		// The count only grows; nothing in this class resets it.
		luger++;
		Debug.Log ("Tag: " + c.gameObject.tag + ", name: " + c.name + " luger: " + luger + transform.parent.name);
	}
}
