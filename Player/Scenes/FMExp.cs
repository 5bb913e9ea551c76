// The FMExp scene: the false-memory controllers, the player with its camera, and the answer panel
// that the recall opens. Only what the scripts look up; no layout.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player.Scenes
{
    public static class FMExp
    {
        public static void Build() {
            new GameObject("EventSystem", typeof(EventSystem));

            Camera camera;
            GameObject player = CBExp.Player(out camera);
            player.tag = "Player";
            camera.transform.localRotation = Quaternion.Euler(20, 0, 0); // looking at the floor a few steps ahead

            GameObject controllers = new GameObject("LevelController", typeof(RoomLoad));
            FM_LevelController level = controllers.AddComponent<FM_LevelController>();
            level.playerControllerCB = player;
            level.textElem = CBExp.TextElem();

            new GameObject("Utility").AddComponent<FM_Utility>();
            new GameObject("InputController").AddComponent<FM_InputController>();
            new GameObject("SaveResults").AddComponent<FM_SaveResults>();
            new GameObject("UI").AddComponent<FM_UI>().crosshairTexture = CBExp.Crosshair();

            FM_ObjectChange changes = new GameObject("ObjectChange").AddComponent<FM_ObjectChange>();
            Ui.Set(changes, "cameraCrosshair", camera);
            changes.canvas = Ui.Canvas("CanvasAnswer", null, true).transform;
            changes.canvas.gameObject.SetActive(false);
        }
    }
}
