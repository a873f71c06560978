/*
 * Draws a paper-style background for an Android view: horizontal and/or vertical lines spaced by
 * GridSize, plus an optional vertical margin line. All three constructors run the same defaults,
 * taking the grid spacing from DrawManager once. On every draw, OnDraw reads the current
 * DrawManager.PaperType and picks the line pattern, then draws the margin on top.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Nordator.Mobile.Components.Droid
{
    public class PaperView: View
    {
        private bool _withMargin;

        public PaperView(Context context)
            : base(context)
        {
            Initialize();
        }
        public PaperView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }
        public PaperView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Shared by every constructor. GridSize is copied from DrawManager here, so a later change
        /// there reaches this view only if the property is set again.
        /// </summary>
        private void Initialize()
        {
            GridSize = DrawManager.GridSize;
            GridColor = Color.LightSlateGray;
            WithMargin = true;
            MarginSize = 5;
        }

        public int GridSize { get; set; }

        public Color GridColor { get; set; }

        public bool WithMargin 
        { 
            get
            {
                return _withMargin;
            }
            // The setter calls Invalidate so the margin shows or hides at once. The GridSize,
            // GridColor and MarginSize setters do not, so their changes appear only on the next
            // redraw.
            set
            {
                _withMargin = value;
                Invalidate();
            }
        }

        public int MarginSize { get; set; }

        protected override void OnDraw(Canvas canvas)
        {
            Paint p = new Paint()
            {
                Color = GridColor,
                StrokeWidth = 1
            };
            // The paper type is not stored on the view; it is read from DrawManager on each draw.
            switch (DrawManager.PaperType)
            {
                case DrawManager.PaperTypes.GridPaper:
                    for (int i = 0; i < canvas.Height; i += GridSize)
                    {
                        canvas.DrawLine(0, i, canvas.Width, i, p);
                    }
                    for (int i = 0; i < canvas.Width; i += GridSize)
                    {
                        canvas.DrawLine(i, 0, i, canvas.Height, p);
                    }
                    break;
                case DrawManager.PaperTypes.LinearPaper:
                    for (int i = 0; i < canvas.Height; i += GridSize)
                    {
                        canvas.DrawLine(0, i, canvas.Width, i, p);
                    }
                    break;
                case DrawManager.PaperTypes.PlottingPaper:
                    // Fine lines use integer division, so GridSize 20 gives lines every 4 px; 3 px
                    // lines every 20 px are then drawn over them.
                    for (int i = 0; i < canvas.Height; i += GridSize/5)
                    {
                        canvas.DrawLine(0, i, canvas.Width, i, p);
                    }
                    for (int i = 0; i < canvas.Width; i += GridSize/5)
                    {
                        canvas.DrawLine(i, 0, i, canvas.Height, p);
                    }
                    p.StrokeWidth = 3;
                    for (int i = 0; i < canvas.Height; i += GridSize)
                    {
                        canvas.DrawLine(0, i, canvas.Width, i, p);
                    }
                    for (int i = 0; i < canvas.Width; i += GridSize)
                    {
                        canvas.DrawLine(i, 0, i, canvas.Height, p);
                    }
                    break;
                // No lines are drawn here, but the margin below still is.
                case DrawManager.PaperTypes.WhitePaper:
                    break;
            }
            if (WithMargin)
            {
                p.StrokeWidth = 5;
                // The margin sits MarginSize grid cells from the left edge, e.g. 5 × 20 = x 100
                // px.
                canvas.DrawLine(MarginSize * GridSize, 0, MarginSize * GridSize, canvas.Height, p);
            }
        }
    }
}
