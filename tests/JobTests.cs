/*
 * Drives the scene from SceneTest through text steps given to Run (press, touch, release, enter,
 * wait) and checks object states, saved PlayerPrefs and how often a log line was counted by
 * Printed. StartRace puts a car on the track first, and assigning a new Scene to scene reloads the
 * game while PlayerPrefs keep their values. Assertions placed between waits read states partway
 * through timed changes, so the wait lengths matter. Printed counts are exact totals, so a
 * repeated ad, sound or link shows up as a higher number.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each thing the game must do, run through the example's scene.</summary>
public class JobTests : SceneTest
{
    [Fact]
    public void LaunchShowsTheMainMenuWithAdsAndTheSavedCar()
    {
        Assert.True(scene.menus.mainmenu.activeInHierarchy);
        Assert.False(scene.menus.controls.activeSelf || scene.menus.closePrompt.activeSelf);
        Assert.False(scene.garage.gameObject.activeSelf || scene.game.gameObject.activeSelf);
        // Assert.Same compares references, so the car in use at launch must be the first
        // carSelection entry itself, not an equal copy.
        Assert.Same(scene.garage.carSelection[0], scene.main.vehicle);
        Assert.Equal(1, Printed("ad: banner shown"));
        Assert.Equal(1, Printed("ad: interstitial shown"));
        // After the launch interstitial the flag is expected to be false, so no ad is left queued.
        Assert.False(Main.showAdvert);
    }

    [Fact]
    public void MenusSwitchScreensOpenTheStoreAndQuit()
    {
        Run("press controls");
        Assert.True(scene.menus.controls.activeSelf);
        Assert.False(scene.menus.mainmenu.activeSelf);
        Run("press quit");
        // Opening the quit prompt is expected to queue an interstitial by setting Main.showAdvert;
        // AQueuedInterstitialIsShownOnce checks that it is then shown only once.
        Assert.True(scene.menus.closePrompt.activeSelf && Main.showAdvert);
        Run("press mainmenu", "press more games", "press quit_app");
        Assert.True(scene.menus.mainmenu.activeSelf);
        Assert.False(scene.menus.closePrompt.activeSelf);
        Assert.Equal(1, Printed("open URL: market://search?q=pub:"));
        Assert.Equal(1, Printed("application: quit"));
    }

    [Fact]
    public void TiltModeHidesThePadAndSteersByTilt()
    {
        StartRace("set_tilt");
        Assert.Equal(GamePadControl.ACCELEROMETER, Car.control);
        Assert.False(scene.game.gamePad.buttons.activeSelf || scene.game.gamePad.wheel.activeSelf);
        // A tilt of 0.8 held for half a second must yaw the car with positive angular velocity,
        // the opposite sign to the left-steer checks.
        Run("tilt 0.8", "wait 0.5");
        Assert.True(Car.rigidbody.angularVelocity.y > 0.1f);
    }

    [Fact]
    public void GarageShowsTheNextCarItsPriceAndPaintsTheOwnedCar()
    {
        // The price text is read twice after the next-car press: 10 at 0.02 s and 30 by 0.06 s.
        // The shown price therefore climbs over time to the Comet's price of 30 instead of
        // appearing at once.
        Run("press set_keypad", "wait 0.1", "press garage_next_car", "wait 0.02");
        Assert.Equal("Comet", scene.garage.carName.text);
        Assert.Equal("10", scene.garage.priceText.text);
        Run("wait 0.04");
        Assert.Equal("30", scene.garage.priceText.text);
        Assert.True(scene.garage.purchaseBut.activeSelf);
        Assert.False(scene.garage.selectBut.activeSelf);

        // Going back to the first car, which is owned, and stepping its paint makes the preview
        // object named car 0 wear the Rookie Red texture.
        Run("press garage_prev_car", "press garage_next_paint");
        carController preview = GameObject.Find("car 0").GetComponent<carController>();
        Assert.Equal("Red", scene.garage.skinName.text);
        Assert.Equal("Rookie Red", preview.body.material.mainTexture.name);
        Quaternion spin = scene.garage.spinner.transform.rotation;
        // The preview rigidbody is still simulated 0.9 s after the paint change and kinematic by
        // 1.1 s, giving a short window of free movement.
        Run("wait 0.9");
        Assert.NotEqual(spin, scene.garage.spinner.transform.rotation);
        Assert.False(preview.rigidbody.isKinematic);
        Run("wait 0.2");
        Assert.True(preview.rigidbody.isKinematic);
    }

    [Fact]
    public void PurchaseTakesThePriceAndSelectsTheCarOnlyWithEnoughMoney()
    {
        // Money starts at 50, so buying the Comet for 30 leaves 20. A bought car's price becomes
        // 0, and the purchase also selects the car and saves currentCar.
        Run("press set_keypad", "wait 0.1", "press garage_next_car", "press purchase");
        Assert.Equal(20, scene.main.money);
        Assert.Equal(0, scene.garage.carSelection[1].price);
        Assert.Equal(1, scene.main.currentCar);
        Assert.Equal(1, PlayerPrefs.GetInt("currentCar"));
        Assert.True(scene.garage.selectBut.activeSelf);

        // The third car costs 60, more than the 20 left, so money, its price and the current car
        // all stay unchanged.
        Run("press garage_next_car", "press purchase");
        Assert.Equal(20, scene.main.money);
        Assert.Equal(60, scene.garage.carSelection[2].price);
        Assert.Equal(1, scene.main.currentCar);
        // The race then uses the Comet, the last car that was actually bought.
        Run("press initGame", "wait 0.4");
        Assert.Equal("Comet", Car.carName);
    }

    [Fact]
    public void StartingARaceShowsLoadingThenTheRaceWithTheChosenPaint()
    {
        // The loading UI shows first and the race UI appears only after 0.3 s. The paint bought
        // for car 0 reaches the race car 0.1 s later.
        Run("press set_keypad", "wait 0.1", "press garage_next_paint", "press purchase", "press initGame");
        Assert.True(scene.garage.loadingUI.activeInHierarchy);
        Assert.False(scene.game.gameObject.activeSelf);
        Run("wait 0.3");
        Assert.True(scene.game.gameUI.activeInHierarchy);
        Assert.False(scene.garage.gameObject.activeSelf);
        Run("wait 0.1");
        Assert.Equal("Rookie Red", Car.body.material.mainTexture.name);
        // A new race is expected to have six coins, only the first of four checkpoints active, and
        // a clock that has run only briefly from 15.
        Assert.Equal(6, scene.game.coins.Count);
        Assert.Equal(new[] { true, false, false, false }, scene.game.checkpoints.Select(c => c.gameObject.activeSelf));
        Assert.InRange(scene.game.timeLeft, 14.8f, 15f);
    }

    [Fact]
    public void PadAndMainControlsDriveTheCarUntilTheRaceIsOver()
    {
        StartRace();
        Run("touch accel", "wait 0.5");
        // A cross product of velocity and the forward axis near zero means accelerating moves the
        // car straight along its heading.
        Assert.True(Vector3.Cross(Car.rigidbody.velocity, Car.transform.forward).magnitude < 0.01f);
        Assert.True(Car.rigidbody.velocity.magnitude > 1);
        Run("release accel", "down steer_left", "wait 0.3", "up steer_left");
        Assert.True(Car.rigidbody.angularVelocity.y < -0.1f);
        float speed = Car.rigidbody.velocity.magnitude;
        Run("down brake", "wait 0.2", "up brake");
        // 0.2 s of braking must take more than 3 off the speed measured before it.
        Assert.True(Car.rigidbody.velocity.magnitude < speed - 3);

        // Waiting 15 s runs out the race clock. After that, accelerating must not raise the speed,
        // so input stays off once the race is over.
        Run("wait 15");
        speed = Car.rigidbody.velocity.magnitude;
        Run("down accel", "touch accel", "wait 0.5");
        Assert.True(Car.rigidbody.velocity.magnitude <= speed);
    }

    [Fact]
    public void CheckpointsRateRefillTheClockAndCompleteTheRace()
    {
        StartRace();
        Run("enter cp0");
        Assert.Equal("Awesome", scene.game.resultText.text);
        // Passing cp0 with almost the full 15 s left rates Awesome and sets timeLeft to 5.1 for
        // the starting car. RuleTests shows the Comet gets 5.6 whatever the rating.
        Assert.Equal(5.1f, scene.game.timeLeft);
        Assert.True(scene.game.checkpoints[1].gameObject.activeSelf);
        // The passed checkpoint stays visible for about 2.1 s, while the next one is already
        // active.
        Run("wait 2.1");
        Assert.False(scene.game.checkpoints[0].gameObject.activeSelf);
        // Passing the remaining three of the four checkpoints completes the race and turns off the
        // car's input.
        Run("enter cp1", "enter cp2", "enter cp3");
        Assert.True(scene.game.completeScreen.activeSelf);
        Assert.False(scene.game.gameUI.activeSelf || Car.enableInput);
    }

    [Fact]
    public void RunningOutOfTimeFailsTheRaceAndShowsAnAd()
    {
        StartRace();
        // Just past the 15 s clock the race fails. The ad count of 2 is the launch interstitial
        // plus one for the failure.
        Run("wait 15.1");
        Assert.True(scene.game.failedScreen.activeSelf);
        Assert.False(scene.game.gameUI.activeSelf || Car.enableInput);
        Assert.Equal(2, Printed("ad: interstitial shown"));
    }

    [Fact]
    public void CoinsAddMoneyAndComeBackOnRestart()
    {
        StartRace();
        // One coin raises the starting 50 to 51 and updates moneyText. The first milestone is at
        // 5, so resultText stays empty.
        Run("enter coin");
        Assert.Equal(51, scene.main.money);
        Assert.Equal("51", scene.game.moneyText.text);
        Assert.Equal("", scene.game.resultText.text);
        Assert.Equal(1, Printed("sound: coin"));
        Assert.Equal(5, scene.game.coins.Count(c => c.gameObject.activeSelf));
        // Restart brings the collected coin back, so all six are active again.
        Run("press restart");
        Assert.Equal(6, scene.game.coins.Count(c => c.gameObject.activeSelf));
    }

    [Fact]
    public void NitroHoldsTheCarOnItsGuideThenBoostsAndSingleUseFiresOnce()
    {
        StartRace();
        // 0.2 s after entering nitro0 the car is held at (-40, 9, -60). By 0.6 s it moves up and
        // forward.
        Run("enter nitro0", "wait 0.2");
        Assert.Equal(1, Printed("sound: boost"));
        Assert.True((Car.transform.position - new Vector3(-40, 9, -60)).magnitude < 0.01f);
        Run("wait 0.4");
        Assert.True(Car.rigidbody.velocity.y > 0.5f && Car.rigidbody.velocity.z > 1);
        // nitro0 fires again on a second entry after 0.7 s. nitro1 fires once and then has its
        // collider disabled, so the boost sound count is 3, not 4.
        Run("enter nitro0", "wait 0.7", "enter nitro1", "wait 0.7", "enter nitro1");
        Assert.Equal(3, Printed("sound: boost"));
        Assert.False(GameObject.Find("nitro1").GetComponent<Collider>().enabled);
    }

    [Fact]
    public void CheckpointTimesStepWithWrapBothWays()
    {
        StartRace();
        // After one second of driving, cp0's time reads #1 with about one second. prevCp wraps
        // from checkpoint 1 to 4, which has no time yet and shows 0s, and nextCp wraps back to 1.
        Run("wait 1", "enter cp0");
        Assert.Matches(@"^#1:_1\.\d+s$", scene.main.timerCP.text);
        Run("press prevCp");
        Assert.Equal("#4:_0s", scene.main.timerCP.text);
        Run("press nextCp");
        Assert.Matches(@"^#1:_1\.\d+s$", scene.main.timerCP.text);
    }

    [Fact]
    public void EverySecondTopRestartQueuesAnAdAndTheThirdRestartAsksForARating()
    {
        StartRace();
        // The sequence is a plain restart, then restart_top twice. Only the second restart_top
        // queues an ad, and the third restart of either kind shows the rate screen in place of the
        // race UI.
        Run("press restart", "press restart_top");
        Assert.False(Main.showAdvert);
        Run("press restart_top");
        Assert.True(Main.showAdvert);
        Assert.True(scene.game.rateScreen.activeSelf);
        Assert.False(scene.game.gameUI.activeSelf);
    }

    [Fact]
    public void RatingOpensTheStorePageThenTheEndScreen()
    {
        StartRace();
        Run("press init_rate");
        Assert.True(scene.game.rateScreen.activeSelf);
        // sendToRate opens the store page once and swaps to the end screen. Going through
        // init_rate and init_end_rate later reaches the end screen again without a second link.
        Run("press sendToRate");
        Assert.Equal(1, Printed("open URL: market://details?id="));
        Assert.True(scene.game.endRateScreen.activeSelf);
        Assert.False(scene.game.rateScreen.activeSelf);
        Run("press init_rate", "press init_end_rate");
        Assert.True(scene.game.endRateScreen.activeSelf);
        Assert.Equal(1, Printed("open URL: market://details?id="));
    }

    [Fact]
    public void LeavingTheRaceRemovesTheCarSavesAndOpensTheGarageOrMenu()
    {
        StartRace();
        Run("press exit_gamescreen_garage");
        Assert.True(Car == null);
        Assert.True(scene.garage.gameObject.activeSelf);
        Assert.False(scene.game.gameObject.activeSelf || scene.main.raceCam.enabled);
        // The race camera is parented back under the game object, and haveSave is written as 1.
        Assert.Same(scene.game.transform, scene.main.raceCam.transform.parent);
        Assert.Equal(1, PlayerPrefs.GetInt("haveSave"));
        // Leaving through exit_gamescreen instead returns to the main menu.
        Run("press initGame", "wait 0.4", "press exit_gamescreen");
        Assert.True(scene.menus.mainmenu.activeInHierarchy);
        Assert.False(scene.game.gameObject.activeSelf);
    }

    [Fact]
    public void ProgressSurvivesARestartOfTheProgram()
    {
        Run("press set_keypad", "wait 0.1", "press garage_next_car", "press purchase", "press garage_next_paint", "press purchase");
        // A fresh Scene reloads the game from PlayerPrefs. 50 minus 30 for the Comet and 10 for
        // its first paint leaves 10, and owned items read a price of 0 while the unbought paint
        // keeps 20.
        scene = new Scene();
        Assert.Equal(10, scene.main.money);
        Assert.Equal(new[] { 1, 1 }, new[] { scene.main.currentCar, scene.main.currentTexture });
        Assert.Same(scene.garage.carSelection[1], scene.main.vehicle);
        Assert.Equal(1, scene.main.vehicle.textureID);
        Assert.Equal(new[] { 0, 0, 0, 20 }, new[] { scene.main.vehicle.price, scene.main.vehicle.textures[0].price, scene.main.vehicle.textures[1].price, scene.main.vehicle.textures[2].price });
        Assert.Equal(60, scene.garage.carSelection[2].price);
    }

    [Fact]
    public void AQueuedInterstitialIsShownOnce()
    {
        // The quit prompt queues one interstitial. It shows within 0.02 s, the flag is cleared,
        // and two more seconds bring no repeat.
        Run("press quit", "wait 0.02");
        Assert.Equal(2, Printed("ad: interstitial shown"));
        Assert.False(Main.showAdvert);
        Run("wait 2");
        Assert.Equal(2, Printed("ad: interstitial shown"));
    }

    [Fact]
    public void TappingTheHouseAdEnlargesItOpensItsPageAndHidesItWhenFullScreen()
    {
        Assert.True(scene.ad.renderer.enabled && scene.ad.closeButton.activeSelf);
        Assert.Equal("kartrally.png", scene.ad.renderer.material.mainTexture.name);
        // The collider's z size times the transform's z scale must match the rendered height, so
        // the tap area covers the shown ad.
        Assert.Equal(scene.ad.renderer.bounds.size.y, scene.ad.GetComponent<BoxCollider>().size.z * scene.ad.transform.localScale.z, 4);
        Vector3 normal = scene.ad.transform.localScale;
        // isFullScreen decides what a tap does. A windowed ad scales by 1.1 on touch, returns on
        // release and stays shown. A full-screen ad hides itself and its close button and moves on
        // to the next image.
        scene.ad.isFullScreen = false;
        Run("touch ad");
        Assert.Equal(normal.x * 1.1f, scene.ad.transform.localScale.x, 4);
        Assert.Equal(1, Printed("analytics: House Ad Clicked | AndroidGameRoundup1 | com.example.kartrally | 0"));
        Assert.Equal(1, Printed("open URL: market://details?id=com.example.kartrally"));
        Run("release ad");
        Assert.Equal(normal.x, scene.ad.transform.localScale.x, 4);
        Assert.True(scene.ad.renderer.enabled);

        scene.ad.isFullScreen = true;
        Run("touch ad");
        Assert.Equal(2, Printed("open URL: market://details?id=com.example.kartrally"));
        Assert.False(scene.ad.renderer.enabled || scene.ad.closeButton.activeSelf);
        Assert.Equal("bikes.png", scene.ad.renderer.material.mainTexture.name);
    }

    [Fact]
    public void ASoundEffectPlaysAndRemovesItselfWhenItsClipEnds()
    {
        // The sound object must exist right after addSound and be gone within half a second, once
        // the coin clip has ended.
        scene.main.soundManager.addSound(Vector3.zero, scene.main.soundManager.money);
        Assert.Equal(1, Printed("sound: coin"));
        Assert.NotNull(GameObject.Find("sound effect"));
        Run("wait 0.5");
        Assert.Null(GameObject.Find("sound effect"));
    }

    [Fact]
    public void PropsResetOnRestartTheWallColliderFollowsTheCarAndTheSignFacesTheCamera()
    {
        StartRace();
        Vector3 start = scene.prop.transform.position;
        // The prop is moved 5 along x and given a velocity of 3, so restart must put back both its
        // position and its motion.
        scene.prop.transform.position = start + new Vector3(5, 0, 0);
        scene.prop.rigidbody.velocity = new Vector3(3, 0, 0);
        Run("press restart", "wait 0.02");
        Assert.Equal(start, scene.prop.transform.position);
        Assert.Equal(0, scene.prop.rigidbody.velocity.magnitude);

        // The wall collider is off while the car is away. It turns on within 1.3 s after the car
        // is moved to (-45, 7, -95).
        Run("wait 1.1");
        Assert.False(scene.wall.collider.enabled);
        Car.transform.position = new Vector3(-45, 7, -95);
        Run("wait 1.3");
        Assert.True(scene.wall.collider.enabled);
        // The sign's forward axis must point at the race camera, to within 0.01.
        Vector3 toCamera = (scene.main.raceCam.transform.position - scene.sign.transform.position).normalized;
        Assert.True((scene.sign.transform.forward - toCamera).magnitude < 0.01f);
    }
}
