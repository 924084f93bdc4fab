/// <summary>
/// Unit action states, numbered 0..11 in declared order; NOTHING is default.
/// </summary>
public enum UNIT_ACT_STATE
{
    NOTHING,
    APPEAR,
    DETECT,
    MOVE,
    ATTACK,
    WAIT,
    WAVE,
    FREEZE,
    POISON,
    WAIT_MOVE_RES,
    wait_attack_res,
    resend_attack_res
}
