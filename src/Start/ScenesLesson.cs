/*
 * Builds the lesson scenes. Game creates the host that plays a lesson part, gives it its game
 * root, video texture, buttons, second canvas and a loading panel that points back to it, and then
 * fills a 20-slot GameType list with step prefabs indexed by step type. StepPrefab, VideoStep and
 * Game19Step each create their step inactive under an inactive holder. PartRating reads the part's
 * stars from DataManager.Instance, which CreatePersistent creates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.Video;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The game screen of a lesson part: the host (StatusManagerWhilePlayingGame) with its game
        /// root, loading panel, pause button, quit panel and the built-in step prefabs by platform
        /// type (GameType). The prefabs sit in an inactive holder; the step prefabs are saved
        /// inactive, so a step wakes only when the host shows it, after its id is set.
        /// </summary>
        static void Game()
        {
            var canvas = Canvas();
            // EventDispatcher shares the host's GameObject.
            var host = UI("Game", canvas.transform).AddComponent<StatusManagerWhilePlayingGame>();
            host.gameObject.AddComponent<EventDispatcher>();
            host.gameRoot = UI("GameRoot", host.transform).transform;
            // The render texture is 1280 by 720 with a depth of 0, which means it has no depth
            // buffer.
            host.videoTexture = new RenderTexture(1280, 720, 0) { name = "VideoTexture" };
            // The pause button gets no listener here; the host holds its GameObject in
            // buttonPause.
            var pause = UI("ButtonPause", host.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            host.buttonPause = pause.gameObject;
            // Skip calls the host's OnClickSkipVideoButton. It starts hidden, and the host reaches
            // it through a private field.
            var skip = ButtonTo("SkipVideoButton", host.transform, host.OnClickSkipVideoButton);
            skip.gameObject.SetActive(false);
            Set(host, "SkipVideoButton", skip.gameObject);
            host.canvas_2 = UI("Canvas2", canvas.transform, typeof(Canvas)).transform;
            host.PanelLiveClass = LiveClassPanel(host);
            host.mDefaultCamera = new GameObject("Main Camera", typeof(Camera));

            var loading = UI("LoadingPanel", canvas.transform).AddComponent<LoadingPanelController>();
            // The loading panel and the host hold references to each other: gameplayController
            // here and loadingPanelController below.
            loading.gameplayController = host;
            loading.panelLoading = UI("PanelLoading", loading.transform).AddComponent<PanelLoading>();
            loading.panelLoading._slider = UI("Slider", loading.panelLoading.transform).AddComponent<Slider>();
            loading.panelLoading.textLoading = UI("TextLoading", loading.panelLoading.transform).AddComponent<Text>();
            host.loadingPanelController = loading;

            // The holder is created at the root rather than under the canvas and is deactivated
            // before anything is parented to it.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            // the quit panel: the pause button (or Escape) again closes it; its quit button is the
            // host's OnClickQuitGame
            var quit = UI("PanelQuit", prefabs.transform, typeof(Canvas));
            quit.tag = "PanelQuit";
            host.panelQuitPrefab = quit;

            // The list starts with 20 null slots, so indexes 0 to 19 can be assigned. Slots 0, 5,
            // 6, 9, 10, 17 and 18 stay null, and any index of 20 or more would throw.
            host.GameType = new List<GameObject>(new GameObject[20]);
            // Types 7 and 16 are separate objects, but both carry VideoGame and the Video tag.
            host.GameType[7] = VideoStep(prefabs.transform, "VideoGame");
            host.GameType[16] = VideoStep(prefabs.transform, "SongGame");
            host.GameType[19] = Game19Step(prefabs.transform);
            StepPrefab<Game_1_Demo.BindingDatasGame1>(host, prefabs.transform, 1);
            StepPrefab<Game_2.BindingDatasGame2>(host, prefabs.transform, 2);
            StepPrefab<GameKeoThaController>(host, prefabs.transform, 3);
            StepPrefab<Game_4.BindingDatasGame4>(host, prefabs.transform, 4);
            StepPrefab<GameSpeechController>(host, prefabs.transform, 11);
            StepPrefab<BindingDatasGame12>(host, prefabs.transform, 12);
            StepPrefab<Game2NewController>(host, prefabs.transform, 13);
            StepPrefab<GameFlashCardManager>(host, prefabs.transform, 14);
            StepPrefab<GameThuyetTrinhManager>(host, prefabs.transform, 15);
            // StepPrefab returns the GameObject, so GetComponent is needed to reach the manager.
            // Type 8 holds its own GameSpeechController child, separate from the type 11 step.
            var iSpeak = StepPrefab<GameISpeakManager>(host, prefabs.transform, 8);
            UI("Speech", iSpeak.transform).AddComponent<GameSpeechController>();
            iSpeak.GetComponent<GameISpeakManager>().guide = UI("Guide", iSpeak.transform);
        }

        static GameObject StepPrefab<T>(StatusManagerWhilePlayingGame host, Transform holder, int type) where T : Component
        {
            // The step is named after its component type and deactivated before it is stored in
            // its slot.
            var step = UI(typeof(T).Name, holder, typeof(T));
            step.SetActive(false);
            host.GameType[type] = step;
            return step;
        }

        static GameObject VideoStep(Transform holder, string name)
        {
            var step = UI(name, holder, typeof(VideoGame));
            step.tag = "Video";
            step.SetActive(false);
            return step;
        }

        /// <summary>The picture quiz: the three phases (pictures, voice turn, ending) and the answer prefab.</summary>
        static GameObject Game19Step(Transform holder)
        {
            // The step is deactivated before Game19Controller is added, so in Unity the
            // controller's Awake waits until the step is activated.
            var step = UI("Game19", holder);
            step.SetActive(false);
            var game = step.AddComponent<Game19Controller>();
            var phase1 = UI("Phase1Panel", step.transform, typeof(CanvasGroup));
            var phase2 = UI("Phase2Panel", step.transform, typeof(CanvasGroup));
            var phase3 = UI("Phase3Panel", step.transform, typeof(CanvasGroup));
            Set(game, "phase1Panel", phase1);
            Set(game, "phase2Panel", phase2);
            Set(game, "phase3Panel", phase3);
            Set(game, "itemRoot", UI("ItemRoot", phase1.transform));
            // The answer prefab sits in the inactive holder, not under the step, so the template
            // itself never shows.
            Set(game, "itemPrefab", UI("Item", holder, typeof(Image), typeof(Button)));
            Set(game, "phase1_hippo", UI("Hippo1", phase1.transform, typeof(Animator)));
            Set(game, "phase2_hippo", UI("Hippo2", phase2.transform, typeof(Animator)));
            Set(game, "phase3_hippo", UI("Hippo3", phase3.transform, typeof(Animator)));
            Set(game, "phase2_Image", UI("Picture", phase2.transform, typeof(Image)).GetComponent<Image>());
            // the microphone's three ripples, and the voice icon: its countdown ring (0), the
            // answer mark (2), the waiting dots (3) and the listening glow (5)
            var micro = UI("Micro", phase2.transform);
            // All three ripples start hidden.
            for (int i = 0; i < 3; i++) UI("Ripple" + i, micro.transform, typeof(ProceduralImage)).SetActive(false);
            var voice = UI("VoiceIcon", phase2.transform);
            string[] parts = { "Countdown", "Mic", "Mark", "Dots", "Label", "Glow" };
            // i < 2 keeps only Countdown (0) and Mic (1) active; Mark, Dots, Label and Glow start
            // hidden.
            for (int i = 0; i < parts.Length; i++) UI(parts[i], voice.transform, typeof(ProceduralImage)).SetActive(i < 2);
            // GetChild(3) is Dots only because the parts are created in array order; reordering
            // parts would put the three dots under a different part.
            for (int i = 0; i < 3; i++) UI("Dot" + i, voice.transform.GetChild(3), typeof(ProceduralImage));
            voice.SetActive(false);
            Set(game, "micro", micro);
            Set(game, "voiceIcon", voice);
            Set(game, "fireworks", new List<ParticleSystem> { UI("Fireworks", phase3.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>() });
            // Phase 1 stays active while phases 2 and 3 start hidden.
            phase2.SetActive(false);
            phase3.SetActive(false);
            return step;
        }

        /// <summary>Where a lesson part ends: the stars DataManager gave the part.</summary>
        static void PartRating()
        {
            var canvas = Canvas();
            var stars = UI("Stars", canvas.transform).AddComponent<Text>();
            // The star count is joined into the text, so a numberStar of 3 shows "3 stars".
            stars.text = DataManager.Instance.babilalaKeyInt.numberStar + " stars";
        }
    }
}
