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
		Engine.RegisterScene(MainMenu, MenuScene.Build);
		Engine.RegisterScene(Loading, BuildLoading);
		Engine.RegisterScene(Gameplay, GameplayScene.Build);
		// singletons their first user loads from a prefab and keeps across scenes
		Resources.Register(SingletonUtility.PrefabFolder + "Default AchievementController", Engine.BuildAsset(MenuScene.BuildAchievements));
		Resources.Register(SingletonUtility.PrefabFolder + "Default Network Service Controller", Engine.BuildAsset(() => new GameObject("Default Network Service Controller", typeof(NetworkServiceController))));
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
}
