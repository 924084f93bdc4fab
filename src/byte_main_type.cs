/// <summary>
/// Packet byte 2. The match server relays GAME and SYN packets unchanged to the other player.
/// </summary>
public enum byte_main_type : byte
{
    BEGIN = 5,
    REQ = 10,
    GAME = 20,
    SYN = 30
}
