/// <summary>
/// Currencies with fixed values: coins 0, gems 1, money 2.
/// </summary>
public enum eCurrency
{
    coins,
    gems,
    money
}
