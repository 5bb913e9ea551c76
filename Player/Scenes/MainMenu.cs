// The MainMenu scene: the menu, the Environment and Experiment screens with the order of elements,
// and their pop-ups. Only what the scripts look up; no layout.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// Builds the menu scene's objects in code. Each canvas is created through Ui with its named
    /// children, then handed to the component fields that use it, so the names here must match the
    /// names the scripts look up.
    /// </summary>
    public static class MainMenu
    {
        /// <summary>
        /// These sort buttons are shared by the Environment screen and the add-environment pop-up;
        /// Ui.Add only reads the array, so both calls get the same five buttons.
        /// </summary>
        static readonly string[] SortButtons = { "button ButtonName", "button ButtonTag", "button ButtonRooms", "button ButtonObjects", "button ButtonLastModified" };

        public static void Build() {
            // PopUp.ConfirmPopUp reads EventSystem.current to select its OK button, and that value
            // comes from this object.
            new GameObject("EventSystem", typeof(EventSystem));

            UIMainMenu menu = new GameObject("UIMainMenu").AddComponent<UIMainMenu>();
            // Only the main menu and quick tour canvases start enabled; every other canvas here is
            // created disabled.
            menu.canvasMainMenu = Ui.Canvas("CanvasMainMenu", null, true,
                "button Experiment", "button Environment", "button About", "button Options", "button Exit", "button LoadOBJ");
            menu.canvasQuickTour = Ui.Canvas("CanvasQuickTour", null, true);
            menu.canvasAbout = Ui.Canvas("CanvasAbout", null, false);
            menu.canvasOptions = Ui.Canvas("CanvasOptions", null, false);
            // Templates stay out of the scene; the Text children are named after the columns a
            // list row fills in.
            menu.buttonLoadEnvironment = Ui.ButtonTemplate("ButtonLoadEnvironment", "TextTag", "TextName", "TextRooms", "TextObjects", "TextLastModified");
            menu.buttonLoadExperiment = Ui.ButtonTemplate("ButtonLoadExperiment", "TextTag", "TextName", "TextLastModified");
            menu.buttonLoadLevelBase = Ui.ButtonTemplate("ButtonLoadLevelBase", "Text");
            // The raw image is appended after the template's Text, so it is that template's second
            // child.
            Ui.Add(menu.buttonLoadLevelBase.transform, "rawimage RawImage");

            // Environment screen
            menu.canvasEnvironment = Ui.Canvas("CanvasEnvironment", null, false,
                "list ListEnvironments", "text TextRooms", "text TextObjects", "text TextExperimentsUsingThis",
                "input InputFieldName", "input InputFieldTag", "input InputFieldDesc",
                "button ButtonNew", "button ButtonDuplicate", "button ButtonEdit", "button ButtonShow", "button ButtonDelete",
                "button ButtonSave", "button ButtonCancel");
            // Appended after the other specs, so the sort buttons come last in the canvas's child
            // order.
            Ui.Add(menu.canvasEnvironment.transform, SortButtons);

            // Experiment screen, with the order of elements
            menu.canvasExperiment = Ui.Canvas("CanvasExperiment", null, false,
                "list ListItemsExperiment", "input InputFieldName", "input InputFieldTag", "input InputFieldDesc", "input InputFieldTimeLimit",
                "toggle ToggleMEM", "toggle ToggleCB", "text TextType",
                "button ButtonNew", "button ButtonDuplicate", "button ButtonTest", "button ButtonRun", "button ButtonDelete",
                "button ButtonSave", "button ButtonCancel", "button ButtonName", "button ButtonTag", "button ButtonLastModified",
                "list ListOrderOfEnvs", "panel OrderOfEnvs");
            // ToggleMEM and ToggleCB are the only toggles under this canvas, so the group makes
            // them mutually exclusive.
            ToggleGroup types = menu.canvasExperiment.gameObject.AddComponent<ToggleGroup>();
            // ToggleCB is turned off before the group is assigned, which leaves ToggleMEM as the
            // only one that can start on.
            Ui.Find<Toggle>(menu.canvasExperiment, "ToggleCB").isOn = false;
            foreach (Toggle t in menu.canvasExperiment.GetComponentsInChildren<Toggle>()) t.group = types;
            Transform orderList = Ui.Find<Transform>(menu.canvasExperiment, "ListOrderOfEnvs");
            // OrderStart, holding ButtonStart, becomes the first child of the order list.
            Ui.Add(Ui.Node("OrderStart", orderList).transform, "button ButtonStart");
            Transform order = Ui.Find<Transform>(menu.canvasExperiment, "OrderOfEnvs");
            Ui.Add(order, "button ButtonOrderAdd", "button ButtonOrderDuplicate", "button ButtonOrderDelete", "button ButtonOrderEdit",
                "button ButtonOrderUp", "button ButtonOrderDown", "panel MenuAdd");
            // Kept as a GameObject so that the click handler below can capture it.
            GameObject menuAdd = Ui.Find<Transform>(order, "MenuAdd").gameObject;
            Ui.Add(menuAdd.transform, "button ButtonAddText", "button ButtonAddEnvironment", "button ButtonAddTest", "button ButtonAddOrdered", "button ButtonAddRandom");
            // MenuAdd is active when it is created, so the first click on ButtonOrderAdd hides it
            // and the next click shows it again.
            Ui.Find<Button>(order, "ButtonOrderAdd").onClick.AddListener(() => menuAdd.SetActive(!menuAdd.activeSelf));

            // Kept in a local so that its DropdownType can be passed to UIExperiment below.
            Canvas newExperiment = Ui.Canvas("CanvasNewExperiment", null, false,
                "input InputFieldName", "input InputFieldTag", "input InputFieldDesc", "dropdown DropdownType",
                "button ButtonCreate", "button ButtonCancel");
            Ui.Canvas("FM", null, false, "button ButtonYes", "button ButtonNo",
                "toggle ColorToggle", "toggle TranslToggle", "toggle SwapToggle", "toggle RemoveToggle",
                "input RedIn", "input GreenIn", "input BlueIn");

            UIOrderOfEnvironments uiOrder = new GameObject("UIOrderOfEnvironments").AddComponent<UIOrderOfEnvironments>();
            uiOrder.canvasAddText = Ui.Canvas("CanvasAddText", null, false, "input InputFieldText", "button ButtonAddText", "button ButtonCancel");
            uiOrder.canvasAddEnvironment = Ui.Canvas("CanvasAddEnvironment", null, false, "list ListEnvironments", "button ButtonAddEnv", "button ButtonCancel");
            Ui.Add(uiOrder.canvasAddEnvironment.transform, SortButtons);
            uiOrder.canvasAddTest = Ui.Canvas("CanvasAddTest", null, false,
                "toggle ToggleRecField", "toggle ToggleRecYN", "toggle ToggleFreeType", "toggle ToggleFreeRecord", "toggle ToggleCued",
                "input InputFieldTimeLimit", "list ListTestFromEnv", "button ButtonTestFromEnv",
                "button ButtonAddTest", "button ButtonCancel", "button ButtonAddDistractor");
            // All five method toggles join one group, and only ToggleRecField starts on, so
            // RecField is the default test type.
            ToggleGroup methods = uiOrder.canvasAddTest.gameObject.AddComponent<ToggleGroup>();
            foreach (Toggle t in uiOrder.canvasAddTest.GetComponentsInChildren<Toggle>()) {
                t.isOn = t.name == "ToggleRecField";
                t.group = methods;
            }
            GameObject testEnvs = Ui.Find<Transform>(uiOrder.canvasAddTest, "ListTestFromEnv").gameObject;
            // The click only ever sets the list active; nothing here hides it again.
            Ui.Find<Button>(uiOrder.canvasAddTest, "ButtonTestFromEnv").onClick.AddListener(() => testEnvs.SetActive(true));
            uiOrder.canvasAddDistractor = Ui.Canvas("CanvasAddDistractor", null, false,
                "list AvailableObjects", "list ChosenObjects", "button ButtonAdd", "button ButtonCancel");
            uiOrder.buttonTestEnvPrefab = Ui.ButtonTemplate("ButtonTestEnv", "Text");
            uiOrder.buttonDistractorPrefab = Ui.ButtonTemplate("ButtonDistractor", "Text");
            // Fourteen row templates, each with the same structure, are assigned to fields named
            // by their suffixes.
            uiOrder.orderElem1 = Row("orderElem1");
            uiOrder.orderElem2 = Row("orderElem2");
            uiOrder.orderElem3 = Row("orderElem3");
            uiOrder.orderElem3_1 = Row("orderElem3_1");
            uiOrder.orderElem4 = Row("orderElem4");
            uiOrder.orderElem4_1 = Row("orderElem4_1");
            uiOrder.orderElem5 = Row("orderElem5");
            uiOrder.orderElem5_1 = Row("orderElem5_1");
            uiOrder.orderElem5_2 = Row("orderElem5_2");
            uiOrder.orderElem5_3 = Row("orderElem5_3");
            uiOrder.orderElem6 = Row("orderElem6");
            uiOrder.orderElem6_1 = Row("orderElem6_1");
            uiOrder.orderElem6_2 = Row("orderElem6_2");
            uiOrder.orderElem6_3 = Row("orderElem6_3");

            UIExperiment uiExperiment = new GameObject("UIExperiment").AddComponent<UIExperiment>();
            // Ui.Set writes private fields by reflection, so the field name must match
            // UIExperiment exactly; otherwise GetField returns null and SetValue throws.
            Ui.Set(uiExperiment, "selectExp", Ui.Find<Dropdown>(newExperiment, "DropdownType"));
            Ui.Set(uiExperiment, "typeTextField", Ui.Find<Text>(menu.canvasExperiment, "TextType"));
            // UIEnvironment gets no references assigned here.
            new GameObject("UIEnvironment").AddComponent<UIEnvironment>();

            new GameObject("PopUpDeleteLevel").AddComponent<PopUpDeleteLevel>().canvasPopUpYN = YesNo("CanvasPopUpDeleteLevel");
            new GameObject("PopUpDeleteExp").AddComponent<PopUpDeleteExp>().canvasPopUpYN = YesNo("CanvasPopUpDeleteExp");
            // PopUp's Start matches TextTitle, TextDesc and ButtonOK by name; any other button
            // under the canvas only logs a warning.
            new GameObject("PopUp").AddComponent<PopUp>().canvasPopUp = Ui.Canvas("CanvasPopUp", null, false, "text TextTitle", "text TextDesc", "button ButtonOK");
        }

        /// A row template of the order of elements: an object whose first Button has two Texts.
        static GameObject Row(string name) {
            GameObject row = Ui.Node(name, null);
            // Built with Node rather than Ui.Button, so the button gets no "Text" label child, and
            // TextType and TextInfo are its only Texts.
            Button b = Ui.Node("Button", row.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            Ui.Add(b.transform, "text TextType", "text TextInfo");
            return Host.Template(row);
        }

        /// <summary>
        /// Both delete pop-ups use this same four-child layout: title, description, yes and no.
        /// </summary>
        static Canvas YesNo(string name) {
            return Ui.Canvas(name, null, false, "text TextTitle", "text TextDesc", "button ButtonYes", "button ButtonNo");
        }
    }
}
