using UnityEngine;
using Xunit;

public class NewCamRotTests : FlightTest
{
    [Fact]
    public void FreeCameraTakesOverForKerbalUnderWaterOnly()
    {
        Run("alt 100", "frames 3");
        Assert.Equal("FlightCameraPivot", camera.parent.gameObject.name);

        Run("alt -40", "frames 1");
        Assert.Equal("KtCamPivot", camera.parent.gameObject.name);
        Assert.True(newCamRot.camFreeMode.ManualControl);
        Assert.Equal(10f, newCamRot.camFreeMode.CameraSpeed);
        Assert.Contains("KerPlunk!: Free Camera Mode Enabled", log.ToString());
    }
}
