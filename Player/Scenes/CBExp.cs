// The CBExp scene: the change-blindness controllers, the player with its camera and gaze anchor,
// and the page template of Text elements. Only what the scripts look up; no layout.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player.Scenes
{
    public static class CBExp
    {
        public static void Build() {
            new GameObject("EventSystem", typeof(EventSystem));

            Camera camera;
            GameObject player = Player(out camera);
            Transform anchor = new GameObject("UIAnchor").transform;
            anchor.SetParent(camera.transform, false);

            GameObject controllers = new GameObject("LevelController", typeof(RoomLoad));
            CB_LevelController level = controllers.AddComponent<CB_LevelController>();
            level.playerControllerCB = player;
            level.textElem = TextElem();

            CB_ObjectChanges changes = new GameObject("ObjectChanges").AddComponent<CB_ObjectChanges>();
            changes.transdiffShader = Shader.Find("Transparent/Diffuse");
            changes.outlineShader = Shader.Find("Outlined/Silhouetted Bumped Diffuse");
            changes.selectedObjShader = Shader.Find("Unlit/Color");
            changes.UIAnchor = anchor;
            changes.framesToToggle = 15;

            new GameObject("Utility").AddComponent<CB_Utility>();
            new GameObject("InputController").AddComponent<CB_InputController>();
            new GameObject("SaveResults").AddComponent<CB_SaveResults>();
            new GameObject("UI").AddComponent<CB_UI>().crosshairTexture = Crosshair();
        }

        /// The player: a character controller walked by playercontroller, with a camera tagged
        /// MainCamera at eye height that fades between rooms.
        internal static GameObject Player(out Camera camera) {
            GameObject player = new GameObject("Player", typeof(CharacterController));
            camera = new GameObject("Main Camera", typeof(Camera), typeof(FM_ScreenFadeOut)).GetComponent<Camera>();
            camera.tag = "MainCamera";
            camera.transform.SetParent(player.transform, false);
            camera.transform.localPosition = new Vector3(0, 0.6f, 0);
            player.AddComponent<playercontroller>().camera = camera;
            return player;
        }

        /// The template a Text element's page is shown on.
        internal static GameObject TextElem() {
            return Host.Template(new GameObject("TextElem", typeof(TextMesh)));
        }

        internal static Texture2D Crosshair() {
            return new Texture2D(32, 32) { name = "crosshair" };
        }
    }
}
