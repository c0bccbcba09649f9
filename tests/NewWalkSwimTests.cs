/*
 * Checks newWalkSwim and the setSwimBuoy on its object: the kerbal swims when more than half a
 * metre under the sea, walks when a floor is within reach, and the Shift and Control keys step a
 * swim buoyancy that reaches the part only while swimming.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NewWalkSwimTests : FlightTest
{
    Part part => vessel.rootPart;
    Rigidbody body => vessel.GetComponent<Rigidbody>();
    bool walking => vessel.GetComponent<enableUWWalk>() != null;
    GameObject addOn => GameObject.scene.Single(g => g.name == nameof(newWalkSwim));

    [Fact]
    public void KerbalSwimsWithNoFloorInReach()
    {
        // The host's sea floor starts 1000 m down, far out of reach.
        Run("alt -5", "frames 3");
        Assert.False(walking);
        Assert.False(vessel.Landed);
        Assert.Equal(0.5f, body.mass);
        Assert.Equal(0.05f, part.buoyancy);
        Assert.Equal(0.5, body.lastForce.magnitude, 6);
        Assert.Single(addOn.components.OfType<setSwimBuoy>());
    }

    [Fact]
    public void KerbalWalksOnAFloorWithinReachAndSwimsAgainOffIt()
    {
        // The floor's top is then 0.2 m under the kerbal.
        Run("alt -5", "frames 1", "key LeftControl", "frames 1", "floor -5.2", "frames 2");
        Assert.True(walking);
        Assert.True(vessel.Landed);
        Assert.Equal(1f, body.mass);
        Assert.Equal(0.001f, part.buoyancy);
        var kerbal = vessel.GetComponent<KerbalEVA>();
        Assert.Equal((8f, 0.1f, 0.01f), (kerbal.stumbleThreshold, kerbal.recoverThreshold, kerbal.recoverTime));

        // Now 2.2 m above the floor, the kerbal swims with 0.08, the Down Slow value chosen by the
        // earlier Control press.
        Run("alt -3", "frames 1");
        Assert.False(walking);
        Assert.False(vessel.Landed);
        Assert.Equal(0.08f, part.buoyancy);
    }

    [Theory]
    [InlineData("LeftShift", 0.115f, 0.32f, "Up Slow 0.115", "Up Fast 0.32")]
    [InlineData("LeftControl", 0.08f, 0.035f, "Down Slow 0.08", "Down Fast 0.035")]
    public void BuoyancyKeysCycleBelowSeaLevelOnly(string key, float slow, float fast, string slowMessage, string fastMessage)
    {
        Run("key " + key, "frames 1");
        Assert.Equal(1f, part.buoyancy);

        // At 0.3 m down the press sets the slow value without changing the part's buoyancy; each
        // later press alternates fast and slow, so each message is logged twice.
        Run("alt -0.3", "key " + key, "frames 1", "alt -5");
        Assert.Equal(slow, addOn.GetComponent<setSwimBuoy>().swimBuoySet);
        foreach (var expected in new[] { fast, slow, fast })
        {
            Run("key " + key, "frames 1");
            Assert.Equal(expected, part.buoyancy);
            Assert.Equal(expected, addOn.GetComponent<setSwimBuoy>().swimBuoySet);
        }
        Assert.Equal((2, 2), (Logged(slowMessage), Logged(fastMessage)));
    }

    [Fact]
    public void NoWalkFromBuoyancyOfSlowUpAndNoSwimAboveHalfAMetre()
    {
        Run("alt -0.3", "frames 2");
        Assert.Equal((1f, 0.1f), (part.buoyancy, body.mass));
        Assert.Equal(0, body.lastForce.magnitude);

        Run("alt -5", "frames 1", "key LeftShift", "frames 1", "floor -5.2", "frames 2");
        Assert.False(walking);
        Assert.Equal(0.115f, part.buoyancy);
    }
}
