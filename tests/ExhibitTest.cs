using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The stand-in's scene and clock are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: a fresh scene as the example builds it, in a fresh working folder (log.csv, COM5),
// with the console captured. Frames are 1/32 s, exact in binary, so time adds up without drift.
public abstract class ExhibitTest
{
	protected const float Frame = 1 / 32f;
	protected readonly StringWriter console = new();
	protected readonly CarCrashMain exhibit;

	/// <summary>
	/// The scene is cleared before BuildScene so the new objects do not join the previous test's.
	/// The working folder is set first, so the relative paths log.csv and COM5 resolve inside it.
	/// </summary>
	protected ExhibitTest()
	{
		PlayerLoop.Clear();
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("carcrash").FullName);
		Console.SetOut(console);
		exhibit = Exhibit.BuildScene();
	}

	/// <summary>
	/// Each Step is exactly one 1/32 s frame, and the keys given count as pressed in that frame
	/// only.
	/// </summary>
	protected static void Step(params KeyCode[] keys) => PlayerLoop.Step(Frame, keys);

	/// <summary>
	/// Steps ceil(seconds / Frame) times: Run(2) gives 64 frames and Run(0.5f) gives 16, while a
	/// fractional count such as 40.5 runs 41.
	/// </summary>
	protected static void Run(float seconds)
	{
		for (var frames = seconds / Frame; frames > 0; frames--)
			Step();
	}

	protected static string Text(GameObject gameObject) => gameObject.GetComponent<TextMesh>().text;

	/// <summary>
	/// The path is relative, so this reads the test's own working folder.
	/// </summary>
	protected static string[] Log() => File.ReadAllLines("log.csv");
}

public class JobTests : ExhibitTest
{
	[Fact]
	public void LaunchIsReadyWithTheVoiceOversLoadedAndRunsWithoutTheRig()
	{
		var timecode = GameObject.Find("Timecode");
		// The first Step runs every Start, and the checks below depend on that: they expect six
		// voice-over sources after the one BuildScene added.
		Step();
		var voiceOverSources = GameObject.Find("OldCarAnimLoc").GetComponents<AudioSource>().Skip(1);
		Step(KeyCode.F);
		Assert.Equal("Ready", Text(timecode));
		// The launch alone has already written one row, ending in ", stop".
		Assert.EndsWith(", stop", Log().Last());
		Assert.Equal(Enumerable.Range(1, 6).Select(i => "voiceover0" + i), voiceOverSources.Select(source => source.clip.name));
		Assert.Contains("ERROR: Unable to open COM5", console.ToString());
	}

	[Fact]
	public void RunPlaysTheVoiceOversAndSupersInOrderThenResetsItself()
	{
		var timecode = GameObject.Find("Timecode");
		var supers = new[] { "NewCarSupers", "OldCarSupers" }.SelectMany(name => GameObject.Find(name).transform.Cast<Transform>()).Select(child => child.gameObject).ToList();
		var shown = new List<string>();
		Step(KeyCode.F);
		Step(KeyCode.PageDown);
		// Three rows means the launch stop plus this run's start and stop, so the loop ends once
		// the run logs its stop.
		while (Log().Length < 3)
		{
			// A super counts as shown when it was inactive before the step and active after it.
			// The list therefore keeps the order in which the supers first appeared.
			var hidden = supers.Where(super => !super.activeInHierarchy).ToList();
			Step();
			shown.AddRange(hidden.Where(super => super.activeInHierarchy).Select(super => super.name));
		}
		// Substring(8) drops the "Playing " prefix that AudioSource.Play writes.
		var played = console.ToString().Split('\n').Where(line => line.StartsWith("Playing ")).Select(line => line.Substring(8).Trim());
		string[] voiceOvers(int first, int last) => Enumerable.Range(first, last - first + 1).Select(i => "voiceover0" + i).ToArray();
		string[] bleeps = { "Bleep", "Bleep", "Bleep" };
		Assert.Equal(voiceOvers(1, 2).Concat(bleeps).Concat(voiceOvers(3, 6)).Concat(bleeps), played);
		Assert.Equal(new[] { "NewCarSuper1", "NewCarSuper2", "NewCarSuper3", "OldCarSuper1", "OldCarSuper2", "OldCarSuper3" }, shown);
		Assert.Equal(new[] { "start", "stop" }, Log().Skip(1).Select(line => line.Split(", ")[1]));
		Run(10);
		Assert.StartsWith("Resetting", Text(timecode));
		Step();
		Assert.Equal("Ready", Text(timecode));
	}

	[Fact]
	public void PageUpStopsARunAndLocksTheKeysForTenSeconds()
	{
		var timecode = GameObject.Find("Timecode");
		var newCar = GameObject.Find("ModernCarObjects");
		var oldCar = GameObject.Find("OldCarObjects");
		Step(KeyCode.F);
		Step(KeyCode.PageDown);
		Run(100);
		Assert.True(oldCar.activeSelf);
		Step(KeyCode.PageUp);
		Step();
		Assert.Equal("Resetting (0)", Text(timecode));
		Assert.Equal(new[] { "stop", "start", "stop" }, Log().Select(line => line.Split(", ")[1]));
		Run(5);
		// Five seconds into the ten-second lock both keys are ignored, which the unchanged row
		// count confirms.
		Step(KeyCode.PageUp);
		Step(KeyCode.PageDown);
		Assert.Equal(3, Log().Length);
		Run(5);
		Assert.Equal("Ready", Text(timecode));
		Assert.True(newCar.activeSelf);
		Assert.False(oldCar.activeSelf);
	}

	[Fact]
	public void FShowsTheFrameRateAndTheTimeSinceTheStart()
	{
		var fps = GameObject.Find("FPS");
		var timecode = GameObject.Find("Timecode");
		Step();
		Step(KeyCode.F);
		Assert.True(fps.activeSelf && timecode.activeSelf);
		Run(0.5f);
		// 32 frames a second follows directly from the 1/32 s frame.
		Assert.Equal("32.00fps", Text(fps));
		Step(KeyCode.PageDown);
		Run(2);
		Assert.Equal("2", Text(timecode));
		Step(KeyCode.F);
		Assert.False(fps.activeSelf || timecode.activeSelf);
	}

	[Fact]
	public void TheRigGetsOneAtAStartAndZeroAtAReset()
	{
		// socat creates a pseudo-terminal linked as COM5 in the working folder, which the child
		// process inherits. It copies whatever is written there to its standard output.
		var rig = Process.Start(new ProcessStartInfo("socat", "-u PTY,link=COM5,raw,echo=0 STDOUT") { RedirectStandardOutput = true });
		try
		{
			// Waits up to 100 × 50 ms, that is 5 s, for the link to appear.
			for (var tries = 0; !File.Exists("COM5") && tries < 100; tries++)
				Thread.Sleep(50);
			Step();
			Assert.Contains("Port is open", console.ToString());
			Step(KeyCode.PageDown);
			Step(KeyCode.PageUp);
			// The pause lets the written bytes reach socat before it is killed. The expected
			// output is "1" for the start followed by "0" for the reset.
			Thread.Sleep(1000);
		}
		finally
		{
			rig.Kill();
		}
		Assert.Equal("10", rig.StandardOutput.ReadToEnd());
	}
}
