using System.Collections;
using UnityEngine;

/// <summary>
/// The game screen of a category item (a video, story or game played alone, in the category
/// scene): the lesson host whose step end returns to the category.
/// </summary>
public class CategoryDetailController : StatusManagerWhilePlayingGame
{
    /// <summary>The item has ended: back to the categories.</summary>
    public virtual IEnumerator OnGameEnded()
    {
        yield return null;
        Define.loadScene(Define.SCENE_CATEGORIES);
    }
}
