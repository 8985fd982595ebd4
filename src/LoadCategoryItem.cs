using System.Collections;
using UnityEngine;

/// <summary>
/// Opens a category item: fetches the item's exercise data (which file to download), sets the
/// item's id and URL for CategoryDetailLoader, and opens the CategoryDetail scene over the
/// categories.
/// </summary>
public class LoadCategoryItem : MonoBehaviour
{
    /// <summary>A video or a story tile.</summary>
    public void LoadItem(int id)
    {
        bool isStory = DataManager.Instance.babilalaCategoryConfig.idStorySelected == id;
        StartCoroutine(Load(id, isStory ? TYPE_TAB_CATEGORY.STORY : TYPE_TAB_CATEGORY.VIDEO));
    }

    /// <summary>A game tile (platformId: the game's platform, which its exercise data also names).</summary>
    public void LoadItem(int id, int platformId)
    {
        Debug.Log("category game " + id + " on platform " + platformId);
        StartCoroutine(Load(id, TYPE_TAB_CATEGORY.GAME));
    }

    IEnumerator Load(int id, TYPE_TAB_CATEGORY tab)
    {
        yield return APIRequest.instance.ApiGetGameInfo(id, (ok, exerciseId, url) =>
        {
            if (!ok) return;
            APIRequest.instance.CategoryExerciseID = exerciseId;
            APIRequest.instance.CategoryURL = url;
            DataManager.Instance.babilalaState.typeTabCategory = tab;
            Define.loadSceneAddtive(Define.SCENE_CATEGORY_DETAILS);
        });
    }
}
