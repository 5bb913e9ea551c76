/*
 * Tracks a menu cursor and a pause flag from the keyboard: S and W move selector through
 * 1..buttonsCount with wraparound, and X toggles paused.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {
	public GameObject PUI;
	public bool paused;
	public int buttonsCount = 5;
	public int selector = 1;
	// Use this for initialization
	void Start () {
		selector = 1;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp (KeyCode.S))
		{
			// With buttonsCount 5, S from 5 wraps to 1 and W from 1 wraps to 5.
			if (selector < buttonsCount)
			{
				selector = selector + 1;
			}
			else
			{
				selector = 1;
			}
		}

		if (Input.GetKeyUp (KeyCode.W))
		{
			if (selector > 1) 
			{ 
				selector = selector - 1;

			} 
			else
			{
				selector = buttonsCount;
			}
		}
		//pause
		if (Input.GetKeyDown (KeyCode.X) ) {
			paused = !paused;
		}
		if (paused) {

		}
		if (!paused) {

		}
		
	}
}
