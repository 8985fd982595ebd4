using UnityEngine;

/// <summary>
/// Builds the big games (platform 200 and up) from their packs: the pack's "BigGame" asset,
/// whose prefab carries an IBigGame.
/// </summary>
public class GameLoader
{
    public static GameLoader Instance { get; } = new GameLoader();

    public AssetBundle GetAssetBundle(string path)
    {
        return AssetBundle.LoadFromFile(path);
    }

    public IBigGame LoadGame(AssetBundle bundle, eGamePlatform platform, Transform parent)
    {
        GameObject prefab = bundle.LoadAsset<GameObject>("BigGame");
        GameObject game = Object.Instantiate(prefab, parent);
        game.name = "BigGame" + (int)platform;
        return game.GetComponent<IBigGame>();
    }
}
