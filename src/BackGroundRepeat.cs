/*
 * Scrolls a mesh's texture sideways in step with a scroll list, giving a slower-moving background,
 * and swaps that texture for the active theme's long home background once at start. Awake must run
 * first so the material exists before Start wires the scroll listener and fires the theme event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BackGroundRepeat : MonoBehaviour
{
    public MyScrollRect scrollHorizontal;
    public float SlowBG = 5f;
    Material mat;
    private UnityEvent changeTheme = new UnityEvent();

    private void Awake()
    {
        mat = GetComponent<MeshRenderer>().material;
    }

    // Start is called before the first frame update
    void Start()
    {
        scrollHorizontal.onValueChanged.AddListener(RepeatBG);
        changeTheme.AddListener(OnUpdateTheme);
        changeTheme?.Invoke();
    }
    void RepeatBG(Vector2 value)
    {
        Vector2 offset = mat.mainTextureOffset;
        // The background moves SlowBG times slower than the list.
        offset.x = (scrollHorizontal.horizontalNormalizedPosition - 0.41f) / SlowBG;
        mat.mainTextureOffset = offset;
    }

    private void OnUpdateTheme()
    {
        if(ThemeController.Instance.IsThemePrepare())
        {
            Texture textureByTheme = ThemeController.Instance.LoadTexture(
                ThemeController.Instance.MConfigObject.bgFolder.bg_Home_long);
            if (textureByTheme)
            {
                mat.mainTexture = textureByTheme;
            }    
        }
    }

    private void OnDestroy()
    {
        changeTheme?.RemoveAllListeners();
    }
}
