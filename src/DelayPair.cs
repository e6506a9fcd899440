/*
 * Serializable data that pairs an integer value with a delay type and a group.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DelayPair
{
    public int Value;
    public DelayType delay;
    public DelayGroup group;
}
