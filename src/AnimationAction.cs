/// <summary>
/// Three animation states: none, a beginning, and an end.
/// </summary>
public enum AnimationAction { None, Begin, End }
