/*
 * A drawing surface whose children are all BaseView shapes, each holding its own list of points.
 * When no drawing function is selected, touches move the whole drawing: a one-finger drag pans, a
 * pinch zooms around the fingers, and a double tap fits every shape into the view. All three work
 * only by passing a factor and offsets to each shape's ScaleOrMoveAllPoints. When a function is
 * selected, a press creates a shape through DrawingViewFactory, and later moves either drag its
 * second point or, for LinieFrei, append points, optionally after snapping to DrawManager's grid.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    using PointF = Android.Graphics.PointF;
    public class PaperLayout : FrameLayout, ScaleGestureDetector.IOnScaleGestureListener
    {
        #region Constructor
        public PaperLayout(Context context) : base(context)
        {
            Initialize();
        }

        public PaperLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public PaperLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Methods
        private void Initialize()
        {
            // The scale detector reports to this class through the listener interface it
            // implements; the plain detector is only needed for its DoubleTap event.
            this.scaleGestureDetector = new ScaleGestureDetector(Context, this);
            this.gestureDetector = new GestureDetector(new GestureDetector.SimpleOnGestureListener());
            this.gestureDetector.DoubleTap += GestureDetector_DoubleTap;
        }

        void GestureDetector_DoubleTap(object sender, GestureDetector.DoubleTapEventArgs e)
        {
            // Find the height or width scale factor based on the size of the screen
            var screenScale = (float)Width / (float)Height;

            // Get the available area
            var availableArea = GetDrawingArea();
            // A drawing that is a single point has no size to fit to; it stays as it is.
            if (availableArea.Width() == 0 && availableArea.Height() == 0) return;
            // Width() and Height() are floats, so this ratio keeps its fraction; a zero-height
            // area gives infinity and fits to width.
            var availableAreaScale = availableArea.Width() / availableArea.Height();

            // Calculate the scale factor
            float scaleFactor;
            float offsetX = 0;
            float offsetY = 0;
            // If the view is narrower in proportion than the drawing, width is the limit: the
            // drawing's width fills the view and the leftover height is split above and below.
            // Example: for a 1000x2000 view (ratio 0.5) and a drawing from (100,100) to (500,300)
            // (400x200, ratio 2), the factor is 2.5 and offsetY is (2000-500)/2 = 750. The offsets
            // passed are -250 and 500, which under point*factor+offset put the left edge at 0 and
            // the top at 750.
            if (screenScale < availableAreaScale)
            {
                scaleFactor = ((float)Width) / availableArea.Width();
                offsetY = (Height - (availableArea.Height() * scaleFactor)) / 2;
            }
            else
            {
                // Otherwise the drawing's height fills the view and the leftover width is split
                // left and right.
                scaleFactor = ((float)Height) / availableArea.Height();
                offsetX = (Width - (availableArea.Width() * scaleFactor)) / 2;
            }

            // Calculate the offset
            ScaleOrMoveAllViews(scaleFactor, -(availableArea.Left * scaleFactor) + offsetX, -(availableArea.Top * scaleFactor) + offsetY);
        }

        private void ScaleOrMoveAllViews(float factor, float offsetX, float offsetY)
        {
            // Every child is cast to BaseView, so only shapes may be added to this layout.
            for (int i = 0; i < ChildCount; i++)
            {
                var view = (BaseView)GetChildAt(i);

                view.ScaleOrMoveAllPoints(factor, offsetX, offsetY);
            }
        }

        /// <summary>
        /// Returns the bounding box of every point of every shape as left, top, right, bottom; with
        /// no children it is an empty rectangle at the origin.
        /// </summary>
        public RectF GetDrawingArea()
        {
            float minX = 0;
            float minY = 0;
            float maxX = 0;
            float maxY = 0;
            if (ChildCount > 0)
            {
                // Starting from the first shape's first point rather than from zero keeps the
                // origin out of the box; that shape must already have a point.
                var baseView = (BaseView)GetChildAt(0);
                minX = baseView.Points[0].X;
                minY = baseView.Points[0].Y;
                maxX = baseView.Points[0].X;
                maxY = baseView.Points[0].Y;

                for (int i = 0; i < ChildCount; i++)
                {
                    var childView = (BaseView)GetChildAt(i);
                    foreach (var point in childView.Points)
                    {
                        if (point.X < minX)
                        {
                            minX = point.X;
                        }
                        if (point.Y < minY)
                        {
                            minY = point.Y;
                        }
                        if (point.X > maxX)
                        {
                            maxX = point.X;
                        }
                        if (point.Y > maxY)
                        {
                            maxY = point.Y;
                        }
                    }
                }
            }

            return new RectF(minX, minY, maxX,maxY);
        }
        #endregion

        #region ScaleGestureDetector.IOnScaleGestureListener implementation
        public bool OnScale(ScaleGestureDetector detector)
        {
            // The offset keeps the focus point fixed, since focus*factor + (focus - focus*factor)
            // = focus. Example: a focus X of 200 and a factor of 1.1 give an offset of -20, so 200
            // stays at 200 and 300 moves to 310.
            var offSetX = detector.FocusX - (detector.FocusX * detector.ScaleFactor);
            var offSetY = detector.FocusY - (detector.FocusY * detector.ScaleFactor);

            ScaleOrMoveAllViews(detector.ScaleFactor, offSetX, offSetY);

            // Returning true marks the event as handled, so the detector's next ScaleFactor is
            // measured from this step and each call applies only the change since the previous
            // one.
            return true;
        }

        public bool OnScaleBegin(ScaleGestureDetector detector)
        {
            // This is set here so that Move events during the pinch do not also pan the drawing.
            wasScaled = true;
            return true;
        }

        public void OnScaleEnd(ScaleGestureDetector detector)
        {
            // The flag stays true after the pinch, so a finger left on the screen does not pan
            // until the next Down resets it.
            wasScaled = true;
        }
        #endregion

        #region View Overrides
        public override bool OnTouchEvent(MotionEvent e)
        {
            var x = e.GetX();
            var y = e.GetY();

            if (DrawManager.CurrentFunction == DrawManager.DrawingFunctions.None)
            {
                // Both detectors see every event; the switch below handles panning itself.
                gestureDetector.OnTouchEvent(e);
                scaleGestureDetector.OnTouchEvent(e);

                switch (e.Action)
                {
                    case MotionEventActions.Down:
                        lastX = x;
                        lastY = y;
                        wasScaled = false;
                        break;
                    case MotionEventActions.Move:
                        // Pans by the distance moved since the previous event, passing a factor of
                        // 1 so that only the offsets apply.
                        if (!wasScaled)
                            ScaleOrMoveAllViews(1, x - lastX, y - lastY);
                        lastX = x;
                        lastY = y;
                        break;
                }
            }
            else
            {
                // PlottingPaper snaps to a fifth of the grid spacing, for example 50 / 5 = 10
                // units.
                var gridSize = DrawManager.PaperType == DrawManager.PaperTypes.PlottingPaper ? DrawManager.GridSize / 5 : DrawManager.GridSize;

                // Check if we need to snap to grid
                if (DrawManager.SnapToGrid)
                {
                    // Convert.ToInt32 rounds to the nearest integer, with ties going to even. With
                    // a grid of 50, x = 137 gives 2.74, which rounds to 3, so 150; x = 125 gives
                    // 2.5, which rounds to 2, so 100.
                    x = Convert.ToInt32(x / gridSize) * gridSize;
                    y = Convert.ToInt32(y / gridSize) * gridSize;
                }

                // Select drawing function
                switch (DrawManager.CurrentFunction)
                {
                    // The two-point shapes share one path: the first point stays where the finger
                    // went down, and the second point follows the finger.
                    case DrawManager.DrawingFunctions.Pfeil:
                    case DrawManager.DrawingFunctions.TextFeld:
                    case DrawManager.DrawingFunctions.Kasten:
                    case DrawManager.DrawingFunctions.Linie:
                        switch (e.Action)
                        {
                            case MotionEventActions.Down:
                                NewView = DrawingViewFactory(DrawManager.CurrentFunction);
                                AddView(NewView);
                                // Two equal points are added so that Points[1] exists for the Move
                                // case below and for the shapes' OnDraw, which reads both indices.
                                NewView.Points.Add(new PointF(x, y));
                                NewView.Points.Add(new PointF(x, y));
                                break;
                            case MotionEventActions.Move:
                                NewView.Points[1].X = x;
                                NewView.Points[1].Y = y;
                                // Up is not handled here, so the shape keeps the position from the
                                // last Move.
                                NewView.Invalidate();
                                break;
                        }
                        break;
                    case DrawManager.DrawingFunctions.LinieFrei:
                        switch (e.Action)
                        {
                            case MotionEventActions.Down:
                                NewView = DrawingViewFactory(DrawManager.CurrentFunction);
                                AddView(NewView);
                                NewView.Points.Add(new PointF(x, y));
                                break;
                            case MotionEventActions.Move:
                            case MotionEventActions.Up:
                                // The free line adds a point on every Move and also on Up.
                                NewView.Points.Add(new PointF(x, y));
                                NewView.Invalidate();
                                break;
                        }
                        break;
                }
            }

            // Returning true consumes the Down event, which is needed to receive the Move and Up
            // events that follow.
            return true;
        }
        #endregion

        #region Private
        /// <summary>
        /// Maps each function other than None to its shape class.
        /// </summary>
        private BaseView DrawingViewFactory(DrawManager.DrawingFunctions currentFunction)
        {
            BaseView view = null;
            switch (currentFunction)
            {
                case DrawManager.DrawingFunctions.Pfeil:
                    view = new DrawArrowView(Context);
                    break;
                case DrawManager.DrawingFunctions.TextFeld:
                    view = new DrawTextFieldView(Context);
                    break;
                case DrawManager.DrawingFunctions.Kasten:
                    view = new DrawRectangleView(Context);
                    break;
                case DrawManager.DrawingFunctions.Linie:
                    view = new DrawLineView(Context);
                    break;
                case DrawManager.DrawingFunctions.LinieFrei:
                    view = new DrawFreeLineView(Context);
                    break;
            }

            // Each shape takes the color that is selected at the moment it is started.
            view.LineColor = DrawManager.CurrentColor;

            return view;
        }
        #endregion

        #region Variables
        private ScaleGestureDetector scaleGestureDetector;
        private GestureDetector gestureDetector;
        /// <summary>
        /// True from the start of a pinch until the next Down; while it is set, panning is blocked.
        /// </summary>
        private bool wasScaled;
        private float lastX;
        private float lastY;
        
        /// <summary>
        /// The shape currently being drawn; Move and Up events change this view until the next Down
        /// replaces it.
        /// </summary>
        private BaseView NewView;
        #endregion
    }
}
