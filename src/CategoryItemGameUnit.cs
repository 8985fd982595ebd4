/*
 * Shows one game tile: Start fetches its thumbnail, so urlImg and id must be set before the first
 * frame. A cached file is decoded from persistentDataPath. Otherwise the image is downloaded as a
 * texture, shown, and saved as PNG bytes for next time. OnDestroy frees the sprite and texture
 * made here. A tap stops free users who have no games left today; otherwise it records the
 * selected game and loads it through LoadCategoryItem with its platform id.
 */
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI.ProceduralImage;
using TMPro;

public class CategoryItemGameUnit : MonoBehaviour
{
    public int categoryId = -1;
    public int ctgType = -1;
    public int id = -1;
    public int platform_Id = -1;
    public string urlImg = "";
    public string gameName = "";
    public ProceduralImage thumb;
    public TMP_Text title;
    // The thumbnail's sprite made here, freed with its texture when the tile goes.
    private Sprite loadedSprite;
    /// <summary>
    /// Runs once, so changing urlImg later does not fetch a new thumbnail.
    /// </summary>
    private void Start()
    {
        StartDownloadResources(urlImg);
    }

    private void OnDestroy()
    {
        if (loadedSprite)
        {
            Destroy(loadedSprite.texture);
            Destroy(loadedSprite);
        }
    }

    public void SetName(string _name)
    {
        if(!string.IsNullOrEmpty(_name))
        {
            gameName = _name;
            title.text = gameName;
        }
    }

    private void StartDownloadResources(string urlPart)
    {
        if (!string.IsNullOrEmpty(urlPart) && id != -1)
        {
            string url = LocalPathUtils.domain + urlPart;
            // The "ab" suffix from CheckAndSetFileName keeps game thumbnails apart from
            // CategoryItem's files for the same image and id.
            string localPath = Application.persistentDataPath + urlPart;
            string localFileName = CheckAndSetFileName(urlPart);
            if (!string.IsNullOrEmpty(localFileName))
            {
                localPath = Application.persistentDataPath + localFileName;
            }


            if (!File.Exists(localPath))
            {
                StartCoroutine(SaveResourceFile(url, localPath));
            }
            else
            {
                // A read failure is only logged, and the tile is left without a thumbnail.
                try
                {
                    LoadImageLocal(localPath);
                }
                catch (System.Exception)
                {
                    Debug.Log("Load image local failed: " + localPath);
                }
                
            }
        }
    }

    private IEnumerator SaveResourceFile(string url, string localPath)
    {
        // The request decodes the body into a texture. On failure only the error is logged and no
        // file is written, so the next Start tries again.
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();

            if (!www.isDone || www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Texture myTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;
                Sprite mySprite = Sprite.Create(myTexture as Texture2D, new Rect(0, 0, myTexture.width, myTexture.height), Vector2.one / 2);
                // The texture is re-encoded as PNG whatever the source was, even when the cache
                // name ends in .jpg.
                Define.SaveImage(localPath, (myTexture as Texture2D).EncodeToPNG());
                thumb.sprite = loadedSprite = mySprite;
            }
        }
    }

    private void LoadImageLocal(string localPath)
    {
        if (File.Exists(localPath))
        {
            Texture2D texture = new Texture2D(8, 8);
            // A sprite is made only if the bytes decode; otherwise the thumbnail stays unchanged.
            if (texture.LoadImage(File.ReadAllBytes(localPath)))
            {
                thumb.sprite = loadedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 1);
            }
        }
    }

    private string CheckAndSetFileName(string path)
    {
        if (path.EndsWith(".png"))
        {
            // The whole name is kept, as in CategoryItem: "g/pic1.png" with id 3 becomes
            // "g/pic1_3ab.png".
            return (path.Substring(0, path.Length - 4) + "_" + id.ToString() + "ab.png");
        }
        else if (path.EndsWith(".jpg"))
        {
            return (path.Substring(0, path.Length - 4) + "_" + id.ToString() + "ab.jpg");
        }
        return "";
    }
    public void OnClickItemGame()
    {
        // Check free game
        if (Define.isUserFree() && DataManager.Instance.babilalaCategoryConfig.categoryGamePerDay == 0)
        {
            // Nothing is selected or loaded in this case; the return leaves the current selection
            // as it was.
            GameObject.FindObjectOfType<CategoryManager>().ShowPanelOutOfFreeCategory();
            return;
        }
        // The game download's analytics later read this id as PartId, so it is set before the load
        // starts.
        DataManager.Instance.babilalaCategoryConfig.idGameSelected = this.id;
        UsingFirebaseAnalytic.instance.BabilalaCategoryPlayGame();
        ((LoadCategoryItem)GameObject.FindObjectOfType(typeof(LoadCategoryItem))).LoadItem(id, platform_Id);
    }
}
