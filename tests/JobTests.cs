using UnityEngine;
using Xunit;

/// <summary>One test a job of shared/SPEC.md, run through the example's scene.</summary>
public class JobTests : SceneTest
{
    [Fact]
    public void LaunchShowsTheMainMenuWithAdsAndTheSavedCar()
    {
        Assert.True(scene.menus.mainmenu.activeInHierarchy);
        Assert.False(scene.menus.controls.activeSelf || scene.menus.closePrompt.activeSelf);
        Assert.False(scene.garage.gameObject.activeSelf || scene.game.gameObject.activeSelf);
        Assert.Same(scene.garage.carSelection[0], scene.main.vehicle);
        Assert.Equal(1, Printed("ad: banner shown"));
        Assert.Equal(1, Printed("ad: interstitial shown"));
        Assert.False(Main.showAdvert);
    }
}
