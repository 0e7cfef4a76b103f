// The developer options panel with its hold-to-open button, the background's panning triangles, the
// gradient preview prefab (under Resources, named by the CustomGradientPreviewData asset), and an
// example section (inactive until `menu ExampleSection Load`) with the small components no game object uses.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class Scene
{
    /// <summary>
    /// The objects found by name here (LevelPrefix, Level, HoldToCarve, CameraRoot, Background,
    /// Clay) are made earlier in Build, and Build calls this after the services, obstacles and
    /// presentation, so all of them already exist when it runs.
    /// </summary>
    partial void BuildDeveloperTools(Transform managers)
    {
        var dev = Add<DeveloperOptionsManager>("DeveloperOptionsManager", managers);
        // The panel is its own root canvas and not a child of the main Canvas, so Host's
        // UnderHiddenCanvas judges its controls by this canvas's enabled flag alone.
        var panel = dev.Canvas = Add<Canvas>("DeveloperOptionsCanvas", null);
        var p = panel.transform;
        // Button needs an action, so the panel's buttons get an empty one here.
        dev.DevOpsCloseButton = Button("DevCloseButton", p, () => { });
        // The hold button sits on the main Canvas, so it can be reached while the panel's own
        // canvas is off.
        dev.ButtonToHoldToActivate = Button("DevHoldButton", Canvas, () => { });
        var trigger = dev.ButtonToHoldToActivate.gameObject.AddComponent<EventTrigger>();
        // PointerDown and PointerUp call the manager's pressed and released methods; the entry
        // discards the event data.
        trigger.triggers.Add(Trigger(EventTriggerType.PointerDown, dev.ButtonActivatePressed));
        trigger.triggers.Add(Trigger(EventTriggerType.PointerUp, dev.ButtonActivateReleased));

        dev.ToggleOnlySculptMode = DevToggle("DevSculptOnlyToggle", p, false);
        dev.ToggleTrackerVisible = DevToggle("DevTrackerToggle", p, false);
        dev.TrackerCanvas = Add<Canvas>("TrackerCanvas", Canvas);
        // The tracker canvas starts off, and the TapTracker object under it is made inactive.
        dev.TrackerCanvas.enabled = false;
        dev.TrackerTransform = Add<RectTransform>("TapTracker", dev.TrackerCanvas.transform, false);
        dev.TrackerTransform.gameObject.AddComponent<Image>();
        dev.ToggleOverrideBGColor = DevToggle("DevOverrideBGToggle", p, false);
        dev.BGTopColorInputField = ColorField("DevBGTopColor", p);
        dev.BGBottomColorInputField = ColorField("DevBGBottomColor", p);
        dev.ToggleAreTrianglesVisible = DevToggle("DevTrianglesToggle", p, true);
        dev.ToggleOverrideCylColor = DevToggle("DevOverrideCylToggle", p, false);
        dev.CylTopColorInputField = ColorField("DevCylTopColor", p);
        dev.CylBottomColorInputField = ColorField("DevCylBottomColor", p);

        dev.ToggleUIScoreVisible = DevToggle("DevScoreToggle", p, true);
        dev.ToggleUIGuideVisible = DevToggle("DevGuideToggle", p, true);
        dev.ToggleUIStarsVisible = DevToggle("DevStarsToggle", p, true);
        dev.ToggleUIZonesVisible = DevToggle("DevZonesToggle", p, true);
        dev.ToggleUIAwesomeTextsVisible = DevToggle("DevAwesomeTextsToggle", p, true);
        dev.ToggleUILevelTextVisible = DevToggle("DevLevelTextToggle", p, true);
        // Both level text objects go into the list, so the level text toggle governs both.
        dev.LevelTextUIObjects.Add(Find("LevelPrefix"));
        dev.LevelTextUIObjects.Add(Find("Level"));
        dev.ToggleUIGameplayBottomText = DevToggle("DevBottomTextToggle", p, true);
        // This is the gameplay panel's HoldToCarve label that TutorialManager also holds.
        dev.UIGameplayBottomText = Find("HoldToCarve");

        dev.ToggleNoDeathMode = DevToggle("DevNoDeathToggle", p, false);
        dev.ButtonResetGameProgress = Button("DevResetProgressButton", p, () => { });
        var level = dev.JumpToTargetLevelIntInputField = Add<IntInputField>("DevTargetLevelField", p);
        level.InputField = level.gameObject.AddComponent<InputField>();
        level.InputFieldBGImage = level.gameObject.AddComponent<Image>();
        level.TextToPreview = Label("DevTargetLevelText", level.transform);
        // The target level field is capped at 100.
        level.MaxValue = 100;
        dev.ButtonJumpToTargetLevel = Button("DevJumpToLevelButton", p, () => { });

        // The camera is a child of CameraRoot, so turning or moving the root carries the camera
        // with it.
        dev.RootCameraTransform = Find("CameraRoot").transform;
        dev.GameplayCamera = Camera;
        // Each slider property gets its minimum and maximum here; the camera size range of 2 to 10
        // contains the starting orthographic size of 4.
        dev.CameraRotationSliderProperty = SliderProperty("DevCameraRotation", p, -45f, 45f);
        dev.CameraPositionYSliderProperty = SliderProperty("DevCameraHeight", p, -20f, 40f);
        dev.CameraOrthoSizeSliderProperty = SliderProperty("DevCameraSize", p, 2f, 10f);

        // What the panel's controls change, shown while it is open (nothing is drawn here).
        var gm = GameplayManager;
        // Read returns "" while the panel is closed, and Host's `show` skips empty texts, so this
        // line shows only while the panel is open. DeltaAngle(0, x) turns a stored euler pitch of
        // 350 into -10, so the pitch is signed.
        Add<Readout>("DevOptionsState", p).Read = () => !dev.IsActive ? "" :
            $"camera pitch {Mathf.DeltaAngle(0f, dev.RootCameraTransform.eulerAngles.x):0} height {dev.RootCameraTransform.position.y:0.0} size {Camera.orthographicSize:0.0} | " +
            $"clay {Find("Clay").GetComponent<MeshRenderer>().sharedMaterial.name}, target shown {gm.ReferenceMeshRenderer.enabled} | tracker {dev.TrackerCanvas.enabled} at {(dev.TrackerTransform.gameObject.activeSelf ? dev.TrackerTransform.position.ToString() : "-")} | " +
            $"triangles {gm.BackgroundRootObject.activeSelf}, bg override {ColorRuntimeManager.Instance.IsOverrideBGColor}, cyl override {ColorRuntimeManager.Instance.IsOverrideCylColor} " +
            $"(clay {Ends(ColorRuntimeManager.Instance.PotteryMaterial.mainTexture)}) | " +
            $"score {Find("GameplayScore").activeSelf} scoring {ScoreManager.IsScoringAllowed}, guide {gm.GuideRootObject.activeSelf}, stars {Find("Lives").activeSelf}, " +
            $"zones {Find("LevelDotsRoot").activeSelf}, awesome {GameplayUI.Instance.CanSpawnDifferenceAwesomeTexts}, level text {Find("Level").activeSelf}, " +
            $"bottom text {Find("HoldToCarve").activeSelf} | no death {gm.OverridePreventLose} | next level {dev.DebugNextLevel} | whole screen ignored {gm.UseEntireScreehAsIgnoreArea}";

        // The background's triangles pan slowly.
        var triangles = Go("BackgroundTriangles", Find("Background").transform);
        // The material is kept in a local so that the renderer and the pan act on the same
        // instance.
        var trianglesMaterial = NewMaterial("BackgroundTriangles", Color.white);
        Renderer(triangles, null, trianglesMaterial);
        var pan = triangles.AddComponent<MaterialPan>();
        pan.MaterialToPan = trianglesMaterial;
        // SpeedFactor 0.1 sets how fast MaterialPan moves the material.
        pan.SpeedFactor = 0.1f;

        // The preview prefab the CustomGradientPreviewData asset names.
        var preview = Go("GradientPreviewPrefab", null, false);
        // The preview is built inactive, with no parent, before it becomes a prefab.
        var line = preview.AddComponent<LineRenderer>();
        line.positionCount = 2;
        line.SetPosition(0, new Vector3(0f, -0.5f, 0f));
        // Two points give a vertical line one unit long, centred on the object's origin.
        line.SetPosition(1, new Vector3(0f, 0.5f, 0f));
        // The prefab is registered in Resources under the name that the CustomGradientPreviewData
        // asset refers to.
        Resources.AddPrefab("GradientPreviewPrefab", Engine.MakePrefab(preview));

        BuildExampleSection();
    }

    /// <summary>
    /// GetPixel(0, 0) is the bottom row and (0, height - 1) the top row of a Texture2D; a null
    /// texture or one of another type fails the pattern and gives "-".
    /// </summary>
    static string Ends(Texture texture) => texture is Texture2D t
        ? "bottom " + ColorUtility.ToHtmlStringRGB(t.GetPixel(0, 0)) + " top " + ColorUtility.ToHtmlStringRGB(t.GetPixel(0, t.height - 1)) : "-";

    static EventTrigger.Entry Trigger(EventTriggerType type, Action action)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        // The listener drops the event data and calls the action with no arguments.
        entry.callback.AddListener(_ => action());
        return entry;
    }

    static Toggle DevToggle(string name, Transform parent, bool isOn)
    {
        var toggle = Add<Toggle>(name, parent);
        toggle.isOn = isOn;
        return toggle;
    }

    static ColorInputField ColorField(string name, Transform parent)
    {
        var field = Add<ColorInputField>(name, parent);
        // The input field and its background image share the field's object, and the swatch is a
        // child named after the field.
        field.InputField = field.gameObject.AddComponent<InputField>();
        field.InputFieldBGImage = field.gameObject.AddComponent<Image>();
        field.ImageToColor = Add<Image>(name + "Swatch", field.transform);
        return field;
    }

    static FloatSliderProperty SliderProperty(string name, Transform parent, float min, float max)
    {
        var property = Add<FloatSliderProperty>(name, parent);
        // Each part is named after the property, so DevCameraRotation gets
        // DevCameraRotationSlider, DevCameraRotationReset and DevCameraRotationValue.
        property.Slider = Slider(name + "Slider", property.transform, min, max);
        property.ResetButton = Button(name + "Reset", property.transform, () => { });
        property.ValueText = Label(name + "Value", property.transform);
        return property;
    }

    /// <summary>The components no game object uses, side by side off-screen at x 100.</summary>
    void BuildExampleSection()
    {
        // The section starts inactive, so none of its components wakes until its Load context menu
        // activates it.
        var section = Add<ExampleSection>("ExampleSection", null, false);
        var s = section.transform;
        s.position = new Vector3(100f, 0f, 0f);

        section.CurveMover = Mover("MoverCurve", s, true);
        // The bounce mover turns its curve off and moves at speed 2, next to the curve mover,
        // which keeps the default curve.
        section.BounceMover = Mover("MoverBounce", s, false);
        section.BounceMover.Speed = 2f;

        // The rotator's body is kinematic; the wheel's below is not, so physics can change its
        // angular velocity.
        section.Rotator = Body("RotatorPhysics", s, true).gameObject.AddComponent<ObjectRotatorPhysics>();
        section.Rotator.RotationSpeed = new Vector3(0f, 90f, 0f);

        section.Wheel = Body("Wheel", s, false).gameObject.AddComponent<ExampleWheelController>();
        section.Wheel.acceleration = 100f;
        // The motion renderer gets no mesh, only a material for the readout to query.
        section.Wheel.motionVectorRenderer = Renderer(section.Wheel.gameObject, null, NewMaterial("WheelMotion", Color.white));

        section.Looker = Add<ObjectLookAt>("Looker", s);
        // The looker sits one unit up and three back from the section and aims at the bounce mover
        // when the LookAt button is clicked.
        section.Looker.transform.localPosition = new Vector3(0f, 1f, -3f);
        section.Looker.LookAtObject = section.BounceMover.transform;
        Button("LookAtButton", s, section.Looker.LookAt);

        section.Cubes = Add<SpawnCubesInCircle>("CubesInCircle", s);
        // The curve goes from 1 down to 0.5.
        section.Cubes.Curve = Linear(1f, 0.5f);
        // The three cubes are children of the spawner, named Cube1 to Cube3.
        for (int i = 0; i < 3; i++) section.Cubes.CubeList.Add(Go("Cube" + (i + 1), section.Cubes.transform));

        section.Text = Label("ExampleSectionReadout", s);
    }

    static Rigidbody Body(string name, Transform parent, bool kinematic)
    {
        var body = Add<Rigidbody>(name, parent);
        body.isKinematic = kinematic;
        // Gravity is off for every body made here, so none of them falls out of view.
        body.useGravity = false;
        return body;
    }

    static ObjectMoverPhysics Mover(string name, Transform parent, bool useCurve)
    {
        // Every mover rides a kinematic body and is bounded to y 0 to 2 of its own range.
        var mover = Body(name, parent, true).gameObject.AddComponent<ObjectMoverPhysics>();
        mover.UseCurve = useCurve;
        mover.Curve = Linear();
        mover.MinY = 0f;
        mover.MaxY = 2f;
        return mover;
    }
}

/// <summary>A label whose text follows a function every frame.</summary>
public class Readout : Text
{
    public Func<string> Read;
    /// <summary>
    /// Read is called on every LateUpdate, so the label always shows the current state of whatever
    /// it reads.
    /// </summary>
    void LateUpdate() => text = Read();
}

/// <summary>The example section: loaded by its context menu; its label tells what its parts and the game's small components do.</summary>
public class ExampleSection : MonoBehaviour
{
    public ObjectMoverPhysics CurveMover, BounceMover;
    public ObjectRotatorPhysics Rotator;
    public ExampleWheelController Wheel;
    public ObjectLookAt Looker;
    public SpawnCubesInCircle Cubes;
    public Text Text;

    /// <summary>
    /// "Load" is the label that Host's `menu` command matches against.
    /// </summary>
    [ContextMenu("Load")]
    void Load() => gameObject.SetActive(true);

    void LateUpdate()
    {
        // A wall with no mesh counts 0 triangles; otherwise the count is the index count divided
        // by 3.
        var wall = GameplayManager.Instance.CurrentMeshWall.Filter.sharedMesh;
        // Only entries still non-null are counted, so destroyed cubes drop out of the count.
        Text.text = $"curve mover y {CurveMover.transform.position.y:0.00} | bounce mover y {BounceMover.transform.position.y:0.00} dir {BounceMover.CurrentDirection} | " +
                    $"physics rotator y {Rotator.transform.eulerAngles.y:0} | wheel spin {Wheel.GetComponent<Rigidbody>().angularVelocity.x:0.00} rad/s " +
                    $"motion {Wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"):0.000} | looker forward {Looker.transform.forward} | " +
                    $"cubes {Cubes.CubeList.FindAll(c => c != null).Count} | pottery wheel y {Scene.Find("PotteryWheel").transform.eulerAngles.y:0} | " +
                    $"triangles offset {Scene.Find("BackgroundTriangles").GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset} | " +
                    $"registered {GameplayManager.Instance.GameplayRegisteredObjects.Count} | wall triangles {(wall == null ? 0 : wall.triangles.Length / 3)}";
    }
}
