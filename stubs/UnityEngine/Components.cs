// Stand-in for the Unity 4 engine: the components that the game's scripts use (renderers, sprites,
// particles, audio, animator, camera). Plain state, nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object { }

    // A blank placeholder sprite of the given size in world units.
    public class Sprite : Object
    {
        /// <summary>
        /// Unity sprites have no public constructor and come from Sprite.Create; here a size alone
        /// makes one.
        /// </summary>
        public Sprite(float width, float height) { bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0)); }
        public Bounds bounds { get; private set; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName;

        // The sprite's size times the scale, centred on the position.
        public Bounds bounds
        {
            get
            {
                SpriteRenderer sr = this as SpriteRenderer;
                Vector3 size = sr != null && sr.sprite != null ? sr.sprite.bounds.size : Vector3.zero;
                Vector3 scale = transform.localScale;
                return new Bounds(transform.position, new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace;
        Vector3[] positions = new Vector3[0];
        Color startColor, endColor;
        float startWidth, endWidth;

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    // Once played, it reports stopped after its duration of game time.
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Fixed at one second for every system. In Unity the duration is set per system, and a
        /// looping system never stops by itself.
        /// </summary>
        const float duration = 1;
        public Color startColor;
        bool playing;
        float playedAt;

        public void Play() { playing = true; playedAt = Time.time; }
        public void Stop() { playing = false; }
        public bool isStopped { get { return !playing || Time.time - playedAt >= duration; } }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Stays true until Stop is called; in Unity it turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    // Keeps the values and the last state played; no animation runs.
    public class Animator : Behaviour
    {
        internal readonly SortedDictionary<string, bool> values = new SortedDictionary<string, bool>();
        internal string state;
        public bool GetBool(string name) { return values.TryGetValue(name, out bool v) && v; }
        public void SetBool(string name, bool value) { values[name] = value; }
        public void Play(string stateName) { state = stateName; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect { get { return (float)Host.ScreenWidth / Host.ScreenHeight; } }

        public static Camera main
        {
            get
            {
                // Any enabled, active camera counts here; Unity's Camera.main also requires the
                // MainCamera tag.
                foreach (GameObject go in Engine.objects)
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.activeInHierarchy) return c;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfHeight = orthographicSize, halfWidth = halfHeight * aspect;
            return transform.position + new Vector3((p.x / Host.ScreenWidth * 2 - 1) * halfWidth, (p.y / Host.ScreenHeight * 2 - 1) * halfHeight, 0);
        }
    }
}
