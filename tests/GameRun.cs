using System.Diagnostics;
using System.Text.Json.Nodes;

/// <summary>
/// Plays the game as a player does: the player program in its own process (the engine is static,
/// as Unity is), commands on its input, a save folder of its own.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "dino-test-" + Guid.NewGuid().ToString("N"));
    public string Bundles;
    public string Channel;

    public GameRun() { Directory.CreateDirectory(SaveDir); }

    /// <summary>Starts the game, runs the commands (then quit) and returns each command's answer.</summary>
    public string[] Play(params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "player.dll") + "\"" + (Bundles != null ? " --bundles " + Bundles : ""))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = SaveDir;
        if (Channel != null) info.Environment["AD_CHANNEL"] = Channel;
        using var p = Process.Start(info);
        var stderr = p.StandardError.ReadToEndAsync();
        foreach (var c in commands) p.StandardInput.WriteLine(c);
        p.StandardInput.WriteLine("quit");
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Log = stderr.Result;
        Assert.True(p.ExitCode == 0, "player exited " + p.ExitCode + "\n" + Log);
        return ("\n" + output).Split("\n> ").Skip(1).Select(b => b.Substring(b.IndexOf('\n') + 1)).ToArray();
    }

    /// <summary>What the game wrote to its log (standard error) in the last run.</summary>
    public string Log { get; private set; }

    public JsonObject Save => JsonNode.Parse(File.ReadAllText(Path.Combine(SaveDir, "SaveFile.es3"))).AsObject();

    /// <summary>Edits the save between two runs.</summary>
    public void EditSave(Action<JsonObject> edit)
    {
        var save = Save;
        edit(save);
        File.WriteAllText(Path.Combine(SaveDir, "SaveFile.es3"), save.ToJsonString());
    }

    /// <summary>A save past the tutorial (first run makes it), with the given coins and cards.</summary>
    public void FinishedGuide(int coins, params int[] cards)
    {
        Play("wait 8");
        EditSave(s =>
        {
            s["GuideIndex"] = 24;
            s["Coin"] = coins;
            var counts = new int[80];
            foreach (int c in cards) counts[c]++;
            s["DinosaurCardCount"] = new JsonArray(counts.Select(c => (JsonNode)c).ToArray());
        });
    }

    /// <summary>The line of a rendered screen whose object path ends with the given names.</summary>
    public static string Line(string screen, string name) =>
        screen.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith(name + " ") || l.Trim() == name);

    public void Dispose()
    {
        try { Directory.Delete(SaveDir, true); } catch (IOException) { }
    }
}
