/*
 * Holds a skill's rank and experience as bytes; the parameterless constructor chains to zero for
 * both, and only subclasses can change them.
 */
namespace Prilerel.ClassSystem.SkillSystem
{
    public class Skill
    {
        public Skill()
            : this(0, 0)
        {
        }
        public Skill(byte rank, byte xp)
        {
            Rank = rank;
            XP = xp;
        }
        public byte Rank { get; protected set;}
        public byte XP { get; protected set; }
    }
}
