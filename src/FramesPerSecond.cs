/*
 * Shows an averaged frame rate on this object's TextMesh, refreshed every updateInterval seconds.
 * Each frame adds its own rate, and the sum divided by the frame count is printed with two
 * decimals.
 */
using System;
using UnityEngine;
[Serializable]
public class FramesPerSecond : MonoBehaviour
{
    public float updateInterval;
    private float accum;
    private int frames;
    private float timeleft;
    public FramesPerSecond()
    {
        this.updateInterval = 0.5f;
    }
    public virtual void Start()
    {
        this.timeleft = this.updateInterval;
    }
    public virtual void Update()
    {
        this.timeleft -= Time.deltaTime;
        // With timeScale 1 and frames of 1/60 s, each frame adds 60, so the text reads 60.00fps.
        this.accum += Time.timeScale / Time.deltaTime;
        ++this.frames;
        if(!(this.timeleft > 0))
        {
            ((TextMesh)GetComponent(typeof(TextMesh))).text = (accum / this.frames).ToString("f2") + "fps";
            this.timeleft = this.updateInterval;
            this.accum = 0;
            this.frames = 0;
        }
    }
    public virtual void Main()
    {
    }
}
