/*
 * Three modes, where DISABLED, listed first, is the enum's default value.
 */
namespace BonfireSilksong.Leveling
{
    public enum BlueState
    {
        DISABLED,
        REFLECT,
        GLASSCANNON
    }
}
