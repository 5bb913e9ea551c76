using UnityEngine;

/// <summary>
/// Tells whether the player may teleport; TelePointCollision turns it off.
/// </summary>
public class telePortationScript : MonoBehaviour {

    public bool teleEnabled = true;
}
