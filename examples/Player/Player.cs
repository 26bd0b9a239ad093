// The host program that does Unity's part for the project's scripts: it builds a scene as its scene
// file would, loads it, runs its frames and turns typed commands, one a line, into UI events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XCharts;

public class Player
{
    /// <summary>The scene's named controls, each with what pointer down and pointer up on it call.</summary>
    readonly Dictionary<string, (Selectable control, Action down, Action up)> controls = new Dictionary<string, (Selectable, Action, Action)>();
    /// <summary>
    /// Set only by Trainer, so in the core scene it stays null and Rod finds no rod.
    /// </summary>
    ControlParamManager manager;
    TabButtonGroup tabs;

    /// <summary>Builds the scene and runs every Awake; Start runs in the first frame.</summary>
    public Player(string scene)
    {
        // With no argument the scene is null and the trainer panel is built; only "core" builds
        // the 3D core.
        PlayerLoop.Load(scene == "core" ? Core() : Trainer());
    }

    public static int Main(string[] args)
    {
        // Any first argument other than "core" ends the program with exit code 1 before a scene is
        // built; further arguments are ignored.
        if (args.Length > 0 && args[0] != "core")
        {
            Console.WriteLine("unknown scene: " + args[0]);
            return 1;
        }
        var player = new Player(args.FirstOrDefault());
        // The first frame runs every Start before any command is read.
        PlayerLoop.Frame();
        // One frame runs after each command, and reaching the end of input ends the program with
        // exit code 0.
        for (string line; (line = Console.ReadLine()) != null; PlayerLoop.Frame())
        {
            player.Command(line);
        }
        return 0;
    }

    public void Command(string line)
    {
        // With at most three pieces, the last one keeps its inner spaces, so "type Name two words"
        // gives the text "two words".
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A click keeps 0 seconds, so Press runs no frames between pointer down and pointer up.
        float seconds = 0;
        switch (words.FirstOrDefault())
        {
            // A blank line, or one of spaces only, has no words and does nothing.
            case null:
                break;
            case "click" when words.Length == 2:
            // A hold whose seconds do not parse falls through to the unknown-command message.
            case "hold" when words.Length == 3 && float.TryParse(words[2], out seconds):
                Press(words[1], seconds);
                break;
            case "type" when words.Length == 3:
                Type(words[1], words[2]);
                break;
            // Frames are rounded from seconds / 0.02, so "wait 1" runs 50 frames and "wait 0.005"
            // runs none.
            case "wait" when words.Length == 2 && float.TryParse(words[1], out seconds):
                PlayerLoop.Run(seconds);
                break;
            case "show" when words.Length == 1:
                Show();
                break;
            // A known command with the wrong number of words also lands here.
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>Pointer down, frames for the seconds held, pointer up and the click.</summary>
    void Press(string name, float seconds)
    {
        // Names are looked up first among the named controls, then among the rods by their data
        // set name, then among the tabs, where index 0 answers to "Tab1".
        var rod = Rod(name);
        var tab = tabs?.TabCanvasGroup.FirstOrDefault(t => "Tab" + (t.Index + 1) == name);
        var (control, down, up) = controls.TryGetValue(name, out var found) ? found
            : rod != null ? (rod.Button, rod.SetButtonSelect, rod.OnClickExit) : (tab?.Button, null, null);
        // Only buttons can be pressed: the core's Rod slider, an unknown name and a tab that isn't
        // found all end here.
        if (!(control is Button button))
        {
            Console.WriteLine("unknown button: " + name);
            return;
        }
        // A locked button runs none of its handlers.
        if (!button.interactable)
        {
            Console.WriteLine(name + " is locked");
            return;
        }
        // Pointer down, the held frames and pointer up come before the click listeners, so they
        // see the release already done.
        down?.Invoke();
        PlayerLoop.Run(seconds);
        up?.Invoke();
        button.onClick.Invoke();
    }

    /// <summary>Text typed into an input field and the edit ended, or a slider moved to a value.</summary>
    void Type(string name, string text)
    {
        // Fields are looked up among the named controls, then as a rod's input field; tabs are not
        // searched.
        var control = controls.TryGetValue(name, out var found) ? found.control : Rod(name)?.InputField;
        // Any control that is not a button and not an input field is taken to be a slider below.
        if (control == null || control is Button)
        {
            Console.WriteLine("unknown field: " + name);
        }
        else if (!control.interactable)
        {
            Console.WriteLine(name + " is locked");
        }
        else if (control is InputField field)
        {
            // The text is set before onEndEdit runs, so listeners reading the field see the new
            // text.
            field.text = text;
            field.onEndEdit.Invoke(text);
        }
        else if (float.TryParse(text, out var value))
        {
            ((Slider)control).value = value;
        }
        else
        {
            // A number goes to Slider.value, which clamps it to the range and calls its listeners
            // only on a change: "type Rod 150" in the core scene sets 100.
            Console.WriteLine("not a number: " + text);
        }
    }

    /// <summary>The scene as a user sees it: texts, fields, sliders, the lamp and each chart's latest points.</summary>
    static void Show()
    {
        // Components of every loaded object, in the order the scene registered them; prefabs
        // outside the scene are not listed.
        foreach (var component in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            var name = component.gameObject.name;
            // Only texts, fields, sliders and animators give a value; an animator with no trigger
            // set yet gives null and prints nothing.
            var shown = component switch
            {
                Text text => text.text,
                InputField field => field.text,
                Slider slider => slider.value.ToString(),
                Animator animator => animator.lastTrigger,
                _ => null,
            };
            if (shown != null)
            {
                Console.WriteLine(name + ": " + shown);
            }
            // For each line chart, only series with points print, each giving its last point's
            // value; its first number is only the x index.
            foreach (var serie in (component as LineChart)?.series.list.Where(s => s.data.Count > 0) ?? Enumerable.Empty<Serie>())
            {
                Console.WriteLine(name + " " + serie.name + ": " + serie.data.Last().data[1]);
            }
        }
    }

    ControlParamRod Rod(string name)
    {
        // The first rod whose data set name matches, or null when there is no manager or no match.
        return manager?.RodList.FirstOrDefault(r => r.CsvDataSet.Name == name);
    }

    /// <summary>The trainer panel: charts, texts, rods, tabs and buttons, as the inspector would hold them.</summary>
    GameObject[] Trainer()
    {
        var panel = new GameObject("Panel");
        var mainPanel = Add<Canvas>(panel, "MainPanel");
        var subPanel = Add<Canvas>(panel, "SubPanel");
        var graph = panel.AddComponent<GraphIndicator>();
        // Kept in a field so that Rod and the Up and Down controls can reach the manager.
        manager = Add<ControlParamManager>(panel, "ControlParamManager");
        var rate = Add<InputField>(panel, "Rate");
        rate.onEndEdit.AddListener(graph.SetAccelerationRate);
        // Rate is typed into, so it has no pointer down or up handlers.
        controls["Rate"] = (rate, null, null);

        // The rod prefab: the slider's own listener comes before the one SetUp adds.
        var rodPrefab = new GameObject("Rod");
        // The prefab is not under the panel and is not returned as a root, so it gets no Awake or
        // Start and is never listed; only its Instantiate copies join the scene.
        var rod = rodPrefab.AddComponent<ControlParamRod>();
        var rodButton = NewButton(rodPrefab, "Button");
        var slider = Add<Slider>(rodPrefab, "Slider");
        var field = Add<InputField>(rodPrefab, "Field");
        // These listeners target the prefab's rod; Instantiate points them at each copy's rod.
        slider.onValueChanged.AddListener(rod.SetXParam);
        field.onEndEdit.AddListener(rod.SetXParam);
        Serialize(rod, "slider", slider, "inputField", field, "button", rodButton, "buttonText", Add<Text>(rodButton.gameObject, "Label"));

        var tabPrefab = new GameObject("TabCanvas");
        // The chart tab prefab carries its own tab button, with index 0, on its own canvas.
        Tab(tabPrefab, tabPrefab.AddComponent<Canvas>(), 0);
        Add<LineChart>(tabPrefab, "Chart");
        // The tag lets GameObject.FindGameObjectWithTag("TabButtonGroup") return this object.
        tabs = Add<TabButtonGroup>(panel, "TabButtonGroup");
        tabs.gameObject.tag = "TabButtonGroup";
        // The main panel's tab has index 0 and the sub panel's index 1.
        Tab(panel, mainPanel, 0);
        Tab(panel, subPanel, 1);

        // Each name must be a field of GraphIndicator, or Serialize throws; the two file names are
        // plain strings, not objects.
        Serialize(graph, "mainChartObj", Add<LineChart>(mainPanel.gameObject, "MainChart").gameObject,
            "precursorDensityChartObj", Add<LineChart>(subPanel.gameObject, "PrecursorChart").gameObject,
            "rhoChartObj", Add<LineChart>(subPanel.gameObject, "RhoChart").gameObject,
            "controlParamManager", manager, "TabCanvas", tabPrefab,
            "sourceStrengthFileName", "SourceStrength", "timePosFileName", "TimePos",
            "timeText", Add<Text>(mainPanel.gameObject, "Time"), "periodText", Add<Text>(mainPanel.gameObject, "Period"),
            "neutronCountText", Add<Text>(mainPanel.gameObject, "NeutronCount"),
            "integratedCountText", Add<Text>(mainPanel.gameObject, "IntegratedCount"),
            "accelerationRateInput", rate, "sendLampAnimator", Add<Animator>(mainPanel.gameObject, "SendLamp"));
        // Rod copies are meant to be parented under the manager's child Rods.
        Serialize(manager, "rodInstance", rodPrefab, "rodParent", Child(manager.gameObject, "Rods"),
            "rhoIndicator", Add<Text>(mainPanel.gameObject, "Reactivity"), "graphIndicator", graph);

        var plot = Click(panel, "Plot", graph.GraphPlot);
        var plotLabel = Add<Text>(plot.gameObject, "Label");
        // The plot label starts as "Start" with "Stop" as its other text.
        var textChanger = Serialize(plotLabel.gameObject.AddComponent<TextChanger>(), "useText", plotLabel, "defaultText", "Start", "changedText", "Stop");
        // Added after GraphPlot, so the label changes only after plotting has been switched.
        plot.onClick.AddListener(textChanger.TextChange);
        Click(panel, "Send", graph.SendButtonDown);
        Click(panel, "Return", graph.ReturnButtonDown);
        Click(panel, "Integrate", graph.activeIntegration);
        Click(panel, "Reset", graph.resetIntegration);
        Click(panel, "Output", graph.OutputDynamicData);
        Click(panel, "Scram", manager.activateScram);
        // Up and Down are meant for "hold": pointer down starts the rod moving and pointer up
        // stops it.
        controls["Up"] = (NewButton(panel, "Up"), manager.RodUpOnPointerDown, manager.OnPointerUp);
        controls["Down"] = (NewButton(panel, "Down"), manager.RodDownOnPointerDown, manager.OnPointerUp);
        // The panel is the only root, so both prefabs stay out of the scene.
        return new[] { panel };
    }

    /// <summary>The 3D core: the rod slider, the solver, the five power map planes, the output and the rod schedule.</summary>
    GameObject[] Core()
    {
        var core = new GameObject("Core");
        var slider = Add<Slider>(core, "Rod");
        // The rod slider runs from 0 to 100.
        slider.maxValue = 100;
        controls["Rod"] = (slider, null, null);
        var output = core.AddComponent<SimulatorOutput>();
        // The Output button always passes "Reactivity" to OutputData.
        Click(core, "Output", () => output.OutputData("Reactivity"));
        var schedule = new RodAutoManipulationData
        {
            m_timeSeriesRodPositions = CsvParser.CsvParseToFloatParam("RodAutoManipulationData").Select(row => row[0]).ToArray(),
        };
        // Filled with name and value pairs, as Serialize expects, one pair per plane.
        var planes = new List<object>();
        // The three horizontal planes have height 55 and the two side planes 100.
        foreach (var (plane, height) in new[] { ("m_lowerPlaneRendering", 55), ("m_middlePlaneRendering", 55), ("m_upperPlaneRendering", 55), ("m_rightSidePlaneRendering", 100), ("m_leftSidePlaneRendering", 100) })
        {
            var planeObject = Child(core, plane);
            planes.Add(plane);
            // Each plane gets its own shader and renderer, and a colour map 256 wide.
            planes.Add(Serialize(planeObject.AddComponent<PowerMapRendering>(), "m_shaderSource", new ComputeShader(),
                "m_colorMapTexSource", new Texture { width = 256 }, "m_planeRenderer", planeObject.AddComponent<MeshRenderer>(), "m_height", height));
        }
        // The rendering manager's fields are the five plane pairs gathered above.
        Serialize(core.AddComponent<SimuratorManager>(), "m_slider", slider, "m_dllExport", core.AddComponent<DLLExport>(),
            "m_renderingManager", Serialize(core.AddComponent<RenderingManager>(), planes.ToArray()),
            "m_simulatorOutput", output, "m_manipulationData", schedule);
        return new[] { core };
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static T Add<T>(GameObject parent, string name) where T : Component, new()
    {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>Sets serialized fields as the scene file would: a name, then its value, and so on.</summary>
    static T Serialize<T>(T component, params object[] fields) where T : Component
    {
        // Pairs are read two at a time, so an odd count throws at the last name, and a name with
        // no matching field gives a null FieldInfo, which throws. Lookup uses the static type T,
        // so private fields declared on a base class are not found.
        for (int i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        }
        return component;
    }

    static Button NewButton(GameObject parent, string name)
    {
        var button = Add<Button>(parent, name);
        // The button gets an Image, so its image field is never null.
        button.image = button.gameObject.AddComponent<Image>();
        return button;
    }

    /// <summary>
    /// Registering under a name that is already taken replaces the earlier entry.
    /// </summary>
    Button Click(GameObject parent, string name, UnityAction click)
    {
        var button = NewButton(parent, name);
        button.onClick.AddListener(click);
        controls[name] = (button, null, null);
        return button;
    }

    static void Tab(GameObject parent, Canvas canvas, int index)
    {
        // Tab buttons are not put in the named controls; Press finds them through the group's
        // TabCanvasGroup, as every one is named "Tab".
        var button = NewButton(parent, "Tab");
        var tab = button.gameObject.AddComponent<TabButton>();
        button.onClick.AddListener(tab.OnClick);
        Serialize(tab, "buttonIndex", index, "myCanvas", canvas, "myText", Add<Text>(button.gameObject, "Label"), "myButton", button);
    }
}
