namespace Prilerel.Network.XNA
{
    /// <summary>
    /// Who controls a network gamer; every gamer of an XNA session is a person.
    /// </summary>
    public enum PlayerType
    {
        Human
    }
}
