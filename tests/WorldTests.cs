/*
 * Each test builds the host scene on a fresh temporary save folder whose profile holds a start
 * time some days in the past, then steps frames through PlayerLoop and checks what the scene
 * shows. The island's material values and active decorations follow that elapsed time, and the
 * punching-ball prop swaps shaders and objects with its availability. Version info is read
 * straight from JSON with no scene. PlayerLoop is reset when a scene is started and again in
 * Dispose, so no frame state carries over between tests.
 */
using System;
using System.IO;
using System.Linq;
using Drarelin;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The island, the activity props and the version info, from the scene the host builds.
/// </summary>
public class WorldTests : IDisposable
{
    public void Dispose()
    {
        // Runs after every test, clearing the loop the built scene registered into.
        PlayerLoop.Reset();
    }

    /// <summary>Builds the scene on a fresh save folder whose profile started the program days ago.</summary>
    static Host.Scene Start(double daysAgo)
    {
        PlayerLoop.Reset();
        // A new folder per call, so each test starts with no saved data but the profile written
        // below.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "worldtests_" + Guid.NewGuid().ToString("N"));
        LocalSaveFile profile = new LocalSaveFile(SaveManager.saveGameFolder, "profile", SaveManager.ENCRYPT);
        // The profile stores the start time in round-trip format; for example, 14 gives a time two
        // weeks before now.
        profile.content = DateTime.Now.AddDays(-daysAgo).ToString("o");
        Assert.True(profile.WriteToFile());
        Host.Scene scene = new Host.Scene();
        scene.Build();
        // A file URL, which WWW reads from disk instead of fetching over HTTP.
        scene.game.gameSettings.dataServerUrl = new Uri(Application.persistentDataPath + "/").AbsoluteUri;
        return scene;
    }

    [Fact]
    public void IslandFollowsTheProgramsProgress()
    {
        Host.Scene scene = Start(14);
        // No frame has run yet, so the material still holds its initial value.
        Assert.Equal(0f, scene.island.islandMaterial.GetFloat("_fieldT"));
        PlayerLoop.Frame();
        PlayerLoop.Frame();
        // Fourteen days back is expected to give halfway (0.5) after two frames, with river and
        // water tinted at the same point.
        Assert.Equal(0.5f, scene.island.islandMaterial.GetFloat("_fieldT"), 3);
        Color water = Color.Lerp(scene.island.waterStart, scene.island.waterEnd, 0.5f);
        Assert.Equal(water.b, scene.island.riverMaterial.GetColor("_Diffuse_color").b, 3);
        Assert.Equal(water.b, scene.island.waterMaterial.GetColor("_Diffuse_color").b, 3);
        // At halfway, only the first four decorations are expected to be active.
        Assert.Equal(new[] { "Deco0", "Deco1", "Deco2", "Deco3" }, scene.island.deco.Where(d => d.activeSelf).Select(d => d.name));
    }

    [Fact]
    public void PropSwitchesShadersAndObjectsWithAvailability()
    {
        Host.Scene scene = Start(0);
        PlayerLoop.Frame();
        PunchingBallObject prop = scene.punchingBall;
        Material material = prop.renderers[0].sharedMaterial;
        Assert.Same(scene.game.shaderActivitySaturated, material.shader);
        // Started today, the prop is unavailable after one frame and shows the saturated shader.
        Assert.Equal(BaseActivityObject.defaultSaturation, material.GetFloat("_saturation"));
        Assert.False(prop.availableActivityGameObject.activeSelf);
        Assert.True(prop.disabledActivityGameObject.activeSelf);

        prop.SetAvailable(true);
        Assert.Same(scene.game.shaderActivityBase, material.shader);
        Assert.True(prop.availableActivityGameObject.activeSelf);
        Assert.False(prop.disabledActivityGameObject.activeSelf);
    }

    [Fact]
    public void VersionInfoAnswersForTheGameType()
    {
        VersionInfoGameTypes infos = JsonConvert.DeserializeObject<VersionInfoGameTypes>(
            "{\"SMOKITTEN\": {\"bundleVersion\": \"1.2\"}, \"SMOKITTEN_PARK\": {\"bundleVersion\": \"2.0\", \"updateNeeded\": true}}");
        Assert.Equal("2.0", infos.getVersionInfo(GameType.SMOKITTEN_PARK).bundleVersion);
        // A type absent from the JSON and an undefined enum value both give null.
        Assert.Null(infos.getVersionInfo(GameType.SMOKITTEN_B2B));
        Assert.Null(infos.getVersionInfo((GameType)99));
    }
}
