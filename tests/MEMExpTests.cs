// The MEMExp scene's jobs, driven as a user drives them: a memory experiment run from MainMenu.
using Xunit;

namespace Tests
{
    public class MEMExpTests
    {
        /// <summary>
        /// The Main results folder, named after the Tx experiment that Start clicks. The file is
        /// written when a run starts.
        /// </summary>
        const string Log = "Results/Main/Tx/Tx - General results.log";
        /// <summary>
        /// The last four columns count true hits, false alarms, misses and correct rejections. The
        /// RecField rows the tests expect end in ",0", with no space before the last count.
        /// </summary>
        const string Header = "Subject ID, Experiment Started, Environment, Order, Test Type, Score, N of Distractors, Testing Elapsed, N of True Hits,N of False Alarms, N of Misses, N of Correct Rejection";

        /// Level a.lvl: a long room, the start point at its back facing +z, a chair ahead of it
        /// (in the gaze) and a cup to the right (out of it).
        static Session Start(string envs, string button = "ButtonRun") {
            // The field text shared by every line: identity rotation, white, unit scale, then the
            // tag that follows.
            string o = ";rotation:(0.0, 0.0, 0.0, 1.0);color:(1,1,1);scale:(1.0, 1.0, 1.0);TAG:";
            // One room for the base, and a level with the start at (0,1,-3), a chair straight
            // ahead at (0,0,0.5) and a cup off to the right at (1.2,0,1).
            Session s = new Session(
                ("LevelBases/a.lvl", "LevelName:a.lvl;LevelBase:NULL\nOriginal name:1x2;name:room;position:(0.0, 0.0, 0.0)" + o + "base;doors:\n"),
                ("Levels/a.lvl", "LevelName:a;LevelBase:a.lvl;Tag:ta;Desc:d;Modified:m\n"
                    + "Original name:StartPoint;name:StartPoint;position:(0.0, 1.0, -3.0)" + o + "StartPoint\n"
                    + "Original name:Chair;name:Chair0;position:(0.0, 0.0, 0.5)" + o + "addedObject\n"
                    + "Original name:Cup;name:Cup1;position:(1.2, 0.0, 1.0)" + o + "addedObject\n"),
                MainMenuTests.Experiment("x", "MEM", envs));
            // ButtonRun gives a main run and ButtonTest a test run. The first stage starts at
            // once.
            s.Run("click Experiment", "click Tx", "click " + button);
            return s;
        }

        [Fact]
        public void RunStartsTheFirstStageAndWritesTheLogHeader() {
            using Session s = Start("{Text=Hi}");
            Assert.Contains("3d text textElem(Clone): Hi", s.Run("show"));
            // The run writes the header once, ended by CR LF.
            Assert.Equal(Header + "\r\n", s.Read(Log));
        }

        [Fact]
        public void TextStageKeepsItsColonsAndSemicolons() {
            using Session s = Start("{Text=Note: one; two}");
            Assert.Contains("3d text textElem(Clone): Note: one; two", s.Run("show"));
        }

        [Fact]
        public void TextStageShowsItsLinesAndNMovesOn() {
            using Session s = Start("{Text=Hello<br/>World|Text=Bye}");
            // A <br/> becomes a line break, and N replaces the text with the next stage.
            Assert.Contains("3d text textElem(Clone): Hello\nWorld", s.Run("show"));
            string shown = s.Run("key N", "show");
            Assert.Contains("3d text textElem(Clone): Bye", shown);
            Assert.DoesNotContain("Hello", shown);
        }

        [Fact]
        public void EnvironmentPutsThePlayerOnTheStartWalksAfterATurnAndEndsOnTime() {
            using Session s = Start("{Environment=a.lvl|Text=End}");
            // Entering the environment stage puts the player at the start point.
            Assert.Contains("MEMPlayerController [Player] at (0.0, 1.0, -3.0)", s.Run("objects Player"));
            // a quarter turn to the right, then a step forward goes along +x
            Assert.Contains("MEMPlayerController [Player] at (1.0, 1.0, -3.0)",
                s.Run("axis \"Mouse X\" 1 0.6", "axis Vertical 1 0.2", "objects Player"));
            // After 30 s the stage shows its timer message, and within 3 s more the next stage
            // starts.
            Assert.Contains("text Text: Do something...", s.Run("wait 30", "show"));
            Assert.Contains("3d text textElem(Clone): End", s.Run("wait 3", "show"));
        }

        [Fact]
        public void AGroupIsFollowedByTheNextStageAfterABarOrStraightAfterIt() {
            using Session s = Start("{Ordered={Text=A}|Text=B|Random={Text=C}Text=D}");
            Assert.Contains("3d text textElem(Clone): A", s.Run("show"));
            Assert.Contains("3d text textElem(Clone): B", s.Run("key N", "show"));
            Assert.Contains("3d text textElem(Clone): C", s.Run("key N", "show"));
            Assert.Contains("3d text textElem(Clone): D", s.Run("key N", "show"));
        }

        [Fact]
        public void WalkingOffTheFloorAfterStandingAWhileFallsFromRest() {
            using Session s = Start("{Environment=a.lvl|Test=RecField,a.lvl,0,30}");
            // the test puts the player 3 ahead of its floor's back edge
            s.Run("wait 0.1", "key N", "wait 5", "axis Vertical -1 0.7");
            Assert.Contains("MEMPlayerController [Player] at (4.0, 0.9, -0.5)", s.Run("objects Player"));
        }

        [Fact]
        public void TestedEnvironmentRecordsWhatTheGazeMeets() {
            using Session s = Start("{Environment=a.lvl|Test=RecYN,a.lvl,0,30}");
            // Once the environment stage ends, the chair ahead is logged as seen, and the cup
            // outside the gaze is not.
            string said = s.Run("wait 0.1", "key N");
            Assert.Contains("log: item: Chair0", said);
            Assert.DoesNotContain("item: Cup1", said);
        }

        [Fact]
        public void RecYNAnswersEachObjectAndAppendsItsCounts() {
            using Session s = Start("{Environment=a.lvl|Test=RecYN,a.lvl,0,30,Lamp|Text=End}");
            // Chair0 was seen; with the seed the chair shows first, then the lamp. Yes is 30
            // degrees to the left, no 30 to the right; each answer waits a second.
            s.Run("wait 0.1", "key N", "wait 1");
            Assert.Contains("Chair(Clone)", s.Run("objects"));
            // Clicking the screen centre answers. Row 1 then ends with one true hit for the chair
            // and one correct rejection for the lamp.
            s.Run("axis \"Mouse X\" -1 0.2", "mouse 640 360 0", "wait 1");
            Assert.Contains("Lamp(Clone)", s.Run("objects"));
            s.Run("axis \"Mouse X\" 1 0.4", "mouse 640 360 0");
            string[] rows = s.Read(Log).Split("\r\n");
            Assert.Equal(Header, rows[0]);
            Assert.Contains("a.lvl, 1, Recognition Yes/No, NA, 1, ", rows[1]);
            Assert.EndsWith(", 1, 0, 0, 1", rows[1]);
            Assert.Contains("3d text textElem(Clone): End", s.Run("key N", "show"));
        }

        [Fact]
        public void RecFieldMarksWhatTheGazeMeetsAndReturnScores() {
            using Session s = Start("{Environment=a.lvl|Test=RecField,a.lvl,0,30,Plant|Text=End}");
            // the two objects stand ahead and 15 degrees to the left: the plant (not seen) is
            // marked, the chair (seen) marked and unmarked
            s.Run("wait 0.1", "key N");
            // The test's objects are placed in the room, with the plant at (4.0,0.0,7.3).
            Assert.Contains("Plant(Clone) [Untagged] at (4.0, 0.0, 7.3)", s.Run("objects"));
            // Clicks at the centre mark or unmark, and Return ends the test. The plant marked is
            // one false alarm; the chair marked then unmarked is one miss.
            s.Run("mouse 640 360 0", "axis \"Mouse X\" -1 0.1", "mouse 640 360 0", "mouse 640 360 0", "key Return");
            string row = s.Read(Log).Split("\r\n")[1];
            Assert.Contains("a.lvl, 1, Recognition Field, NA, 1, ", row);
            Assert.EndsWith(", 0, 1, 1,0", row);
            Assert.Contains("3d text textElem(Clone): End", s.Run("show"));
        }

        [Fact]
        public void FTakesAScreenshotWrittenWhenTheStageEnds() {
            using Session s = Start("{Environment=a.lvl|Test=RecYN,a.lvl,0,30}");
            // The shot is only written to disk once the stage ends.
            s.Run("key F");
            Assert.False(s.Exists("Screenshots/screenshot_0.png"));
            s.Run("key N");
            Assert.True(s.Exists("Screenshots/screenshot_0.png"));
            // a second run, from the menu, stores its own shots
            s.Run("key N", "key M", "click Experiment", "click Tx", "click ButtonRun", "key F", "key F", "key N");
            Assert.True(s.Exists("Screenshots/screenshot_1.png"));
        }

        [Fact]
        public void TestModeWritesUnderResultsTestAndMReturnsToTheMenuAfterTheLastStage() {
            using Session s = Start("{Text=Hi}", "ButtonTest");
            // A test run writes its log under Results/Test.
            Assert.True(s.Exists("Results/Test/Tx/Tx - General results.log"));
            // M does nothing while stages remain, and returns to MainMenu once the last stage has
            // ended.
            Assert.Contains("scene MEMExp", s.Run("key M", "show"));
            Assert.Contains("scene MainMenu", s.Run("key N", "key M", "show"));
        }

        [Fact]
        public void ASecondRecYNCountsOnlyItsOwnAnswers() {
            using Session s = Start("{Environment=a.lvl|Test=RecYN,a.lvl,0,30|Test=RecYN,a.lvl,0,30|Test=RecYN,a.lvl,0,30}");
            // The first and second tests each count one true hit. The third is ended by N with no
            // answer and writes a row of zeros.
            s.Run("wait 0.1", "key N", "wait 1", "axis \"Mouse X\" -1 0.2", "mouse 640 360 0",
                "key N", "wait 1", "mouse 640 360 0", "key N", "key N");
            string[] rows = s.Read(Log).Split("\r\n");
            Assert.EndsWith(", 1, 0, 0, 0", rows[1]);
            Assert.EndsWith(", 1, 0, 0, 0", rows[2]);
            // the third, ended by N unanswered, writes one row of its own
            Assert.EndsWith(", 0, 0, 0, 0", rows[3]);
            // The header, three rows and the empty piece after the final CR LF.
            Assert.Equal(5, rows.Length);
        }

        [Fact]
        public void ASecondRecFieldScoresOnlyItsOwnObjectsAndTheyGoWhenItEnds() {
            using Session s = Start("{Environment=a.lvl|Test=RecField,a.lvl,0,30|Test=RecField,a.lvl,0,30}");
            // the chair stands ahead in both tests and is marked in both
            s.Run("wait 0.1", "key N", "mouse 640 360 0", "key Return", "mouse 640 360 0", "key Return");
            string[] rows = s.Read(Log).Split("\r\n");
            Assert.EndsWith(", 1, 0, 0,0", rows[1]);
            Assert.EndsWith(", 1, 0, 0,0", rows[2]);
            // The test objects are gone once the tests end.
            Assert.DoesNotContain("Chair(Clone)", s.Run("objects"));
        }

        [Fact]
        public void NAfterTheTimersMessageStartsTheNextStageWithoutIt() {
            using Session s = Start("{Environment=a.lvl|Text=End}");
            Assert.Contains("text Text: Do something...", s.Run("wait 30", "show"));
            // N during the timer message starts the next stage and removes the message.
            Assert.DoesNotContain("Do something", s.Run("key N", "show"));
        }
    }
}
