using System;
using System.Collections.Generic;

/// <summary>
/// The unit ids of one English level that are open without VIP.
/// </summary>
[Serializable]
public class InfoUnlockUnitConfig
{
    public int level;
    public List<int> unitUnlocks = new List<int>();
}
