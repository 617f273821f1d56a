/// <summary>
/// Places an animated object at a point of its animation (0 = start, 1 = end).
/// </summary>
public delegate void AnimationFunc(float normalizedTime);
