/*
 * When two units carrying this component overlap while the shared static flag is on, the whole
 * environment is regenerated with the same room set.
 */
using UnityEngine;

public class UnitCollisionList : MonoBehaviour {

	public static bool checkCollision = false;

	void OnTriggerEnter(Collider other){
		if(other.GetComponent<UnitCollisionList>()){
			if(checkCollision){
				EnvironmentGeneration gen = FindObjectOfType<EnvironmentGeneration>();
				UIRoomBuilder ui = FindObjectOfType<UIRoomBuilder>();

				gen.PrepareToGenerateEnvironment(ui.GetRoomsCount(), gen.RoomsToUse);
			}
		}
	}
	
}
