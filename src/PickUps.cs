/*
 * Stores a selection flag and a linked GameObject as public fields that can be set in the
 * Inspector.
 */
using UnityEngine;

public class PickUps : MonoBehaviour
{

    public bool isChosen;
    public GameObject indicator;

}
