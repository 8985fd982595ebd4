/*
 * Shows one story, video or topic tile in a category list; FillData must be called after its
 * public fields are set. FillData can put a gift cover over the tile, gets the thumbnail from the
 * local cache or downloads it there, and marks the item learned from local progress. It also sets
 * the title. Thumbnails are stored under persistentDataPath with the item id added to the file
 * name, and OnDestroy frees the sprite and texture made from them. A tap records the selected id,
 * then opens the gift or starts the item through LoadCategoryItem, and the detail button asks
 * CategoryManager for the category detail.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.UI;
using TMPro;
using System.IO;

public class CategoryItem : MonoBehaviour
{
    public ProceduralImage imageStatus;
    public TMP_Text title;
    /// <summary>
    /// While this is true the tile shows a gift cover, and the first tap opens the gift instead of
    /// playing the item.
    /// </summary>
    public bool isUsingPresentImage;
    public List<Sprite> spriteStatusLearnedOrNot;
    public GameObject giftAnim;
    public ProceduralImage thumb;
    public int categoryId = -1;
    public string categoryTypeName = "";
    /// <summary>
    /// A value of -1 means unset: no thumbnail is fetched and no local completion is looked up.
    /// </summary>
    public int id = -1;
    public string itemName = "";
    public string urlImg = "";
    public int duration = -1;
    public bool isItemInAPIList = true;
    public int ctgType = -1;
    /// <summary>
    /// A value of 1 means learned, which switches the status sprite; it comes in with the data or
    /// is set by CheckAndCompareWithLocalPointItem.
    /// </summary>
    public int ctgStatus = -1;
    // The thumbnail's sprite made here, freed with its texture when the tile goes.
    private Sprite loadedSprite;

    private void OnDestroy()
    {
        // The check is true only if a thumbnail was loaded on this tile, so a tile without an
        // image frees nothing.
        if (loadedSprite)
        {
            Destroy(loadedSprite.texture);
            Destroy(loadedSprite);
        }
    }

    public void FillData()
    {
        if (isUsingPresentImage)
        {
            LoadPresentImage();
        }

        StartDownloadResources(urlImg);

        // Must run before the ctgStatus check below, so that an item completed only in local
        // progress also gets the learned sprite.
        CheckAndCompareWithLocalPointItem();

        if (ctgStatus == 1)
        {
            ChangeSpriteStatus();
        }

        if (title != null && !string.IsNullOrEmpty(itemName))
        {
            title.text = itemName;
        }
    }

    private void StartDownloadResources(string urlPart)
    {
        // Both a URL and an id are needed, because the id becomes part of the cached file name.
        if (!string.IsNullOrEmpty(urlPart) && id != -1)
        {
            string url = LocalPathUtils.domain + urlPart;
            // By default the cache path mirrors the URL's relative part; .png and .jpg names are
            // replaced by the id-suffixed name, and any other extension keeps this raw path.
            string localPath = Application.persistentDataPath + urlPart;
            string localFileName = CheckAndSetFileName(urlPart);
            if (!string.IsNullOrEmpty(localFileName))
            {
                localPath = Application.persistentDataPath + localFileName;
            }

            // A file's presence alone decides the choice: an existing file is read as it is and
            // never fetched again.
            if (!File.Exists(localPath))
            {
                StartCoroutine(SaveResourceFile(url, localPath));
            }
            else
            {
                LoadImageLocal(localPath);
            }
        }
    }

    private IEnumerator SaveResourceFile(string url, string localPath)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.disposeDownloadHandlerOnDispose = true;
            // The body is written straight to localPath, and the image is loaded from that file
            // only on success; a failed request's file is deleted, so the next load asks again.
            www.downloadHandler = new DownloadHandlerFile(localPath);
            yield return www.SendWebRequest();
            if (!www.isNetworkError && !www.isHttpError && www.isDone)
            {
                LoadImageLocal(localPath);
            }
            else if (File.Exists(localPath))
            {
                File.Delete(localPath);
            }
        }
    }

    private void LoadImageLocal(string localPath)
    {
        // The 1x1 texture is only a placeholder, because LoadImage replaces its size with the
        // decoded image's size.
        Texture2D texture = new Texture2D(1, 1);
        texture.LoadImage(File.ReadAllBytes(localPath));
        thumb.sprite = loadedSprite = texture.ToSprite();
    }

    private void LoadPresentImage()
    {
        if (isUsingPresentImage)
        {
            // Alpha 0 hides the tile's own image while the gift covers it; video and story tiles
            // also hide their title panel.
            GetComponent<Image>().color = new Color(255, 255, 255, 0);
            if (ctgType == (int) CTG_CATEGORIES_TYPE.VIDEO ||
                ctgType == (int) CTG_CATEGORIES_TYPE.STORY)
            {
                if (title != null)
                {
                    title.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        // Added as a child even when the check above is false. The Animator that
        // ShowGiftAnimAndDestroyIt later finds is looked up among this tile and its children.
        Instantiate(giftAnim, transform);
    }

    /// <summary>
    /// Minutes are not capped at 59: 125 gives "02:05" and 3725 gives "62:05".
    /// </summary>
    private string GetDurationString(int time)
    {
        int numberOfMinutes = time / 60;
        int numberOfSeconds = time % 60;

        string durationMinutes;
        if (numberOfMinutes < 10)
        {
            durationMinutes = "0" + numberOfMinutes;
        }
        else
        {
            durationMinutes = numberOfMinutes.ToString();
        }

        string durationSeconds;
        if (numberOfSeconds < 10)
        {
            durationSeconds = "0" + numberOfSeconds;
        }
        else
        {
            durationSeconds = numberOfSeconds.ToString();
        }

        return durationMinutes + ":" + durationSeconds;
    }

    public void OnClickItemButton()
    {
        // A story's tap is the selected story (the id the story's download reports), any other
        // tile's the selected video.
        if (ctgType == (int) CTG_CATEGORIES_TYPE.STORY)
            DataManager.Instance.babilalaCategoryConfig.idStorySelected = this.id;
        else
            DataManager.Instance.babilalaCategoryConfig.idVideoSelected = this.id;

        // The gift tap still records the selected id above, and clearing the flag first makes the
        // next tap play the item.
        if (isUsingPresentImage)
        {
            isUsingPresentImage = false;
            StartCoroutine(ShowGiftAnimAndDestroyIt());
        }
        else if (ctgType == (int) CTG_CATEGORIES_TYPE.VIDEO ||
                 ctgType == (int) CTG_CATEGORIES_TYPE.STORY)
        {
            if (ctgType == (int) CTG_CATEGORIES_TYPE.VIDEO)
            {
                UsingFirebaseAnalytic.instance.BabilalaCategoryPlayVideo();
            }
            else
            {
                UsingFirebaseAnalytic.instance.BabilalaCategoryPlayStory();
            }
            ((LoadCategoryItem)GameObject.FindObjectOfType(typeof(LoadCategoryItem))).LoadItem(id);
        }
    }

    public void OnClickShowFullDetailBtn()
    {   
        // Only video, story and topic tiles send a list event, but every type then calls
        // StartCallAPIDetail with this tile's category.
        switch (ctgType) {
            case (int)CTG_CATEGORIES_TYPE.VIDEO:
                UsingFirebaseAnalytic.instance.BabilalaCategoryVideoList();
                break;
            case (int)CTG_CATEGORIES_TYPE.STORY:
                UsingFirebaseAnalytic.instance.BabilalaCategoryStoryList();
                break;
            case (int)CTG_CATEGORIES_TYPE.TOPICS:
                UsingFirebaseAnalytic.instance.BabilalaCategoryTopicList();
                break;
        }
        GetComponentInParent<CategoryManager>().StartCallAPIDetail(categoryId, ctgType, categoryTypeName);
    }

    private string CheckAndSetFileName(string path)
    {
        if (path.EndsWith(".png"))
        {
            // The whole name is kept and the id added after a "_", so another file or id gives
            // another path; for example "a/img1.png" with id 7 becomes "a/img1_7.png".
            return (path.Substring(0, path.Length - 4) + "_" + id.ToString() + ".png");
        }
        else if (path.EndsWith(".jpg"))
        {
            return (path.Substring(0, path.Length - 4) + "_" + id.ToString() + ".jpg");
        }
        return "";
    }

    private IEnumerator ShowGiftAnimAndDestroyIt()
    {
        // The button is locked while the gift opens. The tile and title come back at 1.6 seconds,
        // and the animator object is destroyed at 2.6 seconds. With no Animator found, nothing
        // happens and the tile keeps what LoadPresentImage set.
        Animator giftAnimator = GetComponentInChildren<Animator>();
        if (giftAnimator != null)
        {
            GetComponent<Button>().interactable = false;
            giftAnimator.SetBool("isOpen", true);
            Destroy(giftAnimator.gameObject, 2.6f);

            yield return new WaitForSeconds(1.6f);

            GetComponent<Image>().color = new Color(255, 255, 255, 1);
            if (ctgType == (int) CTG_CATEGORIES_TYPE.VIDEO ||
                ctgType == (int) CTG_CATEGORIES_TYPE.STORY)
            {
                if (title != null)
                {
                    title.transform.parent.gameObject.SetActive(true);
                }
            }

            GetComponent<Button>().interactable = true;
        }
    }

    private void CheckAndCompareWithLocalPointItem()
    {
        // A status already set to learned is kept; otherwise the id is matched against the locally
        // completed step ids.
        if (ctgStatus == 1)
        {
            return;
        }

        if (id != -1 && CategoryPointData.idStepCompleted.Exists(x => x == id))
        {
            ctgStatus = 1;
        }
    }

    public void ChangeSpriteStatus()
    {
        // Only the second sprite, the learned one, is ever used, so the list needs at least two
        // entries.
        if (imageStatus != null && spriteStatusLearnedOrNot[1] != null)
        {
            imageStatus.sprite = spriteStatusLearnedOrNot[1];
        }
    }
}
