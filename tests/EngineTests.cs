using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>Instantiate, scenes, saved data, HTTP and trigger contacts, through the game's scripts.</summary>
public class EngineTests
{
	public EngineTests() { TestGame.Fresh(); }

	[Fact]
	public void EachCloneOfAPrefabFadesIntoItsOwnController()
	{
		// The tween starts disabled, lasts 0.5 s and reports to the prefab's own controller, so
		// each clone must have its listener pointed at its own controller.
		GameObject prefab = Engine.BuildAsset(() =>
		{
			GameObject go = new GameObject("Tunnel", typeof(MeshFilter));
			go.GetComponent<MeshFilter>().sharedMesh = new Mesh();
			TunnelController controller = go.AddComponent<TunnelController>();
			UITweenAlpha tween = go.AddComponent<UITweenAlpha>();
			tween.enabled = false;
			tween.duration = 0.5f;
			tween.onFinished.AddPersistentListener(controller, "ColorFadingDidFinished");
			return go;
		});
		GameObject first = (GameObject)UnityEngine.Object.Instantiate(prefab), second = (GameObject)UnityEngine.Object.Instantiate(prefab);
		Probe probe = new GameObject("probe").AddComponent<Probe>();
		NotificationCenter.DefaultCenter.AddSubscriber(TunnelController.TunnelActivatedNotification, probe, "Hit");

		// One flying-phase-began notification should start both fades, and five seconds is well
		// past their 0.5 s duration.
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(null, GamePhaseFlyingController.FlyingPhaseDidBeganNotification));
		Engine.Run(5f);

		// Two activations, each published by a different clone's controller, show that neither
		// clone reported through the other's controller.
		Assert.Equal(2, probe.received.Count);
		Assert.Contains(probe.received, n => n.Publisher == first.GetComponent<TunnelController>());
		Assert.Contains(probe.received, n => n.Publisher == second.GetComponent<TunnelController>());
	}

	[Fact]
	public void SavedProfilesComeBackInANewRun()
	{
		TestGame.Api();
		new GameObject("Default AppManager", typeof(AppManager));
		new GameObject("Default Network Service Controller", typeof(NetworkServiceController));
		new GameObject("Default UserProfilesCoordinator", typeof(UserProfilesCoordinator));
		UserProfilesCoordinator.DefaultCoordinator.RegisterWithMail("saved@example.com", "secret", "Saver", true);
		// This lets the registration reply be handled before the profile is read and serialized.
		Engine.Run(0.2f);
		string saved = UserProfile.Serialize(UserProfilesCoordinator.DefaultCoordinator.CurrentUser);
		Assert.Contains("saved@example.com", saved);

		// The new run keeps saved data, so a fresh coordinator must load the same profile;
		// comparing the serialized text covers every saved field at once.
		TestGame.NewRun();
		new GameObject("Default UserProfilesCoordinator", typeof(UserProfilesCoordinator));
		Assert.Equal(saved, UserProfile.Serialize(UserProfilesCoordinator.DefaultCoordinator.CurrentUser));
	}

	[Fact]
	public void StartGameLoadsTheLoadingSceneAfterItsDelay()
	{
		GameConsole.Start();
		AppManager.DefaultManager.StartGame(AppManager.GameModes.Survival, true, 0.5f);
		// The start was given a 0.5 s delay, so the menu scene is still loaded at 0.3 s and the
		// loading scene is loaded by 0.6 s.
		Engine.Run(0.3f);
		Assert.Equal(Scenes.MainMenu, Application.loadedLevelName);
		Engine.Run(0.3f);
		Assert.Equal(Scenes.Loading, Application.loadedLevelName);
		// AppManager outlives the scene change, while the menu coordinator goes away with the menu
		// scene.
		Assert.NotNull(GameObject.Find("Default AppManager"));
		Assert.Null(GameObject.Find("UIMenuCoordinator"));
	}

	[Fact]
	public void PostReachesTheServerWithTheFormsFields()
	{
		HttpListener listener = null;
		int port = 0;
		// Ports are tried upward from 18700 until one starts. The increment also runs after that
		// successful try, so if 18700 binds at once, port ends at 18701, and the bound port is
		// port - 1.
		for (port = 18700; listener == null; port++)
		{
			try { listener = new HttpListener(); listener.Prefixes.Add("http://127.0.0.1:" + port + "/"); listener.Start(); }
			catch (HttpListenerException) { listener = null; }
		}
		// WWW sends requests for the game's API host to this address instead, so the login reaches
		// the local listener.
		Environment.SetEnvironmentVariable("ARCADE_API_URL", "http://127.0.0.1:" + (port - 1));
		Task<string> request = Task.Run(() =>
		{
			HttpListenerContext context = listener.GetContext();
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			string seen = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body;
			context.Response.Close(System.Text.Encoding.UTF8.GetBytes("{\"result\":\"OK\"}"), false);
			return seen;
		});
		NetworkServiceController network = new GameObject("Default Network Service Controller").AddComponent<NetworkServiceController>();
		network.userLogin("player@example.com", "hash", null, null, true);
		Engine.Step(Engine.FrameTime);
		listener.Stop();
		// The form percent-encodes the @ as %40 and joins the fields with & in the order they were
		// added.
		Assert.Equal("POST /API/userLogin email=player%40example.com&password=hash", request.Result);
		Assert.Equal("{\"result\":\"OK\"}", network.ResponseString);
	}

	[Fact]
	public void ColliderPassingThroughAnotherEntersAndExitsOnce()
	{
		GameObject entity = new GameObject("entity", typeof(Probe));
		GameObject trigger = new GameObject("trigger", typeof(SphereCollider), typeof(EntityCollisionDelegate));
		trigger.transform.parent = entity.transform;
		trigger.GetComponent<SphereCollider>().isTrigger = true;
		GameObject player = new GameObject("player", typeof(BoxCollider), typeof(MegaShapeFollow), typeof(PlayerController));
		// Turned off so that only the test's own position changes move the player.
		player.GetComponent<MegaShapeFollow>().enabled = false;
		player.tag = "Player";
		// Starting at z = -3 and moving 0.1 per frame for 60 frames brings the player to z = 3,
		// through the trigger at the origin and out past it.
		player.transform.position = new Vector3(0, 0, -3);
		Engine.Step(Engine.FrameTime);
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(null, GamePhaseFlyingController.FlyingGameplayWillBeginNotification));
		for (int i = 0; i < 60; i++)
		{
			player.transform.position += new Vector3(0, 0, 0.1f);
			Engine.Step(Engine.FrameTime);
		}
		// Exactly one start and one end reach the parent entity, in that order, however many
		// frames the colliders overlap.
		Assert.Equal(new[] { "DidStartCollidingWithPlayer", "DidEndCollidingWithPlayer" }, entity.GetComponent<Probe>().messages);
	}
}
