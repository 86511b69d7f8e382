// The scenes the game loads by name, made in code as their scene files would hold them.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class Scenes
{
	public const string MainMenu = "mainmenu";
	public const string Loading = "loading";
	public const string Gameplay = "gameplay";

	public static void Register()
	{
		Engine.RegisterScene(MainMenu, BuildMainMenu);
		Engine.RegisterScene(Loading, BuildLoading);
	}

	/// <summary>A loading screen that adds the gameplay scene, then goes.</summary>
	static void BuildLoading()
	{
		GameObject canvas = UI("Loading", null, typeof(Canvas), typeof(CanvasGroup));
		Label(canvas, "LoadingText", "loading");
		RunSceneWithDelay run = canvas.AddComponent<RunSceneWithDelay>();
		run.delay = 1f;
		run.sceneName = Gameplay;
		run.additive = true;
		run.rootObject = canvas;
		run.canvasGroup = canvas.GetComponent<CanvasGroup>();
	}

	static void BuildMainMenu()
	{
		Node("Default AppManager", null, typeof(AppManager))
			.GetComponent<AppManager>().Set("startingMenuState", UIMenuCoordinator.StateNames.Titlescreen);

		GameObject canvas = UI("UIMenuCoordinator", null, typeof(Canvas), typeof(GraphicRaycaster));
		UIMenuCoordinator coordinator = canvas.AddComponent<UIMenuCoordinator>();

		GameObject title = UI("UITitlescreen", canvas);
		UIMenuTitlescreenController titleController = title.AddComponent<UIMenuTitlescreenController>();
		Label(title, "Title", "title_game");
		Button(title, "StartButton", "title_tap_to_start", titleController, "StartButtonWasPressed");

		coordinator.Set("uiViews", new[]
		{
			new UIMenuStateView { name = UIMenuCoordinator.StateNames.Titlescreen, rootViewObject = title },
		});
	}
}
