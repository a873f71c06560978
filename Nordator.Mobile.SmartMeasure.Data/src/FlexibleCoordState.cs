/*
 * States for a flexible coordinate: none, start, end, or without redraw.
 */
namespace Nordator.Mobile.SmartMeasure.Data
{
    public enum FlexibleCoordState
    {
        None,
        Start, 
        End,
        withoutRedraw
    }
}
