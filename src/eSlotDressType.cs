/// <summary>
/// Accessory slots valued 0 to 3: hat, glass, dress, tail.
/// </summary>
public enum eSlotDressType
{
    hat,
    glass,
    dress,
    tail
}
