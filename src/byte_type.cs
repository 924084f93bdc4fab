/// <summary>
/// Packet byte 3. GAME and SYN sub types keep their number both ways; INFO..USER_COUNT are
/// requests to the match server (the login is REQ with sub type 0).
/// </summary>
public enum byte_type : byte
{
    UNIT_GEN = 1,
    EATH_MOVE = 2,
    ATTACK_START = 3,
    DEAD = 4,
    ATTACK_ARCHERTOWER_STOP = 5,
    SKY_MOVE = 6,
    SUMMON_LAVAPUPS = 7,
    SUMMON_GOLEMITE = 8,
    SUMMON_WITCH = 9,
    ATTACK_ARCHERTOWER_START = 10,
    SUMMON_SKELETONS = 11,
    SYNC2 = 20,
    INFO = 21,
    LOBBY = 22,
    ROOM = 23,
    GAMEOVER = 24,
    USER_COUNT = 25
}
