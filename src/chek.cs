/*
 * Logs its thisindex on Awake and Start, forces landscape-left orientation, and loads scene
 * loadindex when the A key is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class chek : MonoBehaviour {
    public int loadindex;
    public int thisindex;

    void Awake() {
        Debug.Log(thisindex.ToString() + "awke");
    }
    void Start() {
        Debug.Log(thisindex.ToString() + "start");
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }
    void Update() {
        if (Input.GetKeyDown(KeyCode.A)) {
            SceneManager.LoadScene(loadindex);
        }
    }
}
