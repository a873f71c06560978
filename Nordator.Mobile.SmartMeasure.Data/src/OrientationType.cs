/*
 * Orientation codes, which WallSection stores as the plain integers 1 and 2.
 */
namespace Nordator.Mobile.SmartMeasure.Data
{
    public enum OrientationType
    {
        Vertical = 1,
        Horizontal = 2,
    }
}
