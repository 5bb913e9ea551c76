// The FMExp scene's jobs, driven as a user drives them: a house of two rooms (r1 south of r2, the
// doorway between them open) with cups east and west of r1's gate and a book east of r2's, and an
// FM experiment that runs it. The cups and the book hang where the look of a player beside them,
// 20 degrees down, meets them.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FMExpTests
    {
        /// <summary>
        /// Builds one level line for an object tagged addedObject, white unless a colour is given.
        /// The tag is how the tests collect the objects the change phase may touch.
        /// </summary>
        static string Obj(string original, string name, string position, string color = "1,1,1") {
            return "Original name:" + original + ";name:" + name + ";position:(" + position + ");rotation:(0.0, 0.0, 0.0, 1.0);color:(" + color + ");scale:(1.0, 1.0, 1.0);TAG:addedObject\n";
        }

        /// <summary>
        /// Besides the cups and the book, the house has c3 east of the start point at z -3, used by
        /// the tint tests, a lamp and a chair in r1 at z 2, and a plant in r2 at z 7.
        /// </summary>
        static readonly string House = Obj("Cup", "c1", "1.2, 1.1, 0.0") + Obj("Cup", "c2", "-1.2, 1.1, 0.0") + Obj("Cup", "c3", "1.2, 1.1, -3.0")
            + Obj("Lamp", "l1", "-1.2, 0.0, 2.0") + Obj("Chair", "ch1", "1.2, 0.0, 2.0") + Obj("Plant", "p2", "-1.2, 0.0, 7.0") + Obj("Book", "b2", "1.2, 1.1, 6.0");

        /// Starts the program with the house (or its rooms holding the given objects) and an FM
        /// experiment (of the given order), waits the given seconds in the menu, and runs (or tests)
        /// the experiment; the seed draws the changes.
        internal static Session Start(int seed, float menuWait = 0, string button = "ButtonRun", string objects = null, string envs = "{Environment=h.lvl}") {
            // The base two.lvl puts r1 (1x2) at z 0 and r2 (1x1) at z 6. The experiment's 3 s time
            // limit is the length of the study phase, as the timing test shows.
            Session s = new Session(("LevelBases/two.lvl", "LevelName:two.lvl;LevelBase:NULL;Created:01-01-26_00.00.00\n"
                    + "Original name:1x2;name:r1;position:(0.0, 0.0, 0.0);rotation:(0.0, 0.0, 0.0, 1.0);scale:(1.0, 1.0, 1.0);TAG:base;doors:0\n"
                    + "Original name:1x1;name:r2;position:(0.0, 0.0, 6.0);rotation:(0.0, 0.0, 0.0, 1.0);scale:(1.0, 1.0, 1.0);TAG:base;doors:1\n"),
                ("Levels/h.lvl", "LevelName:h;LevelBase:two.lvl;Tag:t;Desc:d;Modified:01-01-26_00.00.00\n"
                    + "Original name:StartPoint;name:StartPoint;position:(0.0, 1.0, -3.0);rotation:(0.0, 0.0, 0.0, 1.0);color:(1,1,1);scale:(1.0, 1.0, 1.0);TAG:StartPoint\n"
                    + (objects ?? House)),
                ("Experiments/f.exp", "Exp_name:f;Type:FM;Tag:Tf;Desc:d;Modified:2026-01-01;Time_limit:3;Envs:" + envs + "\n"));
            // The menu wait passes before the run click, which lets a test check that the study
            // time counts from the scene load.
            s.Run("click Experiment", "click Tf", "wait " + menuWait);
            // The seed is set after the menu wait, just before the click that starts the run.
            Host.Seed(seed);
            s.Run("click " + button);
            return s;
        }

        /// <summary>
        /// The FM header has ten columns, and the last-gate test checks that a row splits into as
        /// many.
        /// </summary>
        const string Header = "Subject ID, Experiment Started, Environment, Order, Correct guess(es), False guess(es), Not guessed, Changed object(s), Choice(s), Time\r\n";
        /// <summary>
        /// This door stands at z 4, between r1 at z 0 and r2 at z 6. It appears in the object list
        /// once the change phase closes the doors.
        /// </summary>
        const string ClosedDoor = "Door [Untagged] at (0.0, 0.0, 4.0)";
        /// <summary>
        /// This is half of LookAway's 0.2 s step, so a quarter turn to the right. From the start
        /// point it faces c3 to the east.
        /// </summary>
        static readonly string[] TurnEast = { "axis \"Mouse X\" 6 0.1" };
        /// <summary>
        /// This presses button 0 at (640, 360), the centre of the stub's 1280 by 720 screen, so it
        /// hits whatever the player faces.
        /// </summary>
        const string Click = "mouse 640 360 0";

        [Fact]
        public void RunLoadsTheEnvironmentOnItsStartPointAndWritesTheHeaders() {
            using Session s = Start(1);
            Assert.Equal("FMExp", Host.SceneName);
            Assert.Contains("Player [Player] at (0.0, 1.0, -3.0)", s.Run("objects Player"));
            Assert.Equal(Header, s.Read("Results/Main/Tf/Tf- General results.log"));
            Assert.Equal(Header, s.Read("Results/Temp/Tf/Tf - General results.log"));
        }

        [Fact]
        public void ATextPageKeepsItsColonsAndSemicolons() {
            using Session s = Start(1, envs: "{Text=Note: one; two}");
            Assert.Contains("3d text TextElem(Clone): Note: one; two", s.Run("show"));
        }

        [Fact]
        public void AnOrderWithABarAfterAGroupLoadsTheGroupsEnvironment() {
            using Session s = Start(1, envs: "{Random={Environment=h.lvl}|Text=hello}");
            // The whole output so far must hold no exception.
            Assert.DoesNotContain("exception:", s.All);
            Assert.Contains("Player [Player] at (0.0, 1.0, -3.0)", s.Run("objects Player"));
        }

        [Fact]
        public void StudyLastsTheTimeLimitFromTheScenesLoadNotFromTheProgramsStart() {
            using Session s = Start(3, 3.5f);
            string study = s.Run("wait 2.8", "objects");
            Assert.DoesNotContain(ClosedDoor, study);
            Assert.Contains("c1 [addedObject] at (1.2, 1.1, 0.0)", study);
            Assert.Contains(ClosedDoor, s.Run("wait 0.4", "objects"));
        }

        [Fact]
        public void ChangePhaseClosesTheDoorsChangesObjectsAndMovesThePlayerToTheFirstGate() {
            using Session s = Start(239);
            // The positions are read before the change phase, which may move or destroy these
            // objects.
            GameObject[] objects = GameObject.FindGameObjectsWithTag("addedObject");
            Vector3[] before = objects.Select(o => o.transform.position).ToArray();
            string changed = s.Run("wait 3.1", "objects");
            Assert.Contains(ClosedDoor, changed);
            Assert.Contains("Player [Player] at (0.0, 1.0, 0.0)", changed);
            var done = Object.FindObjectOfType<FM_ObjectChange>().changesDone;
            // Seed 239 draws four changes, coded 3, 3, 4 and 1. The last-gate test's row names
            // them: c1 and c2 swapped, l1 deleted and p2 colorchange.
            Assert.Equal(new[] { 3, 3, 4, 1 }, done.Values);
            // Each object is checked by its code: untouched objects keep their place, code 4
            // destroys the object (Unity's == gives true against null for a destroyed object),
            // code 1 recolours it and any other code moves it.
            for (int i = 0; i < objects.Length; i++) {
                if (!done.TryGetValue(objects[i], out int change)) Assert.Equal(before[i], objects[i].transform.position);
                else if (change == 4) Assert.True(objects[i] == null);
                else if (change == 1) Assert.NotEqual(Color.white, objects[i].GetComponent<Renderer>().material.color);
                else Assert.NotEqual(before[i], objects[i].transform.position);
            }
        }

        [Fact]
        public void ChangePhaseRunsOnceWhereARoomHoldsNothingOrNothingToMoveOrDelete() {
            // r1 is empty; r2's chair and table carry two slots each, so neither is moved or deleted
            using Session s = Start(10, objects: Obj("Chair", "ch2", "-1.2, 0.0, 7.0") + Obj("Table", "t2", "1.2, 0.0, 7.0"));
            // The player standing at the first gate and the select prompt show the change phase
            // ran through to recall.
            string recall = s.Run("wait 3.1", "objects Player", "show");
            Assert.DoesNotContain("exception:", recall);
            Assert.Contains("Player [Player] at (0.0, 1.0, 0.0)", recall);
            Assert.Contains("gui: Press LMB to select.", recall);
            // Only a single colour change, code 1, is drawn for this set of objects.
            Assert.Equal(new[] { 1 }, Object.FindObjectOfType<FM_ObjectChange>().changesDone.Values);
        }

        [Fact]
        public void RecallClickOpensTheAnswerPanelAKeyAnswersAndFMovesOn() {
            using Session s = Start(239);
            // At 3.1 s the 3 s study is over and recall asks for a pick.
            Assert.Contains("gui: Press LMB to select.", s.Run("wait 3.1", "show"));
            s.Run(TurnEast);
            // A click on the faced object opens the answer panel, and W answers and closes it.
            Assert.Contains("[CanvasAnswer]", s.Run(Click, "show"));
            Assert.DoesNotContain("[CanvasAnswer]", s.Run("key W", "show"));
            // A click and then F move the player on to r2's gate at (0, 1, 6), and the output
            // lists the panel again.
            string next = s.Run(Click, "key F", "objects Player", "show");
            Assert.Contains("Player [Player] at (0.0, 1.0, 6.0)", next);
            Assert.Contains("[CanvasAnswer]", next);
        }

        [Fact]
        public void ALaterAnswerForTheSameObjectReplacesTheEarlier() {
            using Session s = Start(239);
            s.Run("wait 3.1");
            s.Run(TurnEast);
            // The same object gets two answers, D and then W. Only the later answer is kept, so
            // Chosen holds a single entry with W's colorchange.
            string shown = s.Run(Click, "key D", Click, "key W", "show");
            Assert.DoesNotContain("exception:", shown);
            Assert.DoesNotContain("[CanvasAnswer]", shown);
            Assert.Equal("c2,colorchange", Object.FindObjectOfType<FM_ObjectChange>().Chosen());
        }

        [Fact]
        public void AfterTheLastGateTheAnswersAreComparedWrittenAndTheMenuLoads() {
            using Session s = Start(239, button: "ButtonTest");
            s.Run("wait 3.1");
            s.Run(TurnEast);
            // These keys answer c2 as swapped at the first gate and b2 as colorchange at the
            // second. The 2.1 s wait covers the fade to the menu.
            s.Run(Click, "key A", Click, "key F", Click, Click, "key F", "key W", "wait 2.1");
            Assert.Equal("MainMenu", Host.SceneName, ignoreCase: true);
            // After the order come the correct guess (c2 swapped), the false guess (b2, which was
            // not changed), the changes not guessed, all the changes and the choices. Entries
            // within a column are joined without ", ", so the row keeps ten fields.
            string row = ", h.lvl, 1, c2,swapped, b2,colorchange, c1,swappedl1,deletedp2,colorchange, c1swappedc2swappedl1deletedp2colorchange, c2,swappedb2,colorchange, ";
            // Split on CRLF, log[0] is the header and log[1] this run's row.
            string[] log = s.Read("Results/Test/Tf/Tf - General results.log").Split("\r\n");
            Assert.Contains(row, log[1]);
            Assert.Equal(Header.Split(", ").Length, log[1].Split(", ").Length);
            Assert.Contains(row, s.Read("Results/Temp/Tf/Tf - General results.log"));
        }

        [Fact]
        public void LeftAltShowsTheCrosshairAndHoldingTheButtonTintsTheObjectPointedAt() {
            using Session s = Start(1);
            Assert.Contains("gui: texture crosshair", s.Run("key LeftAlt", "show"));
            s.Run(TurnEast);
            // Holding Mouse0 for 0.1 s while facing c3 tints it green.
            s.Run("hold Mouse0 0.1");
            Assert.Equal(Color.green, GameObject.Find("c3").GetComponent<Renderer>().material.color);
        }

        [Fact]
        public void TintingAnotherObjectGivesTheFirstItsOwnColourBack() {
            using Session s = Start(1, objects: Obj("Cup", "c3", "1.2, 1.1, -3.0", "1,0,0"));
            s.Run("key LeftAlt");
            s.Run(TurnEast);
            // Turning back by the same step and holding again tints elsewhere, which must give c3
            // its red back.
            s.Run("hold Mouse0 0.1", "axis \"Mouse X\" -6 0.1", "hold Mouse0 0.1");
            Assert.Equal(Color.red, GameObject.Find("c3").GetComponent<Renderer>().material.color);
            Assert.DoesNotContain("exception:", s.Run("wait 3")); // the room now tinted gets its doors
        }

        [Fact]
        public void AHighlightLeftFromTheStudyGoesBeforeTheObjectIsRecoloured() {
            using Session s = Start(40);
            s.Run("key LeftAlt");
            s.Run(TurnEast);
            // The tint is still on c3 when the 3 s study ends.
            s.Run("hold Mouse0 0.1", "wait 3");
            GameObject c3 = GameObject.Find("c3");
            Assert.Equal(1, Object.FindObjectOfType<FM_ObjectChange>().changesDone[c3]);
            // The green tint has a red channel of 0, so a red channel near 1 shows the tint is
            // gone from the recoloured object.
            Assert.InRange(c3.GetComponent<Renderer>().material.color.r, 0.9f, 1.1f);
        }
    }
}
