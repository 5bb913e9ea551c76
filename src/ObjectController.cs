/*
 * Lets the user pick, edit and test placed level objects in the editor. A left-click raycasts to
 * pick a tagged object, switches its materials to the outline shader and keeps the old shaders so
 * they can be put back on deselect. While an object is selected and no text field has focus, axis
 * input moves, rotates or scales it according to the Controller's toggled mode. Each such change
 * marks the level unsaved and flags the inspector for refresh. Placed objects are tracked by
 * unique name in parallel dictionaries holding prefab name, original transform and colour, and
 * combat-block alternates. Combat-block testing swaps the live colour or position with the stored
 * alternate every testSpeed seconds until stopped, then restores the captured values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ObjectController : MonoBehaviour {

    //Shader that will be used for outline
    public List<Shader> outlineShader;
    /// <summary>
    /// Shaders of the selected object's materials, in material order, captured when it was outlined
    /// and reapplied on deselect; only one object's shaders are held at a time.
    /// </summary>
    private List<Shader> previousShader = new List<Shader>();

    //Speed level for moving the selected gameobject 
    public float speed = 1.0f;
    public float rotateSpeed = 50.0f;
    public float scaleSpeed = 25.0f;
    /// <summary>
    /// Grows while move input is held so movement accelerates; IncreaseSpeedMultiplier resets it
    /// when input stops.
    /// </summary>
    private float speedMultiplier = 1.0f;
    /// <summary>
    /// Per-frame increment for speedMultiplier; the step itself grows by 0.5% each frame, so
    /// acceleration builds up.
    /// </summary>
    private float speedMultiplierStep = 0.02f;

    /// <summary>
    /// Distance along the camera's forward at which AddObject spawns new objects, before the height
    /// is flattened.
    /// </summary>
    public float objectAddDistance = 2.0f;

    [Header("Input keys")]
    public KeyCode keyDelete = KeyCode.Delete;
    public KeyCode keyRotateCCW = KeyCode.R;
    public KeyCode keyRotateCW = KeyCode.T;

    //Selected Object
    GameObject selectedObj;
    /// <summary>
    /// isObjSelected gates all keyboard editing and is kept in step with the delete button through
    /// ToggleObjSelectedVars.
    /// </summary>
    bool isObjSelected = false,
        renewObjInfo = true; //Used to check whether the object selected is a new object (and thus have to  renew the object info in inspector)

    //Keep track of objects placed down in level
    Dictionary<string, string> dictObjPrefabNames = new Dictionary<string, string>();
    /// <summary>
    /// Combat-block alternates keyed by object name; a running test swaps these with the live
    /// colour or position, so the dictionary holds whichever value is not currently shown.
    /// </summary>
    Dictionary<string, Color> dictObjColorsCB = new Dictionary<string, Color>();
    Dictionary<string, Vector3> dictObjPositionsCB = new Dictionary<string, Vector3>();

    //Original values
    Dictionary<string, Vector3> dictObjOriginalPos = new Dictionary<string, Vector3>();
    /// <summary>
    /// Colour, rotation (euler) and scale each object had when spawned, keyed by its unique name;
    /// AddObject fills them, and both delete paths remove them together with the prefab name.
    /// </summary>
    Dictionary<string, Color> dictObjOriginalColor = new Dictionary<string, Color>();
    Dictionary<string, Vector3> dictObjOriginalRot = new Dictionary<string, Vector3>();
    Dictionary<string, Vector3> dictObjOriginalScale = new Dictionary<string, Vector3>();

    //object count - for level save load
    int objNr = 0;

    Controller controller;
    UI_levEditor UI;

    //CHBL testing
    [Header("Main camera")]
    public GameObject mainCamera;
    /// <summary>
    /// isTestingCB gates TestObjectCB, and one of the three mode flags chooses which effect it
    /// runs.
    /// </summary>
    private bool isTestingCB = false, isFlickerTesting = false, isColorTesting = false, isPositionTesting = false;
    /// <summary>
    /// Live values captured when a colour or position test starts and written back by
    /// ResetObjectToOriginal.
    /// </summary>
    Color colorOriginal = Color.white, colorNew = Color.black;
    Vector3 posOriginal = Vector3.one, posNew = Vector3.zero;
    /// <summary>
    /// Time.time after which the next test toggle may run.
    /// </summary>
    float nextTestTime = 0.0f;
    /// <summary>
    /// Seconds between test toggles.
    /// </summary>
    int testSpeed = 1;

    /// <summary>
    /// References are resolved in Awake because ToggleObjSelectedVars already needs UI to disable
    /// the delete button.
    /// </summary>
    private void Awake() {
        controller = FindObjectOfType<Controller>();
        UI = FindObjectOfType<UI_levEditor>();
        ToggleObjSelectedVars();
    }

    void Start() {

    }

    // Update is called once per frame
    void Update() {

        // Selection and editing only happen in editor mode outside level testing, but combat-block
        // test ticks run in every mode.
        if (!controller.isLevelTestingActive && controller.isLevelEditorActive) {
            ToggleObject();
            // Keyboard editing pauses while the left mouse button is held.
            if (!Input.GetMouseButton(0)) {
                MoveObject();
            }

            if (Input.GetKeyDown(keyDelete)) {
                DeleteSelectedObject();
            }
        }

        TestObjectCB();
    }

    void ToggleObject() {
        if (Input.GetMouseButtonDown(0)) {

            // Clicks over UI elements are ignored so pressing buttons does not change the
            // selection.
            if (!EventSystem.current.IsPointerOverGameObject()) {
                RaycastHit hit = new RaycastHit();

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // Only hits within 100 units on objects tagged other than Untagged and base are
                // selectable; a miss keeps the current selection.
                if (Physics.Raycast(ray, out hit, 100) && !hit.transform.tag.Equals("Untagged") && !hit.transform.tag.Equals("base")) {
                    SelectObject(hit.transform.gameObject);
                }
            }
        }
        else if (Input.GetMouseButtonDown(1)) {
            // Right-click deselects.
            DeselectObject();
        }
    }

    // Change shader of all materials of the given object
    Material[] ChangeShader(GameObject obj, List<Shader> newShader, bool savePrev = false) {
        //stop program in case there is no shader
        if (newShader.Count == 0) {
            // With no shaders given, nothing changes; callers ignore the returned array.
            return null;
        }
        //if the given object is not null and has a renderer component, change shader
        if (obj != null && obj.GetComponent<Renderer>() != null) {

            //Save previous shader if op param is true
            if (savePrev) {

                // Clearing first means previousShader holds only this object's shaders.
                previousShader.Clear();
            }

            // Renderer.materials gives this renderer's own material instances, so shader changes
            // affect only this object.
            Material[] mat = obj.GetComponent<Renderer>().materials;
            //change shaders of all materials
            int i = 0;
            foreach (Material _mat in mat) {

                if (savePrev) {
                    previousShader.Add(_mat.shader);
                }

                //set the shader for the current material to the same as the nr of shaders in the parametre list
                //if there are more materials then shaders, then change all following materials shaders to the last one in the paramter list
                if (i < newShader.Count) {
                    _mat.shader = newShader[i];
                }
                else {
                    // Example: two shaders and three materials give the materials shaders 0, 1 and
                    // 1.
                    _mat.shader = newShader[newShader.Count - 1];
                }
                mat[i] = _mat;
                i++;
            }
            return mat;
        }
        else {
            // A null object or one without a Renderer ends in an exception.
            Debug.Log("Exception!!! Obj: " + obj);
            Debug.Log(obj.name);
            throw new UnityException();
        }
    }

    /// <summary>
    /// Stops any running test, restores the previous selection's shaders, outlines the new object
    /// while saving its shaders, then syncs the UI to it.
    /// </summary>
    public void SelectObject(GameObject obj) {

        UI.TestObjectCB(false);
        //deselect previous object if there is any
        if (isObjSelected) {
            // Must run before the new object is outlined, because that call overwrites
            // previousShader.
            ChangeShader(selectedObj, previousShader);
        }

        //set the new object and change its shader to the outlined shader
        ToggleObjSelectedVars(true);
        selectedObj = obj;
        ChangeShader(selectedObj, outlineShader, true);
        // Forces the inspector to reload for the newly selected object.
        renewObjInfo = true;

        //Toggle RadioBttons on or off depending on which object have been chosen
        if (selectedObj.tag.Equals(UI.StartPointObjTAG)) {
            // Start-point objects get the combat-block toggles disabled.
            UI.setActiveCBtoggles(false);
        }
        else {
            UI.setActiveCBtoggles(true);
        }

        //Change color of the color pickers to match the selected objects color
        UI.colorPickerMain.AssignColor(selectedObj.GetComponent<Renderer>().material.color);

        //get the color of the chosen obj and assign it to the color picker
        Color col = Color.red;
        // Objects without a stored test colour show red in the test colour picker.
        if (dictObjColorsCB.ContainsKey(selectedObj.name)) {

            col = dictObjColorsCB[selectedObj.name];
        }

        //update color picker
        UI.colorPickerCB.AssignColor(col);


        Debug.Log("Chosen object tag: " + selectedObj.tag);

        // Clearing the UI selection keeps MoveObject's text-field check from blocking keyboard
        // editing.
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// With nothing selected, this only clears the flag and disables the delete button.
    /// </summary>
    public void DeselectObject() {

        ToggleObjSelectedVars();

        if (selectedObj != null) {

            //stop combat block testing
            UI.TestObjectCB(false);

            ChangeShader(selectedObj, previousShader);
            selectedObj = null;
        }
    }

    /// <summary>
    /// Applies one frame of axis input in the controller's mode, scaled by deltaTime so speeds are
    /// per second.
    /// </summary>
    void MoveObject() {
        //Move the selected object
        if (isObjSelected) {
            bool isTextBoxSelected = false;
            GameObject selectedUI = EventSystem.current.currentSelectedGameObject;
            //Allow keybooard input only when text input field is not selected
            if (selectedUI != null && selectedUI.GetComponentInChildren<InputField>() != null) {
                isTextBoxSelected = true;
            }

            // Control and Shift belong to RotateObject's continuous rotation, so axis editing
            // pauses while either is held.
            if (!isTextBoxSelected && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift)) {

                if (controller.toggledButton == Controller.ToggledButton.Move) {
                    //front vector on the horizontal plane
                    Vector3 front = mainCamera.transform.forward;
                    // Dropping y keeps movement level; the vector is not renormalised, so it
                    // shortens as the camera pitches.
                    front.y = 0;

                    //right vector 
                    Vector3 horizontalDir = new Vector3(front.z, 0, -front.x);

                    Vector3 up = new Vector3(0, 1, 0);

                    Vector3 forwardMovement = Time.deltaTime * Input.GetAxis("Vertical") * speed * front * speedMultiplier;
                    Vector3 horizontalMovement = Time.deltaTime * Input.GetAxis("Horizontal") * speed * horizontalDir * speedMultiplier;
                    // The custom axis Z drives vertical movement.
                    Vector3 verticalMovement = Time.deltaTime * Input.GetAxis("Z") * speed * up * speedMultiplier;

                    //Move the selected gameobject in forward direction
                    selectedObj.transform.position += forwardMovement + horizontalMovement + verticalMovement;

                }
                else if (controller.toggledButton == Controller.ToggledButton.Rotate) {
                    // Rotate the selected object
                    float horiRotate = Time.deltaTime * Input.GetAxis("Horizontal") * rotateSpeed;
                    float vertRotate = Time.deltaTime * Input.GetAxis("Z") * rotateSpeed;
                    float vert = Time.deltaTime * Input.GetAxis("Vertical") * rotateSpeed;

                    // Horizontal, Z and Vertical rotate about the object's local x, y and z axes
                    // respectively.
                    selectedObj.transform.Rotate(horiRotate, vertRotate, vert);
                }
                else if (controller.toggledButton == Controller.ToggledButton.Scale) {
                    float horiScale = Time.deltaTime * Input.GetAxis("Horizontal") * scaleSpeed;
                    float vertScale = Time.deltaTime * Input.GetAxis("Z") * scaleSpeed;
                    float vert = Time.deltaTime * Input.GetAxis("Vertical") * scaleSpeed;
                    // All three axes add into one uniform change, e.g. Horizontal 1, scaleSpeed 25
                    // and a 0.02 s frame add 0.5 to every axis.
                    float scale = horiScale + vertScale + vert;
                    selectedObj.transform.localScale += new Vector3(scale, scale, scale);
                }

                /* If any changes are made, flag it so that object inspector will be updated only when changes have been made
                 * else reset the speed multiplier
                 */
                if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("Z") != 0) {

                    // Only movement accelerates; rotation and scale keep fixed speeds.
                    if (controller.toggledButton == Controller.ToggledButton.Move) {
                        IncreaseSpeedMultiplier(true);
                    }

                    renewObjInfo = true;
                    UI.ToggleLevelSaved(false);
                }
                else {
                    // Any frame without axis input resets the acceleration.
                    IncreaseSpeedMultiplier(false);
                }

            }
            // RotateObject still runs with modifier keys held, since it handles them itself.
            if (!isTextBoxSelected) {
                //Rotate object, in steps or, with a modifier key held, continuously
                RotateObject();
            }
        }

    }

    /// <summary>
    /// Example: from 1.01 with step 0.02, the first held frame makes the step 0.0201 and the
    /// multiplier 1.0301. The step compounds until the multiplier is capped at 25, where the step
    /// returns to 0.02.
    /// </summary>
    void IncreaseSpeedMultiplier(bool buttonPressed) {
        if (buttonPressed) {
            speedMultiplierStep *= 1.005f;
            speedMultiplier += speedMultiplierStep;

            if (speedMultiplier > 25) {
                speedMultiplier = 25;
                speedMultiplierStep = 0.02f;
            }
        }
        else {
            speedMultiplier = 1.01f;
            speedMultiplierStep = 0.02f;
        }
    }

    void RotateObject() {
        // Rotate the selected object with the cw or ccw key, in steps of 45 degrees unless a modifier key is held
        int dir = 1;
        // With a modifier held, rotation is continuous about local z at rotateSpeed degrees per
        // second; if both keys are held, CCW wins.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftShift)) {
            if (Input.GetKey(keyRotateCCW) || Input.GetKey(keyRotateCW)) {
                if (Input.GetKey(keyRotateCCW)) {
                    dir = -1;
                }
                float rotationAmnt = Time.deltaTime * rotateSpeed * dir;
                selectedObj.transform.Rotate(new Vector3(0, 0, rotationAmnt));

                renewObjInfo = true;
                UI.ToggleLevelSaved(false);
            }
        }
        else {
            // Without a modifier, each key press snaps the world y angle to a 45-degree step.
            if (Input.GetKeyDown(keyRotateCCW) || Input.GetKeyDown(keyRotateCW)) {
                if (Input.GetKeyDown(keyRotateCCW)) {
                    dir = -1;
                }

                float y = selectedObj.transform.eulerAngles.y;
                // Floors y to a multiple of 45 and then steps, e.g. y 100 gives 135 with CW and 45
                // with CCW; y 30 with CCW gives -45, which Unity reads back as 315.
                y = y - (y % 45) + (dir * 45);
                Vector3 euler = selectedObj.transform.eulerAngles;
                euler.y = y;
                selectedObj.transform.eulerAngles = euler;

                renewObjInfo = true;
                UI.ToggleLevelSaved(false);
            }
        }
    }

    //Add object from list of prefabs
    public void AddObject(GameObject gameObjRef) {

        //new start point
        DeleteLastStartPoint(gameObjRef);

        //posi
        Vector3 pos = mainCamera.transform.forward;
        // Example: a camera at (0,5,0) looking along +z with distance 2 gives (0,5,2), then ground
        // height (0,0,2); a start point sits at y 1 instead.
        Vector3 mainPos = mainCamera.transform.position;
        pos = pos * objectAddDistance + mainPos;
        pos.y = 0;
        if (gameObjRef.tag.Equals(UI.StartPointObjTAG)) {
            pos.y = 1;
        }
        Debug.Log(pos);

        //Spawn the prefab
        GameObject gameobj = Instantiate(gameObjRef, pos, gameObjRef.transform.rotation) as GameObject;
        //get name w/o clone
        string gameObjRefName = gameobj.name.Split('(')[0];
        //Rename the spawned obj so its not "Clone" anymore but e.g. floor003
        while (dictObjPrefabNames.ContainsKey(gameObjRefName + objNr.ToString())) {
            // objNr is shared by all prefabs and climbs past taken names. Example: with floor3
            // placed and objNr 3, a new floor becomes floor4 and objNr ends at 5.
            objNr++;
        }
        // The name is the part before the first '(', which drops Unity's (Clone) suffix, plus the
        // counter.
        gameobj.name = gameObjRefName + objNr.ToString();

        //set values of sellected obj
        dictObjPrefabNames.Add(gameobj.name, gameObjRefName);
        // Add throws on a duplicate key; the loop above only checks dictObjPrefabNames, so all
        // these dictionaries must stay in step by name.
        dictObjOriginalColor.Add(gameobj.name, gameobj.GetComponent<Renderer>().material.color);
        dictObjOriginalPos.Add(gameobj.name, gameobj.transform.position);
        dictObjOriginalRot.Add(gameobj.name, gameobj.transform.rotation.eulerAngles);
        dictObjOriginalScale.Add(gameobj.name, gameobj.transform.localScale);

        objNr++;

        // Selecting the new object outlines it and updates the UI for it.
        SelectObject(gameobj);

        InitMoveToListButton(gameobj);

        UI.ToggleLevelSaved(false);

    }

    public void InitMoveToListButton(GameObject obj) {
        UI.InitMoveToListButton(obj);
    }

    /// <summary>
    /// Only one start point is kept. Adding a start-point prefab destroys the existing one,
    /// deselecting it first if it is selected and removing its tracking entries and list button.
    /// </summary>
    private void DeleteLastStartPoint(GameObject gameObjRef) {
        //new start point therefore check delete the current startpoint obj
        if (gameObjRef.tag.Equals(UI.StartPointObjTAG)) {

            GameObject objectToDelete = GameObject.FindGameObjectWithTag(UI.StartPointObjTAG);
            if (objectToDelete != null) {
                if (selectedObj && objectToDelete.GetInstanceID() == selectedObj.GetInstanceID()) {
                    DeselectObject();
                }
                dictObjPrefabNames.Remove(objectToDelete.name);
                dictObjOriginalColor.Remove(objectToDelete.name);
                dictObjOriginalPos.Remove(objectToDelete.name);
                dictObjOriginalRot.Remove(objectToDelete.name);
                dictObjOriginalScale.Remove(objectToDelete.name);
                UI.RemoveListMoveToButton(objectToDelete.name);
                Destroy(objectToDelete);

            }
        }
    }

    public void DeleteSelectedObject() {
        bool shouldDelete = true;
        //Allow keybooard input only when text input field is not selected
        GameObject selectedUI = EventSystem.current.currentSelectedGameObject;
        // As in MoveObject, a focused text field takes the Delete key instead.
        if (selectedUI != null && selectedUI.GetComponentInChildren<InputField>() != null) {
            shouldDelete = false;
        }

        if (shouldDelete && isObjSelected) {
            // Cleared first so MoveObject stops editing; selectedObj itself is not nulled here.
            ToggleObjSelectedVars();
            UI.ToggleLevelSaved(false);
            UI.TestObjectCB(false);

            //remove values of selected obj
            dictObjPrefabNames.Remove(selectedObj.name);
            dictObjOriginalColor.Remove(selectedObj.name);
            dictObjOriginalPos.Remove(selectedObj.name);
            dictObjOriginalRot.Remove(selectedObj.name);
            dictObjOriginalScale.Remove(selectedObj.name);
            dictObjColorsCB.Remove(selectedObj.name);
            dictObjPositionsCB.Remove(selectedObj.name);
            UI.RemoveListMoveToButton(selectedObj.name);

            Destroy(selectedObj);
        }

    }

    //Swap the key of a dictornary
    public void SwapDictonaryKey(Dictionary<string, string> dic, string name, string newName) {
        // Moves a value to a new key; an absent name does nothing, and an existing newName makes
        // Add throw.
        if (dic.ContainsKey(name)) {

            string val = string.Empty;
            dic.TryGetValue(name, out val);
            dic.Remove(name);
            dic.Add(newName, val);
        }
    }

    /// <summary>
    /// Same as the string overload, for colour values.
    /// </summary>
    public void SwapDictonaryKey(Dictionary<string, Color> dic, string name, string newName) {
        if (dic.ContainsKey(name)) {

            Color c = Color.black;
            dic.TryGetValue(name, out c);
            dic.Remove(name);
            dic.Add(newName, c);
        }
    }

    /// <summary>
    /// Same as the string overload, for vector values.
    /// </summary>
    public void SwapDictonaryKey(Dictionary<string, Vector3> dic, string name, string newName) {
        if (dic.ContainsKey(name)) {

            Vector3 v = Vector3.zero;
            dic.TryGetValue(name, out v);
            dic.Remove(name);
            dic.Add(newName, v);
        }
    }

    public void ChangeColor(Color color) {
        if (selectedObj != null) {
            // Renderer.material changes only the first material's colour.
            selectedObj.GetComponent<Renderer>().material.color = color;
            UI.ToggleLevelSaved(false);
        }

    }

    public void AddColorToDict(Color c) {
        if (selectedObj != null) {
            string key = selectedObj.name;
            // Remove then Add has the same effect as overwriting the entry.
            if (dictObjColorsCB.ContainsKey(key)) {
                dictObjColorsCB.Remove(key);
            }
            dictObjColorsCB.Add(key, c);
            UI.ToggleLevelSaved(false);
        }
    }

    public void AddPositionToDict(Vector3 pos) {
        if (selectedObj != null) {
            string key = selectedObj.name;
            // Unlike AddColorToDict, storing a position does not mark the level unsaved.
            if (dictObjPositionsCB.ContainsKey(key)) {
                dictObjPositionsCB[key] = pos;
            }
            else {
                dictObjPositionsCB.Add(key, pos);
            }
        }
    }

    //=========================================================================================
    //COMBAT BLOCK TESTING
    public void InitTestObjectCB(bool startTesting) {

        // Starts or stops a test based on the selected object's tag; other tags set no mode flags
        // but still get the shader swap below.
        if (selectedObj != null) {
            switch (selectedObj.tag) {
                case "flicker":
                    isTestingCB = startTesting;
                    isFlickerTesting = startTesting;
                    break;

                case "color":
                    // Originals are captured only when no colour test is running, so a repeated
                    // start does not record the swapped value. The object must already have a
                    // stored alternate colour, or the lookup throws.
                    if (!isColorTesting) {
                        colorOriginal = selectedObj.GetComponent<Renderer>().material.color;
                        colorNew = dictObjColorsCB[selectedObj.name];
                    }
                    isTestingCB = startTesting;
                    isColorTesting = startTesting;
                    break;

                case "position":
                    // Same capture rule as colour; the object must already have a stored alternate
                    // position.
                    if (!isPositionTesting) {
                        posOriginal = selectedObj.transform.position;
                        posNew = dictObjPositionsCB[selectedObj.name];
                    }
                    isTestingCB = startTesting;
                    isPositionTesting = startTesting;
                    break;

                default:
                    break;
            }

            // While testing, the object shows its own shaders instead of the outline; stopping
            // outlines it again and restores the captured values.
            if (startTesting) {
                ChangeShader(selectedObj, previousShader);
            }
            else {
                ChangeShader(selectedObj, outlineShader);
                ResetObjectToOriginal();
            }
        }
    }

    /// <summary>
    /// Called every frame but acts once per testSpeed seconds; flicker takes priority over colour,
    /// and colour over position.
    /// </summary>
    void TestObjectCB() {
        if (isTestingCB && Time.time > nextTestTime) {
            if (selectedObj != null) {

                if (isFlickerTesting) {
                    Flicker();
                }
                else if (isColorTesting) {
                    RecolorObject(selectedObj);
                }
                else if (isPositionTesting) {
                    RepositionObject(selectedObj);
                }

                nextTestTime = Time.time + testSpeed;
            }
        }
    }

    void Flicker() {
        if (selectedObj != null) {
            bool enableVal = selectedObj.GetComponent<Renderer>().enabled;
            // Each call toggles visibility, so the object blinks at the test interval.
            selectedObj.GetComponent<Renderer>().enabled = !enableVal;
        }
    }

    /// <summary>
    /// Swaps the live colour with the stored alternate, e.g. live white and stored black become
    /// live black and stored white.
    /// </summary>
    void RecolorObject(GameObject obj) {

        Color colorInCam = obj.GetComponent<Renderer>().material.color;
        Color colorToSwitch = dictObjColorsCB[obj.name];
        dictObjColorsCB[obj.name] = colorInCam;
        obj.GetComponent<Renderer>().material.color = colorToSwitch;
    }

    /// <summary>
    /// Swaps the live position with the stored alternate, the same way RecolorObject does for
    /// colour.
    /// </summary>
    void RepositionObject(GameObject obj) {

        Vector3 posInCam = obj.transform.position;
        Vector3 posToSwitch = dictObjPositionsCB[obj.name];

        dictObjPositionsCB[obj.name] = posInCam;
        obj.transform.position = posToSwitch;
    }

    /// <summary>
    /// Writes the given alpha into the colour of each of the object's material instances.
    /// </summary>
    Material[] ChangeAlpha(GameObject obj, int alpha) {
        Color col;
        Material[] mat = obj.GetComponent<Renderer>().materials;
        //change alpha of all materials
        int i = 0;
        foreach (Material _mat in mat) {
            col = _mat.color;
            col.a = alpha;
            _mat.color = col;
            mat[i] = _mat;
            i++;
        }
        return mat;
    }

    /// <summary>
    /// Restores the values captured at the start of the test and rewrites the dictionary alternate
    /// to colorNew or posNew, since swapping may have left the shown value stored there.
    /// </summary>
    void ResetObjectToOriginal() {

        switch (selectedObj.tag) {
            case "flicker":
                selectedObj.GetComponent<Renderer>().enabled = true;
                break;

            case "color":
                selectedObj.GetComponent<Renderer>().material.color = colorOriginal;
                dictObjColorsCB[selectedObj.name] = colorNew;
                break;

            case "position":
                selectedObj.transform.position = posOriginal;
                dictObjPositionsCB[selectedObj.name] = posNew;
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// Keeps the selection flag and the delete button's interactable state in step.
    /// </summary>
    void ToggleObjSelectedVars(bool val = false) {
        isObjSelected = val;
        UI.ButtonDelete.interactable = val;
    }

    #region GetSet
    /// <summary>
    /// Setters replace the tracking dictionaries outright, so whoever sets them must keep all of
    /// them consistent by object name.
    /// </summary>
    public Dictionary<string, Vector3> DictObjOriginalPos {
        get {
            return dictObjOriginalPos;
        }

        set {
            dictObjOriginalPos = value;
        }
    }

    public Dictionary<string, Color> DictObjOriginalColor {
        get {
            return dictObjOriginalColor;
        }

        set {
            dictObjOriginalColor = value;
        }
    }

    public Dictionary<string, Vector3> DictObjOriginalRot {
        get {
            return dictObjOriginalRot;
        }

        set {
            dictObjOriginalRot = value;
        }
    }

    public Dictionary<string, Vector3> DictObjOriginalScale {
        get {
            return dictObjOriginalScale;
        }

        set {
            dictObjOriginalScale = value;
        }
    }

    /// <summary>
    /// Setting this bypasses the shader and UI handling in SelectObject.
    /// </summary>
    public GameObject SelectedObj {
        get {
            return selectedObj;
        }

        set {
            selectedObj = value;
        }
    }

    /// <summary>
    /// Setting this does not update the delete button, unlike ToggleObjSelectedVars.
    /// </summary>
    public bool IsObjSelected {
        get {
            return isObjSelected;
        }

        set {
            isObjSelected = value;
        }
    }

    public bool RenewObjInfo {
        get {
            return renewObjInfo;
        }

        set {
            renewObjInfo = value;
        }
    }

    /// <summary>
    /// AddObject skips names already taken, so a low objNr still yields unique names.
    /// </summary>
    public int ObjNr {
        get {
            return objNr;
        }

        set {
            objNr = value;
        }
    }

    public Dictionary<string, Vector3> DictObjPositionsCB {
        get {
            return dictObjPositionsCB;
        }

        set {
            dictObjPositionsCB = value;
        }
    }

    public Dictionary<string, string> DictObjPrefabNames {
        get {
            return dictObjPrefabNames;
        }

        set {
            dictObjPrefabNames = value;
        }
    }

    public Dictionary<string, Color> DictObjColorsCB {
        get {
            return dictObjColorsCB;
        }

        set {
            dictObjColorsCB = value;
        }
    }

    public bool IsTestingCB {
        get {
            return isTestingCB;
        }

        set {
            isTestingCB = value;
        }
    }
    #endregion
}
