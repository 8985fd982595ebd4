/*
 * Runs a three-phase speaking quiz driven by data.answers. In phase 1 the player picks one of a
 * round's pulsing picture choices, and the pick is scored. A correct pick moves to phase 2, which
 * shows the question image, listens to speech through a DictationRecognizer, and sends the
 * transcript to the server's message API. The reply is played, and then the player either speaks
 * again or returns to phase 1 for the next round (BindingRound). When the rounds run out, ExitGame
 * plays the ending. The round's expected phrase in content keys the thread ids and the homonym
 * lookup, while mHasFinalResult lets each listening session send exactly one message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.Windows.Speech;
using DG.Tweening;
using Newtonsoft.Json;

public class Game19Controller : MonoBehaviour, ISpeechToTextListener
{
    /// <summary>
    /// Used as the string key into APIRequest.instance.dicData, APIRequest.instance.upPoint.steps
    /// and GameDataPool.resources, so every resource lookup depends on it.
    /// </summary>
    [HideInInspector] public int gameID;

    private StatusManagerWhilePlayingGame gameManager;
    private Data data;

    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip mTrueClip;
    [SerializeField] AudioClip mFalseClip;

    [SerializeField] Image bg;
    [SerializeField] GameObject itemRoot;
    [SerializeField] GameObject itemPrefab;
    [SerializeField] GameObject mGuide;
    [SerializeField] GameObject phase1Panel, phase2Panel;

    [SerializeField] private GameObject phase1_hippo, phase2_hippo;
    [SerializeField] private Image phase2_Image;

    [SerializeField] private GameObject darkScreen, micro, voiceIcon;
    [SerializeField] private GameObject phase3Panel;
    [SerializeField] private AudioClip mVictory, mGreat, mByebye;
    [SerializeField] private GameObject phase3_hippo;
    [SerializeField] private List<ParticleSystem> fireworks;

    /// <summary>
    /// items and activeTweens are parallel lists: activeTweens[i] holds the looping pulse of
    /// items[i], or null once that pulse is stopped, which also marks the choice as already picked
    /// this round.
    /// </summary>
    List<GameObject> items = new List<GameObject>();
    private List<Tween> activeTweens = new List<Tween>();

    /// <summary>
    /// Members are sent through ToString() as Animator trigger names for all three hippos, so each
    /// name must match a trigger parameter in their Animators.
    /// </summary>
    public enum HIPPO_1_ANIM
    {
        isTalking,
        isListening,
        isTrue,
        isFalse,
        isIdle,
        isWinner
    }

    /// <summary>
    /// Index into data.answers of the next round to load; after BindingRound increments it, it is
    /// one past the round on screen.
    /// </summary>
    int roundCount;
    /// <summary>
    /// Id of the current round's answer entry, used as the step number and resourceName in sprite
    /// and audio lookups.
    /// </summary>
    int idQuesAns;

    int countAns;

    /// <summary>
    /// Score of the current round; it is saved together with content when the next BindingRound
    /// call runs.
    /// </summary>
    float roundPoint;
    int btnClick;
    /// <summary>
    /// Lowercased text of the round's expected phrase, used as the key for thread ids, the homonym
    /// lookup and the substitute transcript.
    /// </summary>
    string content = "";

    #region NewCode

    /// <summary>
    /// Seconds measured from mListeningStartTime; bounds both the single retry window and the
    /// timeout coroutine.
    /// </summary>
    private const float MAX_WAIT_TIME = 10;
    private float mListeningStartTime;
    /// <summary>
    /// Set as soon as a transcript has been passed to HandleFinalResult for the current listening
    /// session; each recognition callback returns early when it is set, so only one message is sent
    /// per session.
    /// </summary>
    private bool mHasFinalResult = false;
    /// <summary>
    /// Allows one recognizer restart after an error per listening session; StartRecognition resets
    /// it.
    /// </summary>
    private bool mHasRetriedOnce = false;
    private Coroutine mTimeoutCoroutine;

    /// <summary>
    /// Written by SendTextToServer and read by ShowRespondToUser; StartRecognition clears it so a
    /// reply from an earlier session is not reused.
    /// </summary>
    private AIRespondResult mAIResponse;

    /// <summary>
    /// Thread ids keyed by content, so each round's phrase continues its own server conversation.
    /// </summary>
    private Dictionary<string, string> mThreadIdDictionary = new Dictionary<string, string>();
    string[] mScriptId;

    #endregion

    #region CheckHomonymWord

    TuDongAm tuDongAmJson;

    #endregion

    /// <summary>
    /// Counts recognition errors; StartRecognition does not reset it, so the count carries across
    /// listening sessions and its parity decides when content is substituted.
    /// </summary>
    private int mErrorResultReceivedCounter = 0;

    #region Checkword

    private string mCurrentScriptId;
    #endregion

    #region Handle animation

    /// <summary>
    /// roundCount values for which NextPhase has already run.
    /// </summary>
    private List<int> mPhase2ShowList;

    #endregion

    private DictationRecognizer m_DictationRecognizer;

    /// <summary>
    /// data must be looked up before GetTotalScriptIds, which splits data.scriptId.
    /// </summary>
    private void Awake()
    {
        gameManager = GetComponentInParent<StatusManagerWhilePlayingGame>();
        data = APIRequest.instance.dicData[gameID.ToString()];
        GetTotalScriptIds();
        mPhase2ShowList = new List<int>();
    }

    void Start()
    {
        SetSpriteBGDirect();
        // The score total is reset before the first round is bound. SwitchPanel(true, …) skips the
        // 3 s delay and binds round 0 immediately.
        ResultQA.point = 0;
        StartCoroutine(SwitchPanel(true, false));
        StartCoroutine(GrantPermission());
        // Runs in the background; until it completes tuDongAmJson stays null and IsApproximateWord
        // returns false.
        RequestHomonymList().Forget();
        SetUpDictationRecognizer();
        StartCoroutine(AnimationDot());
    }

    /// <summary>
    /// Applies the first sprite under the "bg" key, but only when data.image is non-empty and that
    /// sprite exists.
    /// </summary>
    private void SetSpriteBGDirect()
    {
        if (string.IsNullOrEmpty(data.image)) return;

        if (GameDataPool.resources[gameID.ToString()].allSprite.TryGetValue("bg",
                out var sprites)) {
            if (sprites is { Count: > 0 })
            {
                if (sprites[0].sprite != null)
                {
                    SetBg(sprites[0].sprite);
                }
            }
        }
    }

    /// <summary>
    /// Finds the sprite in list "step"+step whose resourceName equals pos as a string. For example,
    /// step 12 and pos 2 search "step12" for resourceName "2". It returns null for a negative step,
    /// a missing key or no match.
    /// </summary>
    private Sprite GetSpriteQuestionDirect(int step, int pos)
    {
        if (step >= 0 &&
            GameDataPool.resources[gameID.ToString()].allSprite.TryGetValue("step" + step.ToString(),
                out var sprites)) {
            for (var index = 0; index < sprites.Count; index++) {
                var spriteDetails = sprites[index];
                if (!spriteDetails.resourceName.Equals(pos.ToString())) continue;
                return spriteDetails.sprite;
            }
        }

        return null;
    }

    #region Init baby

    void SetBg(Sprite mBGSprite)
    {
        bg.sprite = mBGSprite;
    }

    void SetPanel1Active(bool isActive = false)
    {
        phase1Panel.SetActive(isActive);
    }

    void SetPanel2Active(bool isActive = false)
    {
        phase2Panel.SetActive(isActive);
    }

    void SetPanel3Active(bool isActive = false)
    {
        phase3Panel.SetActive(isActive);
    }

    /// <summary>
    /// When isStartGame is false it waits 3 s first. It then cross-fades to phase 2 and starts
    /// BindingPhase2, or back to phase 1 and starts BindingRound. The incoming panel's alpha is set
    /// to 0 so its fade starts from invisible.
    /// </summary>
    IEnumerator SwitchPanel(bool isStartGame, bool isPanel2Active)
    {
        if (isStartGame == false)
            yield return new WaitForSeconds(3);

        if (isPanel2Active == true)
        {
            phase1Panel.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() => SetPanel1Active());
            SetPanel2Active(true);
            StartCoroutine(BindingPhase2());
            phase2Panel.GetComponent<CanvasGroup>().alpha = 0;
            phase2Panel.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
        }
        else
        {
            phase2Panel.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() => SetPanel2Active());
            SetPanel1Active(true);
            StartCoroutine(BindingRound());
            phase1Panel.GetComponent<CanvasGroup>().alpha = 0;
            phase1Panel.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
        }
    }

    #endregion

    #region Set Animation For Hippo

    void SetPhase1HippoAnim(string animationString)
    {
        phase1_hippo.GetComponent<Animator>().SetTrigger(animationString);
    }

    void SetPhase2HippoAnim(string animationString)
    {
        phase2_hippo.GetComponent<Animator>().SetTrigger(animationString);
    }

    void SetPhase3HippoAnim(string animationString)
    {
        phase3_hippo.GetComponent<Animator>().SetTrigger(animationString);
    }

    #endregion

    /// <summary>
    /// Looks up "quesImg" by resourceName equal to pos; the loop does not break, so if several
    /// entries match, the last one is shown.
    /// </summary>
    void SetPhase2Image(int pos)
    {
        if (GameDataPool.resources[gameID.ToString()].allSprite.TryGetValue("quesImg",
                out var sprites)) {
            if (sprites is { Count: > 0 })
            {
                for (int i = 0; i < sprites.Count; i++)
                {
                    if (sprites[i].resourceName.Equals(pos.ToString()) && sprites[i].sprite != null)
                    {
                        phase2_Image.sprite = sprites[i].sprite;
                        phase2_Image.type = Image.Type.Simple;
                        phase2_Image.SetNativeSize();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reuses pooled choice objects and instantiates only when this round has more choices than any
    /// earlier round; the null added to activeTweens keeps both lists the same length so
    /// StartScaleEffect can index it. For example, 4 items from before and countAns 3 leaves item 3
    /// hidden with its pulse stopped.
    /// </summary>
    void SetupAllAnswers()
    {
        List<Answer> answer = data.answers;

        for (int i = 0; i < countAns; i++)
        {
            GameObject item;
            if (i < items.Count)
            {
                item = items[i];
            }
            else
            {
                item = Instantiate(itemPrefab, itemRoot.transform);
                items.Add(item);
                activeTweens.Add(null);
            }

            // This runs before BindingRound increments roundCount, so answer[roundCount] is the
            // round being loaded.
            SetupAnswersPerRound(item, i, answer[roundCount].resource[i]);
            StartScaleEffect(item.transform, i);
        }

        for (int i = countAns; i < items.Count; i++)
        {
            items[i].SetActive(false);
            StopScaleEffect(i);
        }
    }

    /// <summary>
    /// Sets the choice sprite from GetSpriteQuestionDirect(idQuesAns, indexOfNode) and places it at
    /// the node's first localPos.
    /// </summary>
    private void SetupAnswersPerRound(GameObject go, int indexOfNode, Node nodeData)
    {
        var img = go.GetComponent<Image>();
        if (img != null)
        {
            img.sprite = GetSpriteQuestionDirect(idQuesAns, indexOfNode);
            img.type = Image.Type.Simple;
            img.SetNativeSize();
            img.rectTransform.localPosition = nodeData.localPos[0];
        }

        Button btn = go.GetComponent<Button>();
        if (btn != null)
        {
            // Items are reused across rounds, so old listeners are removed first; otherwise a
            // click would also run earlier rounds' handlers.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                // Stopping the pulse before the check nulls activeTweens[indexOfNode], which is
                // what later keeps a wrong pick disabled.
                StopScaleEffect(indexOfNode);
                OnButtonClicked(indexOfNode);
            });
            btn.enabled = true;
        }

        go.SetActive(true);
    }

    private void OnButtonClicked(int index)
    {
        StartCoroutine(CheckCondition(index));
    }

    /// <summary>
    /// Any existing tween for the index is killed first, so restarting never leaves two infinite
    /// loops on one transform. The tween yoyos the scale between 1 and 1.05 every 0.5 s.
    /// </summary>
    void StartScaleEffect(Transform target, int index)
    {
        StopScaleEffect(index);

        Tween scaleTween = target.DOScale(1.05f, 0.5f)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine);

        activeTweens[index] = scaleTween;
    }

    /// <summary>
    /// Kill(false) does not complete the tween, so the scale is reset to one by hand. The bounds
    /// checks let callers pass indices beyond either list.
    /// </summary>
    void StopScaleEffect(int index)
    {
        if (index < activeTweens.Count && activeTweens[index] != null)
        {
            activeTweens[index].Kill(false);
            activeTweens[index] = null;
        }

        if (index < items.Count) items[index].transform.localScale = Vector3.one;
    }

    IEnumerator BindingRound()
    {
        List<Answer> answer = data.answers;
        #region Save point

        // Saves the result of the round just finished (roundCount - 1) before loading the next;
        // the first call has roundCount 0 and nothing to save.
        if (roundCount > 0 && APIRequest.instance.upPoint.steps.TryGetValue(gameID.ToString(), out var upPoint))
        {
            if (upPoint.result.ContainsKey(data.answers[roundCount - 1].id.ToString()))
            {
                upPoint.result[data.answers[roundCount - 1].id.ToString()] =
                    CreateInfoPerRound(content, roundPoint);
            }
            else
            {
                upPoint.result.Add(data.answers[roundCount - 1].id.ToString(),
                    CreateInfoPerRound(content, roundPoint));
            }
        }

        #endregion

        if (roundCount < answer.Count)
        {
            // ResultQA.res becomes the index of the correct node, and the script id is taken for
            // this round's index before roundCount advances.
            idQuesAns = answer[roundCount].id.Value;
            countAns = answer[roundCount].resource.Count;
            content = GetContentPerRound(answer[roundCount].resource);
            ResultQA.res = GetTrueAnswer(answer[roundCount].resource);

            mCurrentScriptId = GetScriptId(roundCount);
            SetupAllAnswers();

            SetPhase1HippoAnim(HIPPO_1_ANIM.isIdle.ToString());

            // roundCount advances before the question plays, so from here on it is one past the
            // index of the round being shown.
            roundCount++;
            btnClick = 0;
            roundPoint = 0;
            yield return StartCoroutine(PlayFirstQuestionClip(idQuesAns));
        }
        else
        {
            if (APIRequest.instance.upPoint.steps.TryGetValue(gameID.ToString(), out var upPointStep))
            {
                // On the final call the last round was already saved above, so the average covers
                // all rounds. For example, rounds scoring 100, 50 and 0 over 3 answers give 150 /
                // 3 = 50.
                upPointStep.point = ResultQA.point / answer.Count;
            }

            yield return new WaitForSeconds(0.5f);
            StartCoroutine(ExitGame());
        }
    }

    /// <summary>
    /// All buttons are disabled first, so no second pick can land while feedback and the answer
    /// clip play.
    /// </summary>
    IEnumerator CheckCondition(int pickedIndex)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].GetComponent<Button>().enabled = false;
        }

        // Counts every pick this round, wrong ones included, so the score falls with each miss.
        btnClick += 1;

        #region Context

        bool isCorrect = ResultQA.res == pickedIndex;

        if (isCorrect == true)
        {
            PlayAudioClip(mTrueClip);
            SetPhase1HippoAnim(HIPPO_1_ANIM.isTrue.ToString());
            // Worked example with countAns 4: correct on pick 1 scores 100, on pick 2 scores 50,
            // on pick 3 scores 33, and on pick 4, when only the answer was left, scores 0.
            if (btnClick == 1)
            {
                roundPoint = 100;
            }
            else if (btnClick == countAns)
            {
                roundPoint = 0;
            }
            else
            {
                // Integer division, so 100 / 3 gives 33.
                roundPoint = 100 / btnClick;
            }

            ResultQA.point += roundPoint;

            // Opens a server thread for this round's phrase before phase 2, so later speech goes
            // to the thread stored under content.
            SetNewThreadIdFromAPI(content).Forget();
        }
        else
        {
            PlayAudioClip(mFalseClip);
            Shake(pickedIndex);
            SetPhase1HippoAnim(HIPPO_1_ANIM.isFalse.ToString());

        }

        #endregion

        #region Play AudioClip

        yield return new WaitForSeconds(0.5f);

        // The callback runs after the answer clip, or after a 2 s fallback when no clip exists.
        yield return StartCoroutine(PlayAnswerClip(idQuesAns, pickedIndex, () =>
        {
            if (isCorrect == true)
            {
                NextPhase(pickedIndex);
            }
            else
            {
                // After a wrong pick only the choices still pulsing (not yet picked this round)
                // are re-enabled, so no wrong choice can be clicked again this round.
                for (int i = 0; i < items.Count; i++)
                {
                    if (activeTweens[i] != null)
                        items[i].GetComponent<Button>().enabled = true;
                }
            }
        }));

        #endregion
    }


    private void NextPhase(int indexNode)
    {
        // NextPhase runs at most once per round; roundCount was already advanced in BindingRound,
        // so it identifies the current round.
        if (mPhase2ShowList.Exists(x => x == roundCount))
        {
            return;
        }

        mPhase2ShowList.Add(roundCount);

        // Every pulse is stopped before the selected choice is animated, so no looping scale
        // fights the move and scale tweens.
        if (activeTweens != null && activeTweens.Count > 0)
        {
            for (var index = 0; index < activeTweens.Count; index++)
            {
                StopScaleEffect(index);
            }
        }

        // The chosen item slides to the centre and grows to 1.5 while the others shrink to zero;
        // SwitchPanel then waits 3 s before phase 2 appears.
        for (int i = 0; i < items.Count; i++)
        {
            if (i == indexNode)
            {
                var rectTransform = items[i].GetComponent<RectTransform>();
                if (rectTransform != null)
                    rectTransform.DOAnchorPos(Vector2.zero, 1).SetEase(Ease.OutQuad);

                var rectTransform1 = items[i].GetComponent<RectTransform>();
                if (rectTransform1 != null)
                    rectTransform1.DOScale(1.5f, 1).SetEase(Ease.InBack);
                StartCoroutine(SwitchPanel(false, true));
            }
            else
            {
                var rectTransform = items[i].GetComponent<RectTransform>();
                if (rectTransform == null) continue;
                rectTransform.DOScale(Vector3.zero, 1).SetEase(Ease.InBack);
            }
        }
    }

    #region Panel2 controller

    /// <summary>
    /// Shows the image and plays the second question, waits 1 s, then starts the first listening
    /// session.
    /// </summary>
    IEnumerator BindingPhase2()
    {
        SetPhase2Image(idQuesAns);
        SetPhase2HippoAnim(HIPPO_1_ANIM.isIdle.ToString());
        yield return StartCoroutine(PlaySecondQuestionClip(idQuesAns));
        yield return new WaitForSeconds(1);
        StartCoroutine(RecordAudio());
    }

    /// <summary>
    /// Rotation is reset so a repeated shake starts upright. The sequence swings ±10° over 0.3 s,
    /// and Yoyo with 2 loops plays it forward then backward.
    /// </summary>
    private void Shake(int indexNode)
    {
        RectTransform rect = items[indexNode].GetComponent<RectTransform>();
        rect.rotation = Quaternion.identity;
        var seq = DOTween.Sequence();
        seq.Append(rect.DORotate(new Vector3(0f, 0f, 10), 0.05f));
        seq.Append(rect.DORotate(new Vector3(0f, 0f, -10), 0.1f));
        seq.Append(rect.DORotate(new Vector3(0f, 0f, 10), 0.1f));
        seq.Append(rect.DORotate(new Vector3(0f, 0f, 0), 0.05f));
        seq.SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Sends content without a threadId to start a conversation. On code 200 with a non-empty
    /// threadId it stores the id under content; exceptions are only logged.
    /// </summary>
    private async UniTaskVoid SetNewThreadIdFromAPI(string speechToText)
    {
        var paramList = new Dictionary<string, object>();
        paramList.Add("message", speechToText);
        paramList.Add("scriptId", mCurrentScriptId);
        Debug.Log("scriptId: " + mCurrentScriptId + " --- message: " + speechToText
        );
        var jsonString = JsonConvert.SerializeObject(paramList);
        try
        {
            var result = await APIRequest.instance.ApiSollabexGenMessage(jsonString);
            var jsonConvertSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore
            };

            AIRespondResult jsonData = JsonConvert.DeserializeObject<AIRespondResult>(result, jsonConvertSettings);
            if (jsonData.code == 200)
            {
                if (!string.IsNullOrEmpty(jsonData?.data?.threadId))
                {
                    AddThreadId(jsonData.data.threadId);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Exception: " + e.Message);
        }
    }

    /// <summary>
    /// threadId is added only when non-empty, so the first message for a phrase starts a new
    /// thread. A non-200 reply leaves mAIResponse null, while an exception sets code 500; either
    /// way ShowRespondToUser returns to phase 1.
    /// </summary>
    private async UniTaskVoid SendTextToServer(string threadId, string speechToText)
    {
        Debug.Log($"scriptId: {mCurrentScriptId} --- threadId: {threadId} --- message: {speechToText}");
        var paramList = new Dictionary<string,object>();
        paramList.Add("message", speechToText);
        paramList.Add("scriptId", mCurrentScriptId);
        if (!string.IsNullOrEmpty(threadId))
        {
            paramList.Add("threadId", threadId);
        }

        var jsonString = JsonConvert.SerializeObject(paramList);
        try
        {
            var result = await APIRequest.instance.ApiSollabexGenMessage(jsonString);
            var jsonConvertSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore
            };

            AIRespondResult jsonData = JsonConvert.DeserializeObject<AIRespondResult>(result, jsonConvertSettings);
            if (jsonData.code == 200)
            {
                mAIResponse = jsonData;
                if (!string.IsNullOrEmpty(jsonData?.data?.threadId))
                {
                    AddThreadId(jsonData.data.threadId);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Exception: " + e.Message);
            mAIResponse = new AIRespondResult();
            mAIResponse.code = 500;
        }
    }

    /// <summary>
    /// Reads mAIResponse after RecordAudio's fixed waits, so a reply that has not arrived yet takes
    /// the else branch. With audio, the hippo talks for the clip's length. isFinal ends the
    /// speaking part; otherwise it waits 1.5 s and listens again.
    /// </summary>
    async UniTask ShowRespondToUser()
    {
        if (mAIResponse != null && mAIResponse.data != null && mAIResponse.code == 200)
        {
            var genScriptData = mAIResponse;

            #region Hien audio

            if (!string.IsNullOrEmpty(genScriptData.data.audioData))
            {
                var clip = await FileRecord.GetAudioClip(genScriptData.data.audioData, "AAA");
                if (clip != null)
                {
                    PlayAudioClip(clip);
                    SetPhase2HippoAnim(HIPPO_1_ANIM.isTalking.ToString());
                    await UniTask.Delay(TimeSpan.FromSeconds(clip.length));
                    SetPhase2HippoAnim(HIPPO_1_ANIM.isIdle.ToString());
                }
            }

            #endregion

            if (genScriptData.data.isFinal)
            {
                StartCoroutine(SwitchPanel(false, false));
            }
            else
            {
                await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                StartCoroutine(RecordAudio());
            }
        }
        else
        {
            StartCoroutine(SwitchPanel(false, false));
        }
    }

    /// <summary>
    /// Returns the first non-empty node text lowercased, or "" when no node has text.
    /// </summary>
    string GetContentPerRound(List<Node> list)
    {
        string str = "";
        for (var i = 0; i < list.Count; i++)
        {
            if (string.IsNullOrEmpty(list[i].text)) continue;
            str = list[i].text.ToLower();
            break;
        }

        return str;
    }

    /// <summary>
    /// Returns the index of the first node with value true, or 0 when none is marked.
    /// </summary>
    int GetTrueAnswer(List<Node> list)
    {
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i].value)
            {
                return i;
            }
        }

        return 0;
    }

    #endregion

    InfoPerRound CreateInfoPerRound(string contentString, float point)
    {
        return new InfoPerRound()
        {
            content = contentString,
            point = point
        };
    }

    /// <summary>
    /// With no "quesAudioFirst" clip for pos the coroutine ends at once, so the round proceeds
    /// without a question clip.
    /// </summary>
    IEnumerator PlayFirstQuestionClip(int pos)
    {
        AudioClip _qClip = GetQuestionAudioClip(pos);
        if (_qClip != null)
        {
            //Play clip question here + play animation
            SetPhase1HippoAnim(HIPPO_1_ANIM.isTalking.ToString());
            yield return new WaitForSeconds(0.2f);
            PlayAudioClip(_qClip);
            yield return new WaitForSeconds(_qClip.length);
            SetPhase1HippoAnim(HIPPO_1_ANIM.isIdle.ToString());
        }
    }

    private AudioClip GetQuestionAudioClip(int pos)
    {
        List<Audio_Details> audios = new List<Audio_Details>();
        if (GameDataPool.resources[gameID.ToString()].allAudio.TryGetValue("quesAudioFirst", out audios)) {
            for (var index = 0; index < audios.Count; index++)
            {
                if (audios[index].resourceName.Equals(pos.ToString()))
                {
                    return audios[index].audio;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same "step"+step key as the choice sprites, but in allAudio, with resourceName
    /// equal to the picked index.
    /// </summary>
    private AudioClip GetAnswerAudioClip(int step, int name)
    {
        List<Audio_Details> audios = new List<Audio_Details>();
        if (GameDataPool.resources[gameID.ToString()].allAudio.TryGetValue("step" + step.ToString(),
                out audios)) {
            for (var index = 0; index < audios.Count; index++)
            {
                if (audios[index].resourceName.Equals(name.ToString()))
                {
                    return audios[index].audio;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Plays through SoundManager.instance, not audioSource. The 2 s fallback makes sure the action
    /// always runs.
    /// </summary>
    IEnumerator PlayAnswerClip(int step, int name, Action action)
    {
        AudioClip _qClip = GetAnswerAudioClip(step, name);
        if (_qClip != null)
        {
            SoundManager.instance.PlayClip(_qClip);
            yield return new WaitForSeconds(_qClip.length);
        }
        else
        {
            yield return new WaitForSeconds(2);
        }

        action?.Invoke();
    }

    IEnumerator PlaySecondQuestionClip(int pos)
    {
        AudioClip _qClip = GetQuestionAudio2Clip(pos);
        if (_qClip != null)
        {
            //Play clip question here + play animation
            SetPhase2HippoAnim(HIPPO_1_ANIM.isTalking.ToString());
            yield return new WaitForSeconds(0.2f);
            PlayAudioClip(_qClip);
            yield return new WaitForSeconds(_qClip.length);
            SetPhase2HippoAnim(HIPPO_1_ANIM.isIdle.ToString());
        }
    }

    private AudioClip GetQuestionAudio2Clip(int pos)
    {
        List<Audio_Details> audios = new List<Audio_Details>();
        if (GameDataPool.resources[gameID.ToString()].allAudio.TryGetValue("quesAudioSecond", out audios)) {
            for (var index = 0; index < audios.Count; index++)
            {
                if (audios[index].resourceName.Equals(pos.ToString()))
                {
                    return audios[index].audio;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Hides phases 1 and 2 and fades in phase 3. It then plays mGreat, after 4.5 s the win
    /// animation with mVictory and fireworks, after 5 s mByebye, and about 4.5 s later hands
    /// control to gameManager.NextStep.
    /// </summary>
    IEnumerator ExitGame()
    {
        SetPanel1Active();
        SetPanel2Active();
        SetPanel3Active(true);
        SetPhase3HippoAnim(HIPPO_1_ANIM.isIdle.ToString());
        phase3Panel.GetComponent<CanvasGroup>().alpha = 0;
        phase3Panel.GetComponent<CanvasGroup>().DOFade(1, 1f);

        yield return new WaitForSeconds(1.0f);

        PlayAudioClip(mGreat);

        yield return new WaitForSeconds(4.5f);

        SetPhase3HippoAnim(HIPPO_1_ANIM.isWinner.ToString());
        PlayAudioClip(mVictory);
        if (fireworks != null && fireworks.Count > 0)
        {
            foreach (ParticleSystem firework in fireworks)
            {
                firework.Play();
            }
        }

        yield return new WaitForSeconds(5);

        SetPhase3HippoAnim(HIPPO_1_ANIM.isIdle.ToString());
        PlayAudioClip(mByebye);
        yield return new WaitForSeconds(4);

        phase3Panel.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
        yield return new WaitForSeconds(0.5f);

        gameManager.NextStep(gameID);
    }

    /// <summary>
    /// The Unity object checks skip a missing source or clip; assigning the clip replaces whatever
    /// audioSource was playing.
    /// </summary>
    void PlayAudioClip(AudioClip clip)
    {
        if (audioSource && clip)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }

    #region STT

    void ISpeechToTextListener.OnReadyForSpeech()
    {
    }

    void ISpeechToTextListener.OnBeginningOfSpeech()
    {
    }

    void ISpeechToTextListener.OnVoiceLevelChanged(float normalizedVoiceLevel)
    {
    }

    void ISpeechToTextListener.OnPartialResultReceived(string spokenText)
    {
    }

    /// <summary>
    /// The error is counted even when the session is already finished, which shifts the parity used
    /// below.
    /// </summary>
    void ISpeechToTextListener.OnResultReceived(string spokenText, int? errorCode) {
        if (errorCode != null)
        {
            mErrorResultReceivedCounter++;
        }

        if (mHasFinalResult)
        {
            return;
        }

        //https://developer.android.com/reference/android/speech/SpeechRecognizer#ERROR_CLIENT
        if (errorCode != null && !mHasRetriedOnce && Time.time - mListeningStartTime < MAX_WAIT_TIME)
        {
            mHasRetriedOnce = true;
            StartSpeechToText();
            return;
        }

        mHasFinalResult = true;
        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
            mTimeoutCoroutine = null;
        }

        if (errorCode != null)
        {
            // Every second counted error treats the player as having said the phrase. For example,
            // counter 2 sends content, while counter 3 sends spokenText as is, which becomes "."
            // if empty.
            if (mErrorResultReceivedCounter > 0 && mErrorResultReceivedCounter % 2 == 0)
            {
                spokenText = content;
            }
        }
        else if (!string.IsNullOrEmpty(spokenText) && IsApproximateWord(spokenText))
        {
            spokenText = content;
        }

        HandleFinalResult(spokenText);
    }

    /// <summary>
    /// Initialises speech-to-text for "en-US", waits 0.5 s, then requests permission and ignores
    /// the result.
    /// </summary>
    IEnumerator GrantPermission()
    {
        SpeechToText.Initialize("en-US");
        yield return new WaitForSeconds(.5f);

        SpeechToText.RequestPermissionAsync((permission) => { });
    }

    /// <summary>
    /// Resets the per-session flags and start time. Any old timeout is stopped before the new one
    /// starts, so it cannot end the new session early.
    /// </summary>
    void StartRecognition()
    {
        mHasFinalResult = false;
        mHasRetriedOnce = false;
        mListeningStartTime = Time.time;
        mAIResponse = null;


        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
            mTimeoutCoroutine = null;
        }


        StartSpeechToText();

        mTimeoutCoroutine = StartCoroutine(STTTimeoutCoroutine());
    }

    private void StartSpeechToText()
    {
        m_DictationRecognizer.Start();
    }

    private void StopSpeechToText()
    {
        m_DictationRecognizer.Stop();
    }

    /// <summary>
    /// Waits until a result arrives or MAX_WAIT_TIME passes. On timeout it stops a running
    /// recognizer and sends "." as the transcript.
    /// </summary>
    IEnumerator STTTimeoutCoroutine()
    {
        yield return new WaitUntil(() => mHasFinalResult || Time.time - mListeningStartTime >= MAX_WAIT_TIME);

        if (!mHasFinalResult)
        {
            if (m_DictationRecognizer.Status == SpeechSystemStatus.Running)
            {
                m_DictationRecognizer.Stop();
            }

            HandleFinalResult(".");
        }
    }

    /// <summary>
    /// Empty text becomes ".", so the server always receives a non-empty message on the thread
    /// stored for the current content.
    /// </summary>
    private void HandleFinalResult(string text)
    {
        string textToSend;
        if (string.IsNullOrEmpty(text))
        {
            textToSend = ".";
        }
        else
        {
            textToSend = text;
        }

        SendTextToServer(GetThreadId(), textToSend).Forget();
    }

    #endregion

    /// <summary>
    /// Starts recognition, shows the listening icon, and runs a 7 s countdown fill with ring
    /// animation. It then tears down the rings, shows the dots (child 3), and stops the recognizer.
    /// The 5 s wait before ShowRespondToUser leaves time for the server reply.
    /// </summary>
    IEnumerator RecordAudio()
    {
        StartRecognition();
        yield return new WaitForSeconds(0.4f);
        SetPhase2HippoAnim(HIPPO_1_ANIM.isListening.ToString());
        voiceIcon.SetActive(true);

        voiceIcon.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(0.6f);
        // Child indices of voiceIcon and micro follow the prefab's hierarchy order, so reordering
        // children there changes which elements these lines affect.
        voiceIcon.transform.GetChild(5).gameObject.SetActive(true);
        voiceIcon.transform.GetChild(5).DOScale(Vector3.zero, 0);
        voiceIcon.transform.GetChild(0).GetComponent<ProceduralImage>().fillAmount = 1;
        darkScreen.SetActive(true);
        int t = 7;
        voiceIcon.transform.GetChild(0).GetComponent<ProceduralImage>().DOFillAmount(0, t).SetEase(Ease.Linear);
        StartCoroutine(animationThu());
        yield return new WaitForSeconds(t);
        // animationThu loops tweens on both each ring's transform and its ProceduralImage, so both
        // targets must be killed to stop them.
        DOTween.Kill(micro.transform.GetChild(2));
        DOTween.Kill(micro.transform.GetChild(2).GetComponent<ProceduralImage>());
        DOTween.Kill(micro.transform.GetChild(1));
        DOTween.Kill(micro.transform.GetChild(1).GetComponent<ProceduralImage>());
        DOTween.Kill(micro.transform.GetChild(0));
        DOTween.Kill(micro.transform.GetChild(0).GetComponent<ProceduralImage>());


        micro.transform.GetChild(2).gameObject.SetActive(false);
        micro.transform.GetChild(1).gameObject.SetActive(false);
        micro.transform.GetChild(0).gameObject.SetActive(false);
        voiceIcon.transform.GetChild(2).gameObject.SetActive(false);
        voiceIcon.transform.GetChild(5).gameObject.SetActive(false);
        darkScreen.SetActive(false);
        voiceIcon.transform.GetChild(3).gameObject.SetActive(true);


        StopSpeechToText();
        SetPhase2HippoAnim(HIPPO_1_ANIM.isIdle.ToString());
        yield return new WaitForSeconds(5f);
        voiceIcon.transform.GetChild(3).gameObject.SetActive(false);
        voiceIcon.transform.GetChild(2).transform.DOScale(Vector3.one, 0);
        voiceIcon.transform.GetChild(2).gameObject.SetActive(true);
        yield return ShowRespondToUser().ToCoroutine();
    }

    /// <summary>
    /// Each ring is reset to full size and invisible. It then loops scaling to half and fading to
    /// 0.35 over 3 s, starting at 0 s, 1 s and 3 s so the rings pulse out of step.
    /// </summary>
    IEnumerator animationThu()
    {
        micro.transform.GetChild(2).GetComponent<ProceduralImage>().DOFade(0, 0);
        micro.transform.GetChild(1).GetComponent<ProceduralImage>().DOFade(0, 0);
        micro.transform.GetChild(0).GetComponent<ProceduralImage>().DOFade(0, 0);
        micro.transform.GetChild(2).gameObject.SetActive(true);
        micro.transform.GetChild(1).gameObject.SetActive(true);
        micro.transform.GetChild(0).gameObject.SetActive(true);
        micro.transform.GetChild(2).localScale = new Vector3(1, 1, 1);
        micro.transform.GetChild(1).localScale = new Vector3(1, 1, 1);
        micro.transform.GetChild(0).localScale = new Vector3(1, 1, 1);
        micro.transform.GetChild(2).DOScale(new Vector3(0.5f, 0.5f, 0.5f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        micro.transform.GetChild(2).GetComponent<ProceduralImage>().DOFade(0.35f, 3f).SetEase(Ease.Linear)
            .SetLoops(-1);
        yield return new WaitForSeconds(1f);
        micro.transform.GetChild(1).DOScale(new Vector3(0.5f, 0.5f, 0.5f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        micro.transform.GetChild(1).GetComponent<ProceduralImage>().DOFade(0.35f, 3f).SetEase(Ease.Linear)
            .SetLoops(-1);
        yield return new WaitForSeconds(2f);
        micro.transform.GetChild(0).DOScale(new Vector3(0.5f, 0.5f, 0.5f), 3f).SetEase(Ease.Linear).SetLoops(-1);
        micro.transform.GetChild(0).GetComponent<ProceduralImage>().DOFade(0.35f, 3f).SetEase(Ease.Linear)
            .SetLoops(-1);
    }

    /// <summary>
    /// Started once from Start; the three dots bob 10 units and fade in infinite yoyo loops
    /// staggered by 0.2 s, and show only while voiceIcon's child 3 is active.
    /// </summary>
    IEnumerator AnimationDot()
    {
        float y = voiceIcon.transform.GetChild(3).GetChild(0).localPosition.y;
        voiceIcon.transform.GetChild(3).GetChild(0).transform.DOLocalMoveY(y + 10, 0.5f).SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo);
        voiceIcon.transform.GetChild(3).GetChild(0).GetComponent<ProceduralImage>().DOFade(0.1f, 0.5f)
            .SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(0.2f);
        voiceIcon.transform.GetChild(3).GetChild(1).transform.DOLocalMoveY(y + 10, 0.5f).SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo);
        voiceIcon.transform.GetChild(3).GetChild(1).GetComponent<ProceduralImage>().DOFade(0.1f, 0.5f)
            .SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

        yield return new WaitForSeconds(0.2f);
        voiceIcon.transform.GetChild(3).GetChild(2).transform.DOLocalMoveY(y + 10, 0.5f).SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo);
        voiceIcon.transform.GetChild(3).GetChild(2).GetComponent<ProceduralImage>().DOFade(0.1f, 0.5f)
            .SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    #region ThreadID

    /// <summary>
    /// Stores or overwrites the id under the current content, so each phrase keeps only its latest
    /// thread.
    /// </summary>
    void AddThreadId(string mThreadId)
    {
        if (mThreadIdDictionary.ContainsKey(content))
        {
            mThreadIdDictionary[content] = mThreadId;
        }
        else
        {
            mThreadIdDictionary.Add(content, mThreadId);
        }
    }

    string GetThreadId()
    {
        // Returns "" when no thread exists, and SendTextToServer then omits threadId.
        return mThreadIdDictionary.TryGetValue(content, out var id) ? id : "";
    }

    /// <summary>
    /// For example, "a;b;c" gives round 0 the id "a". An empty scriptId leaves mScriptId null, so
    /// GetScriptId returns null.
    /// </summary>
    void GetTotalScriptIds()
    {
        if (!string.IsNullOrEmpty(data.scriptId))
        {
            string[] splitData = data.scriptId.Split(';');
            mScriptId = splitData;
        }
    }

    string GetScriptId(int roundId)
    {
        if (mScriptId != null && mScriptId.Length > roundId && roundId >= 0)
        {
            return mScriptId[roundId];
        }
        else return null;
    }

    #endregion

    #region TuDongAm

    /// <summary>
    /// Builds a comma list of every round's words. For example, "the cat." and "a dog" become
    /// "the,cat,a,dog", and the trailing comma is removed before the request. The reply is read as
    /// a dictionary that IsApproximateWord indexes by the whole content string.
    /// </summary>
    async UniTaskVoid RequestHomonymList()
    {
        var wordList = "";

        for (var index = 0; index < data.answers.Count; index++)
        {
            var item = data.answers[index];
            var str = GetContentPerRound(item.resource);
            foreach (var word in RemoveSpecChars(str).Split(' '))
            {
                wordList += word + ",";
            }
        }

        wordList = wordList.Remove(wordList.Length - 1, 1);
        var result = await APIRequest.instance.TaskGetTuDongAm(wordList);
        tuDongAmJson = new TuDongAm();
        tuDongAmJson.tuDongAmIspeak = new Dictionary<string, TrueFalse>();
        tuDongAmJson.tuDongAmIspeak =
            JsonConvert.DeserializeObject<Dictionary<string, TrueFalse>>(result);
    }

    /// <summary>
    /// Strips / . , ? ! then trims and lowercases, so "Hello, world!" becomes "hello world".
    /// </summary>
    string RemoveSpecChars(string inputString)
    {
        var removeSpecChars = new Regex(@"[/.,?!]");
        return removeSpecChars.Replace(inputString, string.Empty).Trim().ToLower();
    }

    bool IsApproximateWord(string mInputString)
    {
        if (tuDongAmJson != null && tuDongAmJson.tuDongAmIspeak != null &&
            tuDongAmJson.tuDongAmIspeak.ContainsKey(content) &&
            tuDongAmJson.tuDongAmIspeak[content] != null) {
            var jsonTD = tuDongAmJson.tuDongAmIspeak[content];

            if (jsonTD.right != null && jsonTD.right.Count > 0)
            {
                for (int i = 0; i < jsonTD.right.Count; i++)
                {
                    if (mInputString.Contains(jsonTD.right[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            if (jsonTD.approximate != null && jsonTD.approximate.Count > 0)
            {
                for (int i = 0; i < jsonTD.approximate.Count; i++)
                {
                    if (mInputString.Contains(jsonTD.approximate[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    #endregion

    #region Dictation
    /// <summary>
    /// Callbacks are removed in OnDisable, and the recognizer is disposed in OnDestroy.
    /// </summary>
    private void SetUpDictationRecognizer()
    {
        m_DictationRecognizer = new DictationRecognizer();

        // event Action<string> DictationHypothesis
        m_DictationRecognizer.DictationHypothesis += DictationHypothesis;

        //* event Action<string, ConfidenceLevel> DictationResult
        m_DictationRecognizer.DictationResult += DictationResult;

        //* event Action<DictationCompletionCause> DictationComplete
        m_DictationRecognizer.DictationComplete += DictationComplete;

        //* event Action<string, int> DictationError
        m_DictationRecognizer.DictationError += DictationError;
    }

    /// <summary>
    /// Only the first final result of a session counts. It cancels the timeout and substitutes
    /// content when the text matches a homonym entry.
    /// </summary>
    private void DictationResult(string text, ConfidenceLevel confidence)
    {
        Debug.LogFormat("Dictation result: {0} --- confidence: {1}", text, confidence);
        if (mHasFinalResult)
        {
            return;
        }

        mHasFinalResult = true;

        if (mTimeoutCoroutine != null)
        {
            StopCoroutine(mTimeoutCoroutine);
            mTimeoutCoroutine = null;
        }

        if (!string.IsNullOrEmpty(text) && IsApproximateWord(text))
        {
            text = content;
        }

        HandleFinalResult(text);
    }

    /// <summary>
    /// Partial text ends the session early only on a homonym match; otherwise it waits for
    /// DictationResult or the timeout.
    /// </summary>
    private void DictationHypothesis(string text)
    {
        Debug.LogFormat("Dictation hypothesis: {0}", text);

        if (mHasFinalResult)
        {
            return;
        }

        if (!string.IsNullOrEmpty(text) && IsApproximateWord(text))
        {
            text = content;
            mHasFinalResult = true;
            if (mTimeoutCoroutine != null)
            {
                StopCoroutine(mTimeoutCoroutine);
                mTimeoutCoroutine = null;
            }

            HandleFinalResult(text);
        }
    }

    private void DictationComplete(DictationCompletionCause cause)
    {
        Debug.LogFormat("Dictation completed with message: {0}.", cause);
    }

    /// <summary>
    /// Non-negative hresults are counted. The first such error within MAX_WAIT_TIME restarts
    /// recognition once. For example, with the counter starting at 0, the first error retries
    /// (count 1), and a second error in that session (count 2) sends content.
    /// </summary>
    private void DictationError(string error, int hresult)
    {
        Debug.LogFormat("Dictation error: {0}; HResult = {1}.", error, hresult);
        if (hresult >= 0)
        {
            mErrorResultReceivedCounter++;
        }

        //1735	0x6C7	RPC_S_SERVER_UNAVAILABLE
        if (hresult >= 0 && !mHasRetriedOnce && !mHasFinalResult && Time.time - mListeningStartTime < MAX_WAIT_TIME)
        {
            mHasRetriedOnce = true;
            StartSpeechToText();
            return;
        }

        //Nếu liên tiếp 2 lần fail liên tiếp, có thể thiết bị không nghe được gì (Với thời gian thu âm là 10s & người dùng không nói gì)
        //Nếu có đáp án gần đúng => Chỉ cần 1 lần nói đã coi là nghe đúng
        if (!mHasFinalResult && hresult >= 0 && mErrorResultReceivedCounter > 0 &&
            mErrorResultReceivedCounter % 2 == 0)
        {
            mHasFinalResult = true;
            if (mTimeoutCoroutine != null)
            {
                StopCoroutine(mTimeoutCoroutine);
                mTimeoutCoroutine = null;
            }

            HandleFinalResult(content);
        }
    }

    /// <summary>
    /// Removes the callbacks added in SetUpDictationRecognizer.
    /// </summary>
    private void OnDisable()
    {
        m_DictationRecognizer.DictationHypothesis -= DictationHypothesis;
        m_DictationRecognizer.DictationResult -= DictationResult;
        m_DictationRecognizer.DictationComplete -= DictationComplete;
        m_DictationRecognizer.DictationError -= DictationError;
    }

    private void OnDestroy()
    {
        m_DictationRecognizer.Dispose();
    }

    #endregion
}
