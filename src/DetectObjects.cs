/*
 * Each frame casts a line forward from UIAnchor and records, once each, the names of hit Units
 * flagged groundObject or smallObject, exposing that same list through a getter and property.
 */
using UnityEngine;
using System.Collections.Generic;


public class DetectObjects : MonoBehaviour {
	
	public Transform UIAnchor;
	public float visionDistance = 7f;

	// names of objects the user has looked at
	List<string> objectsThatUserSaw = new List<string>();
	void Update () {
		RaycastHit hit;
		Vector3 point1 = UIAnchor.position;
		// With visionDistance 7 the segment is 7 units along the anchor's facing.
		Vector3 direct = UIAnchor.rotation * Vector3.forward * visionDistance;
		Vector3 point2 = point1 + direct;
		Debug.DrawLine(point1, point2);
		// Only the first collider hit counts, so objects behind it are never recorded.
		if (Physics.Linecast(point1, point2, out hit))
		{
			Unit hitUnit = hit.collider.GetComponent<Unit>();
			if (hitUnit != null){
				if (hitUnit.groundObject || hitUnit.smallObject ){
					// Units sharing a name are recorded once.
					if (!objectsThatUserSaw.Contains(hitUnit.name)){
						objectsThatUserSaw.Add(hitUnit.name); 
					}
				}
			
			}
		}

	}

	public List<string> getObjectsThatTheUserSaw(){ 
		return objectsThatUserSaw;
	}
	public List<string> ObjectsThatUserSaw {
		get {return objectsThatUserSaw;}
		set {objectsThatUserSaw = value;}
	}
}
