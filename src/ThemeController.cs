using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The event theme (holiday look) of the app. getConfig's THEME_EVENT names the theme and turns
/// theming on; GetThemeEvent then fetches that theme's assets description from the server into
/// APIRequest.themeInApp. One instance lives for the whole session; it is created on first use if
/// the scene has none.
/// </summary>
public class ThemeController : MonoBehaviour
{
    private static ThemeController instance;

    public static ThemeController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ThemeController>();
                if (instance == null)
                {
                    var go = new GameObject("ThemeController");
                    instance = go.AddComponent<ThemeController>();
                    DontDestroyOnLoad(go);
                }
            }
            return instance;
        }
    }

    /// <summary>Name of the theme the server chose (THEME_EVENT).</summary>
    public string mCurrentThemeName;

    /// <summary>Whether the screens use the event theme.</summary>
    public bool mIsUsingTheme;

    /// <summary>The theme's textures, by address, once downloaded.</summary>
    private readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

    /// <summary>The description of the fetched theme; null before.</summary>
    public ThemeConfigObject MConfigObject => APIRequest.instance?.themeInApp?.data;

    /// <summary>True once theming is on and the theme's textures are downloaded.</summary>
    public bool IsThemePrepare()
    {
        return mIsUsingTheme && MConfigObject?.bgFolder != null && textures.ContainsKey(MConfigObject.bgFolder.bg_Home_long ?? "");
    }

    /// <summary>The downloaded texture of that address; null when it is not there.</summary>
    public Texture LoadTexture(string address)
    {
        return address != null && textures.TryGetValue(address, out var texture) ? texture : null;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Starts fetching the current theme. Nothing happens while theming is off or no theme is
    /// named; the returned coroutine is null then.
    /// </summary>
    public Coroutine GetThemeEvent()
    {
        if (!mIsUsingTheme || string.IsNullOrEmpty(mCurrentThemeName))
        {
            return null;
        }
        return StartCoroutine(DownloadThemeEvent(mCurrentThemeName));
    }

    private IEnumerator DownloadThemeEvent(string themeName)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_THEME, form))
        {
            www.SetRequestHeader("theme", themeName);
            www.timeout = 20;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_GET_THEME);
                yield break;
            }

            // A theme renamed while the request ran is left for the next call.
            if (!themeName.Equals(mCurrentThemeName) || APIRequest.instance == null)
            {
                yield break;
            }

            try
            {
                APIRequest.instance.themeInApp = JsonConvert.DeserializeObject<ThemeResponse>(www.downloadHandler.text);
            }
            catch (JsonException e)
            {
                Debug.Log("Theme unreadable: " + e.Message);
                yield break;
            }
        }

        string background = MConfigObject?.bgFolder?.bg_Home_long;
        if (string.IsNullOrEmpty(background)) yield break;
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(background))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + background);
                yield break;
            }
            textures[background] = DownloadHandlerTexture.GetContent(www);
        }
    }
}
