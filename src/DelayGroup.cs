/// <summary>
/// Two delay groups, Tutorial and Long, valued 0 and 1.
/// </summary>
public enum DelayGroup
{
    Tutorial,
    Long
}
