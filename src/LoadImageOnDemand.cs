using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
public class LoadImageOnDemand : MonoBehaviour
{
    public string path;

    ProceduralImage proceduralImage;
    Image image;
    // The sprite LoadImage made last, freed with its texture when it is dropped.
    Sprite loadedSprite;

    private void OnEnable()
    {
    } 
    
    /// <summary>
    /// Drops the sprite when the object is disabled and frees it with its texture. LoadImage must
    /// be called again to show the image.
    /// </summary>
    private void OnDisable()
    {
        if (image)
        {
            image.sprite = null;
        }
        else if(proceduralImage)
        {
            proceduralImage.sprite = null;
        }
        if (loadedSprite)
        {
            Destroy(loadedSprite.texture);
            Destroy(loadedSprite);
        }
    }

    public void LoadImage()
    {
        Debug.Log("path : " + path);
        
        // A null or empty path does nothing. A missing file makes ReadAllBytes throw, and nothing
        // catches it here.
        if (path != null && !string.IsNullOrEmpty(path))
        {
            // The 1×1 size is replaced by the file's size. Passing true frees the CPU-side pixel
            // copy after upload.
            var tex = new Texture2D(1, 1);
            tex.LoadImage(File.ReadAllBytes(path), true);
            // A sprite from an earlier call is replaced, so it is freed with its texture.
            if (loadedSprite)
            {
                Destroy(loadedSprite.texture);
                Destroy(loadedSprite);
            }
            // Image takes priority over ProceduralImage when both exist.
            if (TryGetComponent<Image>(out image))
            {
                image.sprite = loadedSprite = tex.ToSprite();
            } 
            else if (TryGetComponent<ProceduralImage>(out proceduralImage))
            {
                proceduralImage.sprite = loadedSprite = tex.ToSprite();
            }
            
            Debug.Log("Load done");
        }
    }
}
