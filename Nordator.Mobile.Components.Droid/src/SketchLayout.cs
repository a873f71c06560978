/*
 * Turns touches on the drawing surface into sketch objects and edits, with all state kept in the
 * static SketchManager. Every Down, Move and Up first raises TouchBegin, TouchMove or TouchEnd. In
 * Draw mode, Down asks SketchManager.ObjectFactory for a view, adds it as a child and seeds its
 * coords from coordsHistory. Move updates that view and Up finishes its coords and appends it to
 * SketchManager.objects. In the other modes, raw screen deltas shift the points of
 * SketchManager.currentObject, Refresh redraws it, and Up returns the mode to Draw.
 * SketchManager.Init must have run first, because coordsHistory and objects are only created
 * there.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;

namespace Nordator.Mobile.Components.Droid
{
    using PointF = Android.Graphics.PointF;
    /// <summary>
    /// The drawing surface. It turns touches into new objects in Draw mode, or into moves and
    /// reshapes of SketchManager.currentObject in the other modes.
    /// </summary>
    public class SketchLayout : FrameLayout
    {
        /// <summary>
        /// These events are raised in every mode, before any drawing or editing, so handlers see
        /// the mode as it was when the event arrived. Actions other than Down, Move and Up raise
        /// none of them.
        /// </summary>
        public event Action<MotionEvent> TouchBegin;
        public event Action<MotionEvent> TouchEnd;
        public event Action<MotionEvent> TouchMove;

        /// <summary>
        /// This is the view being built by the current Draw gesture. It is reassigned on each
        /// Draw-mode Down and stays null when the current function has no view type.
        /// </summary>
        SketchView newObject;
        /// <summary>
        /// These hold raw screen positions from the previous event in the move modes. Each Move
        /// applies the current position minus these, then stores the current position.
        /// </summary>
        private float lastX;
        private float lastY;

        public SketchLayout(Context context)
            : base(context)
        {
            Initialize();
        }

        public SketchLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public SketchLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // The latest layout built registers itself. RemoveObject removes views from whichever
            // layout registered last.
            SketchManager.currentLayout = this;
        }

        /// <summary>
        /// This always returns true, so the layout keeps getting the Move and Up events of a
        /// gesture it received the Down for.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // A touch reaching the layout in Draw mode deselects whatever was selected and hides
            // all handles.
            if (SketchManager.currentMode == SketchManager.Mode.Draw && SketchManager.currentObject != null)
            {
                SketchManager.currentObject = null;
                SketchManager.RemoveAllHandles();
            }

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    if (TouchBegin != null) TouchBegin(e);
                    break;
                case MotionEventActions.Move:
                    if (TouchMove != null) TouchMove(e);
                    break;
                case MotionEventActions.Up:
                    if (TouchEnd != null) TouchEnd(e);
                    break;
            }

            if (SketchManager.currentMode == SketchManager.Mode.Draw)
            {
                switch (e.Action)
                {
                    case MotionEventActions.Down:

                        // lastCoord reads the end of coordsHistory. Every branch below appends
                        // first, so lastCoord is the current touch point.
                        SketchManager.coordsHistory.Add(new PointF(e.GetX(), e.GetY()));

                        // ObjectFactory returns null for functions it does not build. Those
                        // functions draw nothing, to the end of the gesture.
                        newObject = SketchManager.ObjectFactory(Context);
                        // With a null object, the Move and Up cases below also break, so nothing
                        // is added to history or objects.
                        if (newObject == null) break;

                        // This replaces any coords the factory set with a list that holds only the
                        // start point. Refresh then gets the same point twice, so the object
                        // starts with zero size.
                        newObject.coords = new List<PointF>();
                        newObject.coords.Add(SketchManager.lastCoord);

                        // The view appears at once, but it joins SketchManager.objects only on Up.
                        // A gesture that never gets an Up leaves a child that SaveSketch does not
                        // write.
                        AddView(newObject);

                        newObject.Refresh(SketchManager.lastCoord, new PointF(e.GetX(), e.GetY()));
                        break;
                    case MotionEventActions.Move:
                        if (newObject == null) break;

                        // Only freehand strokes collect intermediate points. Other shapes keep
                        // just the start point until Up.
                        if (newObject.GetType() == typeof(FreeLineView))
                        {
                            SketchManager.coordsHistory.Add(new PointF(e.GetX(), e.GetY()));
                            newObject.coords.Add(SketchManager.lastCoord);
                        }

                        // For shapes other than freehand, lastCoord is still the Down point. For
                        // example, an arrow dragged from (10,10) gets Refresh((10,10), (50,40))
                        // when the finger is at (50,40). For freehand strokes, both arguments are
                        // the current point.
                        newObject.Refresh(SketchManager.lastCoord, new PointF(e.GetX(), e.GetY()));
                        break;
                    case MotionEventActions.Up:
                        if (newObject == null) break;

                        // The Up point is recorded even when it equals the last Move point, so a
                        // freehand stroke can end with a duplicate point.
                        SketchManager.coordsHistory.Add(new PointF(e.GetX(), e.GetY()));

                        // Arrows must end with exactly two coords, start and end. Other types
                        // append the final point.
                        if (newObject.GetType() == typeof(SketchArrowView))
                        {
                            // Arrow Moves add no coords, so normally only the start is present.
                            // For example, Down at (10,10) and Up at (60,10) give coords [(10,10),
                            // (60,10)].
                            if (newObject.coords.Count == 1)
                            {
                                newObject.coords.Add(SketchManager.lastCoord);
                            }
                            else
                            {
                                newObject.coords[1] = SketchManager.lastCoord;
                            }
                        }
                        else
                        {
                            // Text fields end with the start and end points. Freehand strokes get
                            // the final point after all the Move points.
                            newObject.coords.Add(SketchManager.lastCoord);
                        }

                        // The object is appended once per Draw-mode Up, and this list is what
                        // SaveSketch writes out.
                        SketchManager.objects.Add(newObject);

                        Android.Util.Log.Debug(Class.SimpleName, "coord saved: " + SketchManager.coordsHistory[SketchManager.coordsHistory.Count - 1].ToString());
                        break;

                }
            } 
            else
        {
            // An Up less than 250 ms after Down, outside Draw and Edit, counts as a tap and opens
            // the text popup.
            if (((e.EventTime - e.DownTime) < 250) && (SketchManager.currentMode != SketchManager.Mode.Edit) && e.Action == MotionEventActions.Up)
            {
                // This runs before the mode switch below and before the reset to Draw. For
                // example, Down at time t with Up at t+180 ms opens the popup, but Up at t+300 ms
                // does not.
                EditTextPopUp.ShowEditTextPopUp(Context, this, Resources.GetDrawable(Resource.Drawable.popup_bg), false);
            }

            switch (SketchManager.currentMode)
            {
                case SketchManager.Mode.Move:
                    switch (e.Action)
                    {
                        case MotionEventActions.Down:
                            // Raw screen coordinates are used for the deltas. Local ones would
                            // shift as the moved view itself changes position and rotation.
                            lastX = e.RawX;
                            lastY = e.RawY;
                            break;
                        // Only coords[0] and coords[1] are shifted, so currentObject must be set.
                        // For example, lastX 100 and RawX 112 move both X values by +12.
                        case MotionEventActions.Move:

                            // Both endpoints shift by the same delta, so the object moves without
                            // changing shape. At least two coords are required.
                            SketchManager.currentObject.coords[0] = new PointF(
                                SketchManager.currentObject.coords[0].X + e.RawX - lastX,
                            SketchManager.currentObject.coords[0].Y + e.RawY - lastY);

                            SketchManager.currentObject.coords[1] = new PointF(
                                SketchManager.currentObject.coords[1].X + e.RawX - lastX,
                                SketchManager.currentObject.coords[1].Y + e.RawY - lastY);

                            SketchManager.currentObject.Refresh(SketchManager.currentObject.coords[0],
                                SketchManager.currentObject.coords[1]);

                            lastX = e.RawX;
                            lastY = e.RawY;

                            break;
                        case MotionEventActions.Up:

                            break;
                    }
                    break;
                // MovePoint is only an entry state. On Down it is resolved into MoveStartPoint or
                // MoveEndPoint.
                case SketchManager.Mode.MovePoint:
                case SketchManager.Mode.MoveStartPoint:
                case SketchManager.Mode.MoveEndPoint:

                    switch (e.Action)
                    {
                        case MotionEventActions.Down:
                            lastX = e.RawX;
                            lastY = e.RawY;

                            float x = e.GetX();
                            float y = e.GetY();

                            // The endpoint nearest the touch is picked once on Down. The mode then
                            // stays fixed until Up.
                            double distanceToStart = Math.Sqrt(Math.Pow(Math.Abs(SketchManager.currentObject.coords[0].X - x), 2) + Math.Pow(Math.Abs(SketchManager.currentObject.coords[0].Y - y), 2));
                            // These distances use layout-local touch coordinates, which match the
                            // coords space. For example, with coords (0,0) and (100,0) and a touch
                            // at (30,5), the start is about 30.4 away and the end about 70.2, so
                            // MoveStartPoint is chosen.
                            double distanceToEnd = Math.Sqrt(Math.Pow(Math.Abs(SketchManager.currentObject.coords[1].X - x), 2) + Math.Pow(Math.Abs(SketchManager.currentObject.coords[1].Y - y), 2));

                            // On a tie, the end point is chosen.
                            if (distanceToStart < distanceToEnd)
                            {
                                SketchManager.currentMode = SketchManager.Mode.MoveStartPoint;
                            }
                            else
                            {
                                SketchManager.currentMode = SketchManager.Mode.MoveEndPoint;
                            }
                            break;
                        case MotionEventActions.Move:

                            // Any mode other than MoveStartPoint, including MovePoint, moves
                            // coords[1].
                            if (SketchManager.currentMode == SketchManager.Mode.MoveStartPoint)
                            {
                                SketchManager.currentObject.coords[0] = new PointF(
                                SketchManager.currentObject.coords[0].X + e.RawX - lastX,
                                SketchManager.currentObject.coords[0].Y + e.RawY - lastY);
                            }
                            else
                            {
                                SketchManager.currentObject.coords[1] = new PointF(
                                SketchManager.currentObject.coords[1].X + e.RawX - lastX,
                                SketchManager.currentObject.coords[1].Y + e.RawY - lastY);
                            }

                            SketchManager.currentObject.Refresh(SketchManager.currentObject.coords[0],
                                SketchManager.currentObject.coords[1]);

                            lastX = e.RawX;
                            lastY = e.RawY;

                            break;
                        case MotionEventActions.Up:

                            break;
                    }
                    break;
                // These corner modes are not set here. Down only records the raw position the
                // first delta is measured from.
                case SketchManager.Mode.MoveLeftTopPoint:
                case SketchManager.Mode.MoveRightTopPoint:
                case SketchManager.Mode.MoveLeftBottomPoint:
                case SketchManager.Mode.MoveRightBottomPoint:

                    switch (e.Action)
                    {
                        case MotionEventActions.Down:
                            lastX = e.RawX;
                            lastY = e.RawY;
                            break;
                        case MotionEventActions.Move:

                            // Top-left moves coords[0] on both axes, and bottom-right moves
                            // coords[1] on both axes. For example, a left-bottom drag of (+5,+8)
                            // adds 5 to coords[0].X and 8 to coords[1].Y.
                            switch (SketchManager.currentMode)
                            {
                                case SketchManager.Mode.MoveLeftTopPoint:
                                    SketchManager.currentObject.coords[0] = new PointF(
                                        SketchManager.currentObject.coords[0].X + e.RawX - lastX,
                                        SketchManager.currentObject.coords[0].Y + e.RawY - lastY);
                                    break;
                                case SketchManager.Mode.MoveRightBottomPoint:
                                    SketchManager.currentObject.coords[1] = new PointF(
                                        SketchManager.currentObject.coords[1].X + e.RawX - lastX,
                                        SketchManager.currentObject.coords[1].Y + e.RawY - lastY);
                                    break;
                                case SketchManager.Mode.MoveRightTopPoint:
                                    // Top-right changes the top edge from coords[0].Y and the
                                    // right edge from coords[1].X. Left-bottom is the mirror, so
                                    // coords[0] is top-left and coords[1] is bottom-right.
                                    SketchManager.currentObject.coords[0] = new PointF(
                                        SketchManager.currentObject.coords[0].X,
                                        SketchManager.currentObject.coords[0].Y + e.RawY - lastY);
                                    SketchManager.currentObject.coords[1] = new PointF(
                                        SketchManager.currentObject.coords[1].X + e.RawX - lastX,
                                        SketchManager.currentObject.coords[1].Y);
                                    break;
                                case SketchManager.Mode.MoveLeftBottomPoint:
                                    SketchManager.currentObject.coords[0] = new PointF(
                                        SketchManager.currentObject.coords[0].X + e.RawX - lastX,
                                        SketchManager.currentObject.coords[0].Y);
                                    SketchManager.currentObject.coords[1] = new PointF(
                                        SketchManager.currentObject.coords[1].X,
                                        SketchManager.currentObject.coords[1].Y + e.RawY - lastY);
                                    break;
                            }


                            SketchManager.currentObject.Refresh(SketchManager.currentObject.coords[0],
                                SketchManager.currentObject.coords[1]);

                            lastX = e.RawX;
                            lastY = e.RawY;

                            break;
                        case MotionEventActions.Up:
                            break;
                    }
                    break;
            }
            // Every non-Draw gesture ends by going back to Draw mode.
            if (e.Action == MotionEventActions.Up)
            {
                SketchManager.currentMode = SketchManager.Mode.Draw;
            }
        }

        // This logs every action that reaches the layout, in any mode.
        Android.Util.Log.Debug(Class.SimpleName, e.Action.ToString());

            return true;
        }

        /// <summary>
        /// A gesture an object keeps after its Down never reaches OnTouchEvent; it ends back in
        /// Draw mode too.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Base dispatch runs first, so children and OnTouchEvent still see the gesture's mode
            // for this Up before it is reset.
            bool handled = base.DispatchTouchEvent(e);
            if (e.Action == MotionEventActions.Up)
                SketchManager.currentMode = SketchManager.Mode.Draw;
            return handled;
        }

        /// <summary>
        /// Adds every view in SketchManager.objects as a child, for example after LoadSketch. A
        /// view that already has a parent makes AddView throw, so the layout should not already
        /// hold these views.
        /// </summary>
        public void DrawAllObjectsOnLayout()
        {
            foreach (var obj in SketchManager.objects)
            {
                AddView(obj);
            }
        }

        /// <summary>
        /// This removes the views from the layout only. SketchManager.objects is unchanged, so
        /// DrawAllObjectsOnLayout can add them back.
        /// </summary>
        public void RemoveAllObjectsFromLayout()
        {
            // Walks backwards so removing a child does not shift the indexes still to visit.
            // Non-SketchView children stay.
            for (int i = (ChildCount - 1); i >= 0; --i)
            {
                View currentView = this.GetChildAt(i);
                if (currentView is SketchView)
                {
                    this.RemoveViewAt(i);
                }
            }
        }
    }
}
