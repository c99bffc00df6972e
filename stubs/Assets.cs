// Stand-in for the Unity engine: camera, sprites, sound, animation, data files and scenes. No
// renderer and no sound device: these keep the state that the scripts and the host read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        /// <summary>
        /// Orthographic: the screen's height spans twice orthographicSize around the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 camera = transform.position;
            return new Vector3(camera.x + (position.x - Screen.width / 2f) * unitsPerPixel, camera.y + (position.y - Screen.height / 2f) * unitsPerPixel, camera.z + position.z);
        }
    }

    public class Sprite : Object
    {
        public string name;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length;
        private readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent animationEvent)
        {
            events.Add(animationEvent);
        }

        /// <summary>
        /// Advances a playing clip by one frame, sending the events whose time is passed; true while
        /// the clip has not reached its end.
        /// </summary>
        internal bool Advance(GameObject target, ref float time)
        {
            float from = time, to = time += Time.deltaTime;
            foreach (AnimationEvent animationEvent in events.Where(e => e.time >= from && e.time < to).ToList())
            {
                target.SendMessage(animationEvent.functionName);
            }
            return time < length;
        }
    }

    /// <summary>
    /// The clips are attached by the host: one per state for Play, one per value of an integer
    /// parameter (looping while the parameter holds it), and a looping default.
    /// </summary>
    public class Animator : Behaviour
    {
        public AnimationClip defaultClip;
        [SerializeField]
        private Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> booleans = new Dictionary<string, bool>();
        private AnimationClip once;
        private AnimationClip playing;
        private float time;

        public void AttachClip(string state, AnimationClip clip) => clips[state] = clip;

        public void AttachClip(string parameter, int value, AnimationClip clip) => clips[parameter + "=" + value] = clip;

        public void SetBool(string name, bool value) => booleans[name] = value;

        public bool GetBool(string name) => booleans.GetValueOrDefault(name);

        public void SetInteger(string name, int value) => integers[name] = value;

        public int GetInteger(string name) => integers.GetValueOrDefault(name);

        public void Play(string stateName) => Play(stateName, 0, 0);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            once = clips.GetValueOrDefault(stateName);
            playing = once;
            time = once is null ? 0 : normalizedTime * once.length;
        }

        internal override void Tick()
        {
            AnimationClip wanted = once ?? integers.Select(p => clips.GetValueOrDefault(p.Key + "=" + p.Value)).FirstOrDefault(c => c != null) ?? defaultClip;
            if (wanted != playing)
            {
                playing = wanted;
                time = 0;
            }
            if (playing != null && !playing.Advance(gameObject, ref time))
            {
                time = 0;
                once = null;
            }
        }
    }

    /// <summary>
    /// The legacy animation component: Play runs the current clip once.
    /// </summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private readonly Dictionary<string, AnimationClip> named = new Dictionary<string, AnimationClip>();
        private AnimationClip playing;
        private float time;

        public void AddClip(AnimationClip clip, string newName) => named[newName] = clip;

        public void Play()
        {
            playing = clip;
            time = 0;
        }

        internal override void Tick()
        {
            if (playing != null && !playing.Advance(gameObject, ref time))
            {
                playing = null;
            }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/PATH.json beside the program.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestScene(sceneBuildIndex);
        }
    }
}
