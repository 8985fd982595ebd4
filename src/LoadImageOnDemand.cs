using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
public class LoadImageOnDemand : MonoBehaviour
{
    public string path;

    ProceduralImage proceduralImage;
    Image image;

    private void OnEnable()
    {
    } 
    
    /// <summary>
    /// Drops the sprite reference when the object is disabled. LoadImage must be called again to
    /// show the image.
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
            // Image takes priority over ProceduralImage when both exist.
            if (TryGetComponent<Image>(out image))
            {
                image.sprite = tex.ToSprite();
            } 
            else if (TryGetComponent<ProceduralImage>(out proceduralImage))
            {
                proceduralImage.sprite = tex.ToSprite();
            }
            
            Debug.Log("Load done");
        }
    }
}
