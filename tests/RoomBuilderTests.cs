// The RoomBuilder scene's jobs, driven as a user drives them.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RoomBuilderTests
    {
        /// <summary>
        /// Clicks New on the environment canvas, which loads the RoomBuilder scene. The caller
        /// disposes the returned session with using.
        /// </summary>
        static Session Open() {
            Session s = new Session();
            s.Run("click Environment", "click CanvasEnvironment/ButtonNew");
            return s;
        }

        /// <summary>
        /// Rooms are the scene objects tagged "base"; furniture carries a Unit component without
        /// that tag.
        /// </summary>
        static GameObject[] Rooms() { return Host.SceneObjects().Where(g => g.CompareTag("base")).ToArray(); }
        /// <summary>
        /// A doorway counts as open when its first door object is inactive. A room with two such
        /// exits returns 2.
        /// </summary>
        static int OpenDoors(GameObject room) { return room.GetComponentsInChildren<Exit>().Count(e => !e.doors[0].activeSelf); }

        [Fact]
        public void NewOpensTheBuilderInAutomaticMode() {
            using Session s = Open();
            string shown = s.Run("show");
            Assert.Contains("scene RoomBuilder", shown);
            Assert.Contains("[UIAutoGen]", shown);
            Assert.DoesNotContain("[UIManual]", shown);
            // Save stays disabled until something is built.
            Assert.Contains("button ButtonSave \"Save\" [off]", shown);
        }

        [Fact]
        public void BuildJoinsTheChosenRoomsExitToExit() {
            using Session s = Open();
            // Asks for four rooms with the 1x1.5, 1x2 and 1x1 toggles all turned off.
            s.Run("slide SliderRooms 4", "toggle Toggle1x1.5 off", "toggle Toggle1x2 off", "toggle Toggle1x1 off");
            string shown = s.Run("click ButtonBuild", "show");
            // With these three types off, the build turns 1x1 back on and uses only that type, and
            // Save becomes enabled.
            Assert.Contains("toggle Toggle1x1: on", shown);
            Assert.Contains("button ButtonSave \"Save\"\n", shown + "\n");
            GameObject[] rooms = Rooms();
            Assert.Equal(4, rooms.Length);
            Assert.All(rooms, r => Assert.Equal("1x1(Clone)", r.name));
            // every room but the first hangs on an open doorway to another
            Assert.True(rooms.Sum(OpenDoors) >= 6);
            Exit[] open = rooms.SelectMany(r => r.GetComponentsInChildren<Exit>()).Where(e => !e.doors[0].activeSelf).ToArray();
            // Each open doorway must share its exact position with another open doorway, so no
            // door is left opening onto nothing.
            Assert.All(open, e => Assert.Contains(open, o => o != e && o.transform.position == e.transform.position));
        }

        /// The ground a room covers, from its floor.
        static (Vector3, Vector3) Ground(GameObject room) {
            // Returns the room's ground footprint on x and z as min and max corners. Half the
            // floor collider's size is rotated with the room, Abs undoes the sign flips a turn
            // brings, and y is zeroed. For example, a 4 by 8 floor turned 90 degrees gives half
            // extents 4 and 2 on x and z. The box is centred on the room's position.
            BoxCollider floor = room.GetComponentsInChildren<BoxCollider>().Single(b => b.name == "floor");
            Vector3 half = room.transform.rotation * (floor.size / 2);
            half = new Vector3(System.Math.Abs(half.x), 0, System.Math.Abs(half.z));
            return (room.transform.position - half, room.transform.position + half);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void BuildsOfTenRoomsNeverOverlapAndOpenOnlyMatchingDoorways(int seed) {
            using Session s = Open();
            // Seeds the host so each inline case repeats the same sequence of builds.
            Host.Seed(seed);
            s.Run("slide SliderRooms 10");
            // Ten builds run in one session, each checked after a wait. Exactly 10 rooms after
            // each build shows that a build replaces the rooms of the one before.
            for (int build = 0; build < 10; build++) {
                s.Run("click ButtonBuild", "wait 1");
                GameObject[] rooms = Rooms();
                Assert.Equal(10, rooms.Length);
                foreach (GameObject a in rooms) {
                    (Vector3 amin, Vector3 amax) = Ground(a);
                    // Two footprints may touch but not overlap: they must be apart on x or on z,
                    // with a 0.01 tolerance for rounding.
                    Assert.All(rooms.Where(b => b != a).Select(Ground), b =>
                        Assert.True(amax.x <= b.Item1.x + 0.01f || b.Item2.x <= amin.x + 0.01f || amax.z <= b.Item1.z + 0.01f || b.Item2.z <= amin.z + 0.01f));
                }
                Exit[] open = rooms.SelectMany(r => r.GetComponentsInChildren<Exit>()).Where(e => !e.doors[0].activeSelf).ToArray();
                // As in the four-room build, each open doorway must meet another one at the same
                // point.
                Assert.All(open, e => Assert.Contains(open, o => o != e && o.transform.position == e.transform.position));
            }
        }

        [Fact]
        public void FurnishFillsTheSlotsAndRemoveTakesThemAway() {
            using Session s = Open();
            s.Run("slide SliderRooms 2", "click ButtonBuild", "click UIAutoGen/ButtonFurnish");
            // Furniture is every Unit not tagged "base", and the slots are the rooms'
            // Innerconnection points.
            Unit[] placed = Host.SceneObjects().Select(g => g.GetComponent<Unit>()).Where(u => u != null && !u.CompareTag("base")).ToArray();
            Innerconnection[] slots = Rooms().SelectMany(r => r.GetComponentsInChildren<Innerconnection>()).ToArray();
            // Each slot gets exactly one ground object at its position. At least one small object
            // is placed higher than 0.7.
            Assert.Equal(slots.Length, placed.Count(u => u.groundObject));
            Assert.All(slots, slot => Assert.Contains(placed, u => u.transform.position == slot.transform.position));
            Assert.Contains(placed, u => u.smallObject && u.transform.position.y > 0.7f);
            // Removing the furniture leaves no Unit in the scene except the rooms.
            s.Run("click UIAutoGen/ButtonRemoveFurnish");
            Assert.DoesNotContain(Host.SceneObjects(), g => g.GetComponent<Unit>() != null && !g.CompareTag("base"));
        }

        [Fact]
        public void FurnishPlacesEachObjectNoMoreThanItsAmount() {
            using Session s = Open();
            s.Run("slide SliderRooms 10", "toggle Toggle1x1 off", "toggle Toggle1x1.5 off", "click ButtonBuild", "wait 1", "click UIAutoGen/ButtonFurnish");
            // Only ground objects are counted, and the two smaller room types are turned off for
            // this build.
            Unit[] placed = Host.SceneObjects().Select(g => g.GetComponent<Unit>()).Where(u => u != null && u.groundObject).ToArray();
            // four ground objects of an amount of 10 each, for 80 slots
            Assert.Equal(40, placed.Length);
        }

        [Fact]
        public void FurnishingAgainAndAfterANewBuildGivesEachObjectItsAmountAgain() {
            using Session s = Open();
            // Furnishes twice, rebuilds, then furnishes twice again.
            s.Run("slide SliderRooms 10", "toggle Toggle1x1 off", "toggle Toggle1x1.5 off", "click ButtonBuild", "wait 1",
                "click UIAutoGen/ButtonFurnish", "click UIAutoGen/ButtonFurnish", "click ButtonBuild", "wait 1",
                "click UIAutoGen/ButtonFurnish", "click UIAutoGen/ButtonFurnish");
            // Each ground object appears exactly its amount of 10 times. A second furnish does not
            // add to the first, and neither it nor a new build leaves the amount used up.
            Assert.All(Player.Placeholders.GroundObjects, name => Assert.Equal(10, Host.SceneObjects().Count(g => g.name == name + "(Clone)")));
        }
    
        [Fact]
        public void SwitchingModesWithUnsavedWorkAsksFirst() {
            using Session s = Open();
            // After a build, switching to manual mode asks before discarding the work.
            s.Run("click ButtonBuild", "click ButtonManual");
            Assert.Contains("text TextDesc: All unsaved progress will be lost. Continue anyway?", s.Run("show"));
            // No keeps automatic mode; Yes switches modes and leaves a single room.
            s.Run("click ButtonNo");
            Assert.Contains("[UIAutoGen]", s.Run("show"));
            s.Run("click ButtonManual", "click ButtonYes");
            string shown = s.Run("show");
            Assert.Contains("[UIManual]", shown);
            Assert.DoesNotContain("[UIAutoGen]", shown);
            Assert.Single(Rooms());
        }

        [Fact]
        public void ManualModeAddsMovesTurnsSetsRoomsAndOpensDoorways() {
            using Session s = Open();
            // After Set in manual mode, the start room is at the origin and one more room is
            // present.
            s.Run("click ButtonManual", "click ButtonSet");
            GameObject start = Rooms().Single(r => r.transform.position == Vector3.zero);
            Transform added = Rooms().Single(r => r != start).transform;
            Vector3 first = added.position;
            // D moves the room still being placed to another position.
            s.Run("key D");
            Assert.NotEqual(first, added.position);
            // ButtonType3 replaces the room being placed with a 1x2 room, so it is looked up
            // again; R then turns it.
            s.Run("click ButtonType3");
            added = Rooms().Single(r => r != start && r.name == "1x2(Clone)").transform;
            Quaternion turn = added.rotation;
            s.Run("key R");
            Assert.NotEqual(turn, added.rotation);
            // Set places the 1x2 room and adds the next one to place, giving 3 rooms. The start
            // room and the 1x2 room each have one open doorway, the one they share.
            s.Run("click ButtonSet");
            Assert.Equal(3, Rooms().Length);
            Assert.Equal(1, OpenDoors(start));
            Assert.Equal(1, OpenDoors(added.gameObject));

            // a click on the marker of the start room's east exit selects it; F opens it, G closes it
            Exit east = start.GetComponentsInChildren<Exit>().Single(e => e.transform.position == new Vector3(2, 0, 0));
            // The exit's position is turned into screen coordinates and clicked there after a
            // wait. The selected exit's cube turns red.
            Vector3 at = Camera.main.WorldToScreenPoint(east.transform.position);
            s.Run("wait 1", "mouse " + (int)at.x + " " + (int)at.y + " 0");
            Assert.Equal(Color.red, east.GetCube().GetComponent<Renderer>().material.color);
            // F opens the doorway by hiding its first door, and ButtonDeleteDoor shows that door
            // again.
            s.Run("key F");
            Assert.False(east.doors[0].activeSelf);
            s.Run("click ButtonDeleteDoor");
            Assert.True(east.doors[0].activeSelf);
        }

        [Fact]
        public void ChangingTheTypeOfAnUnsetRoomKeepsEveryFreeExitReachable() {
            using Session s = Open();
            // The type of the room being placed is changed by Alpha2, ButtonType3 and Alpha1
            // before it is moved.
            s.Run("click ButtonManual", "click ButtonSet", "key Alpha2", "click ButtonType3", "key Alpha1");
            // Eight D presses go twice around the four exits, and the room's position is recorded
            // after each press.
            Vector3[] reached = Enumerable.Range(0, 8).Select(i => {
                s.Run("key D");
                return Rooms().Single(r => r.transform.position != Vector3.zero).transform.position;
            }).ToArray();
            // The start room's exits lie 2 from its centre, such as (2, 0, 0), so a neighbour of
            // its size sits 4 from the origin on each axis; all four positions must be reached.
            Vector3[] exits = { new Vector3(0, 0, 4), new Vector3(0, 0, -4), new Vector3(4, 0, 0), new Vector3(-4, 0, 0) };
            Assert.All(exits, e => Assert.Contains(reached, r => r == e));
        }

        [Fact]
        public void MovingAroundTheStartRoomVisitsEachExitOnce() {
            using Session s = Open();
            // The start room has four free exits, so four D presses bring the added room back to
            // where it began.
            s.Run("click ButtonManual", "click ButtonSet");
            Transform added = Rooms().Single(r => r.transform.position != Vector3.zero).transform;
            Vector3 first = added.position;
            s.Run("key D", "key D", "key D", "key D");
            Assert.True(added.position == first);
        }

        [Fact]
        public void ExitsThatMeetWhenARoomIsSetTakeNoFurtherRoom() {
            using Session s = Open();
            // north and east of the start room, then the room that closes the square between them
            s.Run("click ButtonManual", "click ButtonSet", "click ButtonSet", "key D", "key D", "key D", "key D", "click ButtonSet",
                "key D", "key D", "click ButtonSet");
            GameObject[] set = Rooms();
            // The room at (0, 0, 8) is the one still being placed, and a set room closes the
            // square at (4, 0, 4).
            Transform added = set.Single(r => r.transform.position == new Vector3(0, 0, 8)).transform;
            Assert.Contains(set, r => r.transform.position == new Vector3(4, 0, 4));
            // Twelve D presses must never put that room on a set room, because exits that met when
            // the square closed are not offered as places.
            for (int i = 0; i < 12; i++) {
                s.Run("key D");
                Assert.DoesNotContain(set, r => r.transform != added && r.transform.position == added.position);
            }
        }

        [Fact]
        public void TheSavedDoorwaysAreTheOpenOnes() {
            using Session s = Open();
            s.Run("click ButtonManual", "click ButtonSet");
            GameObject start = Rooms().Single(r => r.transform.position == Vector3.zero);
            Exit east = start.GetComponentsInChildren<Exit>().Single(e => e.transform.position == new Vector3(2, 0, 0));
            Vector3 at = Camera.main.WorldToScreenPoint(east.transform.position);
            // F, F and G leave the east doorway closed, so the saved base records no open doorway.
            s.Run("wait 1", "mouse " + (int)at.x + " " + (int)at.y + " 0", "key F", "key F", "key G", "click UIRoomBuilder/ButtonSave",
                "type CanvasPopUpSave/InputFieldName h", "type CanvasPopUpSave/InputFieldTag H", "click CanvasPopUpSave/ButtonSave");
            Assert.True(east.doors[0].activeSelf);
            // The base name is the value of the level header's second field, LevelBase.
            string baseName = s.Read("Levels/h.lvl").Split(';')[1].Split(':')[1];
            // The first room line of the base ends with an empty doors list.
            Assert.EndsWith(";doors:", s.Read("LevelBases/" + baseName).Split('\n')[1].Trim());
        }

        [Fact]
        public void SaveWritesTheBaseAndTheLevelForTheMenu() {
            using Session s = Open();
            s.Run("slide SliderRooms 2", "click ButtonBuild", "click UIAutoGen/ButtonFurnish", "click UIRoomBuilder/ButtonSave",
                "type CanvasPopUpSave/InputFieldName house", "click CanvasPopUpSave/ButtonSave");
            // Saving without a Tag is refused.
            Assert.Contains("text TextDesc: Please fill Name and Tag fields.", s.Run("show"));
            s.Run("click ButtonOK", "type CanvasPopUpSave/InputFieldTag H", "click CanvasPopUpSave/ButtonSave");
            string[] level = File.ReadAllLines(Path.Combine(s.Dir, "Levels/house.lvl"));
            // The level header's second field names the base file, which is generated with a
            // "room@" prefix.
            string baseName = level[0].Split(';')[1].Split(':')[1];
            Assert.StartsWith("room@", baseName);
            string[] rooms = File.ReadAllLines(Path.Combine(s.Dir, "LevelBases", baseName));
            // The base has a header and one line per room: 3 lines for 2 rooms.
            Assert.Equal(3, rooms.Length);
            Assert.Contains(";TAG:base;doors:", rooms[1]);
            int objects = Host.SceneObjects().Count(g => g.GetComponent<Unit>() != null && !g.CompareTag("base"));
            // The level has its header plus one line per furniture object in the scene.
            Assert.Equal(objects + 1, level.Length);
            Assert.StartsWith("Original name:", level[1]);
            // After saving, Save is disabled again until the next change.
            Assert.Contains("button ButtonSave \"Save\" [off]", s.Run("show"));

            // With no new name typed, Save and Edit writes house0, the taken name with "0"
            // appended, and opens it in the level editor.
            s.Run("click ButtonBuild", "click UIRoomBuilder/ButtonSave", "click CanvasPopUpSave/ButtonSaveAndEdit");
            Assert.True(s.Exists("Levels/house0.lvl"));
            Assert.Equal("house0.lvl", SharedVariables.fileNameLevel);
            Assert.Equal("LevelEditor", Host.SceneName);
        }

        [Fact]
        public void BackToTheMenuAsksWhenWorkIsUnsaved() {
            using Session s = Open();
            // Going back with unsaved work asks first, and No stays in RoomBuilder.
            s.Run("click ButtonBuild", "click ButtonBackToMainMenu");
            Assert.Contains("text TextDesc: Exit to Main Menu without saving?", s.Run("show"));
            s.Run("click CanvasPopUpExit/ButtonNo");
            Assert.Equal("RoomBuilder", Host.SceneName);
            // Save and Exit saves through the save popup and returns to the menu, where the new
            // level is listed.
            s.Run("click ButtonBackToMainMenu", "click ButtonSaveAndExit", "type CanvasPopUpSave/InputFieldName kept",
                "type CanvasPopUpSave/InputFieldTag K", "click CanvasPopUpSave/ButtonSave");
            Assert.Equal("MainMenu", Host.SceneName);
            Assert.Contains("| kept |", s.Run("click Environment", "show"));
            // With nothing built, going back leaves at once. After a build, ButtonExit in the
            // prompt leaves without saving.
            s.Run("click CanvasEnvironment/ButtonNew", "click ButtonBackToMainMenu");
            Assert.Equal("MainMenu", Host.SceneName);
            s.Run("click Environment", "click CanvasEnvironment/ButtonNew", "click ButtonBuild", "click ButtonBackToMainMenu", "click ButtonExit");
            Assert.Equal("MainMenu", Host.SceneName);
        }
    }
}
