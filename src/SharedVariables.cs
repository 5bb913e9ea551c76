/*
 * Keeps one persistent SharedVariables object across scene loads and holds static editor settings
 * such as file names, the default auto-generation counts and the editor type. Any duplicate found
 * in a later scene is destroyed in Awake.
 */
using UnityEngine;

public class SharedVariables : MonoBehaviour {
	private static SharedVariables _instance;

	/// <summary>
	/// On first access, this falls back to searching the scene, which covers reads that happen
	/// before this object's Awake has run.
	/// </summary>
	public static SharedVariables instance{
		get{
			if(_instance== null)
			{
				_instance = FindObjectOfType<SharedVariables>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	void Awake(){
			if(_instance == null){
				//If I am the first instance, make me the Singleton
				_instance = this;
				DontDestroyOnLoad(this);
			}
			else
			{
				//If a Singleton already exists and you find
				//another reference in scene, destroy it!
				if(this != _instance)
					Destroy(this.gameObject);
			}
		}

		/// <summary>
		/// The counts are stored as strings, and the fields are static, so they hold their values
		/// whichever instance survives.
		/// </summary>
		public static string envGenRooms = "5";
		public static string envGenObjects = "10";
		public enum EditorType { levelEditor, levelGeneration }
		public static EditorType editorType;
		public static string fileNameLevelBase;
		public static string fileNameLevel;
		public static string fileNameExperiment;
		public static bool testModeActivated;

}
