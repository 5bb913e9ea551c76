// The CBExp scene's jobs, driven as a user drives them: a room with a flicker, a color and a
// position object in front of the start point, and a CB experiment that runs it.
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CBExpTests
    {
        /// <summary>
        /// This is the expected first line of every CB general results log. The tests check rows by
        /// substrings in this column order.
        /// </summary>
        const string Header = "Subject ID, Experiment Started, Environment, Order, Test Type, Score, Number of Changes, Target Object(s), Choice(s), Time\r\n";
        /// <summary>
        /// Both ButtonRun and ButtonTest write rows into this Temp log, so most tests read their
        /// rows from here.
        /// </summary>
        const string TempLog = "Results/Temp/Tx/Tx - General results.log";

        /// <summary>
        /// Builds a room on base one.lvl with a start point at (0, 1, -3). Five units ahead, at z
        /// 2, it puts a cup tagged flicker, a chair tagged color whose CB colour (1,0,0) is red,
        /// and a table tagged position whose CB position is (0, 0, 3.5). The tests below show that
        /// each tag picks the kind of change its object gets.
        /// </summary>
        static (string, string) Level(string name) {
            return ("Levels/" + name + ".lvl", "LevelName:" + name + ";LevelBase:one.lvl;Tag:t;Desc:d;Modified:01-01-26_00.00.00\n"
                + "Original name:StartPoint;name:StartPoint;position:(0.0, 1.0, -3.0);rotation:(0.0, 0.0, 0.0, 1.0);color:(1,1,1);scale:(1.0, 1.0, 1.0);TAG:StartPoint\n"
                + "Original name:Cup;name:cupF;position:(-1.5, 0.0, 2.0);rotation:(0.0, 0.0, 0.0, 1.0);color:(1,1,1);scale:(1.0, 1.0, 1.0);TAG:flicker\n"
                + "Original name:Chair;name:chairC;position:(0.0, 1.2, 2.0);rotation:(0.0, 0.0, 0.0, 1.0);color:(1,1,1);scale:(1.0, 1.0, 1.0);TAG:color;colorCB:(1,0,0)\n"
                + "Original name:Table;name:tableP;position:(1.5, 0.0, 2.0);rotation:(0.0, 0.0, 0.0, 1.0);color:(1,1,1);scale:(1.0, 1.0, 1.0);TAG:position;positionCB:(0.0, 0.0, 3.5)\n");
        }

        /// Starts the program with rooms a and b and a CB experiment, and runs (or tests) it; the seed
        /// orders the Random groups.
        internal static Session Start(string envs, int limit = 30, string button = "ButtonRun", int seed = 1) {
            // The files are given as path and content pairs. In the experiment's Envs value, |
            // separates elements and braces enclose a Random group.
            Session s = new Session(("LevelBases/one.lvl", "LevelName:one.lvl;LevelBase:NULL;Created:01-01-26_00.00.00\n"
                    + "Original name:1x2;name:1x20;position:(0.0, 0.0, 0.0);rotation:(0.0, 0.0, 0.0, 1.0);scale:(1.0, 1.0, 1.0);TAG:base;doors:\n"),
                Level("a"), Level("b"),
                ("Experiments/x.exp", "Exp_name:x;Type:CB;Tag:Tx;Desc:d;Modified:2026-01-01;Time_limit:" + limit + ";Envs:" + envs + "\n"));
            // Seeding before the clicks fixes which room a Random group runs first; with seed 2, b
            // runs before a.
            Host.Seed(seed);
            // This picks the experiment by its tag Tx and starts it. ButtonRun writes to
            // Results/Main and ButtonTest to Results/Test, as the header and order tests read
            // them.
            s.Run("click Experiment", "click Tx", "click " + button);
            return s;
        }

        /// <summary>
        /// In these tests the shader name tells an object's state: Standard while untouched,
        /// Transparent/Diffuse once a flicker hides it, the outline shader while pointed at in the
        /// pause, and Unlit/Color once the room has ended.
        /// </summary>
        static string Shader(string name) { return GameObject.Find(name).GetComponent<Renderer>().material.shader.name; }

        /// Turns the player half round (out of the objects' sight) and back.
        static readonly string[] LookAway = { "axis \"Mouse X\" 6 0.2", "axis \"Mouse X\" 6 0.2" };
        /// Ends the room by a skip and waits out the fade.
        static readonly string[] Skip = { "key N", "key Space", "wait 2.2" };

        [Fact]
        public void RunStartsTheFirstElementOnItsStartPointAndWritesTheHeaders() {
            using Session s = Start("{Text=Welcome|Random={Environment=a.lvl|Environment=b.lvl}}");
            Assert.Equal("CBExp", Host.SceneName);
            Assert.Contains("3d text TextElem(Clone): Welcome", s.Run("show"));
            Assert.Equal(new Vector3(0, 1, -1), GameObject.Find("Player").transform.position);
            // The Main log's name has no space before the hyphen, unlike the Temp and Test logs.
            Assert.Equal(Header, s.Read("Results/Main/Tx/Tx- General results.log"));
            Assert.Equal(Header, s.Read(TempLog));
        }

        [Fact]
        public void ATextPageKeepsItsColonsAndSemicolons() {
            using Session s = Start("{Text=Note: one; two}");
            Assert.Contains("3d text TextElem(Clone): Note: one; two", s.Run("show"));
        }

        [Fact]
        public void ObjectsSeenThenOutOfViewChangeAtMostOnceASecond() {
            using Session s = Start("{Environment=a.lvl}");
            // Each tagged object changes once after it leaves the view and is seen again: the cup
            // goes transparent with alpha 0, the chair takes its CB red and the table moves to its
            // CB position.
            s.Run(LookAway);
            Assert.Equal("Transparent/Diffuse", Shader("cupF"));
            Assert.Equal(0, GameObject.Find("cupF").GetComponent<Renderer>().material.color.a);
            Assert.Equal(Color.red, GameObject.Find("chairC").GetComponent<Renderer>().material.color);
            Assert.Equal(new Vector3(0, 0, 3.5f), GameObject.Find("tableP").transform.position);
            // A second look away within the same second must leave the chair red, because changes
            // come at most once a second.
            s.Run(LookAway);
            Assert.Equal(Color.red, GameObject.Find("chairC").GetComponent<Renderer>().material.color);
            // After a further second the next look away turns every object back: the chair goes
            // white again and the table returns to (1.5, 0, 2).
            s.Run("wait 1");
            s.Run(LookAway);
            Assert.Equal(Color.white, GameObject.Find("chairC").GetComponent<Renderer>().material.color);
            Assert.Equal(new Vector3(1.5f, 0, 2), GameObject.Find("tableP").transform.position);
            s.Run(Skip);
            // Room a, order 1, is ended by the skip. Its row has no test type (NA) and a 0,0,0
            // score, counts 2 changes for each of the three objects (changed and changed back) and
            // records no choice (NA).
            Assert.Contains(", a.lvl, 1, NA, 0,0,0, 2, 2, 2, cupF, chairC, tableP, NA, ", s.Read(TempLog));
        }

        [Fact]
        public void PauseLooksPicksAndConfirmsOrResumes() {
            using Session s = Start("{Environment=a.lvl}");
            // Space pauses and offers selection, and Mouse1 then takes the prompt away.
            Assert.Contains("gui: Press LMB to select.", s.Run("key Space", "show"));
            Assert.DoesNotContain("gui: Press LMB to select.", s.Run("key Mouse1", "show"));
            // The chair stands at x 0, straight ahead of the start point, so it gets the outline.
            // The second Mouse0 selects it as one of the three objects.
            s.Run("key Mouse0", "wait 0.4");
            Assert.Equal("Outlined/Silhouetted Bumped Diffuse", Shader("chairC"));
            Assert.Contains("gui: Selected objects 1/3", s.Run("key Mouse0", "show"));
            // Space confirms the pick and ends the room, which puts the unpicked objects on
            // Unlit/Color.
            s.Run("key Space");
            Assert.Equal("Unlit/Color", Shader("cupF"));
            Assert.Equal("Unlit/Color", Shader("tableP"));
            // Space again moves on after the 2.2 s fade. The score 0,1,0 marks the chair's slot,
            // the second of the three, and chairC is recorded as the choice.
            s.Run("key Space", "wait 2.2");
            Assert.Contains(", a.lvl, 1, NA, 0,1,0, 0, 0, 0, cupF, chairC, tableP, chairC, ", s.Read(TempLog));
            // The time is the last field after splitting on ", ", and the invariant culture reads
            // its decimal point the same on any locale.
            Assert.InRange(float.Parse(s.Read(TempLog).Split(", ")[^1], System.Globalization.CultureInfo.InvariantCulture), 0f, 0.1f);
        }

        [Fact]
        public void TimeLimitEndsTheRoomAfterTheLimitPlusThePauses() {
            using Session s = Start("{Environment=a.lvl}", 2);
            // With a 2 s limit, the room is still running (Standard) 2.5 s after the start and has
            // ended by 3.1 s, because the second spent paused is added to the limit.
            s.Run("key Space", "wait 1", "key LeftControl", "wait 1.5");
            Assert.Equal("Standard", Shader("cupF"));
            s.Run("wait 0.6");
            Assert.Equal("Unlit/Color", Shader("cupF"));
            // Once the room has ended by time, Space no longer offers selection.
            Assert.DoesNotContain("Press LMB to select.", s.Run("key Space", "show"));
        }

        [Fact]
        public void NArmsASkipThatTheButtonTakesAndNAgainDisarms() {
            using Session s = Start("{Environment=a.lvl}");
            // The first N arms the skip and the second disarms it, so the Space that follows
            // pauses as usual.
            Assert.Contains("gui: Press LMB to select.", s.Run("key N", "key N", "key Space", "show"));
            // Mouse1 leaves the pause. With a single room the skip then ends the experiment and
            // the main menu loads.
            s.Run("key Mouse1");
            s.Run(Skip);
            Assert.Equal("MainMenu", Host.SceneName, ignoreCase: true);
        }

        [Fact]
        public void NextFadesToEachElementAndWritesTheRowsInTheExperimentsOrder() {
            using Session s = Start("{Text=Bye|Random={Environment=a.lvl|Environment=b.lvl}}", button: "ButtonTest", seed: 2);
            Assert.Contains("3d text TextElem(Clone): Bye", s.Run("show"));
            // Three skips pass the text page and then each room.
            s.Run(Skip);
            s.Run(Skip);
            s.Run(Skip);
            Assert.Equal("MainMenu", Host.SceneName, ignoreCase: true);
            string temp = s.Read(TempLog);
            // The Temp log holds rows in run order, b as order 1 before a as order 2, so the Text
            // page takes no order number.
            Assert.True(temp.IndexOf("b.lvl, 1,") < temp.IndexOf("a.lvl, 2,"));
            string log = s.Read("Results/Test/Tx/Tx - General results.log");
            Assert.StartsWith(Header, log);
            // The Test log lists rows in the experiment's written order, a before b, and each row
            // keeps its run order.
            Assert.True(log.IndexOf("a.lvl, 2,") < log.IndexOf("b.lvl, 1,"));
        }

        [Fact]
        public void AGroupFollowedByABarAndAnElementRunsBoth() {
            using Session s = Start("{Random={Environment=a.lvl}|Environment=b.lvl}");
            s.Run(Skip);
            s.Run(Skip);
            Assert.Equal("MainMenu", Host.SceneName, ignoreCase: true);
            Assert.Contains(", b.lvl, 2, ", s.Read(TempLog));
        }

        [Fact]
        public void ARoomWhoseFileIsGoneLeavesNoChangesOfThePreviousRoomRunning() {
            using Session s = Start("{Environment=a.lvl|Environment=gone.lvl}");
            // Half a look away leaves room a's objects out of view, so changes are pending when
            // the skip loads gone.lvl, a level given no file.
            s.Run(LookAway[0]);
            s.Run(Skip);
            // The 0.1 s after the load must produce no exception from those pending changes.
            Assert.DoesNotContain("exception", s.Run("wait 0.1"));
        }

        [Fact]
        public void EveryChangeOfElementFades() {
            using Session s = Start("{Environment=a.lvl|Environment=b.lvl}");
            s.Run(Skip);
            // The second skip ends the last room, but the scene stays CBExp until the fade is
            // over.
            s.Run("key N", "key Space");
            Assert.Equal("CBExp", Host.SceneName);
            s.Run("wait 2.2");
            Assert.Equal("MainMenu", Host.SceneName, ignoreCase: true);
        }

        [Fact]
        public void NothingChangesOnceTheRoomHasEndedByTimeOrSkip() {
            using Session s = Start("{Environment=a.lvl|Environment=b.lvl}", 2);
            // With a 2 s limit, room a has ended by 2.2 s, so the look away that follows must
            // change nothing and the cup stays Unlit/Color.
            s.Run("wait 2.2");
            s.Run(LookAway);
            Assert.Equal("Unlit/Color", Shader("cupF"));
            // Space moves on to b, which N and Space then skip. The look away during the fade must
            // change nothing either.
            s.Run("key Space", "wait 2.2", "key N", "key Space");
            s.Run(LookAway);
            s.Run("wait 2.2");
            // Both rooms, orders 1 and 2, end with no score and no changes.
            Assert.Contains(", 1, NA, 0,0,0, 0, 0, 0, cupF", s.Read(TempLog));
            Assert.Contains(", 2, NA, 0,0,0, 0, 0, 0, cupF", s.Read(TempLog));
        }

        [Fact]
        public void TheTextPageGoesWhenTheNextElementLoads() {
            using Session s = Start("{Text=Hi|Environment=a.lvl}");
            // The skip from the text page loads room a, which must remove TextElem.
            s.Run(Skip);
            Assert.DoesNotContain("TextElem", s.Run("show"));
        }

        [Fact]
        public void LeftAltShowsAndHidesTheCrosshair() {
            using Session s = Start("{Environment=a.lvl}");
            // Each LeftAlt press toggles the crosshair, which is drawn as a GUI texture.
            Assert.Contains("gui: texture crosshair", s.Run("key LeftAlt", "show"));
            Assert.DoesNotContain("gui: texture crosshair", s.Run("key LeftAlt", "show"));
        }
    }
}
