// Stand-in for the Unity engine (UnityEngine): Animation and Animator, plain holders that animate nothing.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        public bool playAutomatically { get; set; } = true;
        public bool Play() { return true; }
    }

    public sealed class Animator : Behaviour
    {
        public void Play(string stateName) { }
    }
}
