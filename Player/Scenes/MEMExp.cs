// The MEMExp scene: the player (body, timer, camera with the gaze anchor), the experiment manager
// with its room loader and text template, and what the manager finds by name for the tests: the
// yes/no placement, the test room with its slots, and the hidden panels. Only what the scripts look
// up; positions only where a gaze must reach.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static class MEMExp
    {
        // where the manager puts the player for a test; the eyes are 0.7 above it
        static readonly Vector3 Stand = new Vector3(4, 1, 3);

        public static void Build() {
            new GameObject("EventSystem", typeof(EventSystem));

            // the player comes first, so that Timer's Start runs before the manager's
            GameObject player = new GameObject("MEMPlayerController", typeof(PlayerManager));
            player.tag = "Player";
            player.AddComponent<Timer>().canvasObject = Ui.Canvas("CanvasTimer", null, true, "text Text").gameObject;
            player.AddComponent<CharacterController>();
            GameObject eye = new GameObject("Camera", typeof(Camera), typeof(TakeScreenshot));
            eye.tag = "MainCamera";
            eye.transform.SetParent(player.transform, false);
            eye.transform.localPosition = new Vector3(0, 0.7f, 0);
            eye.transform.localRotation = Quaternion.Euler(20, 0, 0); // looking at the floor a few steps ahead
            Camera camera = eye.GetComponent<Camera>();
            camera.targetTexture = new RenderTexture(640, 360, 24);
            GameObject anchor = new GameObject("UIAnchor");
            anchor.tag = "UIAnchor";
            anchor.transform.SetParent(eye.transform, false);
            player.AddComponent<DetectObjects>().UIAnchor = anchor.transform;
            playercontroller walk = player.AddComponent<playercontroller>();
            walk.camera = camera;
            walk.screenshotPath = "Screenshots";

            GameObject manager = new GameObject("MEMExpManager", typeof(RoomLoad));
            GameObject text = new GameObject("textElem", typeof(TextMesh));
            text.tag = "addedObject"; // goes with the room when the next stage loads
            text.transform.position = new Vector3(0, 1, 1); // before the text level's start point
            manager.AddComponent<MEMExpManager>().textElem = Host.Template(text);

            // RecYN: the shown object stands ahead; yes is 30 degrees to the left, no to the right
            GameObject placement = new GameObject("ObjectPlacement");
            placement.transform.position = Stand + new Vector3(0, -1, 2);
            Ui.Text("Text", placement.transform, "");
            Target("Yes", "yes", placement.transform, Stand + new Vector3(-0.7f, 0.2f, 1.2f));
            Target("No", "no", placement.transform, Stand + new Vector3(0.7f, 0.2f, 1.2f));

            // RecField: a floor and slots on an arc ahead, the first straight ahead, then 15, 30 and
            // 45 degrees to the left and right in turn
            GameObject room = new GameObject("room1");
            GameObject floor = new GameObject("floor", typeof(BoxCollider));
            floor.transform.SetParent(room.transform, false);
            floor.transform.position = new Vector3(4, -0.05f, 5);
            floor.GetComponent<BoxCollider>().size = new Vector3(10, 0.1f, 10);
            float[] arc = { 0, -15, 15, -30, 30, -45, 45 };
            for (int i = 0; i < arc.Length; i++) {
                GameObject slot = new GameObject("slot" + i, typeof(Innerconnection));
                slot.transform.SetParent(room.transform, false);
                slot.transform.position = Stand + Quaternion.Euler(0, arc[i], 0) * new Vector3(0, -1, 4.3f);
            }

            new GameObject("ListView");
            new GameObject("screenshot_yesno");
            Ui.Text("forcedchoiceobj_instructions", null, "");
        }

        static void Target(string name, string answer, Transform parent, Vector3 at) {
            GameObject go = new GameObject(name, typeof(BoxCollider));
            go.transform.SetParent(parent, false);
            go.transform.position = at;
            go.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
            go.AddComponent<Identification>().tags = new List<string> { answer };
            Ui.Node("Image", go.transform, typeof(Image));
        }
    }
}
