// A plain stand-in for the parts of Unity's engine API that the scripts in src/ and Program.cs call.
// Unity, their host, is not rebuilt here: this keeps components, the frame clock, the playback
// position and the keys, and plays no sound, as there is no audio device.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        // Calls the named method, public or not, on each MonoBehaviour of this object that has one.
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null)
                {
                    method.Invoke(behaviour, null);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine up to its first yield; nothing in these scripts follows a yield.
        public void StartCoroutine(IEnumerator routine)
        {
            routine.MoveNext();
        }

        // As in Unity, a routine that was not started by name is not stopped by name.
        public void StopCoroutine(string methodName)
        {
        }
    }

    public class WaitForSeconds
    {
        /// <summary>
        /// The seconds are ignored here; in Unity a routine resumes after that wait.
        /// </summary>
        public WaitForSeconds(float seconds)
        {
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        M = 109
    }

    public static class Input
    {
        // The key that Program reports released in this frame, if any.
        internal static KeyCode? released;

        public static bool GetKeyUp(KeyCode key)
        {
            return released == key;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();

        public static float Range(float min, float max)
        {
            // NextDouble is below 1, so max is never returned, while Unity's float Range can
            // return max.
            return min + (float)source.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return source.Next(min, max);
        }
    }

    public static class Resources
    {
        // Loads Resources/<path>.wav from the build output, or returns null where there is none.
        public static Object Load(string path)
        {
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".wav");
            if (!File.Exists(file))
            {
                return null;
            }
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                reader.ReadBytes(12);
                AudioClip clip = new AudioClip();
                int blockAlign = 1;
                while (true)
                {
                    string chunk = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    if (chunk == "data")
                    {
                        clip.samples = size / blockAlign;
                        return clip;
                    }
                    byte[] body = reader.ReadBytes(size);
                    if (chunk == "fmt ")
                    {
                        clip.frequency = System.BitConverter.ToInt32(body, 4);
                        blockAlign = System.BitConverter.ToInt16(body, 12);
                    }
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public int samples;
        public int frequency;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake;
        public bool loop;
        public float reverbZoneMix;
        public float panStereo;
        public float volume = 1f;
        public float pitch = 1f;

        private bool playing;
        private float playedFrom;

        private int position
        {
            get { return (int)((Time.time - playedFrom) * clip.frequency * pitch); }
        }

        public bool isPlaying
        {
            // loop is ignored, so a looping voice stops at the clip's end in this stub, while in
            // Unity it keeps playing.
            get { return playing && position < clip.samples; }
        }

        public int timeSamples
        {
            get { return isPlaying ? position : 0; }
        }

        public void Play()
        {
            playing = true;
            playedFrom = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public enum AudioReverbPreset
    {
        User
    }

    public class AudioReverbZone : Behaviour
    {
        public AudioReverbPreset reverbPreset;
        public float minDistance;
        public float maxDistance;
        public int room;
        public float decayHFRatio;
        public float decayTime;
        public int reverb;
        public float reverbDelay;
        public int reflections;
        public float reflectionsDelay;
        public float diffusion;
        public float density;
    }
}
