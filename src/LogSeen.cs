using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Gets the game-object that the crosshair camera is looking at and adds both the name and the time as a string to a list.
/// </summary>
public class LogSeen : MonoBehaviour
{
    [SerializeField]
    private Camera centerEye, cameraCrosshair;

    //Declare a list of the objects seen with the corresponding time
    public List<string> seenObjectsWithTime;
    RaycastHit hit;
    float timer;

    void Start()
    {
        Debug.Log("Started experiment time counter");
    }

    void Update()
    {
        {
            timer += Time.deltaTime;

            if (Physics.Raycast(cameraCrosshair.transform.position, cameraCrosshair.transform.forward, out hit))
            {
                //Save seenObjects for later use
                if (!hit.collider.name.Contains("wall") && !hit.collider.name.Contains("door"))
                {
                    string fTime = string.Format("{0}:{1:00}", ((int)timer / 60), (((int)timer % 60)));
                    seenObjectsWithTime.Add(hit.collider.name + ':' + fTime);
                }
            }
        }
    }
}
