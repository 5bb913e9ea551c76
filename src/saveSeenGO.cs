using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saves the game-objects that the center eye is looking at in a dictionary. The value of each key is the frequency.
/// This means that it counts how often the center eye looks at a game-object.
/// </summary>
public class saveSeenGO : MonoBehaviour
{
    [SerializeField]
    private Camera centerEye;

    //Declare a dictionary of the seen objects with their frequency
    public Dictionary<string, double> seenObjects;

    // Use this for initialization
    void Start()
    {
        seenObjects = new Dictionary<string, double>();
    }

    // Update is called once per frame
    void Update()
    {
        saveSeenObjectNames();
    }

    /// <summary>
    /// Function to save the seen object names in the dictionary.
    /// </summary>
    void saveSeenObjectNames()
    {
        RaycastHit hit;
        if (Physics.Raycast(centerEye.transform.position, centerEye.transform.forward, out hit))
        {
            //Save seenObjects for later use
            if (!hit.collider.name.Contains("wall") && !hit.collider.name.Contains("door"))
            {
                if (seenObjects.ContainsKey(hit.collider.name))
                {
                    seenObjects[hit.collider.name]++;
                }
                else
                {
                    seenObjects[hit.collider.name] = 1;
                }
            }
        }
    }

    /// <summary>
    /// search dictionary for most popular game-object
    /// </summary>
    string mostPopular(Dictionary<string, double> dic)
    {
        string mostPopularKey = string.Empty;
        double mostPopularValue = 0;
        foreach (KeyValuePair<string, double> keyValuePair in dic)
        {
            if (keyValuePair.Value > mostPopularValue)
            {
                mostPopularValue = keyValuePair.Value;
                mostPopularKey = keyValuePair.Key;
            }
        }
        return mostPopularKey;
    }
}
