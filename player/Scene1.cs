// The host does Unity's part: this will build scene 1, the royal (realtime two-player) scene that
// the tag "royal" loads (SceneManager.LoadScene(1)).
namespace Player
{
    public static class Scene1
    {
        // Empty for now. A later worker builds here what scene 1's scripts expect: the objects for
        // connect (reconnectPanel, reconnectquit, connectImage, ...), connect_server and royalnew,
        // as JOBS.md 5.2 lists them. The prefabs registered for scene 0 stay registered.
        public static void Build()
        {
        }
    }
}
