/*
 * How well a tower block landed; the host's BlockHit parses these names.
 */
namespace Enums
{
    public enum HitTypes
    {
        Miss,
        Normal,
        Good,
        Perfect,
    }
}
