/*
 * Streams a sound file from the Resources/AudioFiles folder under the data path and plays it when
 * the player is within 4 units and nothing blocks the line from this object to the player. The
 * download starts in Start, and Update attaches the clip once the player exists and the download is done.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicScript : MonoBehaviour {
	[SerializeField]
	private string colliderUser;
	private int counter = 0;
	private int range = 4;

	void Start () {
		if (audioPath != null) {
			audioDownload = new WWW ("file://" + Application.dataPath + "/Resources/AudioFiles/" + audioPath);
		}

	}
	void Update()
	{
		if (GameObject.FindGameObjectWithTag ("Player") != null) {
			if (audioDownload != null && audioDownload.isDone && once == true) {
				Debug.LogWarning ("It is loaded");
				audioClip = audioDownload.audioClip;
				audio.clip = audioClip;
				once = false;
			}
			Vector3 player = GameObject.FindGameObjectWithTag ("Player").transform.position;
			Vector3 sObject = this.transform.position;
			Vector3 fwd = player - sObject;

			RaycastHit hit;
			//analyzing if there's a wall between player and the object
			if (Physics.Raycast (sObject, fwd, out hit)) {
				// The ray is cast from this object toward the player, so it hits the player only
				// when no other collider lies between them.
				if (hit.collider.tag == "Player" && (Distance (player, sObject) < range && counter == 0)) {
					Debug.Log ("AUDIO STARTED");
					audio.Play ();
					// Playback is locked after the first trigger once the downloaded clip was
					// attached, or at once when there is no path to download
					if (once == false || audioDownload == null) {
						counter = 1;

					}
				}
			} 
		}
	}


	[SerializeField]
	private AudioSource audio;
	public AudioClip audioClip;
	public string audioPath;

	private bool once = true;

	private RaycastHit hit;

	private WWW audioDownload;

	void playMusic()
	{
		if (once == false) {
			audio.PlayOneShot (audioClip);
		}
	}

	float Distance(Vector3 player, Vector3 sObject){
		return Vector3.Distance (player, sObject);

	}
}
