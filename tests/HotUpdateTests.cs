/*
 * Runs launches against a local CDN script and checks what the hot update leaves in the save's
 * bundles folder. Cdn starts the script once for the whole class. The script serves the version
 * file, whose CRLF-separated lines hold a path and its md5 joined by '|', and the bundles. Each
 * test points GameRun.Bundles at the CDN root or at a subfolder. The tests cover a first download,
 * downloading only what differs, and failures that leave local files as they were.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;

/// <summary>The CDN stand-in (stubs/cdn/cdn.sh) on a free loopback port, for the tests of this class.</summary>
public sealed class Cdn : IDisposable
{
    public readonly string Url, Www;
    readonly Process process;
    readonly HttpClient client = new HttpClient();

    public Cdn()
    {
        // Port 0 lets the system choose a free port, which is read back and passed to the script
        // after the listener stops.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port;
        // Walks up from the test binaries to the folder holding stubs/cdn/cdn.sh, which becomes
        // the script's working directory.
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs/cdn/cdn.sh"))) dir = Path.GetDirectoryName(dir);
        Www = Path.Combine(dir, "stubs/cdn/www");
        process = Process.Start(new ProcessStartInfo("bash", "stubs/cdn/cdn.sh " + port) { WorkingDirectory = dir });
        // Polls versionfile.txt every 100 ms until it answers. The filter lets the exception
        // through once 60 seconds pass or the script exits, so a failed start fails the fixture
        // instead of hanging.
        for (var until = DateTime.UtcNow.AddSeconds(60); ; Thread.Sleep(100))
        {
            try { Get("versionfile.txt"); break; }
            catch (Exception) when (DateTime.UtcNow < until && !process.HasExited) { }
        }
    }

    /// <summary>
    /// Blocks on the download, and an HTTP error status throws, wrapped in an AggregateException by
    /// Result.
    /// </summary>
    public byte[] Get(string path) => client.GetByteArrayAsync(Url + "/" + path).Result;

    /// <summary>
    /// Kill(true) ends the script's whole process tree, so nothing it started outlives the tests.
    /// </summary>
    public void Dispose() { process.Kill(true); process.WaitForExit(); }
}

/// <summary>
/// IClassFixture gives all tests of this class one shared Cdn, disposed after the last test.
/// </summary>
public class HotUpdateTests : IClassFixture<Cdn>
{
    readonly Cdn cdn;
    public HotUpdateTests(Cdn cdn) { this.cdn = cdn; }

    [Fact]
    public void FirstLaunchDownloadsTheBundlesAndLaterLaunchesReadTheirDataFromThem()
    {
        using var game = new GameRun { Bundles = cdn.Url };
        // At 0.25 s the hot update panel is up with its slider full, and by 10 s the menu shows.
        var answers = game.Play("wait 0.25", "show", "wait 10", "show");
        Assert.Contains("prefab_ui_hotupdatepanel", answers[1]);
        Assert.Contains("slider <1.00>", answers[1]);
        Assert.Contains("gold \"100\"", answers[3]);
        string data = Path.Combine(game.SaveDir, "bundles", "data.unity3d");
        Assert.Equal(cdn.Get("bundles/data.unity3d"), File.ReadAllBytes(data));
        Assert.Equal(cdn.Get("bundles/UI.unity3d"), File.ReadAllBytes(Path.Combine(game.SaveDir, "bundles", "UI.unity3d")));

        // The next launch reads the bundles it has: a head named only in the saved bundle shows.
        using (var zip = ZipFile.Open(data, ZipArchiveMode.Update))
        {
            // Rewrites data_ui.json inside the saved zip so its head names start with
            // bundle_head_, a name found only in this local copy.
            var entry = zip.GetEntry("data/data_ui.json");
            string json;
            using (var r = new StreamReader(entry.Open())) json = r.ReadToEnd();
            // Deleting and recreating the entry replaces its whole text.
            entry.Delete();
            using (var w = new StreamWriter(zip.CreateEntry("data/data_ui.json").Open())) w.Write(json.Replace("ui_head_", "bundle_head_"));
        }
        Assert.Contains("head [bundle_head_", game.Play("wait 10", "show")[1]);
    }

    [Fact]
    public void OnlyFilesWhoseMd5DiffersFromTheCdnAreDownloaded()
    {
        using var game = new GameRun { Bundles = cdn.Url };
        string bundles = Path.Combine(game.SaveDir, "bundles");
        Directory.CreateDirectory(bundles);
        // data.unity3d matches the CDN and gets an old timestamp, UI.unity3d differs, and
        // old.unity3d is not on the CDN.
        File.WriteAllBytes(Path.Combine(bundles, "data.unity3d"), cdn.Get("bundles/data.unity3d"));
        File.WriteAllText(Path.Combine(bundles, "UI.unity3d"), "an older bundle");
        File.WriteAllText(Path.Combine(bundles, "old.unity3d"), "a bundle the CDN no longer serves");
        File.WriteAllText(Path.Combine(bundles, "bundles"), "a stale file without an extension");
        var old = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        File.SetLastWriteTimeUtc(Path.Combine(bundles, "data.unity3d"), old);

        Assert.Contains("gold \"100\"", game.Play("wait 10", "show")[1]);
        // The unchanged timestamp shows the matching file was not rewritten.
        Assert.Equal(old, File.GetLastWriteTimeUtc(Path.Combine(bundles, "data.unity3d")));
        Assert.Equal(cdn.Get("bundles/UI.unity3d"), File.ReadAllBytes(Path.Combine(bundles, "UI.unity3d")));
        // A local bundle missing from the version file is deleted.
        Assert.False(File.Exists(Path.Combine(bundles, "old.unity3d")));
    }

    [Fact]
    public void AFailedVersionFileOrDownloadLeavesTheLocalBundlesAsTheyAre()
    {
        // /broken lists UI.unity3d under another md5 but serves no bundles; /missing serves nothing.
        Directory.CreateDirectory(Path.Combine(cdn.Www, "broken"));
        // Lines are split on CRLF, and the UI line's second '|' field, its md5, is swapped for 32
        // zeros.
        string list = File.ReadAllText(Path.Combine(cdn.Www, "versionfile.txt"));
        string ui = list.Split("\r\n").First(l => l.StartsWith("bundles/UI.unity3d|")).Split('|')[1];
        File.WriteAllText(Path.Combine(cdn.Www, "broken", "versionfile.txt"), list.Replace(ui, new string('0', 32)));
        // /broken fails at the bundle download and /missing fails at the version file itself.
        foreach (string url in new[] { cdn.Url + "/broken", cdn.Url + "/missing" })
        {
            using var game = new GameRun { Bundles = url };
            string bundles = Path.Combine(game.SaveDir, "bundles");
            Directory.CreateDirectory(bundles);
            foreach (string name in new[] { "data.unity3d", "UI.unity3d" })
                File.WriteAllBytes(Path.Combine(bundles, name), cdn.Get("bundles/" + name));
            Assert.Contains("gold \"100\"", game.Play("wait 10", "show")[1]);
            // UI.unity3d keeps the real CDN bytes written above, and the game still reaches the
            // menu.
            Assert.Equal(cdn.Get("bundles/UI.unity3d"), File.ReadAllBytes(Path.Combine(bundles, "UI.unity3d")));
        }
    }
}
