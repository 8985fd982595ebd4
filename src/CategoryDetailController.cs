using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// The game screen of a category item (a video, story or game played alone, in the category
/// scene): once CategoryDetailLoader has the item's file on the device it plays it (a video from
/// its file, a story or game from its pack), and the item's end returns to the categories.
/// </summary>
public class CategoryDetailController : StatusManagerWhilePlayingGame
{
    /// <summary>Cancels the item's download when the user leaves.</summary>
    public CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();

    int itemId;

    // Hides the lesson host's Start: the item is no lesson part.
    void Start()
    {
        itemId = APIRequest.instance.CategoryExerciseID;
        loadingPanelController.isStartGetResourcesGame = true;
    }

    public override IEnumerator CreateListPartGame()
    {
        yield return null;
        Data data = APIRequest.instance.dicData[itemId.ToString()];
        string path = LocalPathUtils.GetCategoryDetailItemData(itemId.ToString());
        int platform = int.Parse(data.platform_code.Split('.')[0]);
        GameObject item = null;
        if (string.IsNullOrEmpty(data.pack_file_window))
        {
            VideoPlayer player = new GameObject("CategoryVideo").AddComponent<VideoPlayer>();
            player.transform.SetParent(gameRoot, false);
            player.url = path + ".mp4";
            player.loopPointReached += _ => NextStep(itemId);
            player.Play();
            item = player.gameObject;
        }
        else if (platform == (int)eGamePlatform.G_PLATFORM_STORY_LVL3)
        {
            item = LoadStoryLvl3Game(eGamePlatform.G_PLATFORM_STORY_LVL3, itemId, path, gameRoot);
        }
        else
        {
            AssetBundle bundle = GameLoader.Instance.GetAssetBundle(path);
            IBigGame game = bundle != null ? GameLoader.Instance.LoadGame(bundle, (eGamePlatform)platform, gameRoot) : null;
            if (game != null)
            {
                game.SetGameID(itemId);
                game.SetAssetBundle(bundle);
                game.RegisterEndgame(NextStep);
                listAssetBundle.Add(bundle);
                game.SetupGame();
                item = game.gameObject;
            }
        }
        loadingPanelController.OnListGameLoadingDone();
        loadingPanelController.panelLoading.gameObject.SetActive(false);
        if (item == null)
        {
            UnloadCategoryDetail();
            yield break;
        }
        listGame.Add(item);
        item.SetActive(true);
    }

    /// <summary>The item has been played to the end: it shows as learned, and the categories come back.</summary>
    public override void NextStep(int idGame)
    {
        if (!CategoryPointData.idStepCompleted.Contains(idGame))
        {
            CategoryPointData.idStepCompleted.Add(idGame);
        }
        foreach (CategoryItem tile in FindObjectsOfType<CategoryItem>())
        {
            if (tile.id == idGame)
            {
                tile.ChangeSpriteStatus();
            }
        }
        StartCoroutine(OnGameEnded());
    }

    /// <summary>The item has ended: back to the categories.</summary>
    public virtual IEnumerator OnGameEnded()
    {
        yield return null;
        Define.unloadSceneAddtive(Define.SCENE_CATEGORY_DETAILS);
    }

    public void UseCancellationTokenSource()
    {
        CancellationTokenSource.Cancel();
    }

    /// <summary>Leaves the item (its download cancelled) for the categories.</summary>
    public void UnloadCategoryDetail()
    {
        UseCancellationTokenSource();
        Define.unloadSceneAddtive(Define.SCENE_CATEGORY_DETAILS);
    }
}
