namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// The values of WallSection.Orientation (as OrientationType): a vertical section shows the Top
    /// groups and never has a meter level, a horizontal one shows the Bottom groups.
    /// </summary>
    public static class WallSectionOrientation
    {
        public const int vertical = 1;
        public const int horizontal = 2;
    }
}
