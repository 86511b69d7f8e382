using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's notification center, menu state changes and tweens on the engine stand-in.</summary>
public class EngineCoreTests
{
	/// <summary>
	/// xUnit builds the class once per test, so this reset runs before each one.
	/// </summary>
	public EngineCoreTests() { TestGame.Fresh(); }

	static FlyingAchievement Achievement(string name)
	{
		GameObject go = new GameObject(name);
		FlyingAchievement achievement = go.AddComponent<FlyingAchievement>();
		achievement.Achievement = new Achievement();
		achievement.Set("consecutivePerfectsNeeded", 1);
		return achievement;
	}

	static void PublishFlyingPhaseEnded()
	{
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(null, GamePhaseFlyingController.FlyingPhaseDidEndedNotification));
	}

	[Fact]
	public void NotificationReachesHandlersWithoutAndWithTheNotificationButNotInactiveSubscribers()
	{
		FlyingAchievement active = Achievement("active"), inactive = Achievement("inactive");
		active.StartBehaviour();
		inactive.StartBehaviour();
		// The object is deactivated after it subscribed, so this checks that the center skips
		// inactive subscribers, not unsubscribed ones.
		inactive.gameObject.SetActive(false);
		PublishFlyingPhaseEnded();
		Assert.True(active.ChangedStatus);
		Assert.False(inactive.ChangedStatus);

		// The tunnel's handler takes the notification as its argument and sets the private
		// requiresUpdate flag, which is read back by reflection because it has no public accessor.
		GameObject tunnel = new GameObject("tunnel", typeof(MeshFilter));
		tunnel.GetComponent<MeshFilter>().sharedMesh = new Mesh();
		TunnelController controller = tunnel.AddComponent<TunnelController>();
		NotificationCenter.DefaultCenter.PublishNotification(new ExtruderControllerNotification(null, ExtruderController.ExtruderWillAddSectionNotification, new TrailSection()));
		Assert.True((bool)typeof(TunnelController).GetField("requiresUpdate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller));
	}

	[Fact]
	public void SubscriberAddedDuringAPublicationWaitsForTheNextOne()
	{
		FlyingAchievement achievement = Achievement("achievement");
		// StartBehaviour subscribes ValueChanged to the very notification being published
		NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidEndedNotification, achievement, "StartBehaviour");
		// During the first publication the handler only adds the subscription, so ValueChanged
		// first runs on the second publication.
		PublishFlyingPhaseEnded();
		Assert.False(achievement.ChangedStatus);
		PublishFlyingPhaseEnded();
		Assert.True(achievement.ChangedStatus);
	}

	[Fact]
	public void MenuChangesViewOnlyAtTheEndOfTheFrame()
	{
		GameConsole.Start();
		GameObject title = GameObject.Find("UITitlescreen");
		Assert.NotNull(title);
		UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.LandingPage);
		// ChangeState has not switched views yet; the title only turns off once one frame has been
		// stepped.
		Assert.True(title.activeSelf);
		Engine.Step(Engine.FrameTime);
		Assert.False(title.activeSelf);
	}

	[Fact]
	public void FadeReachesItsEndAfterItsDurationAndReportsOnce()
	{
		GameObject go = new GameObject("fade", typeof(CanvasGroup));
		UIFadeController fade = Engine.Build(() =>
		{
			UITweenAlpha tween = go.AddComponent<UITweenAlpha>();
			UIFadeController controller = go.AddComponent<UIFadeController>().Set("tweenAlpha", tween);
			tween.onFinished.AddPersistentListener(controller, "FadeAnimationDidFinished");
			return controller;
		});
		Probe probe = new GameObject("probe").AddComponent<Probe>();
		NotificationCenter.DefaultCenter.AddSubscriber(UIFadeController.FadeInAnimationDidFinishedNotification, probe, "Hit");
		fade.ExecuteFadeIn(0.5f);
		Engine.Run(0.3f);
		// A linear fade would be at 0.6 after 0.3 s of 0.5 s, and the range 0.4 to 0.8 allows for
		// frame stepping.
		Assert.InRange(go.GetComponent<CanvasGroup>().alpha, 0.4f, 0.8f);
		Assert.Equal(0, probe.hits);
		// Running well past the end checks that alpha lands exactly on 1 and that the finished
		// notification was sent only once.
		Engine.Run(1f);
		Assert.Equal(1f, go.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(1, probe.hits);
	}
}
