/*
 * Four crit bonus identifiers, numbered 0 to 3 in declaration order.
 */
namespace BonfireSilksong.Leveling
{
    public enum CritBonus
    {
        DEXTERITYFINALMILESTONE,
        INTELLIGENMILESTONE3,
        BLUESTATEPLASMIFIED,
        SILKNAILS
    }

}
