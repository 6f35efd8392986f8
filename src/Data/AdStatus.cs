/*
 * Ad outcomes; -1 to 3 mirror server replies, -2 and 4 are local.
 */
namespace Tormeria.Maps.Data
{
    public enum AdStatus
    {
        AdServerNotFound = -2,
        AdTypeNotFound = -1,
        AdNotLoaded = 0,
        AdOpened = 1,
        AdWatched = 2,
        AdPlayed = 3,
        UnknownError = 4,
    }
}
