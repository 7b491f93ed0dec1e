/*
 * Three aura modes; DISABLED is listed first, so it is the enum's default value.
 */
namespace BonfireSilksong.Leveling
{
    public enum WeaverAura
    {
        DISABLED,
        AURA,
        BURST
    }
}
