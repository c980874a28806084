/*
 * Exercises the menus through Play. It covers the pause panel, which stops time and input and
 * saves the sound choice across Play instances, and the map-select screen, which slides its
 * buttons in and opens maps through the loading scene. It also covers the back route from map
 * select, the loading scene reading Static.sceneName, and the menu's back key. The host's printed
 * lines record ads, scene loads, opened links and score reports in the order they happen.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void PauseFreezesTimeAndTouchSavesTheSoundChoiceAndOpensPages()
	{
		Play play = new Play("scene1");
		Assert.Contains("t=1.60 | TextScore \"Score 0\" | TextLevel \"Level 1\" | TextBullet \"50\" | HP 1.00 | GroupPause \"Sound on\"", play.Run("wait 1.6", "click Canvas pauseClick"));
		// While the game is paused the clock stays at 1.60, and stick, fire and drag leave the
		// position and yaw unchanged.
		Assert.Contains("t=1.60 | TextScore \"Score 0\" | TextLevel \"Level 1\" | TextBullet \"50\"", play.Run("stick 0 1 1", "hold fire 2", "drag 500 0 1"));
		Assert.Equal(new Vector3(0, 2, 0), Play.player.transform.position);
		Assert.Equal(0, Play.player.transform.eulerAngles.y);
		Assert.Contains("GroupPause \"Sound off\"", play.Run("click Canvas soundOnOff"));
		// Turning sound off sets the listener volume to 0.
		Assert.Equal(0, AudioListener.volume);
		Assert.Contains("[Application] OpenURL market://details?id=com.example.fps", play.Run("click Canvas rate") + play.Printed);
		Assert.Contains("[Application] OpenURL https://www.facebook.com/ExampleGames", play.Run("click Canvas fbPage") + play.Printed);
		// Continue hides the pause group, and the player then moves more than 7 units in one
		// second of stick.
		Assert.DoesNotContain("GroupPause", play.Run("click Canvas continueClick", "stick 0 1 1"));
		Assert.True(Play.player.transform.position.z > 7);
		// Posting reports the current score when it beats the saved best of 90, and otherwise
		// reports the saved best, as the two printed lines show.
		PlayerPrefs.SetInt("bestscore", 90);
		SpawEnemy.score = 120;
		play.Run("click Canvas callPostScore");
		SpawEnemy.score = 80;
		play.Run("click Canvas callPostScore");
		Assert.Contains("[Social] ReportScore 120 to bestscore\n[Social] ReportScore 90 to bestscore", play.Printed);

		// keepPrefs reuses the same prefs file, so the sound-off choice carries over into the new
		// scene.
		Play next = new Play("scene1", keepPrefs: true);
		Assert.Contains("GroupPause \"Sound off\"", next.Run("click Canvas pauseClick"));
		Assert.Contains("GroupPause \"Sound on\"", next.Run("click Canvas soundOnOff"));
		Assert.Equal(1, AudioListener.volume);
		// The main-menu button shows an ad, then loads the loading scene, then the menu.
		Assert.Contains("menu t=", next.Run("click Canvas continueClick", "click Canvas mainMenuClick", "wait 0.1"));
		Assert.Contains("[Advertisement] Show\n[Scene] loaded loading\n[Scene] loaded menu", next.Printed);
		// Leaving through the pause panel must not leave the game frozen: after scene1 loads
		// again, the bullet count reaches 50 by 1.6 s, as at a fresh start.
		Assert.Contains("scene1 t=", next.Run("load scene1", "click Canvas pauseClick", "click Canvas mainMenuClick", "wait 0.1", "load scene1"));
		Assert.Contains("TextBullet \"50\"", next.Run("wait 1.6"));
	}

	[Fact]
	public void MapSelectSlidesItsButtonsInAndOpensEachMapThroughLoading()
	{
		Play play = new Play("selectmap");
		// After one frame btnBack is still off to the right, and by about half a second every
		// button is in place.
		play.Run("wait 0.0167");
		Assert.True(Play.Find("btnBack").transform.localPosition.x > 600);
		Assert.Contains("btnMap1 (-200, 0) | btnMap2 (200, 0) | btnBack (-500, -300) | btnMore (500, -300)", play.Run("wait 0.5"));
		Assert.Contains("scene1 t=", play.Run("click SelectMap clickMap1", "wait 0.1"));
		Assert.Contains("[Scene] loaded loading\n[Scene] loaded scene1", play.Printed);
		// Each map button opens its own scene through the loading scene.
		Assert.Contains("scene2 t=", new Play("selectmap").Run("click SelectMap clickMap2", "wait 0.1"));
		Play more = new Play("selectmap");
		more.Run("click SelectMap clickMoreGame");
		Assert.Contains("[Application] OpenURL market://search?q=pub:ExampleGames", more.Printed);
	}

	[Fact]
	public void BackFromMapSelectShowsAnAdThenGoesThroughLoadingToTheMenuByButtonOrEscape()
	{
		// The on-screen back button and the escape key must follow the same route, and neither may
		// quit.
		foreach (string back in new[] { "click SelectMap clickBack", "key escape" })
		{
			Play play = new Play("selectmap");
			Assert.Contains("menu t=", play.Run(back, "wait 0.1"));
			Assert.Contains("[Advertisement] Show\n[Scene] loaded loading\n[Scene] loaded menu", play.Printed);
			Assert.DoesNotContain("Quit", play.Printed);
		}
	}

	[Fact]
	public void LoadingOpensTheSceneNamedInStatic()
	{
		// The loading scene reads the static name, so setting it before the scene starts picks
		// where it goes.
		Static.sceneName = "scene2";
		Assert.Contains("scene2 t=", new Play("loading").Run("wait 0.0167"));
	}

	[Fact]
	public void BackKeyOnTheMenuQuitsWhenTheAdWrapperDoesNotTakeIt()
	{
		Play play = new Play("menu");
		play.Run("wait 0.0167");
		// The menu asks its ad wrapper to load an ad when it starts.
		Assert.Contains("[StartApp] loadAd", play.Printed);
		Assert.DoesNotContain("Quit", play.Printed);
		// Host.Main reads its commands from standard input, and its lines go to the writer Play
		// installed, so they appear in play.Printed.
		Console.SetIn(new StringReader("key escape\nwait 1\n"));
		Host.Main(new[] { "menu" });
		// The wrapper gets the back press first, and because it does not take it, the application
		// quits.
		Assert.EndsWith("[StartApp] onBackPressed Menu\n[Application] Quit\n", play.Printed);
	}
}
