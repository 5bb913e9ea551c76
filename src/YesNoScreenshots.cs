/*
 * Shows the given images one at a time and records a yes or no for each, chosen by gazing at a yes
 * or no control and pressing Key. setUp opens the canvas and shows the first image. Each accepted
 * answer is scored against the shown image's name, and then showNextImage moves on. After the last
 * image, the results are appended to a timestamped file and the canvas hides. An answer is
 * accepted only more than a second after the previous accepted one, with startTime marking that
 * moment.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class YesNoScreenshots : MonoBehaviour {

	public GameObject canvas;

    public float visionDistance = 7f;
    public KeyCode Key = KeyCode.Mouse0;

    public Transform UIAnchor;

    public string expName = string.Empty;
    public bool randomize = true;

    private string expResultPath = "Results/Main/";
    private string expResultTestPath = "Results/Test/";

    private RawImage imageCanvas;
	private Text text;
	/// <summary>
	/// Index of the next image to show; previousFileName holds the image on screen, which the next
	/// answer is scored against.
	/// </summary>
	private int imageIndex;
	private String correctFileName;
	private String qText;
    private String previousFileName;
    /// <summary>
    /// waitTime is recomputed each frame as seconds since startTime; with startTime at zero, the
    /// first answer is accepted once Time.time passes one second.
    /// </summary>
    private float startTime;
    private float currentTime;
    private float waitTime;

    private Image button;
	
	private Dictionary<String,Texture2D> files = new Dictionary<String,Texture2D>();
    private List<String> correct = new List<String>();
    private List<String> incorrect = new List<String>();

    // Use this for initialization

	void Start () {

        if (!Directory.Exists(expResultPath))
        {
	    	    Directory.CreateDirectory(expResultPath);
	    	}
        if (!Directory.Exists(expResultTestPath))
        {
            Directory.CreateDirectory(expResultTestPath);
        }
        if (SharedVariables.testModeActivated)
        {
                       expResultPath = expResultTestPath;
        }
    }
	
	// Update is called once per frame
	void Update () {
        currentTime = Time.time;
        waitTime = currentTime - startTime;

        //Linecasting technique of user view gaze
        Vector3 pos = UIAnchor.position;
        Vector3 dirtemp = Vector3.forward;

        dirtemp = UIAnchor.rotation * dirtemp;

        Vector3 dir = dirtemp * visionDistance;
        Vector3 newpos = pos + dir;

        Debug.DrawLine(pos, newpos);

        RaycastHit hit = new RaycastHit();

        if (Physics.Linecast(pos, newpos, out hit)){

            // A collider may carry several Identification components; one tagged yes wins over one
            // tagged no, and the last match of each kind is kept.
            Identification[] id = hit.collider.GetComponents<Identification>();

            Identification yes = null;
            Identification no = null;

            foreach (var identif in id)
            {
                if (identif.tags.Contains("yes"))
                {
                    yes = identif;
                }else if(identif.tags.Contains("no"))
                {
                    no = identif;
                }
            }

            Image previous = button;
            button = null;
            if (yes!= null)
            {
                button = yes.GetComponentInChildren<Image>();
                if (button.color != Color.green)
                {
                    button.color = Color.green;
                }
                
                if (Input.GetKeyDown(Key))
                {
                    TriggerYes();
                }
            }
            else if (no != null)
            {
                button = no.GetComponentInChildren<Image>();
                if (button.color != Color.red)
                {
                    button.color = Color.red;
                }
                if (Input.GetKeyDown(Key))
                {
                    TriggerNo();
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
	/// The shown image is a target when its name contains correctFileName; yes on a target or no on a
	/// non-target is correct. For example, with correctFileName screenshot, answering no to screenshot_2
	/// is incorrect.
	/// </summary>
	private void CheckAnswer(bool answer){
        if (answer)
        {
            if (previousFileName.Contains(correctFileName))
            {
                correct.Add(previousFileName);
            }
            else
            {
                incorrect.Add(previousFileName);
            }
        }
        else
        {
            if (previousFileName.Contains(correctFileName))
            {
                incorrect.Add(previousFileName);
            }
            else
            {
                correct.Add(previousFileName);
            }
        }
        showNextImage();
		
	}

	private void initiateTv(){
		text.text = qText;
		showNextImage();
	}

	/// <summary>
	/// Past the last image it saves and hides the canvas instead of wrapping, so results are
	/// written as soon as the images run out.
	/// </summary>
	private void showNextImage(){
		if(imageIndex<files.Count ){
            previousFileName = files.ElementAt(imageIndex).Key; 
            imageCanvas.texture = files.ElementAt(imageIndex).Value;
			imageIndex++;
		}else{
            saveResults();
            canvas.SetActive(false);
		}
	}

	/// <summary>
	/// Saves early only while the canvas is still open, so nothing is written again after the
	/// images ran out.
	/// </summary>
	public void TriggerEnd(){

		if(canvas.activeSelf){
            saveResults();
            canvas.SetActive(false);
		}
	}

    public void TriggerYes(){

        // Answers one second or less after the previous accepted answer are dropped.
        if (waitTime > 1f)
        {
           
            CheckAnswer(true);
            startTime = currentTime;
        }
       
    }

    public void TriggerNo(){

        if (waitTime > 1f)
        {
            CheckAnswer(false);
            startTime = currentTime;
        }
       
    }

	/// <summary>
	/// Opens the canvas, shuffles the order when randomize is set, and shows the first image; an
	/// object named Instructions must exist in the scene.
	/// </summary>
	public void setUp(Dictionary<String,Texture2D> textures, String filen, String instructions){
		canvas.SetActive(true);
		imageCanvas = canvas.GetComponentInChildren<RawImage>();
		text = GameObject.Find("Instructions").GetComponentInChildren<Text>();
		if(randomize){
			textures =  
				textures.OrderBy(x => UnityEngine.Random.Range(0,textures.Count))
						.ToDictionary(item => item.Key, item=> item.Value);
		}
		files = textures;
		correctFileName = filen;
		qText = instructions;
		
		initiateTv();
	}

    private void saveResults()
    {

        if (!Directory.Exists(expResultPath))
        {
            Directory.CreateDirectory(expResultPath);
        }

        String string_date = String.Format("{0:dd-MM-yy HH.mm.ss}", DateTime.Now);
        String resultFile = expResultPath+"Exp" + expName + "_Results@" + string_date + ".txt";

        // Lists every image passed to setUp in shown order, including any left unanswered when
        // TriggerEnd saved early.
        String allScreenShorts = string.Join(",", files.Keys.ToArray());

        String correctfiles = string.Join(",", correct.ToArray());
        String incorrectfiles = string.Join(",", incorrect.ToArray());

        System.IO.File.AppendAllText(resultFile, "Screenshot_names:" + allScreenShorts + ";\nCorrect_objects:" + correctfiles + "\n;Incorrect_objects:" + incorrectfiles + "\n;");
    }
}
