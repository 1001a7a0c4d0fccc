// Plays the Unity player's part for the exhibit: the scene that the editor would hold (objects,
// components, inspector values) and the player loop in real time, with keys from the terminal.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Exhibit
{
	/// <summary>
	/// Creates the object under parent, or at the root when parent is null. It then adds the listed
	/// components in order, so GetComponent later returns the first one added of each type.
	/// </summary>
	static GameObject Add(string name, GameObject parent = null, params Type[] components)
	{
		var gameObject = new GameObject(name, parent);
		foreach (var type in components)
			gameObject.AddComponent(type);
		return gameObject;
	}

	// An animated part: its "Take 001" clip lasts 60 seconds.
	static GameObject Animated(string name, GameObject parent = null)
	{
		var gameObject = Add(name, parent, typeof(Animation));
		// The new state starts stopped, at time 0 and speed 1, so the part stays still until a
		// script plays it.
		gameObject.animation.AddState("Take 001", 60);
		return gameObject;
	}

	/// <summary>
	/// The Renderer goes on a child named name + "Mesh" rather than on the returned object, so that
	/// object's own renderer property gives null.
	/// </summary>
	static GameObject Model(string name, GameObject parent = null)
	{
		var gameObject = Add(name, parent);
		Add(name + "Mesh", gameObject, typeof(Renderer));
		return gameObject;
	}

	public static CarCrashMain BuildScene()
	{
		Add("CameraLeft");
		Add("CameraRight");
		Add("Fade", null, typeof(FadeInOut), typeof(MeshFilter), typeof(Renderer));

		// The countdown hangs under CountdownAnchor. The scene tests compare the ring's rotation
		// after a reset with this anchor's rotation.
		var countdown = Add("Countdown", Add("CountdownAnchor"), typeof(Countdown)).GetComponent<Countdown>();
		countdown.year = Add("Year", countdown.gameObject, typeof(TextMesh));
		countdown.newCar = Model("CountdownNewCar", countdown.gameObject);
		countdown.oldCar = Model("CountdownOldCar", countdown.gameObject);
		countdown.ring = Model("Ring", countdown.gameObject);

		Add("VRcamReposition");
		Animated("HeadShakerNew");
		Animated("HeadShakerOld");
		// OldCarAnimLoc starts with this one AudioSource. The launch test skips it and expects six
		// more, with clips, after the first frame.
		Animated("OldCarAnimLoc").AddComponent(typeof(AudioSource));
		Animated("CarLift");

		var modernCar = Add("ModernCarObjects");
		foreach (var part in new[] { "ModernCar", "CrashDummiesNew", "DebrisNew", "ModernBonnet", "WipesNew", "AirBags", "SeatbeltsNew", "Phone", "Coffeecup" })
			Animated(part, modernCar);
		Add("wsShatteredModern", modernCar);

		var oldCar = Add("OldCarObjects");
		foreach (var part in new[] { "OldCar", "CrashDummiesOld", "OldBonnet", "WipesOld", "DashCrumble", "SeatbeltsOld", "SteeringColumn", "Sunnies", "Pen" })
			Animated(part, oldCar);
		foreach (var name in new[] { "Windshield", "DebrisOld" })
		{
			var part = Animated(name, oldCar);
			Add(name + "Shard1", part);
			Add(name + "Shard2", part);
		}

		Add("FPS", null, typeof(TextMesh), typeof(FramesPerSecond));
		Add("Timecode", null, typeof(TextMesh));
		Add("HUD", null, typeof(TextMesh));
		foreach (var car in new[] { "NewCar", "OldCar" })
		{
			var supers = Add(car + "Supers");
			// The supers are created in the order 2, 3, 1, so their child order differs from their
			// numbers. The run test still expects them to appear as 1, 2, 3.
			foreach (var n in new[] { 2, 3, 1 })
				Add(car + "Super" + n, supers);
		}

		var main = Add("CarCrashMain", null, typeof(CarCrashMain), typeof(AudioSource));
		var exhibit = main.GetComponent<CarCrashMain>();
		exhibit.voiceOverAudioSources = new AudioSource[6];
		exhibit.robotAudioSource = main.GetComponent<AudioSource>();
		return exhibit;
	}

	public static void Main()
	{
		// The returned component is not needed here, because PlayerLoop finds every behaviour
		// through the static scene list.
		BuildScene();
		Console.WriteLine("PageDown: start a run, PageUp: reset, F: FPS and timecode, Ctrl+C: quit");
		var clock = Stopwatch.StartNew();
		var last = clock.Elapsed;
		while (true)
		{
			// The 16 ms sleep gives roughly 60 frames a second. The delta passed on is measured by
			// the stopwatch, so a late frame gets a longer step.
			Thread.Sleep(16);
			var keys = new List<KeyCode>();
			// Console.KeyAvailable throws when input is redirected, so with redirected input no
			// keys are read at all. Keys other than these three are read and dropped, and each
			// press counts for this one frame only.
			while (!Console.IsInputRedirected && Console.KeyAvailable)
			{
				var key = Console.ReadKey(true).Key;
				if (key == ConsoleKey.PageDown) keys.Add(KeyCode.PageDown);
				if (key == ConsoleKey.PageUp) keys.Add(KeyCode.PageUp);
				if (key == ConsoleKey.F) keys.Add(KeyCode.F);
			}
			var now = clock.Elapsed;
			// Passing the measured gap since the previous frame keeps scene time in step with the
			// wall clock.
			PlayerLoop.Step((float)(now - last).TotalSeconds, keys.ToArray());
			last = now;
		}
	}
}
