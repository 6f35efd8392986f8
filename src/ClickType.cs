/*
 * Declares four click kinds, with None as zero and so the default value.
 */
namespace Tormeria.Maps
{
    public enum ClickType
    {
        None = 0,
        Free = 1,
        Marker = 2,
        River = 3,
    }
}
