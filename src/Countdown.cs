/*
 * Plays a four-second countdown animation. StartCountdown resets the scene and records start and
 * end times. Each Update then turns elapsed time into a 0–1 progress that counts the year text
 * from 2014 down to 1982, cross-fades the new car into the old one through SetAlpha, and spins
 * both cars and the ring. Reset restores text, visibility, alpha and orientations, and Start also
 * runs it.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class Countdown : MonoBehaviour
{
    public bool isRunning;
    public GameObject year;
    public GameObject newCar;
    public GameObject oldCar;
    public GameObject ring;
    private float animationTime;
    private int yearInt;
    private float startTime;
    private float endTime;
    private Quaternion startCarRotation;
    public Countdown()
    {
        this.animationTime = 4;
    }
    public virtual void Start()
    {
        this.startCarRotation = this.newCar.transform.rotation;
        this.Reset();
    }
    public virtual void Update()
    {
        if (this.isRunning)
        {
            // InverseLerp clamps to 0–1, so progress stays at 1 once endTime has passed; at two
            // seconds in it is 0.5.
            var progress = Mathf.InverseLerp(this.startTime, this.endTime, Time.time);
            // Speed rises linearly to a peak at progress 0.5 and falls back to zero; at the peak
            // the rate is 1980 × 0.5 = 990 degrees per second.
            var spin = -Time.deltaTime * 1980 * (progress >= 0.5f ? 1 - progress : progress);
            this.yearInt = Mathf.RoundToInt(Mathf.Lerp(2014, 1982, progress));
            this.year.GetComponent<TextMesh>().text = this.yearInt.ToString();
            // Between progress 0.3 and 0.7 both cars are active, so their alphas overlap as a
            // cross-fade.
            this.newCar.SetActive(progress < 0.7f);
            this.oldCar.SetActive(progress > 0.3f);
            this.SetAlpha(this.newCar, 1 - progress);
            this.SetAlpha(this.oldCar, progress);
            var vector = Vector3.forward * spin;
            this.newCar.transform.Rotate(vector);
            this.oldCar.transform.Rotate(vector);
            this.ring.transform.Rotate(0, spin, 0, Space.World);
            // The rounded year first equals 1982 only when progress is close to 1, so this ends
            // the run.
            if (this.yearInt == 1982) this.isRunning = false;
        }
    }
    public virtual void StartCountdown()
    {
        // Resetting first makes every run start from 2014 and the base orientations, even after an
        // interrupted run.
        this.Reset();
        this.isRunning = true;
        this.startTime = Time.time;
        this.endTime = this.startTime + this.animationTime;
    }
    public virtual void Reset()
    {
        this.isRunning = false;
        this.yearInt = 2014;
        this.year.GetComponent<TextMesh>().text = this.yearInt.ToString();
        this.newCar.SetActive(true);
        this.SetAlpha(this.newCar, 1);
        // Rotation is rebuilt from the parent's rotation, so spin left over from earlier runs is
        // discarded.
        this.newCar.transform.rotation = this.transform.parent.rotation;
        this.newCar.transform.Rotate(270, 90, 0);
        this.oldCar.SetActive(false);
        this.SetAlpha(this.oldCar, 0);
        this.oldCar.transform.rotation = this.transform.parent.rotation;
        this.oldCar.transform.Rotate(270, 90, 0);
        this.ring.transform.rotation = this.transform.parent.rotation;
    }
    public virtual void SetAlpha(GameObject car, float alpha)
    {
        Transform current;
        // Iterates the direct children of the car's transform, not the car itself, so a
        // renderer on the root object keeps its alpha.
        var enumerator = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(car.transform);
        while (enumerator.MoveNext())
        {
            var item = enumerator.Current;
            if (!(item is Transform))
            {
                item = RuntimeServices.Coerce(item, typeof(Transform));
            }
            current = (Transform)item;
            if (current.renderer != null)
            {
                var color = current.renderer.material.color;
                color.a = alpha;
                current.renderer.material.color = color;
                global::UnityScript.Lang.UnityRuntimeServices.Update(enumerator, current);
            }
        }
    }
    public virtual void Main()
    {
    }
}
