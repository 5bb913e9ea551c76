/*
 * On the first collider to enter this trigger, moves the player to the teleOut object's x and z
 * while keeping its height; both colliders are then disabled so it fires once.
 */
using UnityEngine;

public class teleporterEnter : MonoBehaviour {
	GameObject outPort;
	GameObject player;

	bool used;

	// Use this for initialization
	void Start () {
		outPort = GameObject.FindGameObjectWithTag("teleOut");
		player = GameObject.FindGameObjectWithTag ("Player");

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other){
		if(!used){
			used = true;
			GetComponent<BoxCollider>().enabled = false;
			outPort.GetComponent<BoxCollider>().enabled = false;
			player.transform.position = new Vector3 ( outPort.transform.position.x, player.transform.position.y, outPort.transform.position.z);
		}
	}

}
