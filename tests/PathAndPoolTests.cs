/*
 * Builds a small flight scene in code, with a straight spline of twenty knots, a path controller,
 * a player carrying the main camera, a target and a trail extruder, then steps the engine at
 * thirty frames per second to check how they move. BuildFlight creates everything in one build,
 * steps once, publishes the flying-phase notification and steps twice more; tests then start the
 * followers and publish the gameplay notifications themselves. The second test adds the pool and
 * entities manager inside the same build and follows one entity from spawn to despawn. Private
 * lists of ExtruderController and EntitiesManager are read by reflection to check lanes and trail
 * sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using Xunit;

/// <summary>The flight path and the entities pool, joined through the game's scripts and notifications.</summary>
public class PathAndPoolTests
{
	/// <summary>
	/// One frame at 30 frames per second; 60 steps make 2 seconds.
	/// </summary>
	const float Dt = 1f / 30f;
	PathController path;
	FollowPathController player, target;

	public PathAndPoolTests()
	{
		TestGame.Fresh();
		// Fixed seed so anything drawing on UnityEngine.Random gets the same values on every run.
		UnityEngine.Random.InitState(7);
	}

	[Fact]
	public void PlayerFollowsTheSplineThePathControllerBuilds()
	{
		BuildFlight(null);
		MegaShape shape = path.CurrentSpline;
		Assert.NotNull(shape);
		MegaShapeFollow follow = player.GetComponent<MegaShapeFollow>();
		Assert.Same(shape, follow.Targets[0].shape);

		// 60 steps of 1/30 s at 10 units/s should cover 20 units; Alpha times the spline length
		// turns the follower's fraction back into distance, checked within 19 to 21.
		player.StartFollow(10f);
		for (int i = 0; i < 60; i++) Engine.Step(Dt);

		// 2 s at 10 units/s along the curve.
		float travelled = follow.Alpha * shape.splines[0].length;
		Assert.InRange(travelled, 19f, 21f);
		Vector3 direction;
		// The curve point at the same Alpha is where the player should sit, within 0.01.
		Vector3 onCurve = shape.InterpCurve3D(0, follow.Alpha, out direction);
		Assert.True((player.transform.position - onCurve).magnitude < 0.01f, "off the curve: " + player.transform.position + " vs " + onCurve);
		// The bend starts at pivotKnotIndex 2, so the first 50 units still run straight along the knots' z line.
		Assert.True((player.transform.position - new Vector3(0f, 0f, travelled)).magnitude < 0.1f, "off the knot line: " + player.transform.position);
		// The player faces along +z within one degree.
		Assert.True(Vector3.Angle(player.transform.forward, Vector3.forward) < 1f);

		// The trail runs ahead; a long frame leaves several sections behind at once, and all of them go.
		target.StartFollow(40f);
		for (int i = 0; i < 60; i++) Engine.Step(Dt);
		Engine.Step(1f);
		List<TrailSection> sections = (List<TrailSection>)typeof(ExtruderController).GetField("sections", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ExtruderController.SharedInstance);
		// More than ten sections remain, and none lags the player's Alpha by more than the
		// extruder's threshold.
		Assert.True(sections.Count > 10);
		Assert.DoesNotContain(sections, s => follow.Alpha - s.alpha > ExtruderController.SharedInstance.threshold);
	}

	[Fact]
	public void EntitiesManagerSpawnsIntoAFreeLaneAndFreesItOnDespawn()
	{
		Mesh quad = Quad();
		// Three prefabs named entity00 to entity02 share one quad trail; the two digits let the
		// test match a spawned entity's name to its lane.
		Transform[] prefabs = Enumerable.Range(0, 3).Select(i => EntityPrefab("entity0" + i, quad).transform).ToArray();
		SpawnPool pool = null;
		EntitiesManager manager = null;
		BuildFlight(() =>
		{
			// Created inside BuildFlight's build so they exist before its first step; the
			// GameConfig materials are set by field name.
			new GameObject("Default AppManager", typeof(AppManager));
			GameplayController gameplay = new GameObject("GameplayController", typeof(SpeedController), typeof(ScoreController)).AddComponent<GameplayController>();
			gameplay.enabled = false;	// Awake only (SharedInstance): no phases here to begin
			GameConfig config = new GameObject("GameConfig").AddComponent<GameConfig>();
			foreach (string field in new[] { "trailTypeA", "obstacleTypeA", "trailTypeB", "obstacleTypeB", "trailGeneric", "obstacleGeneric", "trailSpeedBooster" })
				config.Set(field, new Material());
			pool = new GameObject("entities").AddComponent<SpawnPool>();
			pool.prefabList.AddRange(prefabs);
			manager = new GameObject("EntitiesManager").AddComponent<EntitiesManager>();
		});
		Probe ended = new GameObject("probe").AddComponent<Probe>();
		// Counts how many times the manager announces that spawning ended, through the probe's Hit
		// method.
		NotificationCenter.DefaultCenter.AddSubscriber(EntitiesManager.DidEndedSpawningEntitiesNotification, ended, "Hit");
		// Three lanes, all free before gameplay begins.
		LaneStatus[] lanes = (LaneStatus[])typeof(EntitiesManager).GetField("lanesStatus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
		Assert.Equal(3, lanes.Length);
		Assert.DoesNotContain(lanes, Occupied);

		// The target leads the player; once gameplay begins the loop steps until the pool holds
		// something or 90 steps (3 s) pass, and ending gameplay right after keeps it to a single
		// spawn.
		target.StartFollow(30f);
		player.StartFollow(20f);
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(null, GamePhaseFlyingController.FlyingGameplayWillBeginNotification));
		List<Transform> spawned = new List<Transform>(pool);
		for (int i = 0; i < 90 && spawned.Count == 0; i++) { Engine.Step(Dt); spawned = new List<Transform>(pool); }
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(null, GamePhaseFlyingController.FlyingGameplayWillEndNotification));

		EntityController entity = Assert.Single(spawned).GetComponent<EntityController>();
		Assert.True(entity.gameObject.activeInHierarchy);
		// The prefab's two-digit suffix must equal the lane the entity took, and that lane alone
		// is occupied.
		Assert.StartsWith(string.Format("entity{0:D2}", entity.ActualLane), entity.name);
		Assert.True(Occupied(lanes[entity.ActualLane]));
		Assert.Equal(1, lanes.Count(Occupied));
		// The obstacle must sit more than 5 units ahead of the player along z.
		Assert.True(entity.transform.Find("Obstacle").position.z > player.transform.position.z + 5f, "the obstacle is not ahead on the trail");

		// The player (camera on board) flies past the obstacle; the entity reports its own despawn.
		for (int i = 0; i < 150 && entity.gameObject.activeSelf; i++) Engine.Step(Dt);

		Assert.False(entity.gameObject.activeSelf);
		// After the despawn the pool is empty, every lane is free again and the end of spawning
		// was announced once.
		Assert.Empty(new List<Transform>(pool));
		Assert.DoesNotContain(lanes, Occupied);
		Assert.Single(ended.received);
	}

	/// <summary>
	/// A lane counts as taken when it is locked or not free, so either hold shows up.
	/// </summary>
	static bool Occupied(LaneStatus lane) { return lane.locked || !lane.IsFree(); }

	/// <summary>PathController, a player (with the main camera on board), the target probe and the
	/// extruder sampling it, as the gameplay scene holds them; then the flying phase begins.</summary>
	void BuildFlight(Action more)
	{
		// Twenty knots 50 units apart along +z, from 0 to 950, smoothed by AutoCurve and kept as
		// an asset for the path controller to use.
		GameObject splinePrefab = Engine.BuildAsset(() =>
		{
			GameObject go = new GameObject("Spline");
			MegaShape shape = go.AddComponent<MegaShape>();
			MegaSpline spline = new MegaSpline();
			for (int i = 0; i < 20; i++) spline.knots.Add(new MegaKnot { p = new Vector3(0f, 0f, i * 50f) });
			shape.splines.Add(spline);
			shape.AutoCurve();
			return go;
		});
		Engine.Build(() =>
		{
			// Each object gets the tag it is looked up by; the extruder samples whatever carries
			// its targetTag.
			GameObject pc = new GameObject("PathController");
			pc.tag = "PathController";
			path = pc.AddComponent<PathController>();
			path.splinePrefab = splinePrefab;
			GameObject p = new GameObject("Player");
			p.tag = "Player";
			player = p.AddComponent<FollowPathController>();
			player.trackSpeed = false;
			GameObject camera = new GameObject("Camera", typeof(Camera));
			camera.tag = "MainCamera";
			camera.transform.parent = p.transform;
			GameObject t = new GameObject("Target");
			t.tag = "Target";
			target = t.AddComponent<FollowPathController>();
			target.trackSpeed = false;
			ExtruderController extruder = new GameObject("Extruder").AddComponent<ExtruderController>();
			extruder.targetTag = "Target";
			extruder.minimumDistance = 2f;
			// Extra objects are added in the same build so they exist before the first step.
			if (more != null) more();
		});
		// One step before the flying phase is announced and two after it.
		Engine.Step(Dt);
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(null, GamePhaseFlyingController.FlyingPhaseWillBeginNotification));
		Engine.Step(Dt);
		Engine.Step(Dt);
	}

	static GameObject EntityPrefab(string name, Mesh trail)
	{
		// An entity with a Trail child holding the given mesh and an Obstacle child holding five
		// inactive mesh objects, each handed to the entity field of the same name.
		return Engine.BuildAsset(() =>
		{
			GameObject go = new GameObject(name);
			EntityController entity = go.AddComponent<EntityController>();
			GameObject trailObject = new GameObject("Trail", typeof(MeshFilter), typeof(MeshRenderer));
			trailObject.transform.parent = go.transform;
			trailObject.GetComponent<MeshFilter>().sharedMesh = trail;
			GameObject obstacle = new GameObject("Obstacle");
			obstacle.transform.parent = go.transform;
			entity.Set("trailObject", trailObject).Set("obstacleMeshXform", obstacle.transform);
			foreach (string field in new[] { "genericMesh", "typedMesh", "speedBoosterMesh", "specialMesh", "shieldMesh" })
			{
				GameObject mesh = new GameObject(field, typeof(MeshRenderer));
				mesh.transform.parent = obstacle.transform;
				mesh.SetActive(false);
				entity.Set(field, mesh);
			}
			return go;
		});
	}

	static Mesh Quad()
	{
		// A 2 by 2 square in the XY plane made of two triangles, 0-1-2 and 0-2-3.
		Mesh quad = new Mesh();
		quad.vertices = new Vector3[] { new Vector3(-1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0) };
		quad.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		quad.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		return quad;
	}
}
