using System;
using UnityEngine.SceneManagement;
using UnityStub;

namespace Start
{
    /// <summary>
    /// The start: registers the scenes, creates the objects the app keeps across scenes, loads the
    /// scene named on the command line and runs the player on the typed commands of standard input.
    /// Settings come from the environment: API_HOST (where the app's *.example hosts go) and
    /// PERSISTENT_DATA_PATH (the app's data folder).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project src -- SCENE   (scenes: " + string.Join(", ", Scenes.Names) + ")");
                return 1;
            }
            Scenes.Register();
            Scenes.CreatePersistent();
            SceneManager.LoadScene(args[0]);
            Player.Run(Console.In);
            return 0;
        }
    }
}
