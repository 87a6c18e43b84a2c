// Stand-in for Unity's assets: Resources (served from what the host registers with Host.AddResource), TextAsset,
// Texture/Texture2D (LoadImage reads a PNG or JPEG's size; nothing is decoded), Font, Material, AssetBundle, and audio
// (AudioClip, AudioSource: play state, volume, loop and pitch on simulated time; nothing is heard).
using System;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        // A component type is served from a registered prefab's root, as Unity does.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!Host.s_Resources.TryGetValue(path, out var assets)) return null;
            foreach (var a in assets.Where(a => a))
            {
                if (systemTypeInstance.IsInstanceOfType(a)) return a;
                if (a is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance) && go.GetComponent(systemTypeInstance) is Component c) return c;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        [SerializeField] byte[] m_Data;
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        // Takes the size of a PNG or JPEG image and keeps its bytes; other data is refused, as Unity does.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
                return SetImage(data, BigEndian(data, 16, 4), BigEndian(data, 20, 4));
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) return false;
                    int marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return SetImage(data, BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                    i += 2 + BigEndian(data, i + 2, 2);
                }
            }
            return false;
        }
        static int BigEndian(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[at + i]; return v; }
        bool SetImage(byte[] data, int w, int h) { m_Width = w; m_Height = h; m_Data = data; return true; }
    }

    public class Font : Object
    {
        [SerializeField] Material m_Material;
        public Material material { get { return m_Material; } set { m_Material = value; } }
    }

    public class Material : Object { }

    // Only checks for an asset bundle's signature; nothing in it is read.
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return binary != null && binary.Length > 7 && Encoding.ASCII.GetString(binary, 0, 5) == "Unity" ? new AssetBundle() : null;
        }
    }

    public sealed class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Frequency;
        public float length { get { return m_Frequency == 0 ? 0 : (float)m_Samples / m_Frequency; } }
        public bool UnloadAudioData() { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }
    }

    // Plays for the clip's length (divided by pitch) in simulated time, or until Stop when looping.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1, m_Pitch = 1;
        [SerializeField] bool m_Loop, m_PlayOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartTime;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying
        {
            get { return m_Playing && m_Clip && enabled && gameObject.activeInHierarchy && (m_Loop || (Time.time - m_StartTime) * Math.Abs(m_Pitch) < m_Clip.length); }
        }
        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void Stop() { m_Playing = false; }
    }
}
