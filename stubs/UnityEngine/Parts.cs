// Stand-in for the Unity engine: renderers, materials, audio, animators, the UI image and text and
// the audio mixer. Nothing is drawn or played; each part keeps the state that the game sets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A blank placeholder for art or sound, known by its name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Texture : Object
    {
        public Texture(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Behaviour
    {
        Material own;

        /// <summary>This renderer's own material.</summary>
        public Material material { get { return own ?? (own = new Material()); } }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;

        public AudioClip clip;
        public float volume = 1;

        public bool isPlaying { get { return playing && !paused; } }

        /// <summary>The last clip played with PlayOneShot.</summary>
        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause() { paused = playing; }

        public void UnPause() { paused = false; }

        public void PlayOneShot(AudioClip oneShot) { lastOneShot = oneShot; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;

        /// <summary>The state last played and the triggers set, in order.</summary>
        public string currentState { get; private set; }
        public readonly List<string> triggers = new List<string>();

        public void Play(string state, int layer = -1) { currentState = state; }

        public void SetTrigger(string trigger) { triggers.Add(trigger); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer mixer;

        public void TransitionTo(float timeToReach) { mixer.current = this; }
    }

    public class AudioMixer : Object
    {
        readonly List<AudioMixerSnapshot> snapshots;

        public AudioMixer(params string[] snapshotNames)
        {
            snapshots = snapshotNames.Select(n => new AudioMixerSnapshot { name = n, mixer = this }).ToList();
        }

        /// <summary>The snapshot the mixer is in or moving to.</summary>
        public AudioMixerSnapshot current { get; internal set; }

        public AudioMixerSnapshot FindSnapshot(string snapshotName) { return snapshots.FirstOrDefault(s => s.name == snapshotName); }
    }
}
