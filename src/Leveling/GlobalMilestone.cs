/*
 * Nine global milestone identifiers whose values follow declaration order, CURRENCYBASE 0 to
 * RESPECFREE 8.
 */
namespace BonfireSilksong.Leveling
{
    public enum GlobalMilestone
    {
        CURRENCYBASE,
        BENCHTELEPORT,
        QOLTOOLS,
        SHARDREFILL,
        CURRENCYMULTIPLIER,
        MAGGOTREPEL,
        EXTRADOTDAMAGE,
        SILKREGEN,
        RESPECFREE
    }
}
