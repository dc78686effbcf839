namespace Assets.Code.Libaries
{
    /// <summary>
    /// Named by the alias in Thing.cs; it has no members.
    /// </summary>
    public static class LayerMask
    {
    }
}
