/*
 * Fills a room's inner connections with objects drawn from tagged prefab lists. startGeneration
 * resets the per-prefab amounts and visits every inner connection of the room in shuffled order.
 * For each one it spawns a matching object for a random tag and collects the small inner
 * connections of each spawned object, then fills those from smallObjects. Prefab amount counters
 * are decremented as they are used and restored from a snapshot taken by SaveInitialValues.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectGeneration : MonoBehaviour {

	public List<Unit> objects = new List<Unit>();
	public List<Unit> smallObjects = new List<Unit>();

	// List of objects that were generated
	private List<Unit> allobjects = new List<Unit>();
	private Connector connector = new Connector();
	/// <summary>
	/// Small inner connections found on spawned objects; placeSmallerObjects fills them and empties
	/// this list as it goes.
	/// </summary>
	private List<Innerconnection> smallExits = new List<Innerconnection>();

	//Stores the initial amount of objects that are stored in the Unit;
	//This dict is used to restore the initial values of the objects/units
	Dictionary<Unit, int> initialAmounts = new Dictionary<Unit, int>();

    public void startGeneration(){
		RestoreInitialValues();
		smallExits.Clear();
		
		Innerconnection[] innerconnections = GetComponent<Unit>().getInnerConnections();
		placeObjects(innerconnections);
		placeSmallerObjects(smallExits);
	}

	/// <summary>
	/// Takes a random entry, tries to place one small object on it, removes it and recurses until
	/// the list is empty. startGeneration passes the smallExits field, so the field ends cleared.
	/// The return value reflects only the first pick.
	/// </summary>
	private bool placeSmallerObjects(List<Innerconnection> sExits){
		if(sExits.Count < 1){
			return true;
		}

		int i = UnityEngine.Random.Range(0, sExits.Count);

		Innerconnection exit = sExits[i];
		string tag = exit.tags[UnityEngine.Random.Range(0, exit.tags.Length)];
		bool placed = pickObjects(exit, smallObjects, tag);
		sExits.Remove(exit);
		placeSmallerObjects(sExits);
		return placed;
	}

	private void placeObjects(Innerconnection[] innerconnections){
		innerconnections = shuffle(innerconnections);
		
		foreach(Innerconnection exit in innerconnections){
			string tag = exit.tags[UnityEngine.Random.Range(0, exit.tags.Length)];
			pickObjects(exit, objects, tag);
		}
	}

	/// <summary>
	/// Picks a prefab that has the tag and a remaining amount, spawns it and joins one of its free
	/// inner connections with that tag to exit. Returns false only when the spawned object has no
	/// such connection, and then destroys it. If no prefab is found, the exit stays free and the
	/// method still returns true.
	/// </summary>
	private bool pickObjects(Innerconnection exit, List<Unit> objectList, string tag){
		
		Unit unit = getRandomUnitWithTag(objectList, tag);



		if(unit != null){
			Unit spawned = Instantiate(unit);
			spawned.gameObject.SetActive(true);
			Innerconnection spawnedExit = getRandomExitWithTag(spawned.getInnerConnections(), tag);
			if(spawnedExit == null){
				Debug.Log("Object " + spawned.name + " is wrongly configured (Tags in Unit are not present in Innerconnection) - "  + tag);
				Destroy(spawned.gameObject);
				return false;
			}
			connector.joinInnerconnections(exit, spawnedExit);
			exit.isAvailable = false;
			spawnedExit.isAvailable = false;


			// The connection just used for attaching is no longer free for a small object.
			if(smallExits.Contains(spawnedExit)){
				smallExits.Remove(spawnedExit);
			}
			allobjects.Add(spawned);
		}
		return true;
	}

	/// <summary>
	/// When a match exists, all free small connections in the given array are also queued in the
	/// smallExits field; with no match, nothing is queued.
	/// </summary>
	private Innerconnection getRandomExitWithTag(Innerconnection[] exits, string tag){
		List<Innerconnection> list = new List<Innerconnection>();
		List<Innerconnection> smallExits = new List<Innerconnection>();
		foreach(Innerconnection exit in exits){
			List<string> exitTags = new List<string>(exit.tags);
			if(exitTags.Contains(tag) && exit.isAvailable){
				list.Add(exit);
			}
			if(exit.isSmall){
				if(exit.isAvailable){
					smallExits.Add(exit);
				}
			}
		}

		if(list.Count > 0){
			this.smallExits.AddRange(smallExits);
			return list[UnityEngine.Random.Range(0, list.Count)];
		}else{
			return null;
		}
	}

	private Unit getRandomUnitWithTag(List<Unit> unitList, string tag){
		Unit unit = null;

		List<Unit> list = new List<Unit>();
		foreach(Unit candidate in unitList){
			List<string> unitTags = new List<string>(candidate.tags);
			if(unitTags.Contains(tag) && candidate.amount > 0){
				list.Add(candidate);
			}
		}

		if(list.Count > 0){
			unit = list[UnityEngine.Random.Range(0, list.Count)];
			// The count is decremented on the listed prefab, not on the spawned copy; amount 2
			// allows two spawns, after which the prefab is skipped.
			unit.amount--;
			return unit;
		}else{
			return null;
		}
	}

	/// <summary>
	/// In-place Fisher–Yates shuffle; Range(i, Length) excludes Length, so each slot swaps with
	/// itself or a later one.
	/// </summary>
	private Innerconnection[] shuffle(Innerconnection[] array){
		for(int i = 0; i < array.Length; i++){
			Innerconnection tmp = array[i];
			int r  = UnityEngine.Random.Range(i, array.Length);
			array[i] = array[r];
			array[r] = tmp;
		}

		return array; 
	}

    public void delete(){
		for(int i = 0; i < allobjects.Count; i++){
			Destroy(allobjects[i].gameObject);
		}
		allobjects = new List<Unit>();
	}

	public List<Unit> getAllObjects(){
		return allobjects;
	}

	/// <summary>
	/// Snapshots amount for every prefab in both lists; a prefab listed twice across them makes
	/// Dictionary.Add throw.
	/// </summary>
	public void SaveInitialValues()
	{
		initialAmounts = new Dictionary<Unit, int>();
		if (objects.Count > 0)
		{
			foreach (Unit unit in objects)
			{
				initialAmounts.Add(unit, unit.amount);
			}
		}

		if (smallObjects.Count > 0)
		{
			foreach (Unit unit in smallObjects)
			{
				initialAmounts.Add(unit, unit.amount);
			}
		}
		
	}

	/// <summary>
	/// Prefabs missing from the snapshot keep their current amount.
	/// </summary>
	public void RestoreInitialValues()
	{
		//Restore initial values
		foreach (Unit unit in objects)
		{
			if (initialAmounts.ContainsKey(unit))
			{
				unit.amount = initialAmounts[unit];
			}
		}

		foreach (Unit unit in smallObjects)
		{
			if (initialAmounts.ContainsKey(unit))
			{
				unit.amount = initialAmounts[unit];
			}
		}
	}
}
