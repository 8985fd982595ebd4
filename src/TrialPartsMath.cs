using System.Collections.Generic;

/// <summary>
/// The parts of the Math free-trial lesson (L1U01B01), collected when its part list loads
/// (APIRequest.GetListPartMath), with which one is first and which last.
/// </summary>
public static class TrialPartsMath
{
    public static List<TrialPartData> trialPartsMathInfo = new List<TrialPartData>();

    /// <summary>Forgets the Math trial parts (at logout).</summary>
    public static void ClearListPartsInL1Math()
    {
        trialPartsMathInfo.Clear();
    }
}
