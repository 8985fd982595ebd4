namespace UnityEngine.UI
{
    /// <summary>
    /// The app's scroll view: a ScrollRect the home list and the registration panel use by this
    /// name (the background follows its horizontal position; the panel turns its vertical scroll
    /// off and on).
    /// </summary>
    public class MyScrollRect : ScrollRect
    {
    }
}
