// The game's scene, built in code as the engine's scene file would hold it: every object, its
// components, their references and the prefabs. The host (Program) and the tests load it the same way.
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class Scene
{
    /// <summary>
    /// These layers feed MeshController's masks as bit shifts: ClayLayer gives 1 &lt;&lt; 8 = 256
    /// and DangerLayer gives 1024.
    /// </summary>
    public const int ClayLayer = 8, ReferenceLayer = 9, DangerLayer = 10;
    public const float ClayRadius = 1f, ClayHeight = 4f;
    /// <summary>
    /// With 32 points, the vertices of a ring are 360 / 32 = 11.25 degrees apart.
    /// </summary>
    const int PointsPerRing = 32;

    public GameLogic GameLogic;
    public GameplayManager GameplayManager;
    public ScoreManager ScoreManager;
    public Camera Camera;
    /// <summary>
    /// The transform of the main UI canvas, under which the panels and most UI objects are built.
    /// </summary>
    public Transform Canvas;
    readonly List<Material> _materials = new List<Material>();

    /// <summary>Clears the world, builds the scene and lets the engine wake it, as loading the scene does.</summary>
    public static Scene Load()
    {
        // The engine, input and time scale are reset first, so loading again starts from a clean
        // world and not from the previous run's state.
        Engine.Reset();
        Input.Reset();
        Time.timeScale = 1f;
        var scene = new Scene();
        Engine.BeginSceneLoad();
        // Build runs between BeginSceneLoad and EndSceneLoad.
        scene.Build();
        Engine.EndSceneLoad();
        return scene;
    }

    /// <summary>
    /// When several objects share a name this returns the first in Engine.AllObjects order, and
    /// null when none matches, so lookups rely on unique names.
    /// </summary>
    public static GameObject Find(string name) => Engine.AllObjects.Find(go => go.name == name);

    // ---------------- helpers for repeated shapes ----------------

    static GameObject Go(string name, Transform parent, bool active = true, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        // SetParent with false keeps the new object's local values.
        if (parent != null) go.transform.SetParent(parent, false);
        // The active state is set before Add attaches components, so components on an inactive
        // object wait to be activated before they wake.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        // The click action is added as the button's only listener.
        button.onClick.AddListener(onClick);
        return button;
    }

    static Slider Slider(string name, Transform parent, float min = 0f, float max = 1f)
    {
        var slider = Add<Slider>(name, parent);
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    static EffectChangeGameState StateButton(string name, Transform parent, State state)
    {
        var effect = Add<EffectChangeGameState>(name, parent);
        effect.GameState = state;
        // The added Button's click calls the effect's Execute, which carries GameState, so
        // StateButton("PlayButton", menuPanel, setup) switches to the setup state.
        effect.gameObject.AddComponent<Button>().onClick.AddListener(effect.Execute);
        return effect;
    }

    Material NewMaterial(string name, Color color)
    {
        var material = new Material(Shader.Find("Standard")) { name = name, color = color };
        // Every material made through this helper is also kept in _materials.
        _materials.Add(material);
        return material;
    }

    static MeshRenderer Renderer(GameObject go, Mesh mesh, Material material)
    {
        // The mesh may be null; the filter then stays empty, as it does for the Wall, the
        // PotteryWheel and the background triangles.
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        var renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = material;
        return renderer;
    }

    /// <summary>
    /// Both keys take the slope to - from as their tangents, so the curve is a straight line:
    /// Linear(1f, 0.5f) runs from 1 at time 0 to 0.5 at time 1 with slope -0.5.
    /// </summary>
    static AnimationCurve Linear(float from = 0f, float to = 1f) =>
        new AnimationCurve(new Keyframe(0f, from, to - from, to - from), new Keyframe(1f, to, to - from, to - from));

    /// <summary>
    /// Each clip is 44100 samples of mono at 44100 Hz, one second long; the volume stays -1 unless
    /// one is given, as progress_report gets 0.7.
    /// </summary>
    static AudioSFXData Sfx(string clip, float volume = -1f) =>
        new AudioSFXData { Clip = AudioClip.Create(clip, 44100, 1, 44100, false), OverrideVolume = volume };

    static T State<T>(string name, Transform parent, GameObject panel) where T : State
    {
        var state = Add<T>(name, parent);
        // States without a panel, such as setup and post-over, get null here.
        state.ObjectToActivate = panel;
        return state;
    }

    /// <summary>
    /// The clay cylinder in the form the mesh scripts read: rings are vertices at one height
    /// (rounded to 0.01), numbered by their first vertex. Ring 0 is the bottom centre, ring 1 the
    /// bottom edge (first vertex at x = -radius), then the side rings from the top down, the top
    /// edge, the top centre and last the lowest side ring. Each side ring starts on the camera side
    /// (z = -radius).
    /// </summary>
    public static Mesh CylinderMesh()
    {
        var heights = new List<float>();
        // Side ring heights go from 3.9 down to 0.2 in steps of 0.1, which makes 38 rings.
        for (int i = 39; i >= 2; i--) heights.Add(i / 10f);
        var vertices = new List<Vector3> { new Vector3(0f, 0f, 0f) };
        // The bottom edge sits at y 0.02 and starts at index 1, right after the centre vertex at
        // index 0.
        int bottomEdge = AddRing(vertices, 0.02f, -90f);
        var sideStarts = new List<int>();
        // The side rings take indices 33 to 1248, 32 each.
        foreach (var h in heights) sideStarts.Add(AddRing(vertices, h, 0f));
        // The top edge starts at index 1249, the top centre is 1281 at y 4.02, and the lowest ring
        // at y 0.1 takes 1282 to 1313, which makes 1314 vertices in all.
        int topEdge = AddRing(vertices, ClayHeight, 0f);
        int topCentre = vertices.Count;
        vertices.Add(new Vector3(0f, ClayHeight + 0.02f, 0f));
        int lowest = AddRing(vertices, 0.1f, 0f);

        // Bands are stitched in height order, top edge down through the side rings to the lowest
        // ring and then the bottom edge, even though the lowest ring was added last.
        var strips = new List<(int start, int offset)> { (topEdge, 0) };
        foreach (var s in sideStarts) strips.Add((s, 0));
        strips.Add((lowest, 0));
        // The bottom edge starts at -90 degrees, so shifting its index by 32 / 4 = 8 steps (90
        // degrees) lines its k-th vertex up with the k-th vertex of the side rings.
        strips.Add((bottomEdge, PointsPerRing / 4));
        var triangles = new List<int>();
        // There are 41 strips, so 40 bands of 32 quads with 2 triangles each: 2560 triangles.
        for (int r = 0; r + 1 < strips.Count; r++)
            for (int k = 0; k < PointsPerRing; k++)
            {
                // a and b lie on the upper ring and c and d on the lower one; the modulo wraps k =
                // 31 back to the ring's first vertex, so each band closes.
                int a = strips[r].start + (k + strips[r].offset) % PointsPerRing;
                int b = strips[r].start + (k + 1 + strips[r].offset) % PointsPerRing;
                int c = strips[r + 1].start + (k + strips[r + 1].offset) % PointsPerRing;
                int d = strips[r + 1].start + (k + 1 + strips[r + 1].offset) % PointsPerRing;
                triangles.AddRange(new[] { a, b, c, b, d, c });
            }
        for (int k = 0; k < PointsPerRing; k++)
        {
            // The top and bottom fans list their ring vertices in opposite orders, so the two caps
            // face away from each other.
            triangles.AddRange(new[] { topCentre, topEdge + (k + 1) % PointsPerRing, topEdge + k });
            triangles.AddRange(new[] { 0, bottomEdge + k, bottomEdge + (k + 1) % PointsPerRing });
        }

        var uv = new Vector2[vertices.Count];
        // v is the height over 4 and u is fixed at 0.5, so the bottom centre gets v 0 and the top
        // centre, at 4.02, gets v 1.005.
        for (int i = 0; i < uv.Length; i++) uv[i] = new Vector2(0.5f, vertices[i].y / ClayHeight);
        var mesh = new Mesh { name = "ClayCylinder" };
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    static int AddRing(List<Vector3> vertices, float y, float startDegrees)
    {
        int start = vertices.Count;
        for (int k = 0; k < PointsPerRing; k++)
        {
            // Angle 0 gives x 0 and z -radius, on the camera side, and the angle grows toward +x:
            // 90 degrees lands at x = radius, z 0.
            float a = (startDegrees + k * 360f / PointsPerRing) * Mathf.Deg2Rad;
            vertices.Add(new Vector3(ClayRadius * Mathf.Sin(a), y, -ClayRadius * Mathf.Cos(a)));
        }
        return start;
    }

    // ---------------- the scene ----------------

    void Build()
    {
        // The portrait screen size here is the pixel frame that Host's touch coordinates use.
        Screen.width = 1080;
        Screen.height = 1920;

        var cameraRoot = Go("CameraRoot", null);
        cameraRoot.transform.position = new Vector3(0f, 0f, -10f);
        Camera = Add<Camera>("Main Camera", cameraRoot.transform);
        // The camera ends up at (0, 2, -10); with orthographic size 4 it shows 8 units of height
        // centred at y 2, exactly the clay's span from 0 to 4.
        Camera.transform.localPosition = new Vector3(0f, 2f, 0f);
        Camera.tag = "MainCamera";
        Camera.orthographic = true;
        Camera.orthographicSize = 4f;

        Canvas = Add<Canvas>("Canvas", null).transform;
        var managers = Go("Managers", null).transform;

        // Panels each state shows while it runs.
        var menuPanel = Go("MenuPanel", Canvas, false).transform;
        // Every panel starts inactive; the state that owns one activates it through
        // ObjectToActivate.
        var gameplayPanel = Go("GameplayPanel", Canvas, false).transform;
        var wonPanel = Go("LevelWonPanel", Canvas, false).transform;
        var gameOverPanel = Go("GameOverPanel", Canvas, false).transform;
        var pausedPanel = Go("PausedPanel", Canvas, false).transform;

        // ---- gameplay world ----
        var root = Go("GameplayRoot", null, false).transform;
        var clayMesh = CylinderMesh();
        var potteryMaterial = NewMaterial("Pottery", Color.white);
        var referenceMaterial = NewMaterial("PotteryReference", Color.green);
        var blinkMaterial = NewMaterial("TargetBlink", Color.green);

        // Clay, reference, front reference and tutorial foreground all share this one mesh
        // instance.
        var clay = Go("Clay", root, true, ClayLayer);
        Renderer(clay, clayMesh, potteryMaterial);
        clay.AddComponent<MeshCollider>().sharedMesh = clayMesh;
        var clayDeform = clay.AddComponent<MeshDeform>();
        clayDeform.MeshFilter = clay.GetComponent<MeshFilter>();
        clayDeform.UseMeshCollider = true;
        var particles = Add<ParticleSystem>("CarveParticles", root);
        var meshController = clay.AddComponent<MeshController>();
        meshController.MeshDeform = clayDeform;
        // The masks come to clay 256, danger cast 256 | 1024 = 1280, danger detect 1024 and
        // reference 512.
        meshController.LayerMask = 1 << ClayLayer;
        meshController.DangerCastLayerMask = (1 << ClayLayer) | (1 << DangerLayer);
        meshController.DangerDetectLayerMask = 1 << DangerLayer;
        meshController.ReferencePotLayerMask = 1 << ReferenceLayer;
        meshController.StrenghtCurve = Linear();
        meshController.StrenghtCurveMultiplier = 0.2f;
        meshController.DeformHitParticle = particles;

        var reference = Go("ReferenceCylinder", root, true, ReferenceLayer);
        var referenceRenderer = Renderer(reference, clayMesh, blinkMaterial);
        // The reference collider gets no mesh here.
        var referenceCollider = reference.AddComponent<MeshCollider>();
        var referenceDeform = reference.AddComponent<MeshDeform>();
        referenceDeform.MeshFilter = reference.GetComponent<MeshFilter>();
        // The reference MeshDeform recalculates normals; the clay's deform uses the mesh collider
        // instead.
        referenceDeform.RecalculateNormals = true;
        var frontReference = Go("FrontReference", reference.transform);
        Renderer(frontReference, clayMesh, referenceMaterial);

        var wall = Go("Wall", root);
        var wallMaterial = NewMaterial("Wall", Color.white);
        Renderer(wall, null, wallMaterial);
        var meshWall = wall.AddComponent<MeshWall>();
        meshWall.Filter = wall.GetComponent<MeshFilter>();

        var wheel = Go("PotteryWheel", root);
        // The wheel sits 0.1 below the clay's base and turns at 90 degrees per second around y.
        wheel.transform.localPosition = new Vector3(0f, -0.1f, 0f);
        var wheelMaterial = NewMaterial("PotteryWheel", Color.white);
        Renderer(wheel, null, wheelMaterial);
        wheel.AddComponent<ObjectRotator>().YRotationSpeed = 90f;

        var background = Go("Background", null);
        var backgroundLine = background.AddComponent<LineRenderer>();
        var guide = Go("Guide", root);
        // The bonus decoration starts inactive and the normal one active.
        var bonusObject = Go("BonusLevelDecoration", root, false);
        var normalObject = Go("NormalLevelDecoration", root);

        // ---- colours ----
        var colors = Add<ColorRuntimeManager>("ColorRuntimeManager", managers);
        colors.UsedInRuntime = true;
        colors.BackgroundLineRenderer = backgroundLine;
        colors.PotteryMaterial = potteryMaterial;
        colors.PotteryReferenceMaterial = referenceMaterial;
        colors.PotteryWheelMaterial = wheelMaterial;
        colors.PotteryParticleSystem = particles;
        // The same reference material serves as both the reference and the front reference
        // material.
        colors.FrontPotReferenceMaterial = referenceMaterial;
        colors.PotteryWallMaterial = wallMaterial;
        colors.BlinkingTargetCylinderMaterial = blinkMaterial;
        colors.BlinkGradient = new Gradient();
        colors.SculptOnlyRenderer = clay.GetComponent<MeshRenderer>();
        colors.SculptOnlyMaterial = NewMaterial("SculptOnly", Color.gray);
        // The non-sculpt-only material is the pottery material itself, the one the clay renders
        // with.
        colors.NoSculptOnlyMaterial = potteryMaterial;

        // ---- managers ----
        var gm = GameplayManager = Add<GameplayManager>("GameplayManager", managers);
        gm.RootObjectToActivate = root.gameObject;
        gm.Camera = Camera;
        gm.ModifyingMeshController = meshController;
        gm.ReferenceCylinderMeshDeform = referenceDeform;
        // Both reference filters are listed, the blinking reference and its front child.
        gm.ReferenceMeshFilterList = new List<MeshFilter> { reference.GetComponent<MeshFilter>(), frontReference.GetComponent<MeshFilter>() };
        gm.ReferenceMeshCollider = referenceCollider;
        gm.ReferenceMeshRenderer = referenceRenderer;
        gm.UseWall = true;
        gm.CurrentMeshWall = meshWall;
        gm.BGLineRenderer = backgroundLine;
        gm.PotteryWheelRenderer = wheel.GetComponent<MeshRenderer>();
        gm.DeformingBigCylinderTransform = clay.transform;
        // The reference and the wall are the transforms to scale, using seed 7 below.
        gm.TransformsToScaleList = new List<Transform> { reference.transform, wall.transform };
        gm.RandomSeedForScales = 7;
        gm.UseEntireScreehAsIgnoreArea = false;
        gm.GuideRootObject = guide;
        gm.BackgroundRootObject = background;
        gm.BonusLevelObjects = new List<GameObject> { bonusObject };
        // The guide is in the normal level objects as well as being GuideRootObject.
        gm.NormalLevelObjects = new List<GameObject> { normalObject, guide };
        gm.OffsetCurve = Linear();
        gm.MaxDistanceDifference = 0.5f;

        var audio = Add<AudioManager>("AudioManager", managers);
        audio.AudioSourceMusic = Add<AudioSource>("Music", audio.transform);
        // Music loops; the clay loop also loops but does not play on awake.
        audio.AudioSourceMusic.clip = AudioClip.Create("music", 44100, 1, 44100, false);
        audio.AudioSourceMusic.loop = true;
        audio.AudioSourceEffects = Add<AudioSource>("Effects", audio.transform);
        audio.AudioSourceClayDeformationLoop = Add<AudioSource>("ClayLoop", audio.transform);
        audio.AudioSourceClayDeformationLoop.clip = AudioClip.Create("clay_loop", 44100, 1, 44100, false);
        audio.AudioSourceClayDeformationLoop.loop = true;
        audio.AudioSourceClayDeformationLoop.playOnAwake = false;
        audio.DeformationVolumeCurve = Linear();
        audio.MaxClayDeformationVolumeInitial = 0.8f;
        audio.SFXSessionStart = Sfx("session_start");
        audio.SFXGameStart = Sfx("game_start");
        audio.SFXGameOver = Sfx("game_over");
        audio.SFXGameWon = Sfx("game_won");
        audio.SFXGameWonPerfect = Sfx("game_won_perfect");
        // Only the progress sound gets a volume of its own, 0.7; the others keep -1.
        audio.SFXDifferenceProgress = Sfx("progress_report", 0.7f);
        audio.SFXOnLifeLost = Sfx("life_lost");

        var vibration = Add<VibrationManager>("VibrationManager", managers);
        vibration.ContinuousVibrationMode = HapticTypes.LightImpact;

        // ---- gameplay UI ----
        var ui = Add<GameplayUI>("GameplayUI", Canvas);
        ui.LevelPrefixText = Label("LevelPrefix", gameplayPanel);
        ui.LevelText = Label("Level", gameplayPanel);
        ui.LevelPrefixTextGameOver = Label("LevelPrefixGameOver", gameOverPanel);
        ui.LevelTextGameOver = Label("LevelGameOver", gameOverPanel);
        ui.ProgressSlider = Slider("Progress", gameplayPanel);
        ui.ProgressText = Label("ProgressText", gameplayPanel);
        // These entries are localization keys, not display text.
        ui.FloatingTextValues = new List<string> { "UI_gameplay_awesome", "UI_gameplay_great", "UI_gameplay_cool", "UI_gameplay_nice" };
        ui.FloatingTextScreenMiddleRoot = Add<RectTransform>("FloatingTextRoot", Canvas);
        // x 540 is the horizontal middle of the 1080 pixel screen.
        ui.FloatingTextScreenMiddleRoot.position = new Vector3(540f, 1200f, 0f);
        ui.FloatingTextWordPrefab = FloatingTextPrefab("FloatingWordPrefab");
        ui.ScoreFloatingTextWordPrefab = FloatingTextPrefab("FloatingScorePrefab");
        ui.LivesGameObject = Go("Lives", Canvas, false);
        // Three star images sit under the Lives object, which starts inactive.
        for (int i = 0; i < 3; i++) ui.LivesImageList.Add(Add<Image>("Star" + (i + 1), ui.LivesGameObject.transform));
        var tapHold = ui.TapHoldUI = Add<TapHoldUI>("TapHoldUI", Canvas);
        tapHold.UIRectTransform = Add<RectTransform>("Tool", tapHold.transform);
        tapHold.ToolImage = tapHold.UIRectTransform.gameObject.AddComponent<Image>();
        // The pick image is a child of the tool and belongs to the colour manager.
        colors.PickUIImage = Add<Image>("Pick", tapHold.UIRectTransform);
        ui.HighScoreMenuText = Label("HighScoreMenu", menuPanel);
        ui.HighScoreGameOver = Label("HighScoreGameOver", gameOverPanel);
        ui.CurrentScoreGameOver = Label("ScoreGameOver", gameOverPanel);
        ui.HighScoreGameWon = Label("HighScoreWon", wonPanel);
        ui.CurrentScoreGameWon = Label("ScoreWon", wonPanel);
        var gameplayScore = Go("GameplayScore", gameplayPanel).transform;
        ui.CurrentScoreGameplay = Label("Score", gameplayScore);
        ui.UseScale = true;
        // The score scales along a line from 1 to 1.3.
        ui.ScaleCurve = Linear(1f, 1.3f);
        // Hidden until GameplayUI.OnNewRecordReached shows them; Cscript writes the won one's text.
        ui.NewRecordGameOver = Go("NewRecordGameOver", gameOverPanel, false);
        ui.NewRecordGameOver.AddComponent<Text>().text = "NEW RECORD";
        ui.NewRecordGameWon = Go("NewRecordWon", wonPanel, false);
        ui.NewRecordGameWon.AddComponent<Text>();
        ui.ScoreFloatingTextTargetTransform = ui.CurrentScoreGameplay.rectTransform;
        ui.LevelDotsRootRootObject = Go("LevelDotsRoot", Canvas);
        // The dots object starts inactive inside an active root; its five nodes each hold a
        // background image and a Fill child.
        ui.LevelDotsRootObject = Go("LevelDots", ui.LevelDotsRootRootObject.transform, false);
        for (int i = 0; i < 5; i++)
        {
            var node = Add<LevelAreaNode>("LevelDot" + (i + 1), ui.LevelDotsRootObject.transform);
            node.BGImage = node.gameObject.AddComponent<Image>();
            node.FillImage = Add<Image>("Fill", node.transform);
            ui.LevelAreaNodeList.Add(node);
        }
        // The stars and zones roots are the same objects as the lives and level dots roots.
        ui.StarsLivesRootGameObject = ui.LivesGameObject;
        ui.ZonesAreasRootGameObject = ui.LevelDotsRootRootObject;

        // The score manager comes after GameplayUI: its Start raises the saved high score, which
        // GameplayUI's Start subscribes to.
        ScoreManager = Add<ScoreManager>("ScoreManager", managers);
        ScoreManager.ScoreOnLevelCompletePerLifeStar = 10;

        // ---- tutorial ----
        var tutorial = Add<TutorialManager>("TutorialManager", Canvas);
        var tutorialRoot = Go("TutorialPanel", Canvas, false).transform;
        tutorial.TutorialPanelRootGOLeft = tutorialRoot.gameObject;
        tutorial.LevelTextPrefixGO = ui.LevelPrefixText.gameObject;
        // HoldToCarve is created here and found by name later by the services and developer tools.
        tutorial.GameplayBottomTextRootGO = Label("HoldToCarve", gameplayPanel).gameObject;
        tutorial.WinStateScoreGO = ui.CurrentScoreGameWon.gameObject;
        tutorial.LoseStateScoreGO = ui.CurrentScoreGameOver.gameObject;
        tutorial.GameplayScoreGO = gameplayScore.gameObject;
        tutorial.Step1TopPosition = Go("Step1Top", root).transform;
        // The tool's path runs at x 1 from y 3.5 down to 0.5, inside the clay's height of 0 to 4.
        tutorial.Step1TopPosition.localPosition = new Vector3(1f, 3.5f, 0f);
        tutorial.Step1BottomPosition = Go("Step1Bottom", root).transform;
        tutorial.Step1BottomPosition.localPosition = new Vector3(1f, 0.5f, 0f);
        tutorial.Step1ToolCurve = Linear();
        tutorial.BlinkCurve = Linear();
        tutorial.Step5BlinkCurve = Linear();
        tutorial.TutorialStep1BeforeTouch = Go("TutorialStep1", tutorialRoot, false);
        tutorial.Step1ToolTargetRect = Add<RectTransform>("Step1Tool", tutorial.TutorialStep1BeforeTouch.transform);
        tutorial.TutorialStep2AfterTouch = Go("TutorialStep2", tutorialRoot, false);
        tutorial.TutorialStep3AfterLifeLoss = Go("TutorialStep3", tutorialRoot, false);
        tutorial.Step3TimeSlider = Slider("Step3Timer", tutorial.TutorialStep3AfterLifeLoss.transform);
        tutorial.TutorialStep4 = Go("TutorialStep4", tutorialRoot, false);
        tutorial.Step4TimeSlider = Slider("Step4Timer", tutorial.TutorialStep4.transform);
        tutorial.TutorialStep5 = Go("TutorialStep5", tutorialRoot, false);
        tutorial.Step5TimeSlider = Slider("Step5Timer", tutorial.TutorialStep5.transform);
        // The two star blink groups start inactive under the Lives object.
        tutorial.StartStarLifeCanvasGroup = Add<CanvasGroup>("StartStarBlink", ui.LivesGameObject.transform, false);
        tutorial.EndStarLifeCanvasGroup = Add<CanvasGroup>("EndStarBlink", ui.LivesGameObject.transform, false);
        tutorial.BlackBackgroundObject = Go("BlackBackground", root);
        tutorial.ForegroundObject = Go("Foreground", root);
        tutorial.ForegroundMaterial = NewMaterial("Foreground", Color.white);
        // The foreground renders the shared clay mesh with a material of its own.
        tutorial.ColoredForegroundObjectMeshRenderer = Renderer(tutorial.ForegroundObject, clayMesh, tutorial.ForegroundMaterial);

        // ---- states ----
        var logicGo = Go("GameLogic", managers, false);
        // The states are children of the GameLogic object, which stays inactive until the end of
        // Build.
        var states = logicGo.transform;
        var menu = State<GameStateMenu>("GameStateMenu", states, menuPanel.gameObject);
        var setup = State<GameStateSetup>("GameStateSetup", states, null);
        var gameplay = State<GameStateGameplay>("GameStateGameplay", states, gameplayPanel.gameObject);
        var won = State<GameStateLevelWon>("GameStateLevelWon", states, wonPanel.gameObject);
        var postOver = State<GameStatePostOver>("GameStatePostOver", states, null);
        var gameOver = State<GameStateGameOver>("GameStateGameOver", states, gameOverPanel.gameObject);
        var paused = State<GameStatePaused>("GameStatePaused", states, pausedPanel.gameObject);
        var sub = Add<StateMachine>("GameplaySubStates", states);
        var waiting = State<GameplaySubStateWaitingForInput>("WaitingForInput", sub.transform, null);
        var executing = State<GameplaySubStateExecuting>("Executing", sub.transform, null);
        sub.States = new List<State> { waiting, executing };
        // The gameplay sub-states begin at waiting for input, and the sub-machine keeps its
        // current sub-state when it is initialized again.
        sub.InitialState = waiting;
        sub.ResetToInitialStateInInitialize = false;
        gameplay.MySubStateMachine = sub;
        won.PrefabToInstantiateOnWin = WinPrefab();

        // ---- buttons, wired as the game's UI is ----
        menu.VolumeSlider = Slider("VolumeSlider", menuPanel);
        // The volume slider's changes go straight to the AudioManager.
        menu.VolumeSlider.onValueChanged.AddListener(audio.ChangeVolume);
        StateButton("PlayButton", menuPanel, setup);
        // Pause and resume switch between the gameplay and paused states; the pause menu and game
        // over menu buttons call state methods instead of switching directly.
        StateButton("PauseButton", gameplayPanel, paused);
        StateButton("ResumeButton", pausedPanel, gameplay);
        Button("PauseMenuButton", pausedPanel, paused.GoToMenu);
        StateButton("ContinueButton", wonPanel, postOver);
        Button("GameOverMenuButton", gameOverPanel, gameOver.ResetAndGoToMenu);

        // The order matters: BuildServices makes the cohort manager that BuildObstacles finds, and
        // BuildPresentation finds buttons that both Build and BuildServices make.
        BuildServices(managers, gameOverPanel);
        BuildObstacles(managers);
        BuildPresentation(managers);
        BuildDeveloperTools(managers);

        // The logic starts last, once every manager it reaches is in place.
        GameLogic = logicGo.AddComponent<GameLogic>();
        // menu is the initial state; the list holds the seven top states.
        GameLogic.States = new List<State> { menu, setup, gameplay, won, postOver, gameOver, paused };
        GameLogic.InitialState = menu;
        // Activation comes after GameLogic's lists are set, so the logic object wakes with its
        // states and initial state in place.
        logicGo.SetActive(true);
    }

    /// <summary>A floating text prefab; its FloatingText starts disabled and is enabled once spawned.</summary>
    GameObject FloatingTextPrefab(string name)
    {
        // The prefab root is inactive, and MakePrefab turns it into the prefab that GameplayUI
        // spawns.
        var prefab = Go(name, null, false);
        prefab.AddComponent<RectTransform>();
        var text = prefab.AddComponent<FloatingText>();
        text.enabled = false;
        text.Text = prefab.AddComponent<Text>();
        text.MyCanvas = prefab.AddComponent<Canvas>();
        text.PositionCurve = Linear();
        // Scale stays at 1 for the whole animation.
        text.ScaleCurve = Linear(1f, 1f);
        text.ColorCurve = Linear();
        text.Gradient = new Gradient();
        text.GraphicsToColor = new List<Graphic> { text.Text };
        // The shadow is the mesh effect whose alpha follows the text's colour.
        text.BaseMeshEffectToColorAlpha = new List<Shadow> { prefab.AddComponent<Shadow>() };
        // Each spawned text is destroyed after 2 seconds.
        prefab.AddComponent<DestroyTimed>().TimeToDestoy = 2f;
        return Engine.MakePrefab(prefab);
    }

    GameObject WinPrefab()
    {
        var prefab = Go("WinCelebrationPrefab", null, false);
        // The win prefab is a GameplayRegisteredObject and is destroyed 3 seconds after it is
        // spawned.
        prefab.AddComponent<GameplayRegisteredObject>();
        prefab.AddComponent<DestroyTimed>().TimeToDestoy = 3f;
        return Engine.MakePrefab(prefab);
    }

    partial void BuildServices(Transform managers, Transform gameOverPanel);
    partial void BuildObstacles(Transform managers);
    partial void BuildPresentation(Transform managers);
    partial void BuildDeveloperTools(Transform managers);
}
