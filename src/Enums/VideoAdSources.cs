/*
 * The sources a video ad can be shown for, named values.
 */
namespace Enums
{
    public enum VideoAdSources
    {
        ContinueTower,
        DoubleIncome,
        FreeGems,
    }
}
