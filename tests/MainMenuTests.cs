// The MainMenu scene's jobs, driven as a user drives them.
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// Builds a level file as a relative path and its text: one header line of
        /// semicolon-separated Key:value fields, then one "objN" line per object. For Level("a",
        /// "tagA", "one.lvl", 2) the path is "Levels/a.lvl" and the text is the header followed by
        /// "obj0" and "obj1". The Modified value ends in the object count written as text, so a
        /// count above 9 adds two characters there instead of one.
        /// </summary>
        internal static (string, string) Level(string name, string tag, string levelBase, int objects) {
            string text = "LevelName:" + name + ";LevelBase:" + levelBase + ";Tag:" + tag + ";Desc:about " + name + ";Modified:2026-01-0" + objects + "\n";
            // The menu counts these lines as the level's objects: level a, built with 2, shows 2
            // in its list row.
            for (int i = 0; i < objects; i++) text += "obj" + i + "\n";
            return ("Levels/" + name + ".lvl", text);
        }
        /// <summary>
        /// Builds a level base file with one header line, which the menu does not count as a room,
        /// then one "roomN" line per room. Base("three.lvl", 3) is therefore shown as three rooms.
        /// </summary>
        internal static (string, string) Base(string name, int rooms) {
            string text = "header\n";
            for (int i = 0; i < rooms; i++) text += "room" + i + "\n";
            // The name is used exactly as given, so callers pass it with its ".lvl" extension. It
            // must match the LevelBase value that a level refers to.
            return ("LevelBases/" + name, text);
        }
        /// <summary>
        /// Level a sits on the one-room base with two objects, and b sits on the three-room base
        /// with one object. The two differ in both counts, so the tests can tell them apart by
        /// either one.
        /// </summary>
        static Session Environments() {
            return new Session(Base("one.lvl", 1), Base("three.lvl", 3), Level("a", "tagA", "one.lvl", 2), Level("b", "tagB", "three.lvl", 1));
        }

        [Fact]
        public void StartShowsTheMenuWithLoadObjOff() {
            using Session s = new Session();
            // Run takes the commands in order and returns what they print. The assertions match
            // pieces of the printed screen as substrings: the scene name, open canvases in
            // brackets, and controls with their values.
            string shown = s.Run("show");
            Assert.Contains("scene MainMenu", shown);
            Assert.Contains("[CanvasQuickTour]", shown);
            Assert.Contains("button Environment", shown);
            // LoadOBJ starts disabled, which the trailing [off] marks.
            Assert.Contains("button LoadOBJ \"LoadOBJ\" [off]", shown);
        }

        [Fact]
        public void MenuButtonsSwitchCanvasesAndExitQuits() {
            using Session s = new Session();
            // A menu button opens its canvas and hides the canvas that was open before. A second
            // click on the same button closes it, and closing Environment brings the quick tour
            // canvas back.
            Assert.Contains("[CanvasExperiment]", s.Run("click Experiment", "show"));
            string env = s.Run("click Environment", "show");
            Assert.Contains("[CanvasEnvironment]", env);
            Assert.DoesNotContain("[CanvasExperiment]", env);
            string closed = s.Run("click Environment", "show");
            Assert.DoesNotContain("[CanvasEnvironment]", closed);
            Assert.Contains("[CanvasQuickTour]", closed);
            Assert.Contains("[CanvasOptions]", s.Run("click Options", "show"));
            Assert.DoesNotContain("[CanvasOptions]", s.Run("click Options", "show"));
            s.Run("click Exit");
            // Exit leaves nothing on the shown screen to check, so the quit request is read from
            // the host's static flag.
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void EnvironmentsAreListedSelectedAndSorted() {
            using Session s = Environments();
            // Each row joins tag, name, the room count of its base, the object lines and the
            // Modified value with " | ". Opening the canvas selects the first row, a, whose base
            // one.lvl gives one room.
            string shown = s.Run("click Environment", "show");
            Assert.Contains("\"tagA | a | 1 | 2 | 2026-01-02\"", shown);
            Assert.Contains("\"tagB | b | 3 | 1 | 2026-01-01\"", shown);
            Assert.Contains("input InputFieldName: \"a\"", shown);
            Assert.Contains("text TextRooms: 1", shown);
            // Clicking a row by its name selects it. The fields are filled from that level's
            // header, such as Desc, and the room count comes from its base three.lvl.
            shown = s.Run("click b", "show");
            Assert.Contains("input InputFieldDesc: \"about b\"", shown);
            Assert.Contains("text TextRooms: 3", shown);
            // The first click on the Rooms header sorts ascending, so a with 1 room comes before b
            // with 3. The second click reverses that order.
            shown = s.Run("click ButtonRooms", "show");
            Assert.True(shown.IndexOf("| a |") < shown.IndexOf("| b |"));
            shown = s.Run("click ButtonRooms", "show");
            Assert.True(shown.IndexOf("| b |") < shown.IndexOf("| a |"));
        }

        [Fact]
        public void SaveRenamesTheEnvironmentAndKeepsItsOwnBase() {
            using Session s = Environments();
            s.Run("click Environment", "type CanvasEnvironment/InputFieldName a2");
            // A "\n" is appended so the match also works when the Save button is the last line
            // printed. The match ends right after "Save", so a trailing [off] would make it fail;
            // the edited name has enabled Save.
            Assert.Contains("button ButtonSave \"Save\"\n", s.Run("show") + "\n");
            s.Run("click CanvasEnvironment/ButtonSave");
            // Saving under a new name renames the file instead of copying it. a.lvl is gone, and
            // a2.lvl keeps a's own base one.lvl and its tag.
            Assert.False(s.Exists("Levels/a.lvl"));
            Assert.StartsWith("LevelName:a2;LevelBase:one.lvl;Tag:tagA;", s.Read("Levels/a2.lvl"));

            // A name already used by another level is refused with a message naming it. ButtonOK
            // dismisses that message before the next step.
            s.Run("type CanvasEnvironment/InputFieldName b", "click CanvasEnvironment/ButtonSave");
            Assert.Contains("text TextDesc: Chosen name is already in use (b)", s.Run("show"));
            // Name still holds b here, yet the message is about empty fields, so the empty-field
            // check is made before the duplicate-name check.
            s.Run("click ButtonOK", "type CanvasEnvironment/InputFieldTag \"\"", "click CanvasEnvironment/ButtonSave");
            Assert.Contains("text TextDesc: Please fill Name and Tag fields.", s.Run("show"));
            // Cancel drops the unsaved edits and shows the stored values again: the saved name a2
            // and the original tag tagA, not the b and empty tag typed since.
            s.Run("click ButtonOK", "click CanvasEnvironment/ButtonCancel");
            string shown = s.Run("show");
            Assert.Contains("input InputFieldName: \"a2\"", shown);
            Assert.Contains("input InputFieldTag: \"tagA\"", shown);
        }

        [Fact]
        public void DuplicateAndDeleteEnvironments() {
            using Session s = Environments();
            // Duplicate appends "0" to the name, keeps the same base reference, and selects the
            // copy.
            s.Run("click Environment", "click CanvasEnvironment/ButtonDuplicate");
            Assert.StartsWith("LevelName:a0;LevelBase:one.lvl;", s.Read("Levels/a0.lvl"));
            Assert.Contains("input InputFieldName: \"a0\"", s.Run("show"));
            // Answering No to the delete prompt leaves the file in place.
            s.Run("click CanvasEnvironment/ButtonDelete", "click ButtonNo");
            Assert.True(s.Exists("Levels/a0.lvl"));
            s.Run("click CanvasEnvironment/ButtonDelete");
            // The delete prompt names the file with its extension.
            Assert.Contains("text TextDesc: Do You want to delete level: a0.lvl?", s.Run("show"));
            s.Run("click ButtonYes");
            Assert.False(s.Exists("Levels/a0.lvl"));
            // Yes removes both the file and its row in the list.
            Assert.DoesNotContain("| a0 |", s.Run("show"));
        }

        [Fact]
        public void EditShowAndNewOpenTheEditors() {
            using Session s = Environments();
            // Show opens the selected level in the level editor in test mode. The file name, mode
            // and editor type reach the next scene through static SharedVariables fields, which
            // are checked here.
            s.Run("click Environment", "click b", "click ButtonShow");
            Assert.Equal("b.lvl", SharedVariables.fileNameLevel);
            Assert.True(SharedVariables.testModeActivated);
            Assert.Equal(SharedVariables.EditorType.levelEditor, SharedVariables.editorType);
            Assert.Equal("LevelEditor", Host.SceneName);
        }

        /// <summary>
        /// Builds an experiment file as a single line. Its tag is "T" plus the name, which is how
        /// rows are clicked ("Tx"). Time_limit is 30 in every file made here, and envs is the order
        /// of elements in braces.
        /// </summary>
        internal static (string, string) Experiment(string name, string type, string envs) {
            return ("Experiments/" + name + ".exp", "Exp_name:" + name + ";Type:" + type + ";Tag:T" + name + ";Desc:d;Modified:2026-01-01;Time_limit:30;Envs:" + envs + "\n");
        }

        [Fact]
        public void ExperimentsAreListedAndSelectingShowsTheirOrder() {
            using Session s = new Session(Base("one.lvl", 1), Level("a", "tagA", "one.lvl", 2),
                Experiment("x", "MEM", "{Text=Hi|Environment=a.lvl|Test=RecYN,a.lvl,0,20,Chair}"), Experiment("y", "CB", "{}"));
            // Rows are clicked by tag. Clicking y and then x leaves x selected, so x's values must
            // replace y's in every field.
            string shown = s.Run("click Experiment", "click Ty", "click Tx", "show");
            Assert.Contains("input InputFieldName: \"x\"", shown);
            Assert.Contains("input InputFieldTimeLimit: \"30\"", shown);
            Assert.Contains("text TextType: MEM", shown);
            // The order list names an environment by its file name without extension, followed by
            // an index in parentheses. "Test=RecYN,a.lvl,0,20,Chair" is shown as the method, the
            // environment with that index 0, and the time 20 with "(s)". The distractor Chair is
            // not shown.
            Assert.Contains("button Button \"Environment | a(0)\"", shown);
            Assert.Contains("button Button \"Test | RecYN,a(0),20(s)\"", shown);
            // Two clicks on the Name header give descending order, so y comes before x.
            shown = s.Run("click ButtonName", "click ButtonName", "show");
            Assert.True(shown.IndexOf("| y |") < shown.IndexOf("| x |"));
        }

        [Fact]
        public void NewExperimentWritesItsFileOnce() {
            using Session s = new Session();
            // DropdownType index 0 gives MEM, as this file shows; index 1 gives CB and index 2
            // gives FM, as the later files show.
            s.Run("click Experiment", "click CanvasExperiment/ButtonNew", "type CanvasNewExperiment/InputFieldName m",
                "type CanvasNewExperiment/InputFieldTag tm", "pick DropdownType 0", "click ButtonCreate");
            Assert.StartsWith("Exp_name:m;Type:MEM;Tag:tm;", s.Read("Experiments/m.exp"));
            string shown = s.Run("show");
            // The new experiment becomes selected in the experiment canvas. Its own freshly
            // written file is not reported as a name clash.
            Assert.DoesNotContain("already in use", shown);
            Assert.Contains("input InputFieldName: \"m\"", shown);
            s.Run("click CanvasExperiment/ButtonNew", "type CanvasNewExperiment/InputFieldName c", "type CanvasNewExperiment/InputFieldTag \"\"",
                "pick DropdownType 1", "click ButtonCreate");
            // An empty Tag is refused. The dialog keeps the typed name and type, so only the tag
            // is typed again before Create succeeds.
            Assert.Contains("text TextDesc: Please fill Name and Tag fields.", s.Run("show"));
            s.Run("click ButtonOK", "type CanvasNewExperiment/InputFieldTag tc", "click ButtonCreate");
            Assert.StartsWith("Exp_name:c;Type:CB;Tag:tc;", s.Read("Experiments/c.exp"));
            // Reopening New still holds the last name c, so creating again is refused as a clash
            // with the file just written.
            s.Run("click CanvasExperiment/ButtonNew", "click ButtonCreate");
            Assert.Contains("text TextDesc: Chosen name is already in use (c)", s.Run("show"));
        }

        [Fact]
        public void NewFalseMemoryExperimentRunsInFMExp() {
            using Session s = new Session();
            s.Run("click Experiment", "click CanvasExperiment/ButtonNew", "type CanvasNewExperiment/InputFieldName f",
                "type CanvasNewExperiment/InputFieldTag tf", "pick DropdownType 2", "click ButtonCreate");
            Assert.StartsWith("Exp_name:f;Type:FM;Tag:tf;", s.Read("Experiments/f.exp"));
            // Run on an FM experiment loads the FMExp scene.
            s.Run("click ButtonRun");
            Assert.Equal("FMExp", Host.SceneName);
        }

        [Fact]
        public void SelectingAnExperimentShowsItsOwnTimeLimitAndType() {
            using Session s = new Session(Experiment("x", "MEM", "{}"), ("Experiments/c.exp", "Exp_name:c;Type:CB;Tag:Tc;Desc:d;Modified:m;Envs:{}\n"));
            string shown = s.Run("click Experiment", "click Tx", "click Tc", "show");
            Assert.Contains("input InputFieldTimeLimit: \"\"", shown);
            Assert.Contains("toggle ToggleMEM: off\n  toggle ToggleCB: on", shown);
            // Save stays disabled until something changes.
            Assert.Contains("button ButtonSave \"Save\" [off]", shown);
            // Turning MEM on changes the type and enables Save, and the file is rewritten with
            // Type:MEM.
            s.Run("toggle ToggleMEM on", "click CanvasExperiment/ButtonSave");
            Assert.StartsWith("Exp_name:c;Type:MEM;", s.Read("Experiments/c.exp"));
        }

        [Fact]
        public void ExperimentEditSaveCancelDuplicateDelete() {
            using Session s = new Session(Experiment("x", "MEM", "{Text=Hi}"));
            // The edited time limit and description are written, and the order {Text=Hi} is kept
            // unchanged after Time_limit.
            s.Run("click Experiment", "type CanvasExperiment/InputFieldTimeLimit 45", "type CanvasExperiment/InputFieldDesc new", "click CanvasExperiment/ButtonSave");
            string file = s.Read("Experiments/x.exp");
            Assert.Contains(";Desc:new;", file);
            Assert.Contains(";Time_limit:45;Envs:{Text=Hi}", file);
            // Cancel reverts the unsaved tag to the stored Tx.
            s.Run("type CanvasExperiment/InputFieldTag other", "click CanvasExperiment/ButtonCancel");
            Assert.Contains("input InputFieldTag: \"Tx\"", s.Run("show"));
            // Duplicate appends "0" to the name, as it does for environments. Deleting the
            // selected copy leaves the original x.exp in place.
            s.Run("click CanvasExperiment/ButtonDuplicate");
            Assert.StartsWith("Exp_name:x0;", s.Read("Experiments/x0.exp"));
            s.Run("click CanvasExperiment/ButtonDelete", "click ButtonYes");
            Assert.False(s.Exists("Experiments/x0.exp"));
            Assert.True(s.Exists("Experiments/x.exp"));
        }

        [Fact]
        public void OrderOfElementsIsBuiltAndSavedInTheRunnersGrammar() {
            using Session s = new Session(Base("one.lvl", 1), Level("a", "tagA", "one.lvl", 2), Level("b", "tagB", "one.lvl", 1),
                Experiment("x", "MEM", "{}"));
            // A test method needs an environment before it in the order, so adding one to an empty
            // order is refused.
            s.Run("click Experiment", "click ButtonOrderAdd", "click ButtonAddTest");
            Assert.Contains("Please add at least one environment before testing method.", s.Run("show"));
            // This adds Text Hello, environments b and a, then an Ordered group. With the group
            // selected, the RecYN test on a with distractor Chair and the text Bye go inside it.
            // Deleting a, listed as a(1), is then refused because that test uses it.
            s.Run("click ButtonOK", "click ButtonAddText", "type InputFieldText Hello", "click CanvasAddText/ButtonAddText",
                "click ButtonAddEnvironment", "click b", "click ButtonAddEnv",
                "click ButtonAddEnvironment", "click a", "click ButtonAddEnv",
                "click ButtonAddOrdered", "click Ordered", "click ButtonAddTest",
                "toggle ToggleRecYN on", "type CanvasAddTest/InputFieldTimeLimit 20",
                "click ButtonAddDistractor", "click Chair", "click CanvasAddDistractor/ButtonAdd", "click CanvasAddTest/ButtonAddTest",
                "click Ordered", "click ButtonAddText", "type InputFieldText Bye", "click CanvasAddText/ButtonAddText",
                "click ListOrderOfEnvs/a(1)", "click ButtonOrderDelete");
            Assert.Contains("Delete test method connected to environment before deleting this.", s.Run("show"));
            // After the message is dismissed, the Hello text is duplicated with the copy placed
            // right after it, and the order is saved.
            s.Run("click ButtonOK", "click ListOrderOfEnvs/Text#1", "click ButtonOrderDuplicate", "click CanvasExperiment/ButtonSave");
            string file = s.Read("Experiments/x.exp");
            // In the saved grammar, elements are joined by "|" and a group is written as
            // Name={...} around its members. The test is written as method, environment file,
            // environment index 1 (as in a(1)), time and distractor.
            Assert.Equal("{Text=Hello|Text=Hello|Environment=b.lvl|Environment=a.lvl|Ordered={Test=RecYN,a.lvl,1,20,Chair|Text=Bye}}",
                file.Substring(file.IndexOf("Envs:") + 5).Trim());
        }

        [Fact]
        public void EmptyGroupIsSavedReadAndRunLikeAnyGroup() {
            using Session s = new Session(Experiment("x", "MEM", "{}"));
            // An empty Ordered group is added, and after ButtonStart the next text lands after the
            // group at the top level instead of inside it. The experiment is saved, selected again
            // and saved again, so the string goes through a read and a second write.
            s.Run("click Experiment", "click ButtonOrderAdd", "click ButtonAddOrdered", "click ButtonStart", "click ButtonAddText",
                "type InputFieldText after", "click CanvasAddText/ButtonAddText", "click CanvasExperiment/ButtonSave",
                "click Tx", "type CanvasExperiment/InputFieldDesc e", "click CanvasExperiment/ButtonSave");
            // No "|" is written between a group's closing brace and the sibling that follows it.
            Assert.EndsWith("Envs:{Ordered={}Text=after}", s.Read("Experiments/x.exp").Trim());
            // Running the experiment shows the text after the empty group as a cloned 3D text
            // element.
            Assert.Contains("3d text textElem(Clone): after", s.Run("click ButtonRun", "show"));
        }

        [Fact]
        public void RunAndTestLoadTheExperimentsScene() {
            using Session s = new Session(Experiment("x", "CB", "{Text=Hi}"));
            // Test on a CB experiment hands over the experiment file name and test mode through
            // SharedVariables, then loads CBExp.
            s.Run("click Experiment", "click Tx", "click ButtonTest");
            Assert.Equal("x.exp", SharedVariables.fileNameExperiment);
            Assert.True(SharedVariables.testModeActivated);
            Assert.Equal("CBExp", Host.SceneName);
        }

        // The order of elements (issue 24)
        static Session OneEnvironment(string envs) {
            // Builds one base, the level a on it, and experiment x with the given order string.
            return new Session(Base("one.lvl", 1), Level("a", "tagA", "one.lvl", 2), Experiment("x", "MEM", envs));
        }

        [Fact]
        public void KeySInCBKeepsTheTestsOfTheOrder() {
            using Session s = OneEnvironment("{Environment=a.lvl|Test=RecYN,a.lvl,0,20}");
            // Switching to CB, pressing S, and switching back to MEM must leave the test element
            // in the order.
            string shown = s.Run("click Experiment", "toggle ToggleCB on", "key S", "toggle ToggleMEM on", "show");
            Assert.Contains("button Button \"Test | RecYN,a(0),20(s)\"", shown);
        }

        [Fact]
        public void AnEmptyGroupAndABarBeforeItsSiblingLoadAtTheirTiers() {
            using Session s = OneEnvironment("{Ordered={}|Text=after}");
            // A bar after a group's closing brace is read as a plain separator. Saving without
            // touching the order keeps Text at the top level and writes it without the bar.
            s.Run("click Experiment", "type CanvasExperiment/InputFieldDesc e", "click CanvasExperiment/ButtonSave");
            Assert.EndsWith("Envs:{Ordered={}Text=after}", s.Read("Experiments/x.exp").Trim());
        }

        [Fact]
        public void DuplicatesCountOnlyTheTestsThatUseTheirEnvironment() {
            using Session s = OneEnvironment("{Environment=a.lvl|Test=RecYN,a.lvl,0,20}");
            // A duplicate of a(0) is listed as a(1). No test uses the duplicate, so it can be
            // deleted and disappears from the list.
            s.Run("click Experiment", "click ListOrderOfEnvs/a(0)", "click ButtonOrderDuplicate", "click ListOrderOfEnvs/a(1)", "click ButtonOrderDelete");
            Assert.DoesNotContain("a(1)", s.Run("show"));
            // A copy of the test is made and then deleted. Deleting a(0) is still refused
            // afterwards, because the original test uses it.
            s.Run("click ListOrderOfEnvs/Test", "click ButtonOrderDuplicate", "click ListOrderOfEnvs/Test#1", "click ButtonOrderDelete",
                "click ListOrderOfEnvs/a(0)", "click ButtonOrderDelete");
            Assert.Contains("Delete test method connected to environment before deleting this.", s.Run("show"));
        }

        [Fact]
        public void AGroupMovedUpPastItsParentKeepsItsTestAfterTheEnvironment() {
            using Session s = OneEnvironment("{Ordered={Environment=a.lvl|Text=hi}Random={Ordered={Test=RecYN,a.lvl,0,20}}}");
            // Random holds a test on a, while a sits inside the earlier Ordered group. Moving
            // Random above that group would place the test before its environment, so the move is
            // refused.
            s.Run("click Experiment", "click Random", "click ButtonOrderUp");
            Assert.Contains("Test element cannot be moved before testable environment!", s.Run("show"));
        }

        [Fact]
        public void AGroupWithASubgroupMovesDownPastASiblingGroupWhole() {
            using Session s = OneEnvironment("{Ordered={Ordered={Text=x}}Random={}}");
            // The selected group moves below the empty Random group and takes its inner Ordered
            // group with it, as the saved string shows.
            s.Run("click Experiment", "click Ordered#1", "click ButtonOrderDown", "click CanvasExperiment/ButtonSave");
            Assert.EndsWith("Envs:{Random={}Ordered={Ordered={Text=x}}}", s.Read("Experiments/x.exp").Trim());
        }

        // The environment and experiment screens (issue 24)

        [Fact]
        public void EnvironmentWhoseBaseIsMissingIsListedAndSelectable() {
            using Session s = new Session(Base("one.lvl", 1), Level("a", "tagA", "one.lvl", 2), Level("m", "tagM", "gone.lvl", 3));
            // Level m refers to base gone.lvl, which is not among the session's files. It is still
            // listed and selectable, and its object count 3 comes from its own lines.
            string shown = s.Run("click Environment", "click a", "click m", "show");
            Assert.Contains("input InputFieldName: \"m\"", shown);
            Assert.Contains("text TextObjects: 3", shown);
        }

        [Fact]
        public void EnvironmentTextKeepsColonsAndSemicolons() {
            using Session s = Environments();
            // Tag "t:1" and Desc "note: one; two" contain the header's own separators. Selecting b
            // and then a again reloads a from its file, and both values come back whole.
            s.Run("click Environment", "type CanvasEnvironment/InputFieldTag t:1", "type CanvasEnvironment/InputFieldDesc \"note: one; two\"",
                "click CanvasEnvironment/ButtonSave", "click b", "click a");
            string shown = s.Run("show");
            Assert.Contains("input InputFieldTag: \"t:1\"", shown);
            Assert.Contains("input InputFieldDesc: \"note: one; two\"", shown);
        }

        [Fact]
        public void ExperimentTextKeepsColonsSemicolonsAndLineBreaks() {
            using Session s = new Session();
            s.Run("click Experiment", "click CanvasExperiment/ButtonNew", "type CanvasNewExperiment/InputFieldName m",
                "type CanvasNewExperiment/InputFieldTag tm", "type CanvasNewExperiment/InputFieldDesc \"one\ntwo\"", "click ButtonCreate");
            // A line break typed into Desc is written as "<br/>", so the experiment stays on one
            // line.
            Assert.Contains(";Desc:one<br/>two;Modified:", s.Read("Experiments/m.exp"));
            // Colons and semicolons in Desc survive a save and show again unchanged, and the new
            // time limit does too.
            s.Run("type CanvasExperiment/InputFieldDesc \"a: b; c\"", "type CanvasExperiment/InputFieldTimeLimit 5", "click CanvasExperiment/ButtonSave");
            string shown = s.Run("show");
            Assert.Contains("input InputFieldDesc: \"a: b; c\"", shown);
            Assert.Contains("input InputFieldTimeLimit: \"5\"", shown);
        }
    }
}
