// The placeholder resources: blank stand-ins for the project's art, registered under the paths the
// scripts load them from (Resources.Load / LoadAll). Rooms are boxes with a floor, a ceiling, walls
// with a doorway at each exit, slots on the floor and a trigger box inside; objects are boxes with
// connection slots.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    public static class Placeholders
    {
        public static readonly string[] GroundObjects = { "Chair", "Table", "Lamp", "Plant" };
        public static readonly string[] SmallObjects = { "Book", "Cup" };
        const float Height = 3, DoorWidth = 1.2f;

        public static void Register() {
            List<Unit> ground = new List<Unit>(), small = new List<Unit>();
            foreach (string name in GroundObjects) ground.Add(Object(name, false));
            foreach (string name in SmallObjects) small.Add(Object(name, true));

            GameObject start = new GameObject("StartPoint", typeof(MeshRenderer), typeof(CapsuleCollider));
            start.tag = "StartPoint";
            Paint(start);
            Host.RegisterResource("LevelObjects/StartPoint", start);

            Unit radio = Object("Radio", false);
            radio.tags = new string[0];
            AudioSource source = radio.gameObject.AddComponent<AudioSource>();
            Ui.Set(radio.gameObject.AddComponent<MusicScript>(), "audio", source);

            Room("1x1", 4, ground, small, new[] { 0f });
            Room("1x1.5", 6, ground, small, new[] { 0f });
            Room("1x2", 8, ground, small, new[] { -2f, 2f });
        }

        static void Paint(GameObject go) {
            go.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        }

        static Innerconnection Slot(string name, Transform parent, Vector3 at, string tag, bool isSmall) {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = at;
            Innerconnection slot = go.AddComponent<Innerconnection>();
            slot.tags = new[] { tag };
            slot.isSmall = isSmall;
            return slot;
        }

        /// An object: a box standing on its origin, with a slot at its base and, for chairs and
        /// tables, a slot on top for a small one.
        static Unit Object(string name, bool isSmall) {
            GameObject go = new GameObject(name, typeof(MeshRenderer), typeof(BoxCollider));
            float size = isSmall ? 0.2f : 0.8f;
            BoxCollider box = go.GetComponent<BoxCollider>();
            box.center = new Vector3(0, size / 2, 0);
            box.size = new Vector3(size, size, size);
            Paint(go);
            Unit unit = go.AddComponent<Unit>();
            string tag = isSmall ? "small" : "ground";
            unit.tags = new[] { tag };
            unit.amount = 10;
            unit.smallObject = isSmall;
            unit.groundObject = !isSmall;
            Slot("Base", go.transform, Vector3.zero, tag, false);
            if (name == "Chair" || name == "Table") Slot("Top", go.transform, new Vector3(0, size, 0), "small", true);
            Host.RegisterResource("LevelObjects/" + name, go);
            return unit;
        }

        static void Box(string name, Transform parent, Vector3 center, Vector3 size) {
            GameObject go = new GameObject(name, typeof(BoxCollider));
            go.transform.SetParent(parent, false);
            go.transform.localPosition = center;
            go.GetComponent<BoxCollider>().size = size;
        }

        /// A room 4 wide and `depth` deep, with exits in the middle of its short walls and at the
        /// given offsets along its long walls.
        static void Room(string name, float depth, List<Unit> ground, List<Unit> small, float[] sideExits) {
            GameObject room = new GameObject(name, typeof(MeshRenderer));
            room.tag = "base";
            Paint(room);
            Unit unit = room.AddComponent<Unit>();
            unit.tags = new[] { "room" };
            ObjectGeneration generation = room.AddComponent<ObjectGeneration>();
            generation.objects = ground;
            generation.smallObjects = small;

            float w = 2, d = depth / 2;
            // the overlap check of automatic building: a trigger box a little inside the walls, so
            // that neighbours that only touch don't count, on a body that nothing moves
            room.AddComponent<UnitCollisionList>();
            BoxCollider bounds = room.AddComponent<BoxCollider>();
            bounds.isTrigger = true;
            bounds.center = new Vector3(0, Height / 2, 0);
            bounds.size = new Vector3(4 - 0.4f, Height - 0.2f, depth - 0.4f);
            room.AddComponent<Rigidbody>().isKinematic = true;
            Box("floor", room.transform, new Vector3(0, -0.05f, 0), new Vector3(4, 0.1f, depth));
            Box("ceiling", room.transform, new Vector3(0, Height + 0.05f, 0), new Vector3(4, 0.1f, depth));
            GameObject gate = new GameObject("TeleGate");
            gate.tag = "TeleGate";
            gate.transform.SetParent(room.transform, false);
            gate.transform.localPosition = new Vector3(0, 1, 0);

            int n = 0;
            Wall(room.transform, ref n, new Vector3(0, 0, d), 0, w, new[] { 0f });
            Wall(room.transform, ref n, new Vector3(0, 0, -d), 180, w, new[] { 0f });
            Wall(room.transform, ref n, new Vector3(w, 0, 0), 90, d, sideExits);
            Wall(room.transform, ref n, new Vector3(-w, 0, 0), -90, d, sideExits);

            int slot = 0;
            for (float z = -d + 1; z < d; z += 2)
                foreach (float x in new[] { -1.2f, 1.2f })
                    Slot("slot" + slot++, room.transform, new Vector3(x, 0, z), "ground", false);
            Host.RegisterResource("LevelBaseObjects/" + name, room);
        }

        /// One wall, facing out along `yaw`, half as long as `half` each way from `middle`, with an
        /// exit and its door at each offset and wall pieces between them.
        static void Wall(Transform room, ref int n, Vector3 middle, float yaw, float half, float[] exits) {
            Quaternion turn = Quaternion.Euler(0, yaw, 0);
            Vector3 along = turn * Vector3.right;
            float from = -half;
            foreach (float at in exits) {
                WallPiece(room, ref n, middle, along, turn, from, at - DoorWidth / 2);
                from = at + DoorWidth / 2;

                GameObject exitGo = new GameObject("Exit");
                exitGo.transform.SetParent(room, false);
                exitGo.transform.localPosition = middle + along * at;
                exitGo.transform.localRotation = turn;
                Exit exit = exitGo.AddComponent<Exit>();
                exit.tags = new[] { "door" };
                GameObject door = new GameObject("Door", typeof(MeshRenderer), typeof(BoxCollider));
                door.transform.SetParent(exitGo.transform, false);
                BoxCollider box = door.GetComponent<BoxCollider>();
                box.center = new Vector3(0, Height / 2, 0);
                box.size = new Vector3(DoorWidth, Height, 0.1f);
                Paint(door);
                exit.doors = new[] { door };
            }
            WallPiece(room, ref n, middle, along, turn, from, half);
        }

        static void WallPiece(Transform room, ref int n, Vector3 middle, Vector3 along, Quaternion turn, float from, float to) {
            if (to - from < 0.01f) return;
            GameObject go = new GameObject("wall" + n++, typeof(BoxCollider));
            go.transform.SetParent(room, false);
            go.transform.localPosition = middle + along * ((from + to) / 2);
            go.transform.localRotation = turn;
            BoxCollider box = go.GetComponent<BoxCollider>();
            box.center = new Vector3(0, Height / 2, 0);
            box.size = new Vector3(to - from, Height, 0.1f);
        }
    }
}
