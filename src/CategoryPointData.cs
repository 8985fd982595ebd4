using System.Collections.Generic;

/// <summary>
/// The category items played to the end in this session (the tiles show them as learned even
/// before the server's list says so).
/// </summary>
public static class CategoryPointData
{
    public static List<int> idStepCompleted = new List<int>();
}
