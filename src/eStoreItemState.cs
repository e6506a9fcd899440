/// <summary>
/// Store item states valued 0 to 3, from locked to equipped.
/// </summary>
public enum eStoreItemState
{
    locked,
    purchasable,
    avaiable,
    equipped
}
