using System.Collections.Generic;

/// <summary>
/// The parts of the English free-trial lesson (L1U01B01), collected when its part list loads
/// (APIRequest.GetListPart), with which one is first and which last.
/// </summary>
public static class TrialPartID
{
    public static List<TrialPartData> trialPartIDs = new List<TrialPartData>();

    /// <summary>Forgets the trial parts (at logout).</summary>
    public static void ClearL1ListParts()
    {
        trialPartIDs.Clear();
    }
}
