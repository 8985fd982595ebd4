using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace LobbyGame
{
    /// <summary>
    /// Builds a lobby game from its pack, as the lessons build a step from theirs: the pack is
    /// downloaded once into the data folder, and its "LorrorixGame" asset (a prefab carrying an
    /// ILorrorixGame) is placed under the game root.
    /// </summary>
    public class LorrorixGameLoader
    {
        public static LorrorixGameLoader Instance { get; } = new LorrorixGameLoader();

        public async UniTask<ILorrorixGame> LoadGame(string path, int version, eGamePlatform platform, Transform parent)
        {
            string localPath = Path.Combine(Application.persistentDataPath, "LobbyGames", Path.GetFileName(path));
            if (!File.Exists(localPath))
            {
                await Downloader.Instance.DownloadFile(path, localPath, null, null, 0);
            }
            AssetBundle bundle = AssetBundle.LoadFromFile(localPath);
            GameObject prefab = bundle != null ? bundle.LoadAsset<GameObject>("LorrorixGame") : null;
            if (prefab == null)
            {
                Debug.LogError("lobby game pack " + path + " (" + platform + ", v" + version + ") has no LorrorixGame");
                return null;
            }
            GameObject game = Object.Instantiate(prefab, parent);
            game.name = Path.GetFileNameWithoutExtension(path);
            return game.GetComponent<ILorrorixGame>();
        }
    }
}
