/*
 * Copies the camera's render texture into a Texture2D each time ScreenshotKey is pressed, storing
 * it under filename plus a running index, such as screenshot_0. The store goes with this
 * component; getScreenShots hands out that same dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TakeScreenshot : MonoBehaviour {
	private Camera camera;
	private int idx;

	public static String filename = "screenshot";
	public KeyCode ScreenshotKey = KeyCode.F;
	private Dictionary<String,Texture2D> textures = new Dictionary<String,Texture2D>();

	// Use this for initialization
	void Start () {
		camera = GetComponent<Camera> ();
		idx = 0;
	}
	
	// Update is called once per frame
	void Update () {

		if(Input.GetKeyDown(ScreenshotKey)){

			if (camera != null) {
				Texture2D img = getPicture(camera);

				textures.Add(filename+"_"+idx,img);

				idx++;
			
			}
			
			else {
				Debug.Log("camera null");
			}
		}
	}


	private Texture2D getPicture(Camera cam){
		RenderTexture.active = cam.targetTexture;
		Texture2D image2D = new Texture2D(cam.targetTexture.width, cam.targetTexture.height);
		
		image2D.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
		image2D.Apply();
		
		return image2D;
	}

	public Dictionary<String,Texture2D> getScreenShots(){
		return textures;
	}



}
