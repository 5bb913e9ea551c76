/*
 * Runs a gaze-driven forced-choice test: each frame a line cast from UIAnchor highlights the UI
 * element it hits, and pressing Key clicks that element. startForcedChoiceControlForScreenshots
 * must be called first. It lays the textures out as a grid of toggle thumbnails labelled with
 * their keys, cloning the template thumbnail row by row. Pressing Key on the submit image, or
 * calling TriggerEnd while the canvas is shown, scores every toggle against correctFileName. The
 * results are then appended to a timestamped text file and the canvas is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class ForcedChoice : MonoBehaviour {

	public GameObject forcedChoiceCanvas;
	public string instructions = "Do like this...";
	public bool randomize = true;
	
	public string correctFileName = "screenshot";

	public Transform UIAnchor;
    public float visionDistance = 7f;

    public float smoothAxisMultiplier = 0.01f;
    public string controlAxisName = "Vertical";
    public KeyCode Key = KeyCode.Mouse0;

    public string expName = string.Empty;

    /// <summary>
    /// Start swaps this path for the test folder when test mode is on, so every later save follows
    /// that choice.
    /// </summary>
    private string expResultPath = "Results/Main/";
    private string expResultTestPath = "Results/Test/";

    private RectTransform thumbnailHolder;
    private RectTransform firstThumbnail;
    private float padding = 5;

    private float x, y;
    private float width, height;
    private float holderWidth, holderHeight;

    private List<String> allScreenshots;

	/// <summary>
	/// The last highlighted image is kept so it can be set back to white once the gaze hits no
	/// collider.
	/// </summary>
	private Image button;
	private Toggle toggle;

	// Use this for initialization
	void Start () {
        if (!Directory.Exists(expResultPath)){
			Directory.CreateDirectory(expResultPath);
		}
		if (!Directory.Exists(expResultTestPath)){
			Directory.CreateDirectory(expResultTestPath);
	   }
        if (SharedVariables.testModeActivated)
        {
            expResultPath = expResultTestPath;
        }

    }
	
	// Update is called once per frame
	void Update () {

		//Linecasting technique of user view gaze
        Vector3 pos = UIAnchor.position;
		Vector3 dirtemp = Vector3.forward;
		
		dirtemp = UIAnchor.rotation * dirtemp;

		// The line runs visionDistance units along the anchor's forward axis, so only colliders
		// within that reach can be picked.
		Vector3 dir = dirtemp * visionDistance;
		Vector3 newpos = pos + dir;
		
		Debug.DrawLine(pos, newpos);
		
		RaycastHit hit = new RaycastHit();
		
		if(Physics.Linecast(pos, newpos, out hit)){
			Image previous = button;
			button = hit.collider.GetComponent<Image>();
			Toggle tog = hit.collider.GetComponent<Toggle>();
			Scrollbar scroll = hit.collider.GetComponentInParent<Scrollbar>();

			// An Image on the hit object itself wins over a Toggle or a parent Scrollbar, and
			// pressing Key on it submits at once.
			if ( button != null  )
			{
                if (button.color != Color.green)
                {
                    button.color = Color.green;
                }
                if(Input.GetKeyDown(Key)){
                    submitChoice();
                }
			}else if( tog != null ){
                button = tog.GetComponentInChildren<Image>();
                if (button.color != Color.gray)
                {
                    button.color = Color.gray;
                }
                if (Input.GetKeyDown(Key))
                {
                    if (tog.isOn)
                    {
                        tog.isOn = false;
                    }
                    else
                    {
                        tog.isOn = true;
                    }
                }
            }else if(scroll!=null){

                button = scroll.GetComponentInChildren<Image>();
                if (button.color != Color.gray)
                {
                    button.color = Color.gray;
                }
                if (Input.GetKeyDown(Key))
                {
                    // The scrollbar moves only on the frame Key goes down, by the axis times
                    // smoothAxisMultiplier; for example, axis 1 with the default moves value by
                    // 0.01, and readings within 0.01 of zero are ignored.
                    float v = Input.GetAxis(controlAxisName);
                    if (v > 0.01f || v < -0.01f)
                    {
                        scroll.value += v * smoothAxisMultiplier;
                    }
                }
            }
            if (previous != null && previous != button)
            {
                previous.color = Color.white;
            }
		}else{

			if(button != null && button.color != Color.white){
				button.color = Color.white;
			}
		}
	}

    /// <summary>
    /// Advances the cursor one cell and wraps when it passes holderWidth. For example, width 100,
    /// padding 5, a start x of 0 and holderWidth 300 give x 105, then 210, then 315, which wraps to
    /// x 0 one row lower. Each wrap grows the holder by one row and recentres it vertically.
    /// </summary>
    private RectTransform newThumbnail(){
		x += width+padding;
		if(x>holderWidth){
			holderHeight+=height+padding;
			thumbnailHolder.sizeDelta = new Vector2(holderWidth,holderHeight);
			thumbnailHolder.anchoredPosition = new Vector2(thumbnailHolder.anchoredPosition.x,holderHeight/-2f);
            y -= height + padding;
            x = firstThumbnail.anchoredPosition.x;
		}

		GameObject new_thumbnail = Instantiate(firstThumbnail.gameObject, new Vector3(0,0,0), firstThumbnail.rotation) as GameObject;
		// Parenting keeps the clone's world transform, so position and scale are reset afterwards
		// in the holder's local space.
		new_thumbnail.transform.parent = thumbnailHolder;

		RectTransform new_posRT = new_thumbnail.GetComponentInChildren<RectTransform>();
		
		new_posRT.anchoredPosition3D = new Vector3(x,y,0);
		new_posRT.anchoredPosition = new Vector2(x,y);
		new_posRT.localScale = new Vector3(1,1,1);

		return new_posRT;
	}
	
	/// <summary>
	/// Needs at least one texture, because the first entry fills the template thumbnail directly;
	/// each later entry gets a clone. The label text set here is what Control reads back to score.
	/// </summary>
	public void startForcedChoiceControlForScreenshots(Dictionary<String, Texture2D> textures){
		
		thumbnailHolder = GameObject.Find("ThumbnailHolder").GetComponentInChildren<RectTransform>();

        initateParameters();

        // Ordering by a fresh random number per entry shuffles the items before layout.
        if (randomize){
        	textures = 
				textures.OrderBy(x => UnityEngine.Random.Range(0,textures.Count))
						.ToDictionary(item => item.Key, item=> item.Value);
        }

        allScreenshots = textures.Keys.ToList<String>();

        RawImage raw = firstThumbnail.GetComponentInChildren<RawImage>();
		raw.texture = textures.ElementAt(0).Value;
        Text text = raw.transform.parent.GetComponentInChildren<Text>();
        text.text = textures.ElementAt(0).Key;
		text.color = Color.white;

		for(int i=1;i<textures.Count;i++){
			RectTransform new_thumb = newThumbnail();
			
            RawImage newRaw = new_thumb.GetComponentInChildren<RawImage>();
			newRaw.texture = textures.ElementAt(i).Value;

            Text newText = newRaw.transform.parent.GetComponentInChildren<Text>();
            newText.text = textures.ElementAt(i).Key;
			newText.color = Color.white;

		}


		
	}

    /// <summary>
    /// Needs thumbnailHolder already set. It takes the grid's first cell from the template, found
    /// as the parent of the holder's first Toggle.
    /// </summary>
    private void initateParameters(){

        forcedChoiceCanvas.SetActive(true);

        Text text = forcedChoiceCanvas.GetComponentInChildren<Text>();
        text.text = instructions;

        holderWidth = thumbnailHolder.sizeDelta.x;
        holderHeight = thumbnailHolder.sizeDelta.y;

        firstThumbnail = thumbnailHolder.GetComponentInChildren<Toggle>().transform.parent.GetComponentInChildren<RectTransform>();
        x = firstThumbnail.anchoredPosition.x;
        y = firstThumbnail.anchoredPosition.y;

        width = firstThumbnail.sizeDelta.x;
        height = firstThumbnail.sizeDelta.y;
    }

    /// <summary>
    /// Scoring runs before the canvas hides; TriggerEnd relies on the hidden canvas to skip a
    /// second save.
    /// </summary>
    private void submitChoice(){

        Control();

        forcedChoiceCanvas.SetActive(false);
    }

	/// <summary>
	/// A label whose lower-cased text contains correctFileName marks a target, so only a lower-case
	/// correctFileName can match. A ticked target or an unticked non-target counts as correct, and
	/// the other two cases count as incorrect.
	/// </summary>
	private void Control(){
        List<string> correct = new List<string>();
        List<string> incorrect = new List<string>();

        Toggle[] toggles = thumbnailHolder.GetComponentsInChildren<Toggle>();
        for(int i = 0; i < toggles.Length;i++){

            bool isOn = toggles[i].isOn;
            String name = toggles[i].GetComponentInChildren<Text>().text;

            if (name.ToLower().Contains(correctFileName))
            {
                if (isOn)
                {
                    correct.Add(name);
                }
                else
                {
                    incorrect.Add(name);
                }                
            }
            else
            {
                if (isOn)
                {
                    incorrect.Add(name);
                }
                else
                {
                    correct.Add(name);
                }
            }
            
        }

        saveResults(correct,incorrect);
	}

    private void saveResults(List<string> correct, List<string> incorrect){

		if (!Directory.Exists(expResultPath)){
			Directory.CreateDirectory(expResultPath);
		}

		// The name is precise to the second, and the text is appended, so two saves within one
		// second share a file.
		String string_date = String.Format("{0:dd-MM-yy HH.mm.ss}", DateTime.Now);
        String resultFile = expResultPath+"Exp"+expName+"_Results@"+string_date+".txt";

        String allScreenShorts = string.Join(",", allScreenshots.ToArray());

        String correctfiles = string.Join(",", correct.ToArray());
        String incorrectfiles = string.Join(",", incorrect.ToArray());

        System.IO.File.AppendAllText(resultFile, "All_objects:" + allScreenShorts + "\r\n;Correct_objects:" + correctfiles + "\r\n;False_objects:" + incorrectfiles + "\r\n;");
    }
	
	
	/// <summary>
	/// Saves only while the grid is showing, so a call after a submit writes nothing.
	/// </summary>
	public void TriggerEnd(){
		if(forcedChoiceCanvas.activeSelf){
			submitChoice();
		}
	}

}
