using System;

/// <summary>
/// Settings of the test (lab) build. Nothing in the app reads a member of it yet: the switch to the
/// lab server itself is LocalPathUtils.SetAPIForServerLab.
/// </summary>
[Serializable]
public class BabilalaConfigLAB
{
}
