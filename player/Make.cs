// The host does Unity's part: these are the small helpers it builds the scene's objects with
// (what the Unity editor and its inspector did for the original game).
using UnityEngine;

namespace Player
{
    public static class Make
    {
        // Every UI camera: orthographic size 3.6 over a full screen of 720 pixels, so one pixel is
        // 0.01 world units; it hangs 10 units above its buttons, which lie at y 0.
        public const float UiSize = 3.6f;
        public const float UiHeight = 10f;

        public static GameObject Obj(string name, Transform parent = null, string tag = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (tag != null) go.tag = tag;
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        // A child at a local position.
        public static GameObject Child(GameObject parent, string name, Vector3 localPosition, string tag = null)
        {
            GameObject go = Obj(name, parent.transform, tag);
            go.transform.localPosition = localPosition;
            return go;
        }

        public static GameObject Child(GameObject parent, string name) => Child(parent, name, Vector3.zero);

        // A child object that only draws (Renderer).
        public static Renderer RendererChild(GameObject parent, string name, bool enabled = true)
        {
            Renderer r = Child(parent, name).AddComponent<Renderer>();
            r.enabled = enabled;
            return r;
        }

        // A text label: TextMesh and its Renderer on one object.
        public static TextMesh TextChild(GameObject parent, string name, string text = "", bool shown = true)
        {
            GameObject go = Child(parent, name);
            return Text(go, text, shown);
        }

        public static TextMesh Text(GameObject go, string text = "", bool shown = true)
        {
            TextMesh tm = go.AddComponent<TextMesh>();
            tm.text = text;
            go.AddComponent<Renderer>().enabled = shown;
            return tm;
        }

        public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            return box;
        }

        // A camera that looks straight down (screen up = world +Z) from the given point.
        public static Camera DownCamera(string name, Vector3 position, float orthographicSize, Transform parent = null)
        {
            GameObject go = Obj(name, parent);
            go.transform.position = position;
            go.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            Camera cam = go.AddComponent<Camera>();
            cam.orthographicSize = orthographicSize;
            return cam;
        }

        // A UI camera over its own far-away region of the world, x = regionX.
        public static Camera UICamera(string name, float regionX, Transform parent = null)
        {
            Camera cam = DownCamera(name, new Vector3(regionX, UiHeight, 0f), UiSize, parent);
            cam.clearFlags = CameraClearFlags.Depth;
            return cam;
        }

        // The point at y (world) under the camera's screen pixel (px, py).
        public static Vector3 Under(Camera cam, float px, float py, float y = 0f)
        {
            Vector3 p = cam.ScreenToWorldPoint(new Vector3(px, py, cam.transform.position.y - y));
            p.y = y;
            return p;
        }

        // World units per screen pixel for a camera looking straight down.
        public static float UnitsPerPixel(Camera cam) =>
            2f * cam.orthographicSize / (cam.rect.height * Screen.height);

        // An object under the camera at screen pixel (px, py), a child of parent (default: the
        // camera's own object, so that hiding the camera's object hides what it shows).
        public static GameObject OnScreen(Camera cam, string name, float px, float py, float y = 0f,
            Transform parent = null, string tag = null)
        {
            GameObject go = Obj(name, parent ?? cam.transform, tag);
            go.transform.position = Under(cam, px, py, y);
            go.transform.rotation = Quaternion.identity;
            return go;
        }

        // A button: a box collider of w x h pixels (and a Renderer) under the camera at (px, py).
        public static GameObject Button(Camera cam, string name, float px, float py, float w = 110f, float h = 70f,
            string tag = null, Transform parent = null)
        {
            GameObject go = OnScreen(cam, name, px, py, 0f, parent, tag);
            float u = UnitsPerPixel(cam);
            Box(go, new Vector3(w * u, 0.2f, h * u), Vector3.zero);
            go.AddComponent<Renderer>();
            return go;
        }

        // A label: TextMesh + Renderer under the camera at (px, py), just above the buttons.
        public static TextMesh Label(Camera cam, string name, float px, float py, string text = "", Transform parent = null)
        {
            GameObject go = OnScreen(cam, name, px, py, 0.05f, parent);
            return Text(go, text);
        }

        // A picture that takes no touches: a Renderer under the camera, below the buttons.
        public static GameObject Picture(Camera cam, string name, float px, float py, Transform parent = null)
        {
            GameObject go = OnScreen(cam, name, px, py, -0.1f, parent);
            go.AddComponent<Renderer>();
            return go;
        }
    }
}
