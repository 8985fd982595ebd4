using System;
using UnityEngine;

/// <summary>
/// The category screens (videos, stories, games): what is selected, and the free category games a
/// user may still play today. That daily count is kept in PlayerPrefs under
/// DataInfo.KEY_LENGTH_GAME_CATEGORY, so it survives a restart on the same day.
/// </summary>
[Serializable]
public class BabilalaCategoryConfig
{
    public bool isCategoryAlive;
    public bool isCheckNewDayOnly;
    public int idGameSelected = -1;
    public int idStorySelected = -1;
    public int idVideoSelected = -1;
    public int countBackCategory;
    public int countLoadHome;
    /// <summary>While set, the MHBL popup is not offered from the category screens.</summary>
    public bool isIgnoreShowPopupMHBL;

    /// <summary>Remote "ActiveCategory": 1 when the category screens are on.</summary>
    public int valueActiveCategory;

    /// <summary>Free category games left today; 0 means the user is out of free games.</summary>
    public int categoryGamePerDay;

    /// <summary>CATEGORY_GAME_LOGIN: games given on the first login of a day (1-10).</summary>
    public int categoryGameLogin = 1;

    /// <summary>CATEGORY_GAME_COMPLETE_LESSON: games given for a completed lesson (1-10).</summary>
    public int categoryGameCompleteLesson = 1;

    /// <summary>
    /// The most free games a user can hold: Define.MAX_GAME_PER_DAY_CATEGORY, or the login gift
    /// when the server sets that higher.
    /// </summary>
    public int getMaxGamePerDay()
    {
        return Math.Max(Define.MAX_GAME_PER_DAY_CATEGORY, categoryGameLogin);
    }

    /// <summary>
    /// Gives the user more free games (the login gift, a lesson reward) up to getMaxGamePerDay,
    /// and saves the count. Example: 1 left, max 5, add 2 gives 3; 4 left, add 3 gives 5.
    /// </summary>
    public void AddGamePerDay(int number)
    {
        if (number <= 0) return;
        categoryGamePerDay = Math.Min(categoryGamePerDay + number, getMaxGamePerDay());
        PlayerPrefs.SetInt(DataInfo.KEY_LENGTH_GAME_CATEGORY, categoryGamePerDay);
    }

    /// <summary>
    /// Reads the saved count of free games (0 when nothing is saved yet).
    /// </summary>
    public int GetNumGameCategory()
    {
        categoryGamePerDay = Math.Max(0, PlayerPrefs.GetInt(DataInfo.KEY_LENGTH_GAME_CATEGORY, 0));
        return categoryGamePerDay;
    }

    /// <summary>
    /// Spends one free game when a category game starts and saves the count; it never goes below 0.
    /// </summary>
    public void SaveNumGameCategory()
    {
        if (categoryGamePerDay > 0)
        {
            categoryGamePerDay--;
        }
        PlayerPrefs.SetInt(DataInfo.KEY_LENGTH_GAME_CATEGORY, categoryGamePerDay);
    }
}
