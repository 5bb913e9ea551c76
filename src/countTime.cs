/*
 * Shows the elapsed level time in whole seconds on this object's TextMesh, or the time left from
 * 60 seconds when countDown is set.
 */
using UnityEngine;

public class countTime : MonoBehaviour {

	public GameObject textMesh;
	public bool countDown ;
	public string textBeforeTime = "Time: ";

	private float levelDuration = 60f;



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float timer;
		if(countDown)
		{
		     // For example, at 12.4 seconds this shows "Time: 47", and after 60 seconds the value
		     // goes negative.
		     timer = levelDuration - Time.timeSinceLevelLoad;
		}
		else
		{
			timer = Time.timeSinceLevelLoad;
		}
		GetComponent<TextMesh> ().text =  textBeforeTime  + Mathf.FloorToInt(timer);

	}
}
