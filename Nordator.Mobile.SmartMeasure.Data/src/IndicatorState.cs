/*
 * Vertical position of an indicator: top, middle or bottom.
 */
namespace Nordator.Mobile.SmartMeasure.Data
{
    public enum IndicatorState
    {
        Top,
        Middle,
        Bottom
    }
}
