// The RoomBuilder scene: automatic and manual building of an environment of rooms, its furnishing,
// and the pop-ups that save it or leave. Only what the scripts look up; no layout.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static class RoomBuilder
    {
        /// <summary>
        /// Builds the room builder scene: a top-down camera, the auto-generation, manual and main
        /// canvases, and one object carrying every builder component.
        /// </summary>
        public static void Build() {
            new GameObject("EventSystem", typeof(EventSystem));
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            // The camera sits 30 units up and is pitched 90 degrees, so it looks straight down on
            // the rooms.
            camera.transform.position = new Vector3(0, 30, 0);
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);

            Canvas autoGen = Ui.Canvas("UIAutoGen", null, true, "text TextRooms", "text TextObjects",
                "slider SliderRooms", "slider SliderObjects", "button ButtonBuild", "button ButtonFurnish", "button ButtonRemoveFurnish",
                "toggle Toggle1x1", "toggle Toggle1x1.5", "toggle Toggle1x2");
            Ui.Find<Text>(autoGen, "TextRooms").text = SharedVariables.envGenRooms;
            Ui.Find<Text>(autoGen, "TextObjects").text = SharedVariables.envGenObjects;
            // The range is set before the value, so the slider clamps it: a stored "15" becomes
            // 10. int.Parse throws on text that is not a whole number.
            Slider rooms = Ui.Find<Slider>(autoGen, "SliderRooms");
            rooms.minValue = 1;
            rooms.maxValue = 10;
            rooms.wholeNumbers = true;
            rooms.value = int.Parse(SharedVariables.envGenRooms);
            Slider objects = Ui.Find<Slider>(autoGen, "SliderObjects");
            // The minimum keeps its default, so the object count can go down to zero.
            objects.maxValue = 20;
            objects.wholeNumbers = true;
            objects.value = int.Parse(SharedVariables.envGenObjects);
            Ui.Canvas("UIManual", null, true, "button ButtonType1", "button ButtonType2", "button ButtonType3",
                "button ButtonUp", "button ButtonDown", "button ButtonLeft", "button ButtonRight", "button ButtonRotateCCW", "button ButtonRotateCW",
                "button ButtonInsertDoor", "button ButtonDeleteDoor", "button ButtonSet", "button ButtonFurnish", "button ButtonRemoveFurnish");
            Ui.Canvas("UIRoomBuilder", null, true, "button ButtonBackToMainMenu", "button ButtonSave", "button ButtonAutoGen", "button ButtonManual");

            // All the builder scripts share this one object, so they can find each other on it.
            GameObject builder = new GameObject("RoomBuilder");
            builder.AddComponent<UIRoomBuilder>();
            builder.AddComponent<RoomBuilderManager>().mainCamera = camera.GetComponent<Camera>();
            EnvironmentGeneration generation = builder.AddComponent<EnvironmentGeneration>();
            // The prefabs are added in the same order as the 1x1, 1x1.5 and 1x2 toggles. A missing
            // resource loads as null, and GetComponent on it then throws.
            foreach (string room in new[] { "1x1", "1x1.5", "1x2" })
                generation.baseRooms.Add(((GameObject)Resources.Load("LevelBaseObjects/" + room)).GetComponent<Unit>());
            builder.AddComponent<SaveLevel>();
            builder.AddComponent<LoadingEffect>();

            builder.AddComponent<PopUpSaveBuilder>().canvasPopUp = Ui.Canvas("CanvasPopUpSave", null, false,
                "input InputFieldName", "input InputFieldTag", "input InputFieldDesc", "button ButtonSave", "button ButtonSaveAndEdit", "button ButtonCancel");
            builder.AddComponent<PopUpSwapType>().canvasPopUpYN = Ui.Canvas("CanvasPopUpSwapType", null, false,
                "text TextTitle", "text TextDesc", "button ButtonYes", "button ButtonNo");
            // Unlike the other yes/no pop-ups, the exit pop-up has a third button,
            // ButtonSaveAndExit.
            builder.AddComponent<PopUpExit>().canvasPopUpYN = Ui.Canvas("CanvasPopUpExit", null, false,
                "text TextTitle", "text TextDesc", "button ButtonSaveAndExit", "button ButtonExit", "button ButtonNo");
            builder.AddComponent<PopUp>().canvasPopUp = Ui.Canvas("CanvasPopUp", null, false, "text TextTitle", "text TextDesc", "button ButtonOK");
        }
    }
}
