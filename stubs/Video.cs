// Stand-in for the Unity engine (UnityEngine.Video): no decoding; a clip is a name and a length,
// and a player's time runs while it plays.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Component
    {
        public VideoClip clip;
        public bool isLooping;
        public double time;
        public RenderTexture targetTexture;
        public bool isPlaying { get; private set; }
        readonly Dictionary<ushort, float> volumes = new Dictionary<ushort, float>();

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) => volumes[trackIndex] = volume;
        public float GetDirectAudioVolume(ushort trackIndex) => volumes.GetValueOrDefault(trackIndex, 1);

        /// <summary>Runs the clock; a clip that does not loop stops at its end.</summary>
        internal void Advance(float deltaTime)
        {
            if (!isPlaying || clip == null) return;
            time += deltaTime;
            if (time < clip.length) return;
            if (isLooping) time -= clip.length;
            else
            {
                time = clip.length;
                isPlaying = false;
            }
        }
    }
}
