/*
 * A color swatch that tints its drawable with its own IconColor. When tapped, it makes that color
 * the current drawing color in both DrawManager and SketchManager. After a tap, every sibling in
 * the parent toolbar is redrawn, and each swatch's OnDraw compares its color with
 * DrawManager.CurrentColor to decide whether to show the light gray highlight.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    public class ColorsIconView : ImageView
    {
        #region Constructor
        public ColorsIconView(Context context) : base(context)
        {
            Initialize();
        }

        public ColorsIconView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ColorsIconView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        private void Initialize()
        {
            SetImageResource(Resource.Drawable.color);
            // This is only a starting value: an object initializer, such as those in
            // ColorsToolBarLayout, runs after the constructor and replaces it.
            IconColor = Color.White;
            this.Click += ColorsIconView_Click;
        }

        private void ColorsIconView_Click(object sender, System.EventArgs e)
        {
            DrawManager.CurrentColor = IconColor;
            SketchManager.currentColor = IconColor;
            // Every swatch of the toolbar redraws, so the highlight moves to this one.
            ViewGroup toolbar = (ViewGroup)Parent;
            // Invalidate only schedules a redraw, so each swatch's OnDraw later checks its color
            // against the new CurrentColor.
            for (int i = 0; i < toolbar.ChildCount; i++)
                toolbar.GetChildAt(i).Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Mutate keeps this filter on this view's drawable rather than on state shared with
            // other views loaded from the same resource. Multiply multiplies each pixel's channels
            // by IconColor's, so a white pixel becomes exactly IconColor.
            this.Drawable.Mutate().SetColorFilter(IconColor, PorterDuff.Mode.Multiply);

            // The swatch whose color equals the current one is highlighted; at start that is Red,
            // DrawManager's initial color.
            if (IconColor == DrawManager.CurrentColor)
            {
                this.SetBackgroundColor(Color.LightGray);
            }
            else
            {
                this.SetBackgroundColor(Color.Transparent);
            }

            base.OnDraw(canvas);
        }
        #endregion

        #region Variables
        public Color IconColor { get; set; }
        #endregion
    }
}
