/// <summary>
/// Soldier type codes; EMPTY is 0, so it is the default value.
/// </summary>
public enum SoldierType
{
    EMPTY = 0,          //空
    ELEMINATE_FIVE_MAGE = 9999,
}
