/*
 * Calls the components of the scene directly, without keys, and checks the effects on material
 * alpha, text, activity, world rotations and animation times. Each test takes one Step first so
 * that every Start has run. The durations follow from the 1/32 s frame; for example, Run(1.25f) is
 * 40 frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The first commit's components and public calls, as the example's scene holds them, after launch.
public class SceneTests : ExhibitTest
{
	/// <summary>
	/// Compares the four components, each within 1e-4, so rounding from chained quaternion products
	/// still passes.
	/// </summary>
	static void SameRotation(Quaternion expected, Quaternion actual)
	{
		Assert.Equal(new[] { expected.x, expected.y, expected.z, expected.w }, new[] { actual.x, actual.y, actual.z, actual.w }, (a, b) => System.Math.Abs(a - b) < 1e-4);
	}

	[Fact]
	public void FadeStartsTransparentAndFadesOutAndInAtItsSpeed()
	{
		var fade = GameObject.Find("Fade");
		Step();
		var material = fade.GetComponent<Renderer>().material;
		// Start leaves the fade fully transparent.
		Assert.Equal(0, material.color.a);
		fade.GetComponent<FadeInOut>().FadeOut();
		Run(1.25f);
		// Half opaque after 1.25 s means a full fade takes 2.5 s, or 0.4 alpha a second.
		Assert.Equal(0.5f, material.color.a, 4);
		Run(1.25f);
		Assert.Equal(1, material.color.a, 4);
		fade.GetComponent<FadeInOut>().FadeIn();
		Run(2.5f);
		Assert.Equal(0, material.color.a, 4);
	}

	[Fact]
	public void CountdownCountsTheYearsDownAndResetRebasesItsParts()
	{
		var countdown = GameObject.Find("Countdown").GetComponent<Countdown>();
		var parts = new[] { countdown.newCar, countdown.oldCar, countdown.ring }.Select(part => part.transform).ToArray();
		Step();
		var rebased = parts.Select(part => part.rotation).ToArray();
		countdown.gameObject.SetActive(true);
		countdown.StartCountdown();
		Run(2);
		// Counting from 2014, the year reads 1998 after 2 s and 1982 after 4 s. That is 8 years a
		// second and 32 in all, after which the countdown has stopped.
		Assert.Equal("1998", Text(countdown.year));
		Run(2);
		Assert.Equal("1982", Text(countdown.year));
		Assert.False(countdown.isRunning);
		Assert.False(countdown.newCar.activeSelf);
		Assert.True(countdown.oldCar.activeSelf);
		countdown.Reset();
		Assert.Equal("2014", Text(countdown.year));
		Assert.True(countdown.newCar.activeSelf);
		for (var i = 0; i < parts.Length; i++)
			SameRotation(rebased[i], parts[i].rotation);
		// After Reset the ring's world rotation matches that of CountdownAnchor, the countdown's
		// parent.
		SameRotation(countdown.transform.parent.rotation, countdown.ring.transform.rotation);
	}

	[Fact]
	public void HUDCallsShowCountDownAndHideTheYear()
	{
		var hud = GameObject.Find("HUD");
		Step();
		exhibit.ShowHUD();
		Assert.True(hud.activeSelf);
		exhibit.UpdateHUDYear();
		// With empty text UpdateHUDYear leaves the text empty. From 1982 it gives 1981, and a
		// second call keeps 1981.
		Assert.Equal("", Text(hud));
		hud.GetComponent<TextMesh>().text = "1982";
		exhibit.UpdateHUDYear();
		Assert.Equal("1981", Text(hud));
		exhibit.UpdateHUDYear();
		Assert.Equal("1981", Text(hud));
		exhibit.HideHUD();
		Assert.False(hud.activeSelf);
		Assert.Equal("", Text(hud));
	}

	[Fact]
	public void SupersShadowsAndAnimationCalls()
	{
		var supers = GameObject.Find("NewCarSupers");
		var countdown = GameObject.Find("Countdown").GetComponent<Countdown>();
		Step();
		var camera = GameObject.Find("CameraRight").transform;
		// The 40 degree turn about y keeps the expected rotation away from identity, so the check
		// cannot pass by chance.
		camera.Rotate(0, 40, 0);
		exhibit.UpdateSupers(supers);
		var expected = new GameObject("Expected").transform;
		expected.rotation = camera.rotation;
		// Each super should end at the camera's world rotation, turned locally 90 degrees about x
		// and 180 about y.
		expected.Rotate(90, 180, 0);
		foreach (Transform super in supers.transform)
			SameRotation(expected.rotation, super.rotation);

		exhibit.TurnOffShadows(countdown.transform.parent);
		foreach (var part in new[] { countdown.newCar, countdown.oldCar, countdown.ring })
		{
			// Model put the Renderer on the single Mesh child, so the test reaches the renderer
			// through that child.
			var renderer = part.transform.Cast<Transform>().Single().renderer;
			Assert.False(renderer.castShadows || renderer.receiveShadows);
		}

		var shakers = new[] { "HeadShakerNew", "HeadShakerOld" }.Select(name => GameObject.Find(name).animation["Take 001"]).ToArray();
		exhibit.PlayAnimations(new[] { "HeadShakerNew", "HeadShakerOld" });
		Run(1);
		// Stopping rewinds each state to 0, and the state stays at 0 through the next second
		// because it no longer plays.
		exhibit.StopHeadShakers();
		Run(1);
		Assert.All(shakers, shaker => Assert.Equal(0, shaker.time));

		var phone = GameObject.Find("Phone").animation["Take 001"];
		phone.time = 5;
		phone.speed = 1;
		exhibit.ContinueAnimations(new[] { "Phone" });
		Run(1);
		// ContinueAnimations keeps the time set to 5 instead of rewinding it, so one second at
		// speed 1 gives 6.
		Assert.Equal(6, phone.time);
	}
}
