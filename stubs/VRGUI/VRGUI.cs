// Stand-in for the outside VRGUI helper, which shows a script's immediate-mode GUI in a headset:
// here its OnGUI simply calls the subclass's OnVRGUI, so the labels reach the screen.
using UnityEngine;

public class VRGUI : MonoBehaviour
{
    protected void OnGUI() { OnVRGUI(); }

    public virtual void OnVRGUI() { }
}
