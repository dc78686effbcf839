namespace Assets.Code
{
    /// <summary>
    /// The local player's points, earned by eating and spent on spawning a creature. Online the
    /// server's value replaces it.
    /// </summary>
    public static class PlayerCurrency
    {
        public static int Amount;
    }
}
