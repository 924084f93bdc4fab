/// <summary>
/// Two modes: OFFENSE is 0, the default value, and DEFENSE 1.
/// </summary>
public enum UNIT_MODE
{
    OFFENSE,
    DEFENSE
}
