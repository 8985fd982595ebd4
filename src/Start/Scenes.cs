/*
 * Maps each scene name to a method that creates that scene's objects in code. Register hands every
 * name and builder pair to SceneManager, so the SceneManager.LoadScene call in Program.Main runs
 * the builder for the name given on the command line; Names supplies the list in Main's usage
 * line. CreatePersistent, which Main calls once before the first scene loads, builds the objects
 * kept across scenes. The builders share small helpers: Canvas for a root canvas with an event
 * system, UI for a child RectTransform object with components, ButtonTo for a clickable button,
 * and Set for writing a component's private fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using deliveryGame;
using LobbyGame;
using MHBLNormalNew;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStub;

namespace Start
{
    /// <summary>
    /// One builder per scene: creates the GameObjects with the project's components, as the Unity
    /// scene would, and sets what the filling of serialized fields can't (lists, wiring of buttons
    /// made in the editor, art stand-ins).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The index initializer goes through the dictionary's indexer, so a repeated scene name
        /// would silently replace the earlier builder instead of throwing. Each key must match the
        /// name passed on the command line exactly, with the same case.
        /// </summary>
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
        {
            ["FortuneWheelManager"] = FortuneWheel,
            ["MobileSpeechToTextListener"] = SpeechSample,
            ["PronunciationButtons"] = PronunciationButtons,
            ["LoadImageOnDemand"] = LoadImageOnDemandScene,
            ["LineAlert"] = LineAlerts,
            ["DeliveryGame"] = DeliveryGame,
            ["SRC_Pool"] = Pool,
            ["StickerUnit"] = StickerUnitScene,
            ["MHBLSafeArea"] = SafeArea,
            ["FillBar"] = FillBarScene,
            ["Home"] = Home,
            ["Math_1"] = Math1,
            ["HomeSticker"] = HomeSticker,
            ["MathSticker"] = MathSticker,
            ["Tet2024"] = Tet2024,
            ["MHBLNormalVer2"] = MHBLNormalVer2,
            ["MHBLBenefit"] = MHBLBenefit,
            ["BenefitPopup"] = BenefitPopupScene,
            ["HomeLiveClass"] = HomeLiveClass,
            ["Game"] = Game,
            ["PartRating"] = PartRating,
            ["SupperMarketGame"] = SupperMarketGame,
            ["Categories"] = Categories,
            ["CategoryDetail"] = CategoryDetail,
        };

        /// <summary>
        /// Program.Main joins these names into its usage message when it is started without a scene
        /// name.
        /// </summary>
        public static IEnumerable<string> Names => builders.Keys;

        public static void Register()
        {
            // Main calls this before SceneManager.LoadScene, so the scene name already resolves to
            // its builder when the load runs.
            foreach (var b in builders) SceneManager.Register(b.Key, b.Value);
        }

        /// <summary>
        /// The objects the app's first scene creates and keeps across scenes.
        /// </summary>
        public static void CreatePersistent()
        {
            // Each object below is passed to DontDestroyOnLoad, so loading the first scene and any
            // later one leaves it in place.
            Player.Build(() =>
            {
                // DataManager and MHBLDownloadForce share a single GameObject, so either can find
                // the other with GetComponent.
                UnityEngine.Object.DontDestroyOnLoad(new GameObject("DataManager", typeof(DataManager), typeof(MHBLDownloadForce)));
                // APIRequest is added with AddComponent rather than through the constructor's type
                // list, so its fields can be set through the returned reference before the object
                // is kept.
                var api = new GameObject("APIRequest").AddComponent<APIRequest>();
                // the scene's serialized lists, empty until the sticker topics are fetched
                api.dataListStickerTopic = new List<DataListStickerTopic>();
                // This is a second list instance, so the math topics and the general sticker
                // topics never share entries.
                api.listStickerTopicsMath = new List<DataListStickerTopic>();
                UnityEngine.Object.DontDestroyOnLoad(api.gameObject);
                UnityEngine.Object.DontDestroyOnLoad(new GameObject("Firebase", typeof(UsingFirebaseAnalytic), typeof(UsingFirebaseAuth)));
                UnityEngine.Object.DontDestroyOnLoad(new GameObject("PushNotification", typeof(CasePushNotificationCtrls)));
                // SoundManager.Awake keeps the first instance and destroys any later SoundManager
                // object, so building this object a second time would leave the first one in use.
                var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
                // Both sources sit on the SoundManager's own object but are separate components,
                // so pausing or stopping the music leaves effects playing, and the reverse.
                sound.musicSource = sound.gameObject.AddComponent<AudioSource>();
                sound.fxSource = sound.gameObject.AddComponent<AudioSource>();
                UnityEngine.Object.DontDestroyOnLoad(sound.gameObject);
            }, true);
        }

        /// <summary>
        /// Each call makes a new root canvas and its own EventSystem, so every builder that calls
        /// this gets exactly one of each.
        /// </summary>
        static GameObject Canvas()
        {
            var go = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            new GameObject("EventSystem", typeof(EventSystem));
            return go;
        }

        /// <summary>
        /// Passing false to SetParent keeps the child's local layout values instead of its world
        /// position. Components are added in the order given, so a Button is listed after the Image
        /// it sits on.
        /// </summary>
        static GameObject UI(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        /// <summary>
        /// The listener is attached in code here, in place of the click wiring a scene file made in
        /// the editor would carry.
        /// </summary>
        static Button ButtonTo(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            var button = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        static void FortuneWheel()
        {
            // Wheel returns the manager it builds; this scene simply places the wheel under a
            // fresh canvas.
            Wheel(Canvas().transform);
        }

        static FortuneWheelManager Wheel(Transform parent)
        {
            var wheel = UI("FortuneWheel", parent).AddComponent<FortuneWheelManager>();
            // The sectors are created as children of Circle, not of the wheel itself.
            wheel.Circle = UI("Circle", wheel.transform, typeof(Image));
            wheel.FreeTurnButton = ButtonTo("FreeTurnButton", wheel.transform, wheel.TurnWheelButtonClick);
            // The weights add up to 100. Index i becomes Sector i, so Sector3 gets Probability 30
            // and Sector0 and Sector7 get 5 each.
            int[] weights = { 5, 10, 20, 30, 10, 10, 10, 5 };
            wheel.Sectors = weights.Select((w, i) =>
            {
                var sector = UI("Sector" + i, wheel.Circle.transform, typeof(Image));
                // name is a local declared inside the lambda, so each sector's callback captures
                // its own value: sector 3's reward calls RewardSpin("reward_3").
                var name = "reward_" + i;
                var s = new FortuneWheelSector
                {
                    Probability = w,
                    BackgroundFade = UI("BackgroundFade", sector.transform, typeof(Image)),
                    ImageReward = Sprite.Placeholder(name),
                };
                // Every fade starts hidden.
                s.BackgroundFade.SetActive(false);
                s.RewardCallback.AddListener(() => wheel.RewardSpin(name));
                return s;
            }).ToArray();
            var lights = new List<GameObject>();
            for (int i = 0; i < 4; i++) lights.Add(UI("Light" + i, wheel.transform, typeof(Image)));
            // The four lights go into the manager's private lights field, which no public member
            // sets.
            Set(wheel, "lights", lights);
            return wheel;
        }

        static void SpeechSample()
        {
            var canvas = Canvas();
            // Only the text and the two button references are assigned; no click listeners are
            // added in this builder.
            var sample = UI("SpeechSample", canvas.transform).AddComponent<MobileSpeechToTextListener>();
            sample.SpeechText = UI("SpeechText", sample.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            sample.StartSpeechToTextButton = UI("StartSpeechToTextButton", sample.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            sample.StopSpeechToTextButton = UI("StopSpeechToTextButton", sample.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        }

        static void PronunciationButtons()
        {
            var canvas = Canvas();
            // The AudioSource is added before ButtonPhatAmChuan, so the GetComponent on the next
            // line finds it.
            var standard = UI("ButtonPhatAmChuan", canvas.transform, typeof(Image), typeof(Button), typeof(AudioSource)).AddComponent<ButtonPhatAmChuan>();
            standard.audioSource = standard.GetComponent<AudioSource>();
            standard.urlAudio = "/audio/word.mp3";
            standard.GetComponent<Button>().onClick.AddListener(standard.OnClickOpenAudio);

            var child = UI("ButtonPhatAmCuaBe", canvas.transform, typeof(Image), typeof(Button), typeof(AudioSource)).AddComponent<ButtonPhatAmCuaBe>();
            // The alert starts hidden; the child button holds both its GameObject and its Image
            // through private fields.
            var alert = UI("SpeakAlert", canvas.transform, typeof(Image));
            alert.SetActive(false);
            Set(child, "source", child.GetComponent<AudioSource>());
            Set(child, "speakAlert", alert);
            Set(child, "imgSpeakAlert", alert.GetComponent<Image>());
            child.GetComponent<Button>().onClick.AddListener(child.OnClickUSerSpeak);
        }

        static void LoadImageOnDemandScene()
        {
            var canvas = Canvas();
            var loader = UI("Photo", canvas.transform, typeof(Image)).AddComponent<LoadImageOnDemand>();
            // The image path is resolved from the program's base directory, so the Assets folder
            // with sticker.png must sit next to the running build.
            loader.path = Path.Combine(AppContext.BaseDirectory, "Assets", "sticker.png");
        }

        static void LineAlerts()
        {
            var canvas = Canvas();
            var lines = new List<LineAlert>();
            // Builds two lines, Line1 and Line2, each with a Content rect placed 1200 units right
            // of its anchor and a move speed of 100.
            for (int i = 1; i <= 2; i++)
            {
                var line = UI("Line" + i, canvas.transform).AddComponent<LineAlert>();
                var content = UI("Content", line.transform);
                ((RectTransform)content.transform).anchoredPosition = new Vector2(1200, 0);
                Set(line, "rectContent", (RectTransform)content.transform);
                Set(line, "txtAlert", UI("Text", content.transform, typeof(Text)).GetComponent<Text>());
                Set(line, "speedMove", 100f);
                lines.Add(line);
            }
            // The two lines name each other as next, so control passes Line1 to Line2 and back to
            // Line1 in a loop.
            lines[0].SetObjNext(lines[1]);
            lines[1].SetObjNext(lines[0]);
        }

        static void DeliveryGame()
        {
            var game = new GameObject("DeliveryGame");
            // Delivery's blocker list is added to rather than replaced, so it keeps whatever
            // entries the component already holds.
            var delivery = game.AddComponent<Delivery>();
            game.AddComponent<StoreController>();
            for (int i = 0; i < 3; i++) delivery.m_blockerList.Add(new ComponentData { m_componentSprite = Sprite.Placeholder("blocker_" + i) });
            var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
            audio.transform.SetParent(game.transform);
            var names = new[] { "backgroundmusic", "victory", "congratulations", "cool", "excellent", "goodjob", "hurray", "super_duper", "thats_the_best", "you_did_it", "you_havent_missed" };
            // Each clip has 22050 * (10 + i) / 10 samples at 22050 Hz, in integer arithmetic: i =
            // 0 gives 22050 samples (1 s), i = 1 gives 24255 (1.1 s) and i = 10 gives 44100 (2 s).
            // Only backgroundmusic loops.
            audio.sounds = names.Select((n, i) => new Sound
            {
                name = n,
                loop = n == "backgroundmusic",
                audioClip = AudioClip.Create(n, 22050 * (10 + i) / 10, 1, 22050, false),
            }).ToList();

            var canvas = Canvas();
            var lane = UI("Lane", canvas.transform);
            // The blocker has its own Canvas and a 2D box collider under the Lane; the conveyor is
            // a trigger collider tagged Conveyor.
            var blocker = UI("Blocker", lane.transform, typeof(Image), typeof(Canvas), typeof(BoxCollider2D)).AddComponent<Blocker>();
            var conveyor = UI("Conveyor", canvas.transform, typeof(Image), typeof(BoxCollider2D));
            conveyor.tag = "Conveyor";
            conveyor.GetComponent<BoxCollider2D>().isTrigger = true;

            // The MeshRenderer gets a material using the Spine/Skeleton shader, and the skeleton
            // data gets its idle and happy animations before Customer is added.
            var customer = new GameObject("Customer", typeof(MeshRenderer), typeof(SkeletonAnimation));
            customer.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Spine/Skeleton"));
            var data = customer.GetComponent<SkeletonAnimation>();
            data.skeletonDataAsset = new SkeletonDataAsset();
            data.skeletonDataAsset.AddAnimation("idle", 2f);
            data.skeletonDataAsset.AddAnimation("happy", 1.25f);
            customer.AddComponent<Customer>();
        }

        static void Pool()
        {
            var pool = new GameObject("Pool").AddComponent<SRC_Pool>();
            // The pool object ends up with two children in this order: an inactive Prefab with a
            // SpriteRenderer, then an empty Parent.
            var prefab = new GameObject("Prefab", typeof(SpriteRenderer));
            prefab.transform.SetParent(pool.transform);
            prefab.SetActive(false);
            new GameObject("Parent").transform.SetParent(pool.transform);
        }

        static void StickerUnitScene()
        {
            var canvas = Canvas();
            var unit = UI("StickerUnit", canvas.transform).AddComponent<StickerUnit>();
            // Three character images and three boy and three girl sprites, so the three arrays
            // have equal lengths.
            unit.listCharacter = Enumerable.Range(0, 3).Select(i => UI("Character" + i, unit.transform, typeof(Image))).ToArray();
            unit.listBoy = Enumerable.Range(0, 3).Select(i => Sprite.Placeholder("boy_" + i)).ToArray();
            unit.listGirl = Enumerable.Range(0, 3).Select(i => Sprite.Placeholder("girl_" + i)).ToArray();
        }

        static void SafeArea()
        {
            var canvas = Canvas();
            UI("SafeArea", canvas.transform).AddComponent<MHBLSafeArea>();
        }

        static void FillBarScene()
        {
            var canvas = Canvas();
            UI("FillBar", canvas.transform).AddComponent<FillBar>();
            UI("DemoChild", canvas.transform).AddComponent<DemoChildClass>();
        }

        /// <summary>
        /// Sets a private serialized field, as the Unity editor does.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            // GetField returns null when no field has that name, and it does not return private
            // fields declared on a base class, so a misspelt or inherited private name throws a
            // NullReferenceException here. The value must also be assignable to the field's type.
            target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).SetValue(target, value);
        }
    }
}
