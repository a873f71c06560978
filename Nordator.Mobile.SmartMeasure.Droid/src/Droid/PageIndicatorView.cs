/*
 * A plain Android view whose only visual state is its background colour: setting IsSelected fills
 * it orange when true and grey when false, and every constructor leaves it unselected. PageID is a
 * stored number that plays no part in drawing.
 */
using Android.Views;
using Android.Util;
using Android.App;
using Android.Content;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Droid;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    public class PageIndicatorView : View
    {
        bool isSelected;
        DisplayMetrics displayMetrics = new DisplayMetrics();

        public PageIndicatorView(Context context) : base(context)
        {
            Initialize();
        }

        public PageIndicatorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public PageIndicatorView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

		private void Initialize()
		{
			// The view's Context is cast to Activity, so building this view with any other kind of
			// Context throws InvalidCastException.
			displayMetrics = ((Activity)Context).Resources.DisplayMetrics;
            // Goes through the property rather than the field so that the grey background is
            // applied during construction.
            IsSelected = false;
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                SetBackgroundColor(isSelected ? ColorProvider.FromRGB(OrgaColors.Orange, 255) : ColorProvider.FromRGB(OrgaColors.Grey, 255));
            }
        }

		private int dp(int value)
		{
			// Converts density-independent units to pixels, truncating toward zero; e.g. 12 at
			// density 2.0 gives 24, and 3 at density 1.5 gives 4.
			return (int)(value * displayMetrics.Density);
		}

        int pageID;
        public int PageID
        {
            get
            {
                return pageID;
            }
            set
            {
                pageID = value;
            }
        }
    }
}
