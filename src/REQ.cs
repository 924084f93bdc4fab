/// <summary>
/// Request ids of WWWHelper.
/// </summary>
public enum REQ
{
    MAPLIST = 0,
    MAP_DOWN = 1,
    CLIP_UP = 2,
    CD_DOWN,
    CLIP_DOWN,
    CK_CALLENGE_CD,
    CK_CALLENGE_MAP,
    DEL,
    UPLOAD
}
