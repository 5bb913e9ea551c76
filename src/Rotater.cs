using UnityEngine;

/// <summary>
/// Turns its object about the vertical axis, a little each frame.
/// </summary>
public class Rotater : MonoBehaviour {

    private const float degreesPerSecond = 45f;

    void Update() {
        transform.Rotate(0, degreesPerSecond * Time.deltaTime, 0);
    }
}
