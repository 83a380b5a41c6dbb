/*
 * Checks the branches behind the features that JobTests covers end to end: each pad panel, the
 * rating thresholds, wrapping in the garage, repeated purchases, coin milestones, the rating
 * prompt and house ad rotation. Each theory runs its setup once per InlineData row.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths the game's features rest on.</summary>
public class RuleTests : SceneTest
{
    [Theory]
    [InlineData("set_keypad", true, false)]
    [InlineData("set_wheel", false, true)]
    public void ThePadShowsThePanelOfTheChosenControl(string control, bool buttons, bool wheel)
    {
        // Each control shows only its own panel, and touching left yaws the car with negative
        // angular velocity in both cases.
        StartRace(control);
        Assert.Equal(buttons, scene.game.gamePad.buttons.activeSelf);
        Assert.Equal(wheel, scene.game.gamePad.wheel.activeSelf);
        Run("touch left", "wait 0.3");
        Assert.True(Car.rigidbody.angularVelocity.y < -0.1f);
    }

    [Theory]
    [InlineData(0.05f, "Good")]
    [InlineData(0.2f, "Great")]
    [InlineData(0.25f, "Awesome")]
    public void CheckpointRatingFollowsTimeLeftAndTheRefillAddsTheCarsExtraTime(float timeLeft, string rating)
    {
        // The Comet is bought and raced so its refill of 5.6 can be compared with the starting
        // car's 5.1. The rows set the thresholds: 0.05 left rates Good, 0.2 Great and 0.25
        // Awesome, and the refill is the same for each.
        Run("press set_keypad", "wait 0.1", "press garage_next_car", "press purchase", "press initGame", "wait 0.4");
        scene.game.timeLeft = timeLeft;
        Run("enter cp0");
        Assert.Equal(rating, scene.game.resultText.text);
        Assert.Equal(5.6f, scene.game.timeLeft);
    }

    [Fact]
    public void GarageCarsAndPaintsWrapBothWaysAndPaintButtonsNeedAnOwnedCar()
    {
        // From the first car, prev wraps to the last car, Phantom, whose paint buttons are hidden
        // because it is not owned. Back on Rookie, prev paint wraps to Black and next returns to
        // White.
        Run("press set_keypad", "wait 0.1", "press garage_prev_car");
        Assert.Equal("Phantom", scene.garage.carName.text);
        Assert.False(scene.garage.skinNextBut.activeSelf);
        Run("press garage_next_car");
        Assert.Equal("Rookie", scene.garage.carName.text);
        Assert.True(scene.garage.skinNextBut.activeSelf);
        Run("press garage_prev_paint");
        Assert.Equal("Black", scene.garage.skinName.text);
        Run("press garage_next_paint");
        Assert.Equal("White", scene.garage.skinName.text);
    }

    [Fact]
    public void ABoughtPaintIsNotChargedAgain()
    {
        // A paint costs 10 out of 50. Once it is owned, its price and purchase button are hidden,
        // and a second purchase press takes nothing.
        Run("press set_keypad", "wait 0.1", "press garage_next_paint", "press purchase");
        Assert.Equal(40, scene.main.money);
        Assert.True(scene.garage.selectBut.activeSelf);
        Assert.False(scene.garage.purchaseBut.activeSelf || scene.garage.priceText.gameObject.activeSelf);
        Run("press purchase");
        Assert.Equal(40, scene.main.money);
    }

    [Fact]
    public void CoinMilestonesComeAtFiveTenAndTwenty()
    {
        StartRace();
        // The running total goes 4, then 5 for the first milestone, then 9, which keeps it. 10
        // sets the next milestone, and adding 10 more reaches 20.
        scene.game.coinCollect(4);
        Assert.Equal("", scene.game.resultText.text);
        scene.game.coinCollect(1);
        Assert.Equal("_5_Reached", scene.game.resultText.text);
        scene.game.coinCollect(4);
        Assert.Equal("_5_Reached", scene.game.resultText.text);
        scene.game.coinCollect(1);
        Assert.Equal("_10_Reached", scene.game.resultText.text);
        scene.game.coinCollect(10);
        Assert.Equal("_20_Reached", scene.game.resultText.text);
    }

    [Fact]
    public void ARatedGameIsNotAskedAgain()
    {
        StartRace();
        // Once init_rate has opened the prompt, the third restart leaves the race UI up instead of
        // asking again.
        Run("press init_rate", "press restart", "press restart", "press restart");
        Assert.True(scene.game.gameUI.activeSelf);
        Assert.False(scene.game.rateScreen.activeSelf);
    }

    [Fact]
    public void HouseAdRotationPassesOverFallbackAndTheNumberedSlotWrapsToOne()
    {
        // refreshAdvert moves the shown ad on from kartrally.png to bikes.png.
        DynamicAds.refreshAdvert();
        Assert.Equal("bikes.png", scene.ad.renderer.material.mainTexture.name);

        // Storing 3 under avasp0 and reloading starts the rotation at the trucks ad. Tapping it
        // opens its page and moves on to kartrally.png, as the numbered slot wraps back to one.
        PlayerPrefs.SetInt("avasp0", 3);
        scene = new Scene();
        Assert.Equal("trucks.png", scene.ad.renderer.material.mainTexture.name);
        Run("touch ad");
        Assert.Equal(1, Printed("open URL: market://details?id=com.example.trucks"));
        Assert.Equal("kartrally.png", scene.ad.renderer.material.mainTexture.name);

        // Pointing every slot's adURL at one id and refreshing still leaves kartrally.png shown.
        foreach (string slot in new[] { "1", "Fallback", "2", "3" })
            AVHouseAdManager.Manager.GetAdvertAtSlot("AndroidGameRoundup" + slot).adURL = "com.evratro.stuntdrift";
        DynamicAds.refreshAdvert();
        Assert.Equal("kartrally.png", scene.ad.renderer.material.mainTexture.name);
    }
}
