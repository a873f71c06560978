using Android.Graphics;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.Droid;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// The wall-section cut lines (SectionLineView) that the instance header draws on the position
    /// picture: the selected one is red, the others black. Without a header nothing is done.
    /// </summary>
    public static class SectionLinesManager
    {
        public static RelativeLayout relativeLayoutHeader { get; set; }

        public static void selectSectionLineByID(int id)
        {
            foreach (var line in SectionLines())
            {
                line.sectionLineColor = line.sectionID == id ? Color.Red : Color.Black;
                line.Invalidate();
            }
        }

        public static void showSectionLines()
        {
            hideSectionLines(false);
        }

        public static void hideSectionLines(bool hide)
        {
            foreach (var line in SectionLines())
            {
                line.Visibility = hide ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        private static System.Collections.Generic.IEnumerable<SectionLineView> SectionLines()
        {
            if (relativeLayoutHeader == null)
                yield break;
            for (int i = 0; i < relativeLayoutHeader.ChildCount; i++)
            {
                var line = relativeLayoutHeader.GetChildAt(i) as SectionLineView;
                if (line != null)
                    yield return line;
            }
        }
    }
}
