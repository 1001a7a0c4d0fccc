// Stand-in for the Unity engine, which these machines lack: rendering, text, audio, resources and
// animation components. Nothing is drawn; a played sound is a line on the console.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
    }

    public class Material : Object
    {
        public Color color { get; set; } = new Color { a = 1 };
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector3[] normals { get; set; }
        public Vector2[] uv { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity reports the actual screen size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>
        /// Play only prints the clip's name and Stop does nothing, whereas Unity plays and stops
        /// the sound.
        /// </summary>
        public void Play()
        {
            if (clip && !mute)
                Console.WriteLine("Playing " + clip.name);
        }

        public void Stop()
        {
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The type argument is ignored: any file found under Resources with that name comes back
        /// as an AudioClip. Unity loads the asset of the requested type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var folder = Path.GetDirectoryName(file);
            return Directory.Exists(folder) && Directory.GetFiles(folder, Path.GetFileName(file) + ".*").Length > 0
                ? new AudioClip { name = Path.GetFileName(path) }
                : null;
        }
    }

    public class Animation : Component
    {
        readonly Dictionary<string, AnimationState> states = new();

        public AnimationState this[string name] => states.GetValueOrDefault(name);

        // Host side: the clip that Unity imports with the model.
        public AnimationState AddState(string name, float length) => states[name] = new AnimationState { length = length };

        public void Play()
        {
            foreach (var state in states.Values)
                state.playing = true;
        }

        public void Stop()
        {
            foreach (var state in states.Values)
            {
                state.playing = false;
                state.time = 0;
            }
        }

        internal void Advance(float deltaTime)
        {
            foreach (var state in states.Values)
                if (state.playing)
                    state.time += deltaTime * state.speed;
        }
    }

    public class AnimationState
    {
        internal bool playing;

        public bool enabled { get; set; }
        public float weight { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1;
        public float length { get; internal set; }

        public static implicit operator bool(AnimationState state) => state is not null;
    }
}
