/*
 * Static state shared by the toolbar icons and PaperLayout: the selected drawing function and
 * color, the grid spacing, whether touches snap to the grid, and the paper type. The static
 * constructor sets the starting values before any member is first read.
 */
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    public static class DrawManager
    {
        #region Enums
        public enum DrawingFunctions
        {
            None,
            Pfeil,
            TextFeld,
            Kasten,
            Linie,
            LinieFrei
        }

        public enum PaperTypes
        {
            GridPaper,
            LinearPaper,
            PlottingPaper,
            WhitePaper
        }
        #endregion

        #region Constructor
        static DrawManager()
        {
            CurrentFunction = DrawingFunctions.Pfeil;
            CurrentColor = Color.Red;
            GridSize = 50;
            SnapToGrid = false;
            PaperType = PaperTypes.GridPaper;
        }
        #endregion

        #region Variables
        public static DrawingFunctions CurrentFunction { get; set; }
        public static Color CurrentColor { get; set; }
        public static int GridSize { get; set; }
        public static bool SnapToGrid { get; set; }
        /// <summary>
        /// With PaperTypes.PlottingPaper, PaperLayout snaps to a fifth of GridSize, which is 10
        /// units with the starting value of 50.
        /// </summary>
        public static PaperTypes PaperType;
        #endregion
    }
}
