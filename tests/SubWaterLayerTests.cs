/*
 * Checks subWaterLayer's two models and fog against depth: the sub layer and light blue fog in
 * shallow water, the deep layer and black fog far down, nothing above water, and options.cfg read
 * once at the start. Tests that need another game folder make their own, since GetModel looks
 * under the current directory.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SubWaterLayerTests : FlightTest
{
    subWaterLayer addOn => GameObject.scene.Single(g => g.name == nameof(subWaterLayer)).GetComponent<subWaterLayer>();
    GameObject sub => addOn.subWaterModel;
    GameObject deep => addOn.deepWaterModel;

    /// <summary>A game folder of the test's own, with the placeholder models or without, and these options or none.</summary>
    static string NewGameFolder(bool models, string options)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // With models false the filter drops every file, leaving GameData with no models.
        foreach (var model in Directory.GetFiles("GameData", "*.mu", SearchOption.AllDirectories).Where(_ => models))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, model)));
            File.Copy(model, Path.Combine(folder, model));
        }
        Directory.CreateDirectory(Path.Combine(folder, "GameData/KerPlunk/Plugins"));
        if (options != null) File.WriteAllText(Path.Combine(folder, "GameData/KerPlunk/Plugins/options.cfg"), options);
        // The folder becomes the current directory, where GetModel looks for the models.
        return System.Environment.CurrentDirectory = folder;
    }

    [Fact]
    public void ModelsStartHiddenAndCameraDeepOverAShallowerVesselChangesNothing()
    {
        // In IVA, with the camera 50 m below the vessel at 530 m down, so the camera itself is 580
        // m deep.
        Run("view IVA", "alt -530");
        FlightCamera.fetch.transform.localPosition = new Vector3(0, -50, 0);
        Run("frames 2");
        Assert.False(sub.activeSelf || deep.activeSelf || RenderSettings.fog);
        Assert.Equal(0, RenderSettings.fogDensity);
        Assert.Equal(0, Logged("not loading"));
    }

    [Fact]
    public void MissingModelIsLogged()
    {
        NewGameFolder(false, null);
        Run("frames 1");
        Assert.Equal(1, Logged("KerPlunk!: One of the underwater environment models are not loading!"));
    }

    [Fact]
    public void ShallowWaterShowsTheSubLayerAtSeaLevelWithFog()
    {
        Run("alt -40", "frames 2");
        Assert.True(sub.activeSelf);
        Assert.False(deep.activeSelf);
        // The vessel stands on the y axis, so 40 m straight up from it is sea level.
        Assert.Equal(0, Vector3.Distance(sub.transform.position, vessel.transform.position + Vector3.up * 40), 6);
        Assert.Equal(0, Vector3.Distance(sub.transform.forward, -Vector3.up), 6);
        Assert.True(RenderSettings.fog);
        Assert.Equal(new Color(0.0f, 0.1f, 0.25f, 0.75f), RenderSettings.fogColor);
        Assert.Equal((0.0003f, 300f, 2500f), (RenderSettings.fogDensity, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
        Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
        Assert.Equal(CameraClearFlags.Depth, Camera.main.clearFlags);
    }

    [Fact]
    public void AboveWaterHidesBothLayersAndTheFog()
    {
        Run("alt -40", "frames 2", "alt 20", "frames 2");
        Assert.False(sub.activeSelf || deep.activeSelf || RenderSettings.fog);
    }

    [Fact]
    public void DeepWaterShowsTheDeepLayerAtTheVesselWithDeepFog()
    {
        Run("alt -600", "frames 2");
        Assert.True(deep.activeSelf && RenderSettings.fog);
        Assert.False(sub.activeSelf);
        Assert.Equal(0, Vector3.Distance(deep.transform.position, vessel.transform.position), 6);
        Assert.Equal(Color.black, RenderSettings.fogColor);
        Assert.Equal((0.005f, 300f, 400f), (RenderSettings.fogDensity, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
    }

    [Theory]
    [InlineData("UseFog=false\nUseUWLayer=true", false, true)]
    [InlineData("UseFog=true\nUseUWLayer=false", true, false)]
    [InlineData(null, true, true)]
    public void OptionsFileSwitchesFogAndLayersOffOnceAtTheStart(string options, bool fog, bool layers)
    {
        // With null no file is written, and both features are then expected on.
        var folder = NewGameFolder(true, options);
        Run("alt -40", "frames 2");
        Assert.Equal((fog, layers), (RenderSettings.fog, sub.activeSelf));

        // Options changed mid-flight must have no effect: going deep still follows the first file,
        // and with fog off the density keeps the 0 the scene started with.
        File.WriteAllText(Path.Combine(folder, "GameData/KerPlunk/Plugins/options.cfg"), "UseFog=false\nUseUWLayer=false");
        Run("alt -600", "frames 2");
        Assert.Equal((fog ? 0.005f : 0f, layers), (RenderSettings.fogDensity, deep.activeSelf));
    }
}
