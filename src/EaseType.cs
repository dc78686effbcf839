/// <summary>
/// Curve of an Ease tween.
/// </summary>
public enum EaseType
{
    /// <summary> Starts slowly, speeds up, and slows down again at the end. </summary>
    InOut
}
