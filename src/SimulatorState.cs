/*
 * Named simulator states: idle, eight numbered parts, and resetting.
 */
using System;
[Serializable]
public enum SimulatorState
{
    Idle = 0,
    Part1 = 1,
    Part2 = 2,
    Part3 = 3,
    Part4 = 4,
    Part5 = 5,
    Part6 = 6,
    Part7 = 7,
    Part8 = 8,
    Resetting = 9
}
