/*
 * One scheduled calibration beat, with the tap time recorded against it.
 */
using UnityEngine;

public class Beat
{
    public double Time;
    public double HitTime;
    public bool WasHit;
}
