// The LevelEditor scene: the editor camera, the walk-through player of test view, and the editor's
// canvases. Only what the scripts look up; no layout.
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static class LevelEditor
    {
        /// <summary>
        /// Builds the scene in order. Commands reach the widgets made here by the names given, such
        /// as click ButtonSave or type X 1.5.
        /// </summary>
        public static void Build() {
            // a user drops .ogg files here for the sound job
            Directory.CreateDirectory(Application.dataPath + "/Resources/AudioFiles");
            // The EventSystem lets Commands set and clear the selected widget.
            new GameObject("EventSystem", typeof(EventSystem));

            // UI_levEditor wakes before ObjectController, which reads its Delete button
            GameObject editor = new GameObject("LevelEditor");
            UI_levEditor ui = editor.AddComponent<UI_levEditor>();

            // The editor's overview camera: 5 up, 6 back, tilted 30 degrees down.
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 5, -6);
            camera.transform.rotation = Quaternion.Euler(30, 0, 0);
            // The walk-through player stands 1 above the origin, with its camera 0.8 higher.
            GameObject player = new GameObject("Player", typeof(CharacterController));
            player.tag = "Player";
            player.transform.position = new Vector3(0, 1, 0);
            GameObject eyes = new GameObject("PlayerCamera", typeof(Camera));
            eyes.tag = "MainCamera";
            eyes.transform.SetParent(player.transform, false);
            eyes.transform.localPosition = new Vector3(0, 0.8f, 0);
            player.AddComponent<playercontroller>().camera = eyes.GetComponent<Camera>();

            // ObjectController gets the overview camera's object, not the player's.
            editor.AddComponent<ObjectController>().mainCamera = camera;
            editor.AddComponent<Controller>();
            editor.AddComponent<CameraController>();
            editor.AddComponent<RoomLoad>();
            editor.AddComponent<SaveLevel>();

            // A CanvasGroup whose transform parents the three layout canvases below; AudioSelect
            // and the pop-ups stand outside it.
            ui.UILevelEditor = new GameObject("UILevelEditor", typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            Transform group = ui.UILevelEditor.transform;
            Canvas modify = Ui.Canvas("Modify Layout", group, true, "input NameField", "input TagField",
                "toggle ToggleFlickerFX", "toggle ToggleColorFX", "toggle TogglePositionFX", "toggle ToggleNormalFX",
                "toggle TogglePos", "toggle ToggleRot", "toggle ToggleScale",
                "button ButtonPosAdv", "button ButtonRotAdv", "button ButtonScaleAdv",
                "button ButtonResetColor", "button ButtonResetPos", "button ButtonResetRot", "button ButtonResetScale", "button ButtonGround",
                "scrollbar Scrollbar", "panel FieldsChangeAdv", "panel CBTimeBetween", "panel ColorPickerSmallCB", "panel PositionCB", "panel TestCB");
            // In each group only the first-named toggle starts on.
            Group(modify, "ToggleNormalFX", "ToggleFlickerFX", "ToggleColorFX", "TogglePositionFX");
            Group(modify, "TogglePos", "ToggleRot", "ToggleScale");
            Ui.Add(Ui.Find<Transform>(modify, "FieldsChangeAdv"), "text TextTitle", "input X", "input Y", "input Z",
                "button ButtonResetX", "button ButtonResetY", "button ButtonResetZ");
            Ui.Add(Ui.Find<Transform>(modify, "PositionCB"), "input PosX_CB", "input PosY_CB", "input PosZ_CB");
            Ui.Add(Ui.Find<Transform>(modify, "TestCB"), "button ButtonTestCB", "button ButtonStopCB");
            ui.colorPickerMain = Ui.Node("ColorPickerMain", modify.transform).AddComponent<HSVPicker>();
            ui.colorPickerCB = Ui.Node("ColorPicker", Ui.Find<Transform>(modify, "ColorPickerSmallCB")).AddComponent<HSVPicker>();

            Canvas add = Ui.Canvas("Add Layout", group, true, "button ButtonAdd", "button ButtonMoveTo", "panel AddObjects", "panel ShowObjects");
            Ui.Add(Ui.Find<Transform>(add, "AddObjects"), "list ListAddObjects");
            Ui.Add(Ui.Find<Transform>(add, "ShowObjects"), "list ListShowObjects");

            Canvas menu = Ui.Canvas("Menu Layout", group, true, "text EnvName", "button ButtonExit", "button ButtonToggle3D",
                "button ButtonEdit", "button ButtonObjects", "panel PanelFileMenu", "panel PanelObjectsMenu");
            // This label lets the button be clicked as "Show in 3D" as well as by its name.
            Ui.Find<Button>(menu, "ButtonToggle3D").GetComponentInChildren<Text>().text = "Show in 3D";
            GameObject fileMenu = Ui.Find<Transform>(menu, "PanelFileMenu").gameObject;
            GameObject objectsMenu = Ui.Find<Transform>(menu, "PanelObjectsMenu").gameObject;
            Ui.Add(fileMenu.transform, "button ButtonSave");
            Ui.Add(objectsMenu.transform, "button ButtonDelete", "button ButtonAddMenu", "button ButtonMoveToMenu");
            // Each click flips its panel. A hidden panel takes its buttons off screen for
            // Commands, so ButtonSave needs ButtonEdit clicked first.
            Ui.Find<Button>(menu, "ButtonEdit").onClick.AddListener(() => fileMenu.SetActive(!fileMenu.activeSelf));
            Ui.Find<Button>(menu, "ButtonObjects").onClick.AddListener(() => objectsMenu.SetActive(!objectsMenu.activeSelf));
            // The template added objects are listed with, a button with a child Text.
            ui.addObjectButton = Ui.ButtonTemplate("ButtonObject", "Text");

            Canvas audio = Ui.Canvas("AudioSelect", null, true, "button ListenButton", "button SelectButton", "dropdown DropdownAudio");
            Ui.Set(ui, "pickAudio", Ui.Find<Dropdown>(audio, "DropdownAudio"));

            // ButtonExit and TextTitle exist here as well as in other canvases; with both on
            // screen a command needs Parent/Name, such as CanvasPopUpExit/ButtonExit.
            editor.AddComponent<PopUpExit>().canvasPopUpYN = Ui.Canvas("CanvasPopUpExit", null, false,
                "text TextTitle", "text TextDesc", "button ButtonSaveAndExit", "button ButtonExit", "button ButtonNo");
            editor.AddComponent<PopUp>().canvasPopUp = Ui.Canvas("CanvasPopUp", null, false, "text TextTitle", "text TextDesc", "button ButtonOK");
        }

        /// Puts the toggles in one group, the first on.
        static void Group(Canvas canvas, params string[] toggles) {
            // The group object is named after the first toggle, e.g. ToggleNormalFXGroup, and sits
            // directly on the canvas.
            ToggleGroup group = Ui.Node(toggles[0] + "Group", canvas.transform).AddComponent<ToggleGroup>();
            foreach (string name in toggles) {
                Toggle t = Ui.Find<Toggle>(canvas, name);
                // Each toggle's state is set before it joins the group.
                t.isOn = name == toggles[0];
                t.group = group;
            }
        }
    }
}
