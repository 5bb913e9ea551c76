using UnityEngine;

/// <summary>
/// Switches the level editor between its editor camera (the one ObjectController places objects
/// with) and the walk-through player of test view, and moves the editor camera to objects.
/// </summary>
public class CameraController : MonoBehaviour {

    private Camera editorCamera;
    private GameObject testPlayer;

    // distance kept from an object the camera is moved to
    private const float distanceToObject = 3f;

    void Awake() {
        editorCamera = FindObjectOfType<ObjectController>().mainCamera.GetComponent<Camera>();
        testPlayer = FindObjectOfType<playercontroller>().gameObject;
    }

    /// <summary>
    /// "Main" enables the editor camera, "Test" the walk-through player with its camera.
    /// </summary>
    public void SwapCameras(string camera) {
        bool test = camera.Equals("Test");
        editorCamera.enabled = !test;
        testPlayer.SetActive(test);
    }

    /// <summary>
    /// Places the editor camera in front of the object, facing it.
    /// </summary>
    public void MoveCameraInFrontOfObj(GameObject obj) {
        Transform cam = editorCamera.transform;
        cam.position = obj.transform.position - cam.forward * distanceToObject;
    }
}
