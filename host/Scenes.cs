// The scenes the game loads by name, made in code as their scene files would hold them.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class Scenes
{
	public const string MainMenu = "mainmenu";

	public static void Register()
	{
		Engine.RegisterScene(MainMenu, BuildMainMenu);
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
