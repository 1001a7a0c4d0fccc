/*
 * Drives a timed car-crash comparison show in Unity: a keypress starts a chain of coroutines that
 * switch between a modern and an older car, play their animations, voice-overs and fades, then
 * reset the scene. Start looks up scene objects by name once, and most later steps act on those
 * cached references or on objects found again by name. The `state` field gates input and is the
 * main thing the part coroutines share: PageDown starts only from Idle, each part hands on to the
 * next unless the state has gone back to Idle, and a reset holds Resetting for ten seconds before
 * returning to Idle. Over a serial port, "1" is written when a run starts and "0" on every reset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

[System.Serializable]
public class CarCrashMain : MonoBehaviour
{
	// Audio
	public AudioSource[] voiceOverAudioSources;
	public AudioSource robotAudioSource;

	// Serial
	SerialPort serialPort;
	
	// State
	SimulatorState state;
	
		// Anim
	string animationName = "Take 001";
	
		// Cameras
	GameObject cameraLeft;
	GameObject cameraRight;
	
		// UI
	GameObject hud;
	GameObject fade;
	GameObject countdown;
	GameObject fps;
	GameObject timecode;

		// Time
	float simulationStartTime;
	float resetStartTime;

		// New Car
	GameObject carRootObject;
	Vector3 newCarStartPosition;
	GameObject newCar;
	GameObject newCarSupers;
	GameObject[] newCarSupersArray;
	/// <summary>
	/// Each entry is resolved with GameObject.Find at the moment of use, so the named object must
	/// be active in the scene then; "CarLift" and "OldCarAnimLoc" appear in both lists and are
	/// driven by either car's sequence.
	/// </summary>
	string[] newCarAnimationObjectNames = new string[] {
		"CarLift",
		"OldCarAnimLoc",
		"ModernCar",
		"CrashDummiesNew",
		"HeadShakerNew",
		"DebrisNew",
		"ModernBonnet",
		"WipesNew",
		"AirBags",
		"SeatbeltsNew",
		"Phone",
		"Coffeecup"
	};
	
	GameObject newCarWindshield;
	GameObject debrisNew;

		// Old Car
	Vector3 oldCarStartPosition;
	GameObject oldCar;
	GameObject oldCarSupers;
	GameObject[] oldCarSupersArray;
	string[] oldCarAnimationObjectNames = new string[] {
		"CarLift",
		"OldCarAnimLoc",
		"OldCar",
		"CrashDummiesOld",
		"HeadShakerOld",
		"DebrisOld",
		"OldBonnet",
		"WipesOld",
		"Windshield",
		"DashCrumble",
		"SeatbeltsOld",
		"SteeringColumn",
		"Sunnies",
		"Pen"
	};

	GameObject windshield;
	GameObject debrisOld;
	
	// HUD
	Vector3 hudStartPosition;

	/// <summary>
	/// Order matters here: the cars and supers must be cached before ResetSimulation, which hides
	/// supers and deactivates car groups through those references.
	/// </summary>
	void Start()
	{
		// Init state
		state = SimulatorState.Idle;

		// Get references
		cameraLeft = GameObject.Find ("CameraLeft");
		cameraRight = GameObject.Find ("CameraRight");
		fade = GameObject.Find ("Fade");
		countdown = GameObject.Find ("Countdown");

		InitVoiceOvers();
		InitCars();
		InitSupers();
		
		// Reset simulation
		ResetSimulation();
		
		// Pushing the reset time far into the past means the first Update sees 1000 or more
		// seconds elapsed and moves Resetting to Idle at once, so a run can start right after
		// launch instead of after the usual ten seconds.
		resetStartTime = -1000;
		
		// Init "Start" signal device (an Arduino that triggers the robot)
		InitStartSignal();
	}

	/// <summary>
	/// Supers are re-rotated every frame only while their car group is active.
	/// </summary>
	void Update()
	{
		CheckKeys();
		CheckDebugKeys();
		
		// Update supers
		if(newCar.activeSelf)
			UpdateSupers(newCarSupers);
		
		if(oldCar.activeSelf)
			UpdateSupers(oldCarSupers);
		
		// Update timecode
		UpdateTimecode();
		
		// End "Resetting" state
		if(state == SimulatorState.Resetting)
		{
			// A reset lasts ten seconds; during it PageDown is ignored, because StartSimulation is
			// started only from Idle.
			if(Time.time - resetStartTime >= 10)
				state = SimulatorState.Idle;
		}
	}

	void InitCars()
	{
		carRootObject = GameObject.Find ("OldCarAnimLoc");

		newCar = GameObject.Find ("ModernCarObjects");
		newCarStartPosition = newCar.transform.position;
		debrisNew = GameObject.Find ("DebrisNew");

		newCarWindshield = GameObject.Find ("wsShatteredModern");
		
		oldCar = GameObject.Find ("OldCarObjects");
		oldCarStartPosition = oldCar.transform.position;
		windshield = GameObject.Find ("Windshield");
		debrisOld = GameObject.Find ("DebrisOld");
	}

	/// <summary>
	/// Gives the sort order used for the supers arrays, which decides the order in which
	/// ShowSafetyFeatures reveals them.
	/// </summary>
	int CompareGameObjectsByName(GameObject a, GameObject b)
	{
		return string.Compare(a.name, b.name);
	}
	
	#region Start signal
	
	void InitStartSignal()
	{
		// Opens COM5 at 9600 baud; if Open throws, the port is dropped and the show runs without
		// the external signal.
		serialPort = new SerialPort("COM5", 9600);
		Debug.Log(serialPort);
		Debug.Log(serialPort.IsOpen ? "Port is open" : "Port is closed");
		
		try
		{
        	serialPort.Open();
			Debug.Log(serialPort.IsOpen ? "Port is open" : "Port is closed");
		}
		catch (Exception)
        {
			Debug.Log("ERROR: Unable to open COM5");
			serialPort = null;
        }
	}
	
	#endregion
	
	#region Inputs
	
	void CheckKeys()
	{
		// PageUp can interrupt a run at any point; ResetSimulation ignores it while a reset is
		// already in progress.
		if(Input.GetKeyDown(KeyCode.PageUp))
		{
				ResetSimulation();
       	}
		
		if(Input.GetKeyDown(KeyCode.PageDown))
		{
			if(state == SimulatorState.Idle)
			{
				LogToFile ("start");
				StartCoroutine(StartSimulation());
			}
		}
	}

	void CheckDebugKeys()
	{	
		if(Input.GetKeyDown("f"))
		{
			// Each object flips from its own current state, so if only one of them was visible
			// they stay out of step.
			fps.SetActive(!fps.activeInHierarchy);
			timecode.SetActive(!timecode.activeInHierarchy);
		}
	}

	#endregion
	
	#region State
	
	/// <summary>
	/// Aborts any running part by stopping every coroutine on this component, then logs, signals
	/// stop, silences audio, fades in, hides HUD, supers and countdown, poses all animations at
	/// frame 0 and shows only the modern car. ResetAnimations runs before ResetCars because it
	/// activates both car groups, which lets GameObject.Find reach their animated children;
	/// ResetCars then hides the old car again. StartPart7 calls this as its last step, so stopping
	/// all coroutines also ends that caller.
	/// </summary>
	public void ResetSimulation()
	{
		// The guard keeps repeated PageUp presses from restarting the ten-second reset window.
		if(state != SimulatorState.Resetting)
		{
			state = SimulatorState.Resetting;
			resetStartTime = Time.time;
			
			// Log
			LogToFile("stop");
			
			// Send stop signal
			SendStopSignal();
			
			// Stop everything
			StopAllCoroutines();
			
			// Mute audio
			MuteAllAudio();
			
			// Fade in
			fade.GetComponent<FadeInOut>().FadeIn();
	
			// Reset HUD
			ResetHUD();

			// Reset countdown
			ResetCountdown();
	
			// Reset animations
			ResetAnimations();
	
			// Reset cars
			ResetCars();
	
			// Reset head shakers
			SetHeadPositionForNewCar();
			
			// Reset audio
			robotAudioSource.Play();
		}
	}

	void ResetHUD()
	{
		HideSafetyFeatures(newCarSupers);
		HideSafetyFeatures(oldCarSupers);
		HideHUD();
	}
	
	#endregion
	
	#region Animation

	/// <summary>
	/// GameObject.Find only returns active objects, so both car groups and their debris are
	/// switched on before each named object is posed at its first frame.
	/// </summary>
	void ResetAnimations()
	{
		newCar.SetActive(true);
		debrisNew.SetActive(true);

		foreach(string objectName in newCarAnimationObjectNames)
		{
			SetFirstFrame(objectName);
		}

		oldCar.SetActive(true);
		debrisOld.SetActive(true);

		foreach(string objectName in oldCarAnimationObjectNames)
		{
			SetFirstFrame(objectName);
		}
	}

	/// <summary>
	/// Leaves the idle scene showing the modern car with its windshield, and the old car and all
	/// debris hidden.
	/// </summary>
	void ResetCars()
	{
		newCar.SetActive(true);
		newCarWindshield.SetActive(true);
		debrisNew.SetActive(false);

		oldCar.SetActive(false);
		debrisOld.SetActive(false);
	}

	/// <summary>
	/// Part 1 plays the modern car's animations from the start for 11 seconds, stops them (which
	/// rewinds them), waits 13 more seconds and hands over to part 2, about 24 seconds in all.
	/// </summary>
	IEnumerator StartSimulation()
	{
		state = SimulatorState.Part1;
		
		// Set start time
		simulationStartTime = Time.time;
		
		// Send start signal
		SendStartSignal();
		
		// Audio
		MuteAllVoiceOvers();
		StartVoiceOver(0);
		robotAudioSource.Stop();
		// Plays the first AudioSource on OldCarAnimLoc; InitVoiceOvers adds its six voice-over
		// sources to that same object, and MuteAllAudio stops this same index.
		GameObject.Find ("OldCarAnimLoc").GetComponents<AudioSource>()[0].Play();
		
		// Fade
		fade.GetComponent<FadeInOut>().FadeIn();
	
		// Hide HUD
		HideHUD();
		
		// Hide supers
		HideSafetyFeatures(newCarSupers);
		HideSafetyFeatures(oldCarSupers);
		
		// Set cars
		newCar.SetActive(true);
		debrisNew.SetActive(true);

		oldCar.SetActive(false);
		debrisOld.SetActive(false);

		// Head shakers
		SetHeadPositionForNewCar();
		
		// Play animations
		PlayAnimations(newCarAnimationObjectNames);
		
		yield return new WaitForSeconds(11);

		// Stop animations
		StopAnimations(newCarAnimationObjectNames);
		
		yield return new WaitForSeconds(13);
		
		// Start part 2 (faster)
		StartCoroutine(StartPart2());
	}

	/// <summary>
	/// Replays the modern car's animations from 11 seconds at normal speed, then waits for the clip
	/// length minus 17 seconds, read from OldCarAnimLoc; for a 40-second clip that is a 23-second
	/// wait.
	/// </summary>
	IEnumerator StartPart2()
	{
		state = SimulatorState.Part2;
	
		// Fade
		fade.GetComponent<FadeInOut>().FadeIn();
	
		// Hide HUD
		HideHUD();
		
		// Hide supers
		HideSafetyFeatures(newCarSupers);
		HideSafetyFeatures(oldCarSupers);
		
		// Set cars
		newCar.SetActive(true);
		debrisNew.SetActive(true);
	
		oldCar.SetActive(false);
		debrisOld.SetActive(false);

		// Head shakers
		SetHeadPositionForNewCar();

		// Play animations
		PlayAnimationsFrom(newCarAnimationObjectNames, 11, 1);
	
		// Wait for end of smash
		yield return new WaitForSeconds(GameObject.Find ("OldCarAnimLoc").animation[animationName].length - 17);
	
		// This check, repeated in each later part, keeps the chain from continuing if the state is
		// back at Idle.
		if(state != SimulatorState.Idle)
		{
			StartCoroutine(StartPart3());
		}
	}

	IEnumerator StartPart3()
	{
		state = SimulatorState.Part3;
		
		// Audio
		MuteAllVoiceOvers();
		StartVoiceOver(1);
		
		// Fade
		fade.GetComponent<FadeInOut>().FadeIn();
	
		HideHUD();
		// Runs as its own coroutine so the supers keep appearing one by one while this part waits
		// out its 14.948 seconds.
		StartCoroutine(ShowSafetyFeatures(newCarSupers, newCarSupersArray));
		HideSafetyFeatures(oldCarSupers);
	
		// Set cars
		newCar.SetActive(true);
		debrisNew.SetActive(true);
		newCarWindshield.SetActive(true);
	
		oldCar.SetActive(false);
		debrisOld.SetActive(false);

		// Head shakers
		SetHeadPositionForNewCar();
		
		// Every modern-car object jumps to 50 seconds and is held there with speed 0, a frozen
		// pose behind the supers.
		foreach(string objectName in newCarAnimationObjectNames)
		{
			// Play animations
			PlayAnimationFrom(objectName, 50, 0);
		}
		yield return new WaitForSeconds(14.948f);
	
		if(state != SimulatorState.Idle)
		{
			StartCoroutine(StartPart4());
		}
	}

	/// <summary>
	/// Part 4 starts the countdown, which fades out and runs 3 + 1 + 5 = 9 seconds; the 9-second
	/// wait here matches it, so the old car is shown just as the countdown fades back in. The old
	/// car then plays from the start, the HUD is hidden 2 seconds later, and part 5 follows 11
	/// seconds after that.
	/// </summary>
	IEnumerator StartPart4()
	{
		state = SimulatorState.Part4;
	
		// Audio
		MuteAllVoiceOvers();
		StartVoiceOver(2);
		
		// Hide supers
		HideSafetyFeatures(newCarSupers);
		HideSafetyFeatures(oldCarSupers);
	
		// Countdown. We need it here to rotate the supers.
		StartCoroutine(ShowCountdown());
	
		yield return new WaitForSeconds(9);
	
		// Set cars
		newCar.SetActive(false);
		debrisNew.SetActive(false);

		oldCar.SetActive(true);
		debrisOld.SetActive(true);
		// The old car's windshield and debris pieces stay hidden until the crash moment in part 6.
		SetChildrenActive(windshield, false);
		SetChildrenActive(debrisOld, false);

		// Head shakers
		SetHeadPositionForOldCar();
		
		foreach(string objectName in oldCarAnimationObjectNames)
		{
			// Play animation
			PlayAnimation(objectName);
		}
		yield return new WaitForSeconds(2);
		
		// Hide HUD
		HideHUD();
		
		yield return new WaitForSeconds(11);
		
		if(state != SimulatorState.Idle)
		{
			StartCoroutine(StartPart5());
		}
	}

	IEnumerator StartPart5()
	{
		state = SimulatorState.Part5;
	
		// Audio
		MuteAllVoiceOvers();
		StartVoiceOver(3);

		// Fade
		fade.GetComponent<FadeInOut>().FadeIn();

		// Hide HUD
		HideHUD();
		
		// Hide supers
		HideSafetyFeatures(newCarSupers);
		HideSafetyFeatures(oldCarSupers);
	
		// Set cars
		newCar.SetActive(false);
		debrisNew.SetActive(false);
	
		oldCar.SetActive(true);
		debrisOld.SetActive(true);
		SetChildrenActive(windshield, false);
		SetChildrenActive(debrisOld, false);
		
		// Wait
		yield return new WaitForSeconds(9.482f);
		
		// Part 5 only switches voice-over and keeps the old car visible with windshield and debris
		// children hidden for 9.482 seconds.
		if(state != SimulatorState.Idle)
		{
			StartCoroutine(StartPart6());
		}
	}
	
	/// <summary>
	/// Part 6 reveals the windshield and debris after 3 seconds, plays voice-over 4, fades out and
	/// back in, then replays the old car from 24.3 seconds, shows the damage 1.4 seconds later and
	/// slows every old-car animation.
	/// </summary>
	IEnumerator StartPart6()
	{
		state = SimulatorState.Part6;
		
		// Fade
		fade.GetComponent<FadeInOut>().FadeIn();

		// Hide HUD
		HideHUD();
	
		// Hide supers
		HideSafetyFeatures(newCarSupers);
		HideSafetyFeatures(oldCarSupers);

		// Set cars
		newCar.SetActive(false);
		debrisNew.SetActive(false);

		oldCar.SetActive(true);
		
		yield return new WaitForSeconds(3);
	
		// Show windshield
		SetChildrenActive(windshield, true);
		debrisOld.SetActive(true);
		SetChildrenActive(debrisOld, true);
		
		yield return new WaitForSeconds(2);
		
		// Audio
		StartVoiceOver(4);
		
		yield return new WaitForSeconds(4);
		
		// Fade
		fade.GetComponent<FadeInOut>().FadeOut();

		// Wait for fade
		yield return new WaitForSeconds(2);
		
		SetChildrenActive(windshield, false);
		
		yield return new WaitForSeconds(2);
	
		// Fade
		fade.GetComponent<FadeInOut>().FadeIn();

		SetChildrenActive(windshield, false);
		SetChildrenActive(debrisOld, false);

		// At speed 1 the old car's animations reach about 25.7 seconds by the time the windshield
		// appears 1.4 seconds later.
		PlayAnimationsFrom(oldCarAnimationObjectNames, 24.3f, 1);
		
		yield return new WaitForSeconds(1.4f);
		
		// Show windshield
		SetChildrenActive(windshield, true);
		SetChildrenActive(debrisOld, true);
		
		// Freeze for dramatic effect
		foreach(string objectName in oldCarAnimationObjectNames)
		{
			// At 0.05 speed the 14-second wait below advances each clip by only 0.7 seconds of
			// animation.
			GameObject.Find (objectName).animation[animationName].speed = 0.05f;
		}
		
		yield return new WaitForSeconds(14);
		
		foreach(string objectName in oldCarAnimationObjectNames)
		{
			// Restores normal speed for the last 2 seconds before part 7.
			GameObject.Find (objectName).animation[animationName].speed = 1;
		}
	
		yield return new WaitForSeconds(2);
		
		if(state != SimulatorState.Idle)
		{
			StartCoroutine(StartPart7());
		}
	}
	
	/// <summary>
	/// Part 7 shows the old car's supers for 15 seconds, fades out, hides the old car, and after 3
	/// more seconds calls ResetSimulation, which ends the run.
	/// </summary>
	IEnumerator StartPart7()
	{
		state = SimulatorState.Part7;
	
		// Audio
		MuteAllVoiceOvers();
		StartVoiceOver(5);

		// Fade
		fade.GetComponent<FadeInOut>().FadeIn();

		// Hide HUD
		HideHUD();

		// Show supers
		HideSafetyFeatures(newCarSupers);
		StartCoroutine(ShowSafetyFeatures(oldCarSupers, oldCarSupersArray));
	
		// Set cars
		newCar.SetActive(false);
		debrisNew.SetActive(false);
	
		oldCar.SetActive(true);
		debrisOld.SetActive(true);

		// Head shakers
		SetHeadPositionForOldCar();
		
		yield return new WaitForSeconds(15);
		
		// Fade
		fade.GetComponent<FadeInOut>().FadeOut();
		yield return new WaitForSeconds(3);

		// Reset
		HideSafetyFeatures(oldCarSupers);
		SetChildrenActive(windshield, false);
		oldCar.SetActive(false);
		debrisOld.SetActive(false);
		
		yield return new WaitForSeconds(3);
		
		// Reset simulation
		ResetSimulation();
	}

	#endregion

	#region Countdown
	
	public void ResetCountdown()
	{
		countdown.SetActive(false);
	}
	
	/// <summary>
	/// Runs alongside StartPart4 and is not stopped by it; ResetSimulation's StopAllCoroutines also
	/// ends it.
	/// </summary>
	IEnumerator ShowCountdown()
	{
		// Fade
		fade.GetComponent<FadeInOut>().FadeOut();

		yield return new WaitForSeconds(3);
		
		// Reset head
		PlayAnimationsFrom(newCarAnimationObjectNames, 0, 0);
		
		// Reset object
		newCarWindshield.SetActive(false);
		newCar.SetActive(false);
		oldCar.SetActive(false);
		
		// Start countdown
		countdown.SetActive(true);
		// The Countdown component is reset one second before StartCountdown so it is shown in its
		// starting state first.
		countdown.GetComponent<Countdown>().Reset();
		yield return new WaitForSeconds(1);
		
		countdown.GetComponent<Countdown>().StartCountdown();
		yield return new WaitForSeconds(5);
	
		ResetCountdown();
	
		// Fade to black
		fade.GetComponent<FadeInOut>().FadeIn();
	}
	
	#endregion
	
	#region Audio
	
	/// <summary>
	/// Adds six AudioSources to OldCarAnimLoc and loads clips "Audio/voiceover01" to
	/// "Audio/voiceover06" from Resources, so index i maps to clip number i + 1.
	/// </summary>
	void InitVoiceOvers()
	{		
		for(int i=0; i<6; i++)
		{
			voiceOverAudioSources[i] = GameObject.Find ("OldCarAnimLoc").AddComponent(typeof(AudioSource)) as AudioSource;
			voiceOverAudioSources[i].clip = Resources.Load("Audio/voiceover0"+(i+1), typeof(AudioClip)) as AudioClip;
			voiceOverAudioSources[i].volume = 0.25f;
		}
	}

	/// <summary>
	/// Voice-overs are muted by MuteAllVoiceOvers, so they have to be unmuted before one plays;
	/// index must be 0 to 5.
	/// </summary>
	void StartVoiceOver(int index)
	{
		UnmuteAllVoiceOvers();
		voiceOverAudioSources[index].Play();
	}

	void MuteAllAudio()
	{
		GameObject.Find ("OldCarAnimLoc").GetComponents<AudioSource>()[0].Stop();	
		MuteAllVoiceOvers();
	}

	/// <summary>
	/// Both stopping and muting are needed: muting alone would let a clip keep running silently and
	/// be heard again after the next unmute.
	/// </summary>
	void MuteAllVoiceOvers()
	{
		foreach(AudioSource source in voiceOverAudioSources)
		{
			source.Stop();
			source.mute = true;
		}
	}
	
	void UnmuteAllVoiceOvers()
	{
		foreach(AudioSource source in voiceOverAudioSources)
		{
			source.mute = false;
		}
	}
	
	#endregion
	
	#region Animation
	
	/// <summary>
	/// Poses one object at the start of the clip and holds it there by giving the state weight 1
	/// and speed 0; a missing object or clip state is logged and skipped.
	/// </summary>
	public void SetFirstFrame(string objectName)
    {
		if(!GameObject.Find (objectName))
		{
			Debug.Log("Unable to find: " + objectName);
			return;
		}
		
		if(!GameObject.Find (objectName).animation[animationName])
		{
			Debug.Log("Unable to find animation for: " + objectName);
			return;
		}

		GameObject.Find (objectName).animation[animationName].enabled = true;
		GameObject.Find (objectName).animation[animationName].weight = 1;
		GameObject.Find (objectName).animation[animationName].time = 0;
		GameObject.Find (objectName).animation[animationName].speed = 0;
	}
	
    public void PlayAnimations(string[] objectNames)
    {
		foreach(string objectName in objectNames)
		{
			PlayAnimation(objectName);
		}
	}
	
    /// <summary>
    /// Rewinds the named clip state and sets normal speed before calling Play on the object's
    /// Animation component; a missing object is only logged.
    /// </summary>
    public void PlayAnimation(string objectName)
    {
		if(!GameObject.Find (objectName))
		{
			Debug.Log("Unable to find: " + objectName);
			return;
		}

		GameObject.Find (objectName).animation[animationName].time = 0;
		GameObject.Find (objectName).animation[animationName].speed = 1;
		GameObject.Find (objectName).animation.Play();
	}
	
    public void PlayAnimationsFrom(string[] objectNames, float startTime, float animSpeed)
    {
		foreach(string objectName in objectNames)
		{
			PlayAnimationFrom(objectName, startTime, animSpeed);
		}
	}
	
    /// <summary>
    /// Used both to play from a point (speed 1) and to freeze at a point (speed 0); a missing
    /// object is logged and skipped.
    /// </summary>
    public void PlayAnimationFrom(string objectName, float startTime, float animSpeed)
    {
		if(!GameObject.Find (objectName))
		{
			Debug.Log("Unable to find: " + objectName);
			return;
		}
		
		GameObject.Find (objectName).animation[animationName].time = startTime;
		GameObject.Find (objectName).animation[animationName].speed = animSpeed;
		GameObject.Find (objectName).animation.Play();
	}

    public void StopAnimations(string[] objectNames)
    {
		foreach(string objectName in objectNames)
		{
			StopAnimation(objectName);
		}
	}
	
    /// <summary>
    /// Rewinding and restoring speed 1 before Stop means a later Play starts from the beginning at
    /// normal speed.
    /// </summary>
    public void StopAnimation(string objectName)
    {
		if(!GameObject.Find (objectName))
		{
			Debug.Log("Unable to find: " + objectName);
			return;
		}
		
		GameObject.Find (objectName).animation[animationName].time = 0;
		GameObject.Find (objectName).animation[animationName].speed = 1;
		GameObject.Find (objectName).animation.Stop();
	}

    public void ContinueAnimations(string[] objectNames)
    {
		foreach(string objectName in objectNames)
		{
			ContinueAnimation(objectName);
		}
	}
	
    /// <summary>
    /// Logs the current clip time, then calls Play without changing time or speed.
    /// </summary>
    public void ContinueAnimation(string objectName)
    {
		if(!GameObject.Find (objectName))
		{
			Debug.Log("Unable to find: " + objectName);
			return;
		}
		
		Debug.Log(GameObject.Find (objectName).animation[animationName].time);

		GameObject.Find (objectName).animation.Play();
	}

    #endregion

	#region Supers

	// Fetch and reference Supers objects
	void InitSupers()
	{
		// GameObject.Find cannot see inactive objects, so each UI object is found and cached
		// before it is switched off.
		fps = GameObject.Find ("FPS");
		fps.SetActive(false);
		timecode = GameObject.Find("Timecode");
		timecode.SetActive(false);

		hud = GameObject.Find ("HUD");
		hudStartPosition = hud.transform.position;
		hud.SetActive(false);

		int i=0;
		AudioSource source = null;
		
		// New Car
		newCarSupers = GameObject.Find ("NewCarSupers");
		HideSafetyFeatures(newCarSupers);
		i=0;
		// Children are still enumerable while the parent is inactive, so the array is filled after
		// the hide; each super gets its own AudioSource with the "Audio/Bleep" clip that does not
		// play on awake.
		newCarSupersArray = new GameObject[newCarSupers.transform.childCount];		
		foreach( Transform child in newCarSupers.transform ) {		
			newCarSupersArray[i] = child.gameObject;
			
			// Add an audio channel to the car for playing sounds
			source = newCarSupersArray[i].AddComponent(typeof(AudioSource)) as AudioSource;
			source.clip = Resources.Load("Audio/Bleep", typeof(AudioClip)) as AudioClip;
			source.playOnAwake = false;
			i++;
		}
		
		// Sorting by name sets the reveal order regardless of hierarchy order.
		Array.Sort(newCarSupersArray, new Comparison<GameObject>(CompareGameObjectsByName));
		
		// Old Car
		i=0;
		oldCarSupers = GameObject.Find ("OldCarSupers");
		HideSafetyFeatures(oldCarSupers);
		oldCarSupersArray = new GameObject[oldCarSupers.transform.childCount];		
		foreach( Transform child in oldCarSupers.transform ) {		
			oldCarSupersArray[i] = child.gameObject;
		
			// Add an audio channel to the car for playing sounds
			source = oldCarSupersArray[i].AddComponent(typeof(AudioSource)) as AudioSource;
			source.clip = Resources.Load("Audio/Bleep", typeof(AudioClip)) as AudioClip;
			source.playOnAwake = false;
			i++;
		}	
		
		Array.Sort(oldCarSupersArray, new Comparison<GameObject>(CompareGameObjectsByName));
	}

	// Show the supplied supers and play a sound when the supers turn on
	IEnumerator ShowSafetyFeatures( GameObject parentObject, GameObject[] supersArray )
	{
		// Children are switched off first so that activating the parent shows nothing until each
		// super is revealed.
		SetChildrenActive(parentObject, false);
		parentObject.SetActive(true);

		// Show the supers one after another
		foreach( GameObject superObj in supersArray )
		{
			// Each super appears 0.12 seconds after the previous one, so with five children the
			// last shows 0.6 seconds in.
			yield return new WaitForSeconds(0.12f);
 			superObj.SetActive(true);
			superObj.GetComponent<AudioSource>().Play();
		}
	}

	// Hides the supplied supers
	public void HideSafetyFeatures( GameObject parentObject )
	{
		parentObject.SetActive(false);
	}
	

	// Rotates supers to face the camera, and tilts them correctly for the downward perspective
	// ...saves us having to do it in the modelling package
	public void UpdateSupers(GameObject parentObject)
	{			
		// Starts from the right camera's rotation, then overwrites raw quaternion components, not
		// Euler angles: x is cleared and z is copied from the car root's quaternion.
		Quaternion targetRotation = cameraRight.transform.rotation;
		targetRotation.x = 0;
		targetRotation.z = carRootObject.transform.rotation.z;
		
		// Fix supers to face the camera
		foreach( Transform child in parentObject.transform ) {
			// Apply rotation to follow cameras
			child.transform.rotation = targetRotation;
			// Tilt upwards
			child.transform.Rotate(90,180,0);
		}
	}
	
	// Animate the Year Of Manufacture for extra drama :)
	public void UpdateHUDYear()
	{
		// Fetch the HUD text
		string hudText = hud.GetComponent<TextMesh>().text;

		// Return if text is blank
		if (hudText.Length == 0)
			return;
			
		// Capture the final HUD year
		if (hudText == "1981")
			return;
		
		// Decrement & update the HUD year
		int year = int.Parse(hudText);
		// Each call lowers the year by one until the text reads "1981", e.g. "1984" becomes
		// "1983"; text that is not an integer makes int.Parse throw.
		year--;
		hud.GetComponent<TextMesh>().text = string.Empty + year;
	}

	// Show the Year Of Manufacture
	public void ShowHUD()
	{
		hud.SetActive(true);
	}

	// Hide the Year Of Manufacture
	public void HideHUD()
	{
		// Clearing the text as well as hiding leaves the HUD blank when it is next shown.
		hud.GetComponent<TextMesh>().text = string.Empty;
		hud.SetActive(false);
	}

	public void StopHeadShakers()
	{
		StopAnimation("HeadShakerNew");
		StopAnimation("HeadShakerOld");
	}

	/// <summary>
	/// Moves the VR camera anchor to the modern car's seat offset on x (0.36) and rewinds the old
	/// car's head shaker, zeroing its local pose so no leftover shake carries over.
	/// </summary>
	public void SetHeadPositionForNewCar()
	{		
		// Camera recentre
		Vector3 v = GameObject.Find ("VRcamReposition").transform.localPosition;
		v.x = 0.36f;
		GameObject.Find ("VRcamReposition").transform.localPosition = v;
		// Old car
		StopAnimation("HeadShakerOld");
		GameObject.Find ("HeadShakerOld").transform.localPosition = Vector3.zero;
		GameObject.Find ("HeadShakerOld").transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Mirror of SetHeadPositionForNewCar for the old car, with an x offset of 0.34, rewinding the
	/// modern car's head shaker.
	/// </summary>
	public void SetHeadPositionForOldCar()
	{
		// Camera recentre
		Vector3 v = GameObject.Find ("VRcamReposition").transform.localPosition;
		v.x = 0.34f;
		GameObject.Find ("VRcamReposition").transform.localPosition = v;
		// New car
		StopAnimation("HeadShakerNew");
		GameObject.Find ("HeadShakerNew").transform.localPosition = Vector3.zero;
		GameObject.Find ("HeadShakerNew").transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Affects only direct children, not deeper descendants or the object itself.
	/// </summary>
	public void SetChildrenActive(GameObject gameObject, bool isActive)
	{
		foreach(Transform child in gameObject.transform)
		{
			child.gameObject.SetActive(isActive);
    	}
	}
	
	/// <summary>
	/// Recurses through the whole hierarchy, switching off casting and receiving shadows on every
	/// transform that has a renderer.
	/// </summary>
	public void TurnOffShadows(Transform objectTransform)
	{
		if(objectTransform.renderer)
		{
			objectTransform.renderer.castShadows = false;
			objectTransform.renderer.receiveShadows = false;
		}
			
		foreach(Transform child in objectTransform.transform)
		{
			TurnOffShadows(child);
    	}
	}
	
	#endregion
	
	#region Serial signalling
		
	/// <summary>
	/// Writes "1" to the serial device; a run start is the only caller.
	/// </summary>
	public void SendStartSignal()
	{
		if(serialPort != null)
		{
			serialPort.Write("1");
			Debug.Log("Start signal sent");
		}
	}

	/// <summary>
	/// Writes "0" on every reset, including the one run from Start at launch.
	/// </summary>
	public void SendStopSignal()
	{
		if(serialPort != null)
		{
			serialPort.Write("0");
			Debug.Log("Stop signal sent");
		}
	}
	
	#endregion
	
	#region Log
	
	void UpdateTimecode()
	{
		if(timecode.activeInHierarchy)
		{
			string s = string.Empty;
			
			// Idle shows "Ready", a reset shows whole seconds elapsed (3.6 seconds shows
			// "Resetting (4)"), and a run shows raw seconds since the start.
			if(state == SimulatorState.Idle)
				s = "Ready";
			else if(state == SimulatorState.Resetting)
				s = "Resetting (" + Mathf.Round(Time.time - resetStartTime) + ")";
			else
				s = Time.time - simulationStartTime + string.Empty;
			
			timecode.GetComponent<TextMesh>().text = s;
		}
	}
	
	void LogToFile(string text)
	{
		// Appends one "dd/MM/yyyy HH:mm:ss, text" line to log.csv in the working directory,
		// creating the file if it is absent.
		File.AppendAllText("log.csv", System.DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + ", " + text + "\r\n");
	}
	
	#endregion
}
