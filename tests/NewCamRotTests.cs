/*
 * Checks that camFreeMode, reached through newCamRot, hangs the flight camera from its own pivot
 * only while the EVA kerbal is under water, steers it by mouse and wheel, and hands it back to the
 * host's pivot on an inside view, a kerbal of another name or the flight's end.
 */
using UnityEngine;
using Xunit;
using static newCamRot;

public class NewCamRotTests : FlightTest
{
    Transform freePivot => camFreeMode.ActiveCameraPivot.transform;

    [Fact]
    public void FreeCameraTakesOverForKerbalUnderWaterOnly()
    {
        Run("alt 100", "frames 3");
        Assert.Same(scene.cameraPivot.transform, camera.parent);

        Run("alt -40", "frames 1");
        Assert.Same(freePivot, camera.parent);
        Assert.True(camFreeMode.ManualControl);
        Assert.Equal(10f, camFreeMode.CameraSpeed);
        Assert.Equal(1, Logged("KerPlunk!: Free Camera Mode Enabled"));
    }

    [Fact]
    public void RightButtonOrbitsTheCameraAboutTheVesselAndItFollows()
    {
        Run("alt -40", "frames 2");
        // Set without the right button held, so this frame must not orbit and the camera stays 50
        // m behind the vessel.
        Input.axes["Mouse X"] = 3;
        Run("frames 1");
        Assert.Equal(-50, offset.z, 6);

        // 25 m sideways out of 50 is a turn of 30 degrees about the vessel.
        Run("mouse 3 0", "frames 1");
        Assert.Equal(25, System.Math.Abs(offset.x), 6);
        Assert.Equal(0, offset.y, 6);

        Run("mouse 0 3", "frames 1", "alt -30", "frames 1");
        Assert.Equal(25, System.Math.Abs(offset.y), 6);
        Assert.Equal(50, offset.magnitude, 6);
        Assert.Equal(0, Vector3.Distance(camera.forward, -offset.normalized), 6);
    }

    [Fact]
    public void WheelZoomsWithinTheCameraLimits()
    {
        // From 50 m, a wheel value of 0.1 brings the camera to 44 m.
        Run("alt -40", "frames 2", "wheel 0.1", "frames 1");
        Assert.Equal(44, offset.magnitude, 4);

        Run("wheel 1", "frames 1");
        Assert.Equal(FlightCamera.fetch.minDistance, offset.magnitude, 6);
    }

    [Theory]
    [InlineData("IVA")]
    [InlineData("Internal")]
    public void InsideViewsHandTheCameraBack(string view)
    {
        Run("alt -40", "frames 2", "view " + view, "frames 1");
        Assert.Same(scene.cameraPivot.transform, camera.parent);
        Assert.False(camFreeMode.ManualControl);
        Assert.Equal(1, Logged("UWCam disabled!"));

        Run("view Flight", "frames 1");
        Assert.Same(freePivot, camera.parent);
    }

    [Fact]
    public void AnotherVesselNameHandsTheCameraBackAndChecksTheVessel()
    {
        // Found kerbal is then logged twice, once for Kerbal and once for Bill.
        Run("alt -40", "frames 2", "eva Bill", "frames 1");
        Assert.Same(scene.cameraPivot.transform, camera.parent);
        Assert.Equal(2, Logged("KerPlunk!: Found kerbal"));

        // A second vessel with the same name keeps the camera on the free pivot but still logs a
        // vessel change.
        Run("frames 1", "eva Bill", "frames 1");
        Assert.Same(freePivot, camera.parent);
        Assert.Equal(2, Logged("Vessel has recently changed"));

        Run("craft Sub", "frames 1");
        Assert.Equal(3, Logged("Vessel has recently changed"));
        Assert.Equal(2, Logged("KerPlunk!: Found kerbal"));
    }

    [Fact]
    public void AFlightsEndHandsTheCameraBack()
    {
        Run("alt -40", "frames 2");
        var flightCamera = camera;
        // The new scene calls OnDestroy on every old behaviour; the camera is kept aside first,
        // since Camera.main is replaced.
        new FlightScene(new[] { typeof(newCamRot).Assembly }, "Kerbal");
        Assert.Same(scene.cameraPivot.transform, flightCamera.parent);
        Assert.False(camFreeMode.ManualControl);
    }

    [Fact]
    public void ManualControlNeedsACapturedCameraAndRestoreAnAttachedOne()
    {
        // With no camera captured, ManualControl stays false.
        camFreeMode.ActiveFlightCamera = null;
        camFreeMode.ManualControl = true;
        Assert.False(camFreeMode.ManualControl);

        camFreeMode.RestoreCameraParent();
        Assert.Same(scene.cameraPivot.transform, camera.parent);
        Assert.Equal(0, Logged("Free Camera Mode Disabled"));
    }
}
