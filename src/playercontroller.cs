/*
 * Drives a first-person CharacterController: mouse X turns the body and the movement axes walk.
 * Gravity and a grounded jump set the vertical speed, and the Screenshot button writes the
 * camera's render texture to numbered PNG files.
 */
using UnityEngine;
using System.IO;

public class playercontroller : MonoBehaviour {
	
	[SerializeField] private bool smooth_Locomotion = true;
	
	public Camera camera;
	
	private float verticalRotation;
	public float movementSpeed = 5f;
	public float mouseSensitivity = 3f;
	
	private float verticalVelocity;
	public float jumpSpeed = 20;

	private float screenshotCount = 0;
	public string screenshotPath;
	
	private CharacterController characterController;  //charactercontroller component assigned to this gameObject

	// Use this for initialization
	void Start () {
	
		characterController = GetComponent<CharacterController>();
	
	}
	
	// Update is called once per frame
	void Update () {

		float mouseX = Input.GetAxis("Mouse X");
		Vector3 rotation = new Vector3(0,mouseX,0) * mouseSensitivity;

		transform.Rotate(rotation);
		
        // forward
        float horizontalSpeed = Input.GetAxisRaw("Horizontal");
        float verticalSpeed = Input.GetAxisRaw("Vertical");

		Vector3 dirLeftRight = transform.right * horizontalSpeed;
		Vector3 dirFrontBack = transform.forward * verticalSpeed;
		
		//Normalize -> vector combination of forward/back & left/right will have the same magnitude as any individual component
		Vector3 motion = (dirFrontBack + dirLeftRight).normalized * movementSpeed;
		
		// Gravity adds to verticalVelocity every frame, from zero again while grounded, and a jump
		// replaces it only while grounded.
		if(characterController.isGrounded && verticalVelocity < 0){
			verticalVelocity = 0;
		}
		verticalVelocity += Physics.gravity.y * Time.deltaTime;
		

		//Jumping behaviour
		if(characterController.isGrounded && Input.GetButton("Jump")){
			verticalVelocity = jumpSpeed;
		}

		// GetButton is true on every frame the button is held, so holding it writes one file per
		// frame, named screenshot0.png, screenshot1.png and so on under screenshotPath.
		if (Input.GetButton ("Screenshot")) {
			Texture2D image = getPicture(camera);
			File.WriteAllBytes(screenshotPath+"/screenshot"+screenshotCount +".png", image.EncodeToPNG());
			Destroy(image);

			screenshotCount ++;
		}
		
		Vector3 velocity = motion + new Vector3(0, verticalVelocity, 0);
		characterController.Move(velocity *Time.deltaTime);
	}
	
	/// <summary>
	/// The camera must render into a target texture; ReadPixels copies from the render texture made
	/// active just before.
	/// </summary>
	private Texture2D getPicture(Camera cam){
		RenderTexture.active = cam.targetTexture;
		Texture2D image2D = new Texture2D(cam.targetTexture.width, cam.targetTexture.height);
		
		image2D.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
		image2D.Apply();
		
		return image2D;
	}

}
