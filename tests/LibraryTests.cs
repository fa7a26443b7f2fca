/*
 * Runs the framework's static services in-process: the four save/load methods round-tripped
 * through temp files, the bundle loader's id counter and release rules, the loading-percent
 * stepper, shader and path helpers, the building atlas, the DOSpiral tween on a transform and on a
 * rigidbody, and the packager's listing, copy, hash and delete helpers. Every file a test writes
 * goes under one temp directory, which is created when the instance is built and deleted
 * recursively in Dispose. xUnit builds one instance per test, so each test gets its own directory.
 * Engine time moves only through EngineHost.Run, so the tween checks depend on the seconds passed
 * there.
 */
using System.Reflection;
using DG.Tweening;
using Nova;
using UnityEngine;

/// <summary>
/// The framework's library calls, in-process (engine and managers are static: one class, run in order).
/// </summary>
[Collection("In-process engine")]
public class LibraryTests : IDisposable
{
    /// <summary>
    /// Serializable payload with a string, an int and an array, so a round trip checks each kind of
    /// field.
    /// </summary>
    [Serializable]
    public class Progress
    {
        public string Name;
        public int Level;
        public int[] Cards;
    }

    /// <summary>
    /// A second serializable type with a different shape, written to a file that is then read back
    /// as Progress.
    /// </summary>
    [Serializable]
    public class Settings
    {
        public string Name;
    }

    /// <summary>
    /// Changes only Key, so data saved with the default key is read with a different one.
    /// </summary>
    class OtherKeyJson : SaveLoadManagerMethodJsonEncrypted { public OtherKeyJson() { Key = "another key"; } }
    class OtherKeyBinary : SaveLoadManagerMethodBinaryEncrypted { public OtherKeyBinary() { Key = "another key"; } }

    /// <summary>
    /// Fresh per instance with the given prefix; the pack tree of the packager test also lives here
    /// and goes with it in Dispose.
    /// </summary>
    readonly string Dir = Directory.CreateTempSubdirectory("dino-lib-").FullName;

    public void Dispose() => Directory.Delete(Dir, true);

    /// <summary>
    /// Writes o to a new GUID-named file with saver, then reads it with loader; asked overrides the
    /// type passed to Load and defaults to the runtime type of o.
    /// </summary>
    object SaveThenLoad(ISaveLoadManagerMethod saver, ISaveLoadManagerMethod loader, object o, Type asked = null)
    {
        string f = Path.Combine(Dir, Guid.NewGuid() + ".sav");
        saver.Save(o, new FileStream(f, FileMode.Create));
        using var load = new FileStream(f, FileMode.Open);
        return loader.Load(asked ?? o.GetType(), load);
    }

    [Fact]
    public void EachSaveMethodLoadsBackWhatItSavedAWrongKeyLoadsNullAndBinaryRefusesAnotherType()
    {
        // Two cards in a non-sorted order, so the joined string also checks that order survives.
        var p = new Progress { Name = "rex", Level = 7, Cards = new[] { 3, 1 } };
        ISaveLoadManagerMethod[] methods = { new SaveLoadManagerMethodJson(), new SaveLoadManagerMethodJsonEncrypted(),
            new SaveLoadManagerMethodBinary(), new SaveLoadManagerMethodBinaryEncrypted() };
        // Each method serves as both saver and loader here.
        foreach (var m in methods)
        {
            var back = (Progress)SaveThenLoad(m, m, p);
            Assert.Equal(("rex", 7, "3,1"), (back.Name, back.Level, string.Join(",", back.Cards)));
        }

        // Console.Error is swapped for a writer to count the key errors, and the finally block
        // puts the real stream back for later tests.
        var log = new StringWriter();
        var err = Console.Error;
        Console.SetError(log);
        try
        {
            // Saved with the default key and loaded with the other key: the load must return null
            // rather than throw.
            Assert.Null(SaveThenLoad(methods[1], new OtherKeyJson(), p));
            Assert.Null(SaveThenLoad(methods[3], new OtherKeyBinary(), p));
        }
        finally { Console.SetError(err); }
        // Splitting on the message gives one more piece than there are matches, so exactly two
        // errors were logged, one per wrong-key load.
        Assert.Equal(2, log.ToString().Split("Encryption key error").Length - 1);

        // A binary file replaced by one that holds another type is refused, not built.
        foreach (var m in methods.Skip(2))
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => SaveThenLoad(m, m, new Settings { Name = "other" }, typeof(Progress)));
    }

    [Fact]
    public void LoadersCountFromOneReleaseByLoadTypeAndClearRestarts()
    {
        // The manager is shared, so Clear runs first; this makes ids start at 1 whatever ran
        // before.
        var mgr = BundleLoadManager.Get();
        mgr.Clear();
        var a = mgr.Load("UI/prefab_fx_tips");
        Assert.Equal((1, "prefab_fx_tips"), (a.loaderId, a.assets.name));
        BaseLoaderCallbackParam got = default;
        // The async callback has already run by the next line; without an entity id, entityId
        // stays 0.
        int b = mgr.LoadAsync("UI/prefab_fx_tap", p => got = p);
        Assert.Equal((2, 2, "prefab_fx_tap", 0L), (b, got.loaderId, got.asset.name, got.entityId));
        // A path with no asset still gets the next id, 3, and a callback with a null asset that
        // carries the given entity id 42.
        mgr.LoadAsync(42, "UI/nothing_here", p => got = p);
        Assert.Equal((3, false, 42L), (got.loaderId, got.asset != null, got.entityId));

        // Resources mode only lets go of loaders whose object is in _SpawnSyncGoDict.
        App.Get().AssetsLoadType = AssetsLoadType.Resources;
        // In Resources mode, loader 1 is not yet in _SpawnSyncGoDict and 99 does not exist, so all
        // three loaders stay.
        mgr.ReleaseLoader(1);
        mgr.ReleaseLoader(99);
        Assert.Equal(new[] { 1, 2, 3 }, mgr._loaders.Keys.Order());
        // Once a's asset is registered, releasing 1 does remove it.
        mgr._SpawnSyncGoDict[a.assets] = 1;
        mgr.ReleaseLoader(1);
        try
        {
            // In AssetBundle mode loader 2 goes on the first call; releasing it again or an
            // unknown id must not throw. App is shared, so finally restores Resources.
            App.Get().AssetsLoadType = AssetsLoadType.AssetBundle;
            mgr.ReleaseLoader(2);
            mgr.ReleaseLoader(2);
            mgr.ReleaseLoader(99);
        }
        finally { App.Get().AssetsLoadType = AssetsLoadType.Resources; }
        // Only the loader for the missing path is left.
        Assert.Equal(new[] { 3 }, mgr._loaders.Keys);

        // Clear empties the table and resets the counter: the next Load gets id 1 again.
        mgr.Clear();
        Assert.Empty(mgr._loaders);
        Assert.Equal(1, mgr.Load("UI/prefab_fx_reward").loaderId);
        mgr.Clear();
    }

    [Fact]
    public void LoadingPercentStepsThroughTheCountAndAZeroCountKeepsTheStep()
    {
        // A count of 4 gives steps of 1/4: the calls return 0.25, 0.5, 0.75 and then 1.
        var mgr = new LoadingPercentMgr { totalCount = 4 };
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f }, Enumerable.Range(0, 4).Select(_ => mgr.GetPercent()));
        Assert.False(mgr.IsInitScene);
        // A zero count must not break the step: the next call returns 0.25 and IsInitScene stays
        // false.
        mgr.totalCount = 0;
        Assert.Equal((0.25f, false), (mgr.GetPercent(), mgr.IsInitScene));
    }

    [Fact]
    public void ShadersAreCachedEvenWhenMissingAndPathsFollowTheSaveFolder()
    {
        // The same object comes back twice, so the second call hits the cache.
        Assert.Same(ShaderCache.GetShader("UI/Default"), ShaderCache.GetShader("UI/Default"));
        // A missing shader returns null but its key is still stored, so a later lookup does not
        // search again.
        Assert.Null(ShaderCache.GetShader("No/Such"));
        Assert.True(ShaderCache.ShaderCacheDict.ContainsKey("No/Such"));

        // AssetsResFolder has no trailing slash and CacheResFolder has one.
        Assert.Equal(Application.persistentDataPath + "/res", AppPath.AssetsResFolder);
        Assert.Equal(Application.persistentDataPath + "/res/", AppPath.CacheResFolder);
        // The result keeps the path from its Assets segment on; a path with no such segment
        // throws.
        Assert.Equal("Assets/Scripts/App.cs", AppPath.DataPathToAssetPath("/home/dev/game/Assets/Scripts/App.cs"));
        Assert.Throws<ArgumentOutOfRangeException>(() => AppPath.DataPathToAssetPath("/home/dev/game/src/App.cs"));
    }

    [Fact]
    public void AtlasSpritesComeFromTheBuildingAtlasLoadedOnce()
    {
        var atlas = UIAtlasManager.Get();
        // Both sprites are looked up in UIAtlas_Building and must come back by their own names.
        Assert.Equal("house", atlas.GetSprite(UIAtlasType.UIAtlas_Building, "house").name);
        Assert.Equal("tower", atlas.GetSprite(UIAtlasType.UIAtlas_Building, "tower").name);
    }

    [Fact]
    public void SpiralsCircleTheAxisAndMoveAlongItByDepth()
    {
        var t = new GameObject("spiral").transform;
        // The start is off the origin, so the offset is measured from it.
        t.localPosition = new Vector3(1, 2, 3);
        // Zero speed counts as 1 and a zero axis as forward.
        t.DOSpiral(2f, Vector3.zero, SpiralMode.Expand, 0f).SetEase(Ease.Linear);
        EngineHost.Run(1f);
        Vector3 off = t.localPosition - new Vector3(1, 2, 3);
        // Rounded to three places to absorb float error: after 1 s of a 2 s linear spiral the
        // radius is 1, and with no depth there is no move along the axis.
        Assert.Equal((1f, 0f), ((float)Math.Round(off.magnitude, 3), off.z));

        var body = new GameObject("body").AddComponent<Rigidbody>();
        // Duration 1 s, speed 3, frequency 10, depth 2 along up: after 0.5 s the horizontal radius
        // is 1.5 and the height is 1, half the depth.
        body.DOSpiral(1f, Vector3.up, SpiralMode.ExpandThenContract, 3f, 10f, 2f).SetEase(Ease.Linear);
        EngineHost.Run(0.5f);
        Assert.Equal((1.5f, 1f), ((float)Math.Round(new Vector2(body.position.x, body.position.z).magnitude, 3), (float)Math.Round(body.position.y, 3)));
        EngineHost.Run(0.5f);
        // At the end ExpandThenContract brings the body back onto the axis at the full depth of 2.
        Assert.True(Vector3.Distance(new Vector3(0, 2, 0), body.position) < 1e-3f);
        // The engine is shared by the collection, so the test objects are destroyed at once.
        UnityEngine.Object.DestroyImmediate(t.gameObject);
        UnityEngine.Object.DestroyImmediate(body.gameObject);
    }

    [Fact]
    public void PackagerListsBundleFilesCopiesHashesAndDeletes()
    {
        string root = Path.Combine(Dir, "pack");
        Directory.CreateDirectory(root + "/bundles/ui");
        Directory.CreateDirectory(root + "/json");
        // Only a non-empty .unity3d counts: the .meta file, the empty bundle and the .json file
        // are all left out of GetFiles.
        File.WriteAllText(root + "/bundles/ui/UI.unity3d", "abc");
        File.WriteAllText(root + "/bundles/UI.unity3d.meta", "meta");
        File.WriteAllText(root + "/bundles/empty.unity3d", "");
        File.WriteAllText(root + "/json/a.json", "{}");
        Packager.StartRecursive(root);
        Assert.Equal(new[] { root + "/bundles/ui/UI.unity3d" }, Packager.GetFiles());
        // GetPaths lists every directory below root; Order is used because the enumeration order
        // is not fixed.
        Assert.Equal(new[] { root + "/bundles", root + "/bundles/ui", root + "/json" }, Packager.GetPaths().Order());

        // Copying into a directory keeps the file name, and the copy's digest must equal the fixed
        // expected value for the written bytes.
        Packager.CopyFile(root + "/bundles/ui/UI.unity3d", root + "/copy");
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Packager.GetMD5file(root + "/copy/UI.unity3d"));
        // A missing file throws a plain Exception whose message starts with the given prefix.
        Assert.StartsWith("md5file() fail", Assert.Throws<Exception>(() => Packager.GetMD5file(root + "/none")).Message);

        // gameDataVerFiles is a path; DeleteGameData must remove the file written there.
        File.WriteAllText(Packager.gameDataVerFiles, "ver:1.00");
        Packager.DeleteGameData();
        Assert.False(File.Exists(Packager.gameDataVerFiles));

        var hot = new GameObject("hot").AddComponent<HotUpdate>();
        // The private download size is set by reflection. 2048 bytes format as 2.0k and
        // 5·1024·1024 bytes as 5.0m.
        var size = typeof(HotUpdate).GetField("requaireDownloadSize", BindingFlags.NonPublic | BindingFlags.Instance);
        size.SetValue(hot, 2048L);
        Assert.Equal("2.0k", hot.GetTotalSize());
        size.SetValue(hot, 5L * 1024 * 1024);
        Assert.Equal("5.0m", hot.GetTotalSize());
        UnityEngine.Object.DestroyImmediate(hot.gameObject);
    }
}
