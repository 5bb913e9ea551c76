/*
 * Marks a connection point on a room. It carries tags, an availability flag and the door objects
 * shown or hidden there. It can display a small black marker cube and draws editor gizmo axes at
 * its position.
 */
using UnityEngine;

public class Exit : MonoBehaviour {

	public bool isAvailable = true;
	public string[] tags; 
	public bool isSmall;
	public GameObject[] doors;

	LineRenderer blue;
	GameObject cube;
   
    /// <summary>
    /// The cube is created once and parented to this exit; later calls only re-enable it.
    /// </summary>
    public void showExit(){
		if(cube == null){

			// show exit_marker-Cube:
			cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
			cube.transform.localScale = new Vector3(0.25F, 0.25F, 0.25F);
			cube.transform.position = transform.position;

			cube.gameObject.GetComponent<Renderer>().material.color = Color.black;

			cube.name = "exit_marker";

			cube.transform.parent = this.transform;

		}
		else if(cube != null){
			cube.SetActive(true);
		}
	}

    /// <summary>
    /// Assumes showExit has already created the marker.
    /// </summary>
    public void dontShowExit()
    {
        cube.SetActive(false);
    }

  	void OnDrawGizmos(){
  		float length = 1;

  		Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * length);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position-transform.right * length);
        Gizmos.DrawLine(transform.position, transform.position+transform.right*length);

        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + Vector3.up * length);

		Gizmos.color = Color.black; 
		Gizmos.DrawCube(transform.position,new Vector3(0.125F,0.125F,0.125F));
	}

    /// <summary>
    /// Sets the active state of every door object; EnvironmentGeneration passes false for exits
    /// that share a position.
    /// </summary>
    public void ToggleDoors(bool active)
    {
        foreach (GameObject door in doors)
        {
            door.SetActive(active);
        }
    }

	public GameObject GetCube(){
		return cube;
	}

}
