using UnityEngine;
using System.IO;
using UnityEngine.UI; 


public class modelImportingExample : MonoBehaviour {
    [SerializeField]
    private Button btn;

    string path;

	// Use this for initialization
	void Start () {
        btn.onClick.AddListener(askForFileInput);
	}
	
	// Update is called once per frame
	void Update () {

	}

    void askForFileInput()
    {
        string[] filesInDir = getFiles();
        foreach(string s in filesInDir)
        {
            Debug.Log(s);
            GameObject go = OBJLoader.LoadOBJFile(s);
            go.AddComponent<MeshRenderer>();
            go.GetComponent<MeshRenderer>().sharedMaterials = OBJLoader.LoadMTLFile(Application.dataPath + "/Resources/models/" + Path.GetFileNameWithoutExtension(s) +".mtl");
        }
    }

    string[] getFiles()
    {
        string files = Application.dataPath + "/Resources/models";
        string[] allfiles = Directory.GetFiles(files, "*.obj");
        return allfiles;
    }
}
