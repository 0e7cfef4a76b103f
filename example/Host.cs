// The host's input: one command a line, the way a player (or, for `menu`, a designer in the editor)
// would use the game. Touches are in screen pixels; every command but `show` and `quit` runs frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each line goes through Run; the commands keep no state of their own here except _quit, while the
/// pointer position and held keys stay in Input between lines, so a `move` or `hold` acts on the
/// position left by the last `press` or `move`.
/// </summary>
public class Host
{
    readonly Scene _scene;
    readonly TextWriter _out;
    /// <summary>
    /// The read loop in Program checks this before reading each line, so lines after `quit` are
    /// never run.
    /// </summary>
    public bool Quit => _quit || Application.QuitRequested;
    bool _quit;

    public Host(Scene scene, TextWriter output)
    {
        _scene = scene;
        _out = output;
    }

    public void Run(string line)
    {
        // The split stops at three parts, so the third keeps the rest of the line with its spaces:
        // `type NameField hello world` gives the text "hello world", and `menu Obj Some Label`
        // gives the label "Some Label".
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # return at once and run no frame.
        if (parts.Length == 0 || parts[0].StartsWith("#")) return;
        // A missing argument becomes "", which int.Parse, float.Parse and Enum.Parse reject with a
        // FormatException or ArgumentException; Program catches both and prints the message.
        string Arg(int i) => parts.Length > i ? parts[i] : "";
        switch (parts[0])
        {
            case "frames": Engine.Step(int.Parse(Arg(1))); break;
            // The position is set before Mouse0 goes down, so the frame that first sees the press
            // also sees where it is; the key stays down until `release`.
            case "press": Touch(Arg(1), Arg(2)); Input.SetKey(KeyCode.Mouse0, true); Engine.Step(); break;
            case "move": Touch(Arg(1), Arg(2)); Engine.Step(); break;
            // Only the key changes; the pointer stays where the last `press` or `move` put it.
            case "release": Input.SetKey(KeyCode.Mouse0, false); Engine.Step(); break;
            case "click": Click(Arg(1)); Engine.Step(); break;
            // The value is written straight to the control, as a drag would leave it, and no range
            // check is made here.
            case "slide": Control<Slider>(Arg(1)).value = float.Parse(Arg(2)); Engine.Step(); break;
            // Any second word other than "on" switches the toggle off.
            case "toggle": Control<Toggle>(Arg(1)).isOn = Arg(2) == "on"; Engine.Step(); break;
            case "type": Type(Arg(1), Arg(2)); Engine.Step(); break;
            case "hold": Pointer(Arg(1), true); Engine.Step(); break;
            case "unhold": Pointer(Arg(1), false); Engine.Step(); break;
            // The key is down for exactly one frame and up on the next, so `key` runs two frames;
            // the name must be a KeyCode member, such as LeftArrow.
            case "key":
                var key = Enum.Parse<KeyCode>(Arg(1));
                Input.SetKey(key, true); Engine.Step(); Input.SetKey(key, false); Engine.Step();
                break;
            case "menu": ContextMenu(Arg(1), Arg(2)); Engine.Step(); break;
            case "show": Show(); break;
            case "quit": _quit = true; break;
            default: _out.WriteLine("unknown command: " + line); break;
        }
    }

    /// <summary>
    /// Coordinates are screen pixels with z 0; `press 540 960` is the centre of the 1080 by 1920
    /// screen that Scene.Build sets.
    /// </summary>
    static void Touch(string x, string y) => Input.mousePosition = new Vector3(float.Parse(x), float.Parse(y), 0f);

    /// <summary>
    /// Throws ArgumentException rather than returning null, so a bad name ends only this command.
    /// </summary>
    static GameObject Object(string name) => Scene.Find(name) ?? throw new ArgumentException("no object named " + name);

    static T Control<T>(string name) where T : Component => Object(name).GetComponent<T>() ?? throw new ArgumentException(name + " has no " + typeof(T).Name);

    /// <summary>A click reaches a button only while it is on screen and interactable, as a touch would.</summary>
    void Click(string name)
    {
        var button = Control<Button>(name);
        // onClick is invoked directly, not through an event system, so its listeners run inside
        // this call; the frame stepped after it lets their effects show.
        if (button.isActiveAndEnabled && button.interactable && !UnderHiddenCanvas(button.transform)) button.onClick.Invoke();
        else _out.WriteLine(name + " is not clickable now");
    }

    /// <summary>Selects the field, types the text and leaves the field.</summary>
    static void Type(string name, string text)
    {
        var go = Object(name);
        // Select handlers run before the text changes and deselect handlers after it, so
        // components that react to focus see the new text arrive inside a select and deselect
        // pair.
        foreach (var handler in go.GetComponents<ISelectHandler>()) handler.OnSelect(new BaseEventData(null));
        go.GetComponent<InputField>().text = text;
        foreach (var handler in go.GetComponents<IDeselectHandler>()) handler.OnDeselect(new BaseEventData(null));
    }

    static void Pointer(string name, bool down)
    {
        var go = Object(name);
        // The event carries the current Input.mousePosition, so a `move` before `hold` sets where
        // the press lands.
        var data = new PointerEventData(null) { position = Input.mousePosition };
        // `hold DevHoldButton` reaches the EventTrigger that BuildDeveloperTools adds, because
        // EventTrigger implements both handler interfaces.
        if (down) foreach (var handler in go.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
        else foreach (var handler in go.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(data);
    }

    /// <summary>The editor's context menu of a component on a scene object, or of a data asset in Resources.</summary>
    void ContextMenu(string objectName, string label)
    {
        // A scene object takes precedence over a Resources asset of the same name; when neither
        // exists the list is empty and only the message below is printed.
        var targets = Scene.Find(objectName) is GameObject go
            ? go.GetComponents<Component>().Cast<object>()
            : new object[] { Resources.Load(objectName) }.Where(o => o != null);
        // Components are searched in order and each one's instance methods, private ones included;
        // the first method whose ContextMenu label matches is called with no arguments, so `menu
        // ExampleSection Load` calls ExampleSection.Load.
        foreach (var target in targets)
            foreach (var method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (method.GetCustomAttributes<ContextMenu>().Any(m => m.menuItem == label))
                {
                    method.Invoke(target, null);
                    return;
                }
        _out.WriteLine("no context menu \"" + label + "\" on " + objectName);
    }

    void Show()
    {
        var logic = _scene.GameLogic;
        var gameplay = logic.GetState<GameStateGameplay>();
        var gm = _scene.GameplayManager;
        var score = _scene.ScoreManager;
        var music = Scene.Find("Music").GetComponent<AudioSource>();
        // The sub-state is named only while the gameplay state is current; otherwise the line
        // shows the top state alone.
        string sub = logic.CurrentState == gameplay ? " / " + gameplay.MySubStateMachine.CurrentState?.GetType().Name : "";
        _out.WriteLine($"state {logic.CurrentState?.GetType().Name}{sub} | level index {gm.CurrentLevelIndex} | lives {gm.CurrentLives} | " +
                       $"score {score.CurrentScore} (display {score.DisplayScore}, high {score.MaxScore}) | progress {Scene.Find("Progress").GetComponent<Slider>().value:0.00}" +
                       $" | music {(music.isPlaying ? "playing" : "stopped")} vol {music.volume:0.00}");
        // One line per enabled, non-empty Text or TMP_Text on an object that is active and not
        // under a disabled canvas; newlines become " / " so each label stays on one output line.
        foreach (var go in Engine.AllObjects.Where(g => g.activeInHierarchy && !UnderHiddenCanvas(g.transform)))
        {
            foreach (var text in go.GetComponents<Text>().Where(t => t.enabled && t.text != ""))
                _out.WriteLine($"  {go.name}: {text.text.Replace("\n", " / ")}");
            foreach (var text in go.GetComponents<TMPro.TMP_Text>().Where(t => t.enabled && t.text != ""))
                _out.WriteLine($"  {go.name}: {text.text.Replace("\n", " / ")}");
        }
        // One line per active arc; the span is EndAngle minus StartAngle, and the spin comes from
        // the ObjectRotatorPhysics that the arc prefab in BuildObstacles carries.
        foreach (var arc in Engine.AllObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<GenerateArcModel>()).Where(a => a != null))
            _out.WriteLine($"  arc: height {arc.transform.position.y:0.00}, {arc.EndAngle - arc.StartAngle:0} degrees, at {arc.transform.eulerAngles.y:0} degrees, spin {arc.GetComponent<ObjectRotatorPhysics>().RotationSpeed.y:0} degrees/s");
    }

    /// <summary>A disabled canvas hides everything under it.</summary>
    static bool UnderHiddenCanvas(Transform t)
    {
        // The walk starts at t itself and goes up to the root, so a disabled Canvas on the object
        // or on any ancestor hides it; whether objects are active is not checked here.
        for (; t != null; t = t.parent)
            if (t.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled) return true;
        return false;
    }
}
