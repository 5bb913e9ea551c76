/*
 * Keeps a list of objects tagged addedObject that lie inside a view cone in front of this
 * transform and are being rendered. Start launches a coroutine that rebuilds visibleTargets every
 * 0.2 seconds, so readers may see a list up to that old.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldOfView : MonoBehaviour {
	
	public float viewRadius;
	[Range(0, 360)]
	public float viewAngle;
	[HideInInspector]
	public List<Transform> visibleTargets = new List<Transform>();
	
	void Start() {
		StartCoroutine ("FindTargetsWithDelay", .2f);
	}

	IEnumerator FindTargetsWithDelay(float delay) {
		while (true) {
			yield return new WaitForSeconds (delay);
			FindVisibleTargets ();
		}
	}
	
	void FindVisibleTargets() {
		visibleTargets.Clear ();
		Collider[] targetsInViewRadius = Physics.OverlapSphere (transform.position, viewRadius);
		
		for (int i = 0; i < targetsInViewRadius.Length; i++) {
			Transform target = targetsInViewRadius [i].transform;
			Vector3 dirToTarget = (target.position - transform.position).normalized;
			// Half the angle on each side of forward: with viewAngle 90, targets within 45 degrees
			// pass.
			if (Vector3.Angle (transform.forward, dirToTarget) < viewAngle / 2) {
				float distToTarget = Vector3.Distance (transform.position, target.position);
				// A collider without a Renderer makes GetComponent return null and throw here; the
				// catch logs it and moves on.
				try { 
					if (target.GetComponent<Renderer> ().isVisible) {
							if (target.tag == "addedObject") {
								// Several colliders on one object share a transform, so this check
								// keeps the object listed once.
								if (!visibleTargets.Contains (target)) {
									visibleTargets.Add (target);
								}   
						}
					}
				} catch (System.Exception) {
					Debug.Log ("object " + target.name + "acting up");
				}
			}
		}
	}
	
	/// <summary>
	/// Heading on the horizontal plane: 0 degrees gives (0,0,1) and 90 gives (1,0,0); a local angle
	/// is first offset by this transform's yaw.
	/// </summary>
	public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal) {
		if (!angleIsGlobal) {
			angleInDegrees += transform.eulerAngles.y;
		}
		return new Vector3 (Mathf.Sin (angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
	}
}
