// The LevelEditor scene's jobs, driven as a user drives them.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelEditorTests
    {
        const string Room = "Original name:1x1;name:1x10;position:(0.0, 0.0, 0.0);rotation:(0.0, 0.0, 0.0, 1.0);scale:(1.0, 1.0, 1.0);TAG:base;doors:\n";

        /// <summary>
        /// Builds a session holding one base room file and the level "flat", whose header names
        /// one.lvl as its base and whose body is the given object lines, then clicks Environment
        /// and either ButtonShow for the test view or the canvas's edit button. The caller owns the
        /// returned session and disposes it through using.
        /// </summary>
        internal static Session Open(string objects, bool show = false) {
            Session s = new Session(("LevelBases/one.lvl", "LevelName:one.lvl;LevelBase:NULL;Created:x\n" + Room),
                ("Levels/flat.lvl", "LevelName:flat;LevelBase:one.lvl;Tag:F;Desc:d;Modified:x\n" + objects));
            s.Run("click Environment", show ? "click ButtonShow" : "click CanvasEnvironment/ButtonEdit");
            return s;
        }

        /// <summary>
        /// Builds one newline-terminated object line in the level format, with identity rotation,
        /// red colour (1,0,0) and unit scale fixed, and the extra text placed straight after the
        /// tag. For example, Line("Cup", "cup", "(-1.0, 0.0, 1.0)", "color", ";colorCB:(0,0,1)")
        /// ends in ";TAG:color;colorCB:(0,0,1)\n".
        /// </summary>
        static string Line(string original, string name, string at, string tag, string extra = "") {
            return "Original name:" + original + ";name:" + name + ";position:" + at + ";rotation:(0.0, 0.0, 0.0, 1.0);color:(1,0,0);scale:(1.0, 1.0, 1.0);TAG:" + tag + extra + "\n";
        }
        /// <summary>
        /// Three objects: a red chair tagged addedObject, a cup tagged color with a blue colorCB,
        /// and a start point. The tests expect the next object added to this level to take the
        /// suffix 3, as in Table3 and Chair3.
        /// </summary>
        static readonly string Objects = Line("Chair", "chair", "(1.0, 0.0, 1.0)", "addedObject")
            + Line("Cup", "cup", "(-1.0, 0.0, 1.0)", "color", ";colorCB:(0,0,1)")
            + Line("StartPoint", "start", "(0.0, 1.0, -1.0)", "StartPoint");

        /// <summary>
        /// Single fails the test when no scene object, or more than one, has that name.
        /// </summary>
        static GameObject Get(string name) { return Host.SceneObjects().Single(g => g.name == name); }
        /// <summary>
        /// Turns an object's position, lifted 0.4 units, into a left-button mouse command at that
        /// screen point, with the coordinates truncated to whole pixels. Camera.main must exist, so
        /// this only works after the editor has opened.
        /// </summary>
        static string Click(GameObject g) {
            Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position + new Vector3(0, 0.4f, 0));
            return "mouse " + (int)p.x + " " + (int)p.y + " 0";
        }

        [Fact]
        public void EditOpensTheEnvironmentWithItsObjects() {
            using Session s = Open(Objects);
            // Without a trailing "*", the environment name shows that the freshly loaded level
            // counts as unchanged.
            string shown = s.Run("show");
            Assert.Contains("text EnvName: VREX Toolbox - flat", shown);
            Assert.Single(Host.SceneObjects(), g => g.CompareTag("base"));
            // The chair's red comes from the colour field that Line writes.
            Assert.Equal(Color.red, Get("chair").GetComponent<Renderer>().material.color);
            Assert.Equal("color", Get("cup").tag);
            // Opening the object list lists the start point by its saved name.
            Assert.Contains("button ButtonObject(Clone) \"start\"", s.Run("click ButtonMoveTo", "show"));
        }

        [Fact]
        public void TheBaseFoundInASubfolderOfTheBasesIsLoaded() {
            // the main menu counts the rooms of the copy in the bases folder itself; the editor looks in subfolders first
            using Session s = new Session(("LevelBases/one.lvl", "LevelName:one.lvl;LevelBase:NULL;Created:x\n" + Room),
                ("LevelBases/b/one.lvl", "LevelName:one.lvl;LevelBase:NULL;Created:x\n" + Room.Replace("name:1x10", "name:inner")),
                ("LevelBases/a/two.lvl", ""), ("LevelBases/c/three.lvl", ""),
                ("Levels/flat.lvl", "LevelName:flat;LevelBase:one.lvl;Tag:F;Desc:d;Modified:x\n"));
            // The sibling subfolders a and c hold empty level files. Only the copy in b renames
            // the room to "inner", so the assertion shows which of the two copies of one.lvl was
            // loaded.
            s.Run("click Environment", "click CanvasEnvironment/ButtonEdit");
            Assert.Equal("inner", Assert.Single(Host.SceneObjects(), g => g.CompareTag("base")).name);
        }

        [Fact]
        public void ShowOpensTheEnvironmentInTestView() {
            using Session s = Open(Objects, true);
            // In the test view the player is active, the main camera is off, and the editing panel
            // is hidden.
            Assert.True(Get("Player").activeSelf);
            Assert.False(Get("Main Camera").GetComponent<Camera>().enabled);
            Assert.DoesNotContain("[Add Layout]", s.Run("show"));
        }

        [Fact]
        public void AddPlacesANewSelectedObjectAndReplacesTheStartPoint() {
            using Session s = Open(Objects);
            // Adding a Table selects it, names it with the next index (3, after the three loaded
            // objects), places it on the floor and marks the level unsaved with "*".
            string shown = s.Run("click Table", "show");
            Assert.Contains("input NameField: \"Table3\"", shown);
            Assert.Contains("text EnvName: VREX Toolbox - flat*", shown);
            Assert.Equal(0, Get("Table3").transform.position.y);
            // Adding a second start point replaces the first: one StartPoint-tagged object
            // remains, and it takes index 4, after Table3.
            s.Run("click ListAddObjects/StartPoint");
            Assert.Single(Host.SceneObjects(), g => g.CompareTag("StartPoint"));
            Assert.Equal("StartPoint4", GameObject.FindGameObjectWithTag("StartPoint").name);
        }

        [Fact]
        public void ClickingSelectsAndRightClickDeselects() {
            using Session s = Open(Objects);
            // Selecting the chair fills the name field and shows the modify panel.
            string shown = s.Run(Click(Get("chair")), "show");
            Assert.Contains("input NameField: \"chair\"", shown);
            Assert.Contains("[Modify Layout]", shown);
            // The trailing 1 makes this a right click, at a corner away from the objects. It
            // clears the selection, so the modify panel goes.
            Assert.DoesNotContain("[Modify Layout]", s.Run("mouse 10 10 1", "show"));
            Vector3 before = Camera.main.transform.position;
            // Picking cup from the object list selects it and moves the camera.
            shown = s.Run("click ButtonMoveTo", "click cup", "show");
            Assert.Contains("input NameField: \"cup\"", shown);
            Assert.NotEqual(before, Camera.main.transform.position);
        }
    
        [Fact]
        public void TheSelectedObjectIsMovedTurnedScaledRenamedAndRecoloured() {
            using Session s = Open(Objects);
            Transform chair = Get("chair").transform;
            // Holding the Horizontal axis at 1 for half a second moves the chair along x from 1 to
            // past 1.2.
            s.Run(Click(chair.gameObject), "axis Horizontal 1 0.5");
            Assert.True(chair.position.x > 1.2f);
            // Typed values in the advanced position fields set the coordinates outright.
            s.Run("click ButtonPosAdv", "type X 2.5", "type Z -1");
            Assert.Equal(new Vector3(2.5f, 0, -1), chair.position);
            // ResetX puts back only the loaded x of 1 and keeps the typed z of -1.
            s.Run("click ButtonResetX");
            Assert.Equal(new Vector3(1, 0, -1), chair.position);
            // After ResetPos, a typed y of 2 is undone by G, which returns the chair to y 0.
            s.Run("click ButtonResetPos", "type Y 2", "key G");
            Assert.Equal(new Vector3(1, 0, 1), chair.position);

            // With rotation on, R turns the chair to a y angle of 315, which is -45 degrees.
            s.Run("toggle ToggleRot on", "key R");
            Assert.Equal(315, chair.eulerAngles.y, 3);
            // A typed Y of 10 sets the angle to exactly 10, whatever the two T presses did before
            // it.
            s.Run("key T", "key T", "type Y 10");
            Assert.Equal(10, chair.eulerAngles.y, 3);
            // With scale on, holding Vertical for 0.2 s grows the chair past 1.5 on x. ResetScale
            // returns it to unit scale.
            s.Run("click ButtonResetRot", "toggle ToggleScale on", "axis Vertical 1 0.2");
            Assert.True(chair.localScale.x > 1.5f);
            s.Run("click ButtonResetScale");
            Assert.Equal(Vector3.one, chair.localScale);

            // ColorPickerMain sets the object's own colour, and ResetColor brings back the red it
            // was loaded with.
            s.Run("color ColorPickerMain 0 1 0");
            Assert.Equal(Color.green, chair.GetComponent<Renderer>().material.color);
            s.Run("click ButtonResetColor");
            Assert.Equal(Color.red, chair.GetComponent<Renderer>().material.color);

            // A name already used by cup is refused with a message, and the chair keeps "chair".
            // ButtonOK closes that message before the next rename.
            s.Run("type NameField cup");
            Assert.Contains("text TextDesc: Object's name already in use! (changed back to previous)", s.Run("show"));
            Assert.Equal("chair", chair.name);
            s.Run("click ButtonOK", "type NameField seat");
            Assert.Equal("seat", chair.name);
        }

        [Fact]
        public void ChangeBlindnessSetUpTagsTheObjectAndTestsTheChange() {
            using Session s = Open(Objects);
            GameObject chair = Get("chair");
            // Each effect toggle sets the chair's tag: colour first, then position, which replaces
            // it.
            s.Run(Click(chair), "toggle ToggleColorFX on", "color ColorPicker 0 0 1");
            Assert.Equal("color", chair.tag);
            s.Run("toggle TogglePositionFX on", "type PosX_CB 3");
            Assert.Equal("position", chair.tag);
            // After 0.1 s of the test the chair stands at its changed x of 3. A second later it is
            // back at its saved position, so the test swaps the two positions over time.
            s.Run("click ButtonTestCB", "wait 0.1");
            Assert.Equal(new Vector3(3, 0, 1), chair.transform.position);
            s.Run("wait 1");
            Assert.Equal(new Vector3(1, 0, 1), chair.transform.position);
            // After StopCB, another 1.5 s of waiting leaves the chair at its saved position.
            s.Run("click ButtonStopCB", "wait 1.5");
            Assert.Equal(new Vector3(1, 0, 1), chair.transform.position);
            s.Run("toggle ToggleFlickerFX on");
            Assert.Equal("flicker", chair.tag);
            // The normal toggle gives the chair back its plain addedObject tag.
            s.Run("toggle ToggleNormalFX on");
            Assert.Equal("addedObject", chair.tag);
        }

        [Fact]
        public void StopCBRestoresTheOriginalAfterAnOddNumberOfSwaps() {
            using Session s = Open(Objects);
            GameObject chair = Get("chair");
            // Stop comes after a single swap, while the chair stands at its changed position, and
            // the chair still returns to (1,0,1).
            s.Run(Click(chair), "toggle TogglePositionFX on", "type PosX_CB 3", "click ButtonTestCB", "wait 0.1", "click ButtonStopCB");
            Assert.Equal(new Vector3(1, 0, 1), chair.transform.position);
            s.Run("key LeftControl+S");
            // Ctrl+S writes the saved and changed positions as separate fields, each to three
            // decimals.
            Assert.Contains(";position:(1.000, 0.000, 1.000);", s.Read("Levels/flat.lvl"));
            Assert.Contains(";positionCB:(3.000, 0.000, 1.000)", s.Read("Levels/flat.lvl"));
        }

        [Fact]
        public void SelectingATaggedObjectChangesNothing() {
            using Session s = Open(Objects + Line("Table", "table", "(0.0, 0.0, -1.0)", "position", ";positionCB:(2.0, 0.0, -1.0)"));
            // Reaching the table through the list leaves the name without "*", so selecting it
            // changes nothing.
            string shown = s.Run(Click(Get("chair")), "click ButtonMoveTo", "click table", "show");
            Assert.Contains("text EnvName: VREX Toolbox - flat\n", shown);
            // Testing the table's change moves it to the changed position loaded from its line.
            s.Run("click ButtonTestCB", "wait 0.1");
            Assert.Equal(new Vector3(2, 0, -1), Get("table").transform.position);
        }

        [Fact]
        public void DeleteRemovesTheObjectAndItsListEntry() {
            using Session s = Open(Objects);
            // The Delete key removes the selected chair, and the reopened list no longer names it.
            s.Run(Click(Get("chair")), "key Delete", "click ButtonMoveTo");
            Assert.DoesNotContain(Host.SceneObjects(), g => g.name == "chair");
            Assert.DoesNotContain("\"chair\"", s.Run("show"));
            // The Delete button in the object panel removes the selected cup as well.
            s.Run("click cup", "click ButtonObjects", "click ButtonDelete");
            Assert.DoesNotContain(Host.SceneObjects(), g => g.name == "cup");
        }

        [Fact]
        public void AddingAfterADeleteGetsAFreshName() {
            using Session s = Open("");
            // The two chairs become Chair0 and Chair1. After Chair0 is deleted, the next chair
            // gets Chair2, so a freed index is not reused and Chair1 is not duplicated.
            s.Run("click Chair", "click Chair", "click ButtonMoveTo", "click Chair0", "key Delete", "click ButtonAdd", "click Chair");
            Assert.Equal(new[] { "Chair1", "Chair2" }, Host.SceneObjects().Where(g => g.CompareTag("addedObject")).Select(g => g.name).OrderBy(n => n));
        }

        [Fact]
        public void AddingAfterADeleteSaveAndReopenGetsAFreshName() {
            using Session s = Open("");
            // The same sequence, but saved, left and reopened before the next add. The new name
            // must then come from what was saved.
            s.Run("click Chair", "click Chair", "click ButtonMoveTo", "click Chair0", "key Delete", "key LeftControl+S",
                "click ButtonExit", "click Environment", "click CanvasEnvironment/ButtonEdit");
            Assert.DoesNotContain("exception:", s.Run("click Chair"));
            Assert.Equal(new[] { "Chair1", "Chair2" }, Host.SceneObjects().Where(g => g.CompareTag("addedObject")).Select(g => g.name).OrderBy(n => n));
        }

        [Fact]
        public void SoundIsListenedToChosenAndSaved() {
            using Session s = Open(Line("Radio", "radio", "(1.0, 0.0, 1.0)", "addedObject"));
            // A one-byte file in the session folder is enough to appear in the audio dropdown.
            File.WriteAllBytes(Path.Combine(s.Dir, "Resources/AudioFiles/song.ogg"), new byte[1]);
            s.Run("click ButtonMoveTo", "click radio");
            Assert.Contains("dropdown DropdownAudio: 0 of [song.ogg]", s.Run("show"));
            AudioSource source = Get("radio").GetComponent<AudioSource>();
            // Listen starts playback and a second click stops it. The waits give each step time to
            // take effect.
            s.Run("wait 0.5", "click ListenButton", "wait 0.1");
            Assert.True(source.isPlaying);
            s.Run("wait 0.5", "click ListenButton");
            Assert.False(source.isPlaying);
            s.Run("click SelectButton", "click ButtonEdit", "click ButtonSave");
            Assert.EndsWith(";audioPath:song.ogg", s.Read("Levels/flat.lvl").Split('\n')[1].Trim());
        }

        [Fact]
        public void SaveWritesEveryObjectAndOpeningAgainRestoresThem() {
            using Session s = Open(Objects);
            // Holding Control on its own does not save: the save below must still find the chair's
            // typed x of 2 and its green.
            s.Run(Click(Get("chair")), "click ButtonPosAdv", "type X 2", "color ColorPickerMain 0 1 0", "hold LeftControl 0.1");
            s.Run("click ButtonMoveTo", "click cup", "color ColorPicker 1 1 0");
            // Control is pressed through the host and S is sent as a separate key, so Ctrl+S is
            // also caught when its keys arrive in two steps.
            Host.PressKey(KeyCode.LeftControl);
            s.Run("key S");
            Host.ReleaseKey(KeyCode.LeftControl);
            string[] lines = s.Read("Levels/flat.lvl").Trim().Split('\n');
            // A header line plus one line for each of the three objects.
            Assert.Equal(4, lines.Length);
            Assert.StartsWith("LevelName:flat;LevelBase:one.lvl;Tag:F;Desc:d;Modified:", lines[0]);
            // Saving writes positions and scale to three decimals, rotation to five, and colour as
            // whole channels.
            Assert.Contains(lines, l => l.StartsWith("Original name:Chair;name:chair;position:(2.000, 0.000, 1.000);rotation:(0.00000, 0.00000, 0.00000, 1.00000);color:(0,1,0);scale:(1.000, 1.000, 1.000);TAG:addedObject"));
            // The cup's colorCB picks up the yellow chosen in ColorPicker, the change-blindness
            // picker, not the main one.
            Assert.Contains(lines, l => l.StartsWith("Original name:Cup;name:cup;") && l.EndsWith(";TAG:color;colorCB:(1,1,0)"));
            // Saving clears the "*" mark.
            Assert.Contains("text EnvName: VREX Toolbox - flat\n", s.Run("show"));
            // After leaving and reopening, the chair comes back with its saved position and
            // colour.
            s.Run("click ButtonExit", "click Environment", "click CanvasEnvironment/ButtonEdit", "key F5");
            Assert.Equal(new Vector3(2, 0, 1), Get("chair").transform.position);
            Assert.Equal(Color.green, Get("chair").GetComponent<Renderer>().material.color);
        }

        [Fact]
        public void F5SavesAsTheSaveButtonDoes() {
            using Session s = Open(Objects);
            // F5 saves, clears the "*", and writes the newly added Chair3.
            Assert.Contains("text EnvName: VREX Toolbox - flat\n", s.Run("click Chair", "key F5", "show"));
            Assert.StartsWith("LevelName:flat;", s.Read("Levels/flat.lvl"));
            Assert.Contains(";name:Chair3;", s.Read("Levels/flat.lvl"));
        }

        [Fact]
        public void SavingKeepsATagAndDescriptionWithColonsAndSemicolons() {
            using Session s = new Session(("LevelBases/one.lvl", "LevelName:one.lvl;LevelBase:NULL;Created:x\n" + Room),
                ("Levels/flat.lvl", "LevelName:flat;LevelBase:one.lvl;Tag:F:1;Desc:a: b; c;Modified:x\n" + Objects));
            s.Run("click Environment", "click CanvasEnvironment/ButtonEdit", "key F5");
            // The header is written back unchanged up to Modified.
            Assert.StartsWith("LevelName:flat;LevelBase:one.lvl;Tag:F:1;Desc:a: b; c;Modified:", s.Read("Levels/flat.lvl"));
        }

        [Fact]
        public void F5InTheRoomBuilderThrowsNothing() {
            using Session s = new Session();
            // ButtonNew opens the room builder, where F5 must not log an exception.
            Assert.DoesNotContain("exception:", s.Run("click Environment", "click CanvasEnvironment/ButtonNew", "key F5"));
        }

        [Fact]
        public void SavedPositionsTurnsAndChangedPositionsComeBackToAThousandth() {
            using Session s = Open(Objects);
            // R turns the chair to 315. The changed position then takes the current x of 1.25 and
            // y of 0, with only z typed.
            s.Run(Click(Get("chair")), "key R", "click ButtonPosAdv", "type X 1.25", "toggle TogglePositionFX on", "type PosZ_CB 0.75",
                "key LeftControl+S", "click ButtonExit", "click Environment", "click CanvasEnvironment/ButtonEdit");
            Transform chair = Get("chair").transform;
            // After saving and reopening, x and the angle match to three decimals.
            Assert.Equal(1.25, chair.position.x, 3);
            Assert.Equal(315, chair.eulerAngles.y, 3);
            Assert.Contains(";positionCB:(1.250, 0.000, 0.750)", s.Read("Levels/flat.lvl"));
        }

        [Fact]
        public void AModifierKeyWithATurnKeyTurnsTheObjectSteadily() {
            using Session s = Open(Objects);
            // Shift with T turns the chair away from identity and marks the level unsaved.
            string shown = s.Run(Click(Get("chair")), "key LeftShift+T", "show");
            Assert.NotEqual(Quaternion.identity, Get("chair").transform.rotation);
            Assert.Contains("text EnvName: VREX Toolbox - flat*", shown);
        }

        [Fact]
        public void AClickInTheViewLeavesTheTypedFieldSoKeysTurnTheObjectAgain() {
            using Session s = Open(Objects);
            // While the X field holds focus, R goes to the field, and the chair does not turn.
            s.Run(Click(Get("chair")), "click ButtonPosAdv", "type X 2", "key R");
            Assert.Equal(0, Get("chair").transform.eulerAngles.y);
            // A left click in the view at a corner leaves the field, and R turns the chair again.
            s.Run("mouse 10 10 0", "key R");
            Assert.NotEqual(0, Get("chair").transform.eulerAngles.y);
        }

        [Fact]
        public void TestViewStartsASoundOnceWhenThePlayerIsNearAndInSight() {
            using Session s = Open(Line("Radio", "radio", "(1.0, 0.0, 1.0)", "addedObject") + Line("StartPoint", "start", "(0.0, 1.0, -1.0)", "StartPoint"));
            // Entering the test view for 0.1 s must log the audio start exactly once. The radio
            // sits near the start point.
            Assert.Single(s.Run("click ButtonToggle3D", "wait 0.1").Split('\n'), l => l == "log: AUDIO STARTED");
        }

        [Fact]
        public void TestViewSwapsCamerasAndCanvases() {
            using Session s = Open(Objects);
            // The toggle's label flips between showing and editing in 3D, and the player, the
            // cameras and the editing panel switch with it.
            Assert.Contains("button ButtonToggle3D \"Show in 3D\"", s.Run("show"));
            string shown = s.Run("click ButtonToggle3D", "show");
            Assert.Contains("button ButtonToggle3D \"Edit in 3D\"", shown);
            Assert.DoesNotContain("[Add Layout]", shown);
            Assert.True(Get("Player").activeSelf);
            shown = s.Run("click ButtonToggle3D", "show");
            Assert.Contains("button ButtonToggle3D \"Show in 3D\"", shown);
            Assert.Contains("[Add Layout]", shown);
            Assert.True(Get("Main Camera").GetComponent<Camera>().enabled);
        }

        [Fact]
        public void ExitAsksWhenChangesAreUnsaved() {
            using Session s = Open(Objects);
            // Escape opens the exit prompt.
            s.Run("key Escape");
            Assert.Contains("text TextDesc: Exit to Main Menu without saving?", s.Run("show"));
            // No keeps the editor open. A new chair then makes the level unsaved, and Save and
            // Exit writes Chair3 and goes to MainMenu.
            s.Run("click CanvasPopUpExit/ButtonNo", "click Chair", "click ButtonExit", "click ButtonSaveAndExit");
            Assert.Equal("MainMenu", Host.SceneName);
            Assert.Contains("Chair3", s.Read("Levels/flat.lvl"));
            // With no edits since opening, Exit leaves at once, without the prompt.
            s.Run("click Environment", "click CanvasEnvironment/ButtonEdit", "click ButtonExit");
            Assert.Equal("MainMenu", Host.SceneName);
            // Exit from the prompt leaves without saving, so Chair4 is not written.
            s.Run("click Environment", "click CanvasEnvironment/ButtonEdit", "click Chair", "click ButtonExit", "click CanvasPopUpExit/ButtonExit");
            Assert.Equal("MainMenu", Host.SceneName);
            Assert.DoesNotContain("Chair4", s.Read("Levels/flat.lvl"));
        }
    }
}
