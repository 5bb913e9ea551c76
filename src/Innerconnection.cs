/*
 * Marks an attach point inside a room or object where ObjectGeneration places items. Tags select
 * which objects fit, isAvailable tracks whether the point is occupied, and isSmall marks points
 * meant for small objects. It can show a marker cube with a blue forward line and draws editor
 * gizmos.
 */
using UnityEngine;

public class Innerconnection : MonoBehaviour {

	public bool isAvailable = true;
	public string[] tags; 
	public bool isSmall;

	LineRenderer blue;
	GameObject cube;
   
    public void showExit(){
		// The cube and line are both built on the first call. The line renderer lives on the cube,
		// so later calls re-enable it through the cube's GameObject.
		if(blue == null && cube == null ){
			// show exit_marker-Cube:
			cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
			cube.transform.localScale = new Vector3(0.25F, 0.25F, 0.25F);
			cube.transform.position = transform.position;

			cube.gameObject.GetComponent<Renderer>().material.color = Color.black;

			cube.name = "exit_marker";

			cube.transform.parent = this.transform;


			// show exitvector:
			float widthStart = 0.05F;
			float widthEnd = 0.05F;
			
			blue = cube.gameObject.AddComponent<LineRenderer>();
			blue.SetWidth(widthStart,widthEnd);
			
			blue.SetVertexCount(2);
			blue.GetComponent<Renderer>().enabled = true;
			
			// The line runs one unit along this point's forward axis, starting at its position.
			float length = 1f;
			blue.material.color = Color.blue;
			
			blue.SetPosition(0, transform.position);
			blue.SetPosition(1, transform.position + transform.forward * length);
		}
		else if(blue != null && cube != null){
			blue.gameObject.SetActive(true);
		}
	}

    public void dontShowExit()
    {
        // Hides the cube, which also holds the line; assumes showExit ran first.
        blue.gameObject.SetActive(false);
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
}
