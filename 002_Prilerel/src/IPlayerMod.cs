/*
 * Contract with a single member: a read-only integer PlayerLevel.
 */
namespace Prilerel
{
    public interface IPlayerMod
    {
        int PlayerLevel { get; }
    }
}
