/*
 * Gives a GameObject a public list of strings that can be edited in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class Identification : MonoBehaviour
{
    public List<string> tags;
}
