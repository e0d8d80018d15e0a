/*
 * Names five animation kinds, idle, attack, hit, death and bored, with integer codes 0 to 4.
 */
using UnityEngine;

public enum AnimTypes
{
    Idle = 0,
    Attack = 1,
    Hit = 2,
    Death = 3,
    Bored = 4
}
