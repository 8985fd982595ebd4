using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the materials of the scene's renderers off the deprecated legacy shaders (which newer
/// engines no longer draw) onto Sprites/Default, one renderer per frame.
/// </summary>
public class MaterialUpdater
{
    public IEnumerator UpdateDeprecatedMaterials()
    {
        foreach (Renderer renderer in Object.FindObjectsOfType<Renderer>(true))
        {
            if (!renderer) continue;
            foreach (Material material in renderer.sharedMaterials)
            {
                if (material != null && material.shader != null && material.shader.name.StartsWith("Legacy Shaders/"))
                {
                    material.shader = Shader.Find("Sprites/Default");
                }
            }
            yield return null;
        }
    }
}
