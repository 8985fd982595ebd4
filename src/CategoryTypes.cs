/// <summary>The kind of a category row and of its tiles (CategoryItem.ctgType), as the server sends it.</summary>
public enum CTG_CATEGORIES_TYPE
{
    VIDEO = 1,
    STORY = 2,
    TOPICS = 3
}

/// <summary>The screen a registration opened from the category screens came from, for tracking.</summary>
public enum REGISTER_CATEGORY_DETAILS
{
    other,
    SupperMarket
}
