// Stand-in for the outside HSV colour picker for Unity UI: only what src/ calls. The user picking
// a colour (the Player's `color` command) sets currentColor and fires onValueChanged.
using UnityEngine;
using UnityEngine.Events;

public class HSVPicker : MonoBehaviour
{
    public class ColorEvent : UnityEvent<Color> { }

    public ColorEvent onValueChanged = new ColorEvent();
    public Color currentColor = Color.white;

    /// Shows a colour: sets it without firing onValueChanged.
    public void AssignColor(Color color) { currentColor = color; }
}
