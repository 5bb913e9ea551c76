/*
 * When the serialized button is clicked, loads every .obj file in the project's Resources/models
 * folder. Each one gets a MeshRenderer whose materials come from the .mtl file with the same base
 * name.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI; 


public class modelImportingExample : MonoBehaviour {
    [SerializeField]
    private Button btn;

    string path;

	// Use this for initialization
	void Start () {
        btn.onClick.AddListener(loadAllModels);
	}
	
	// Update is called once per frame
	void Update () {

	}

    void loadAllModels()
    {
        string[] filesInDir = getFiles();
        foreach(string s in filesInDir)
        {
            Debug.Log(s);
            GameObject go = OBJLoader.LoadOBJFile(s);
            go.AddComponent<MeshRenderer>();
            // For example, ".../models/chair.obj" takes its materials from
            // ".../Resources/models/chair.mtl".
            go.GetComponent<MeshRenderer>().sharedMaterials = OBJLoader.LoadMTLFile(Application.dataPath + "/Resources/models/" + Path.GetFileNameWithoutExtension(s) +".mtl");
        }
    }

    string[] getFiles()
    {
        string modelsPath = Application.dataPath + "/Resources/models";
        string[] allfiles = Directory.GetFiles(modelsPath, "*.obj");
        return allfiles;
    }
}
