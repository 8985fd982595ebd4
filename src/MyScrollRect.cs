namespace UnityEngine.UI
{
    /// <summary>
    /// The app's own scroll view: a ScrollRect that the Benefit panel and the repeating
    /// background reach by this name.
    /// </summary>
    public class MyScrollRect : ScrollRect
    {
    }
}
