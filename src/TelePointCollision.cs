/*
 * Turns off teleEnabled on the Player-tagged object's telePortationScript whenever any collider
 * enters this trigger.
 */
using UnityEngine;

public class TelePointCollision : MonoBehaviour {

	private GameObject player;

	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player");
	}

	void OnTriggerEnter (Collider col){
		player.GetComponent<telePortationScript>().teleEnabled = false;
	}
}
