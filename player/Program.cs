// The start: does the engine host's part. It fills the scene table (scenes themselves are not
// written), loads scene_hotupdate and then runs the game's frames on typed commands, one a line:
//   show | click PATH | drag [PATH] x1 y1 x2 y2 | wait SECONDS | quit
// `--bundles URL` starts in AssetBundle mode against a CDN at URL (see stubs/cdn).
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string bundles = null;
        for (int i = 0; i < args.Length - 1; i++)
            if (args[i] == "--bundles") bundles = args[i + 1];
        Boot(bundles);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            Console.WriteLine(Execute(line).TrimEnd('\n'));
            if (line == "quit") return 0;
        }
        Execute("quit");
        return 0;
    }

    /// <summary>Fills the scene table and loads the first scene.</summary>
    public static void Boot(string bundlesUrl)
    {
        EngineHost.Scenes[Scenes.HotUpdate] = () =>
        {
            var app = new GameObject("App");
            app.SetActive(false);
            app.AddComponent<App>().AssetsLoadType = bundlesUrl == null ? AssetsLoadType.Resources : AssetsLoadType.AssetBundle;
            app.SetActive(true);
            var hotUpdate = new GameObject("HotUpdate");
            hotUpdate.SetActive(false);
            var component = hotUpdate.AddComponent<HotUpdate>();
            if (bundlesUrl != null) component.hotUpdateUrl = bundlesUrl.TrimEnd('/');
            hotUpdate.SetActive(true);
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/prefab_ui_hotupdatepanel"));
        };
        EngineHost.Scenes[Scenes.Splash] = () => new GameObject("GameManager").AddComponent<GameManager>();
        // The 3D backgrounds of these scenes hold nothing of the game's code.
        EngineHost.Scenes[Scenes.Loading] = () => { };
        EngineHost.Scenes[Scenes.Menu] = () => { };
        EngineHost.Scenes[Scenes.Game] = () => { };
        SceneManager.LoadScene(Scenes.HotUpdate);
        EngineHost.Step();
    }

    /// <summary>Runs one command and returns what it printed; an unknown command or path is an error line.</summary>
    public static string Execute(string line)
    {
        var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "show":
                    return EngineHost.Render();
                case "click" when words.Length == 2:
                    return EngineHost.Click(words[1]);
                case "drag" when words.Length == 5 || words.Length == 6:
                    int n = words.Length - 4;
                    Func<int, float> at = i => float.Parse(words[n + i], CultureInfo.InvariantCulture);
                    return EngineHost.Drag(words.Length == 6 ? words[1] : null, new Vector2(at(0), at(1)), new Vector2(at(2), at(3)));
                case "wait" when words.Length == 2:
                    float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
                    EngineHost.Run(seconds);
                    return "waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s";
                case "quit":
                    EngineHost.Quit();
                    return "bye";
            }
        }
        catch (FormatException)
        {
        }
        return "error: unknown command: " + line;
    }
}
