/*
 * A toolbar icon bound to one DrawingFunctions value, which subclasses set after this constructor
 * has attached the click handler. A tap selects its function in DrawManager, or clears it to None
 * if it is already selected, which lets PaperLayout switch to panning and zooming. OnDraw tints
 * the icon orange while its function is current and black otherwise.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    public class FunctionIconView : ImageView
    {
        #region Constructor
        public FunctionIconView(Context context) : base(context)
        {
            Initialize();
        }

        public FunctionIconView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public FunctionIconView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        void Initialize()
        {
            this.Click += IconView_Click;
        }

        void IconView_Click(object sender, EventArgs e)
        {
            // Tapping the selected icon a second time turns drawing off.
            if (DrawManager.CurrentFunction == DrawingFunction)
            {
                DrawManager.CurrentFunction = DrawManager.DrawingFunctions.None;
            }
            else
            { 
                DrawManager.CurrentFunction = DrawingFunction;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (DrawingFunction == DrawManager.CurrentFunction)
            {
                // Mutate keeps each icon's filter separate from other views that use the same
                // drawable resource.
                this.Drawable.Mutate().SetColorFilter(Color.Orange, PorterDuff.Mode.Multiply);
            }
            else
            {
                this.Drawable.Mutate().SetColorFilter(Color.Black, PorterDuff.Mode.Multiply);
            }

            base.OnDraw(canvas);
        }
        #endregion

        #region Variables
        /// <summary>
        /// This defaults to None, the enum's first member, until a subclass assigns it.
        /// </summary>
        public DrawManager.DrawingFunctions DrawingFunction;
        #endregion
    }
}
