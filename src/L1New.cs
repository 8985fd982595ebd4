/// <summary>
/// The new level 1 (free-trial flow). Turned on when an account is created on the new flow
/// (APIRequest.ApiCreateNewUser).
/// </summary>
public static class L1New
{
    public static bool isOn;
}
