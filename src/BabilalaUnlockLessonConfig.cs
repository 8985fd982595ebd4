using System;
using System.Collections.Generic;

/// <summary>
/// The English units open without VIP, one entry per level. DataManager.Start creates the entries
/// for levels 1 to 5 and getConfig (LIST_UNIT_UNLOCK_LV1..LV5) fills their unit lists.
/// </summary>
[Serializable]
public class BabilalaUnlockLessonConfig
{
    public List<InfoUnlockUnitConfig> infoUnlockLessonConfigs = new List<InfoUnlockUnitConfig>();
}
