using System;
using System.IO;
using System.Linq;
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

	protected ExhibitTest()
	{
		PlayerLoop.Clear();
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("carcrash").FullName);
		Console.SetOut(console);
		exhibit = Exhibit.BuildScene();
	}

	protected static void Step(params KeyCode[] keys) => PlayerLoop.Step(Frame, keys);

	protected static void Run(float seconds)
	{
		for (var frames = seconds / Frame; frames > 0; frames--)
			Step();
	}

	protected static string Text(GameObject gameObject) => gameObject.GetComponent<TextMesh>().text;

	protected static string[] Log() => File.ReadAllLines("log.csv");
}

public class LaunchTest : ExhibitTest
{
	[Fact]
	public void LaunchIsReadyWithTheVoiceOversLoadedAndRunsWithoutTheRig()
	{
		var timecode = GameObject.Find("Timecode");
		Step();
		var voiceOverSources = GameObject.Find("OldCarAnimLoc").GetComponents<AudioSource>().Skip(1);
		Step(KeyCode.F);
		Assert.Equal("Ready", Text(timecode));
		Assert.EndsWith(", stop", Log().Last());
		Assert.Equal(Enumerable.Range(1, 6).Select(i => "voiceover0" + i), voiceOverSources.Select(source => source.clip.name));
		Assert.Contains("ERROR: Unable to open COM5", console.ToString());
	}
}
