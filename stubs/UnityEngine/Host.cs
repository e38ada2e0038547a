// Not Unity's API: the host-side class that stands in for the Unity player. The start (example/)
// and the tests use it to register scene builders, load a scene, run frames, set the input of a
// frame and read what the player must show (Quit, opened URLs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        public static int ScreenWidth = 480;
        public static int ScreenHeight = 800;
        public static bool QuitCalled;
        public static readonly List<string> OpenedUrls = new List<string>();

        // A scene builder creates the scene's objects; listeners that it adds to UI events are the
        // scene's own (persistent), so RemoveAllListeners leaves them, as in Unity.
        public static void Register(string scene, Action builder) { Engine.scenes[scene] = builder; }

        public static void LoadScene(string name) { Engine.Load(name); }

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            try { Engine.Frame(); }
            finally { Input.EndFrame(); }
        }

        // The key goes down in the next frame (and is held in it).
        public static void KeyDown(KeyCode key)
        {
            Input.keysDown.Add(key);
            Input.keysHeld.Add(key);
        }

        // The key is held, not newly down, in the next frame.
        public static void KeyHeld(KeyCode key) { Input.keysHeld.Add(key); }

        // The mouse position in screen pixels for the next frame, and whether the left button goes
        // down or up in it.
        public static void Mouse(Vector3 screenPosition, bool down, bool up)
        {
            Input.mousePosition = screenPosition;
            Input.mouseDown = down;
            Input.mouseUp = up;
        }

        public static Vector3 WorldToScreenPoint(Vector3 world)
        {
            Camera cam = Camera.main;
            float halfHeight = cam.orthographicSize, halfWidth = halfHeight * cam.aspect;
            Vector3 p = world - cam.transform.position;
            return new Vector3((p.x / halfWidth + 1) / 2 * ScreenWidth, (p.y / halfHeight + 1) / 2 * ScreenHeight, 0);
        }

        // Takes an object out of the scene, as a prefab asset: it gets no messages and Find misses it.
        public static void MakePrefab(GameObject go)
        {
            Engine.objects.Remove(go);
            foreach (Transform child in go.transform) MakePrefab(child.gameObject);
        }

        // The live objects of the scene and the kept ones, in creation order.
        public static IList<GameObject> Objects { get { return Engine.objects.AsReadOnly(); } }

        // An animator's kept values and the last state it was told to play.
        public static string Describe(Animator animator)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, bool> v in animator.values) parts.Add(v.Key + "=" + v.Value);
            if (animator.state != null) parts.Add("state=" + animator.state);
            return string.Join(" ", parts);
        }

        // True while a coroutine waits for a WWW request, until it has gone on past the answer.
        public static bool Waiting { get { return Engine.Waiting; } }

        // Destroys every object, kept ones too, and clears the time, input and what was recorded.
        public static void Reset()
        {
            foreach (GameObject go in Engine.objects.ToArray()) go.MarkDestroyed();
            Engine.destroyQueue.Clear();
            Engine.routines.Clear();
            Engine.levelToLoad = null;
            Time.timeScale = 1;
            Input.EndFrame();
            QuitCalled = false;
            OpenedUrls.Clear();
        }
    }
}
