/// <summary>
/// Three modes, numbered 0..2 in declared order; NORMAL is the default value.
/// </summary>
public enum DETECT_MODE
{
    NORMAL,
    DEFENSE,
    RESOURCE
}
