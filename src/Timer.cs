/*
 * Counts time seconds from startTimer, then shows message for duration seconds and calls TimeIsUp;
 * for example, 60 and 3 show the message at 60 s and end the round at 63 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour {
	public GameObject canvasObject;
	public int time = 60;
	public string message = "Do something...";
	public int duration = 3;

	private PlayerManager playerManager;
	private float initialTime;
	private Text canvasText;

	void Awake(){
		canvasText = canvasObject.GetComponentInChildren<Text>();
		playerManager = GetComponentInChildren<PlayerManager>();
	}

	// Use this for initialization
	void Start () {
		canvasObject.SetActive(false);
		initialTime = -1;
	}

	public void startTimer(){
		canvasObject.SetActive(false);
		initialTime = Time.time;
		Debug.LogWarning("Times starting!");
		Debug.Log(time);
	}

	void Update(){
		// -1 marks a timer not started or already run out, and a time of zero or less disables it.
		if( initialTime != -1 && time>0){

			float currentTime = Time.time;
			if(currentTime >= initialTime+time+duration){
				canvasObject.SetActive(false);
				// Stopped before TimeIsUp, which may start it again for the next stage.
				initialTime = -1;
				playerManager.TimeIsUp();
			}else if(currentTime >=initialTime+time){
				canvasText.text = message;
				canvasObject.SetActive(true);
			}

		}
	}
}
