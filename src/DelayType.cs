/// <summary>
/// Time unit of a delay: seconds, minutes or hours, valued 0 to 2.
/// </summary>
public enum DelayType
{
    Seconds,
    Minutes,
    Hours
}
