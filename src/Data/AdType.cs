/*
 * Ad kinds; AdClient sends the member name, not the number.
 */
namespace Tormeria.Maps.Data
{
    public enum AdType
    {
        Interstitial = 0,
        Reward = 1,
    }
}
