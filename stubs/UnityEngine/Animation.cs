// Stand-in for the Unity engine (UnityEngine): Animation and Animator, plain holders that animate nothing.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying { get { return false; } }
        public bool Play() { return true; }
        public bool Play(string animation) { return true; }
        public void Stop() { }
        public void Stop(string name) { }
        public bool IsPlaying(string name) { return false; }
    }

    public sealed class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public void Play(string stateName) { }
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }
    }
}
