using System;
using System.Collections.Generic;

/// <summary>
/// Scores of the lesson being played, keyed by id as text: the score of each part and of each
/// lesson. Example: part 57 scored 80 is dicTotalPart["57"] = 80.
/// </summary>
[Serializable]
public class BabilalaDictionary
{
    public Dictionary<string, float> dicTotalPart = new Dictionary<string, float>();
    public Dictionary<string, float> dicTotalLesson = new Dictionary<string, float>();
}
