using System;
using System.Collections.Generic;

/// <summary>
/// The state of level 1 (the free-trial lessons) for the part being played, and the level-1 lists
/// that getConfig sends.
/// </summary>
[Serializable]
public class BabilalaL1Config
{
    public bool isLession123FreeTrial;
    public bool isL1;
    public bool isL2;
    public bool isL3;
    public bool isInFirstPart;

    /// <summary>
    /// CONFIG_LIST_PART_CLASSIFY_MATH / _ENGLISH: parts whose activities depend on the age type, so
    /// their activity list is always fetched again with the ageType header.
    /// </summary>
    public List<int> listPartClassifyMath = new List<int>();
    public List<int> listPartClassifyEnglish = new List<int>();

    /// <summary>MICRO_PERMISSION_PART / _L1NEW: parts that do not ask for the microphone.</summary>
    public List<string> skipMicroPermissionParts = new List<string>();
    public List<string> skipMicroPermissionPartsL1New = new List<string>();

    /// <summary>
    /// LIST_LESSONID_FOR_L1NEW: the lesson ids of the new level 1, in order. The first one is the
    /// free-trial lesson (Define.isCompleteFreeTrialLesson).
    /// </summary>
    public List<string> listLessonIDForL1New = new List<string>();
}
