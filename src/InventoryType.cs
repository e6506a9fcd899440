/// <summary>
/// Two inventory kinds with fixed values: items is 0, cats is 1.
/// </summary>
public enum InventoryType
{
    items = 0,
    cats = 1
}
