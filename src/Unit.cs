/*
 * Describes a placeable room or object: tags and a remaining amount used for selection, its Exit
 * and Innerconnection children, and its recorded exit joins.
 */
using UnityEngine;
using System.Collections.Generic;

public class Unit : MonoBehaviour {

    public string[] tags;
    public int amount;	
	public bool groundObject;
	public bool smallObject;
	public bool isChosen;

	public Dictionary<Exit, Exit> connections = new Dictionary<Exit, Exit>();

	public Exit[] GetConnections(){
		return GetComponentsInChildren<Exit>();
	}

	public Innerconnection[] getInnerConnections(){
		return GetComponentsInChildren<Innerconnection>();
	}
}
