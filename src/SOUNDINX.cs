/// <summary>
/// Index into audiomanager.clips.
/// </summary>
public enum SOUNDINX
{
    /// <summary>
    /// Scene1 names one clip per member through Enum.GetNames, so each member's value is its clip's
    /// index.
    /// </summary>
    CLICK,
    BUILDING_SELECTED,
    DBAR_SELECTED,
    DBAR_DELETE,
    SCREN1_SELECT,
    A_gen,
    Damage,
    EF_bomb,
    U_EF_bomb2,
    A_airdefense,
    A_archer,
    A_cannon,
    A_eagle,
    A_mortar,
    A_swpeer,
    A_telsa,
    A_wizard,
    B_eagle,
    bt_throw,
    knock1,
    knock2,
    U_ab1,
    U_ab2,
    U_baba,
    U_dragon,
    U_golem,
    U_healer,
    U_minion,
    U_pekka,
    U_valkyire,
    U_witch,
    U_witch_summon
}
