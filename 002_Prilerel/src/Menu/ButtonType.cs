namespace Prilerel.Menu
{
    /// <summary>
    /// The texture set a bot dialog button is drawn with.
    /// </summary>
    public enum ButtonType
    {
        Standard,
        Macro,
        Material
    }
}
