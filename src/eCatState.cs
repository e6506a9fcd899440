/// <summary>
/// Whether the cat is hidden (0) or shown (1).
/// </summary>
public enum eCatState
{
    Hidden,
    Shown
}
