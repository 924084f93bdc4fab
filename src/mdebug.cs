/// <summary>
/// Where the network code shows its messages: the msg board of the royal scene.
/// </summary>
public class mdebug
{
    public static msg msg;
}
