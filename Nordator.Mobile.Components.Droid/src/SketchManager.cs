/*
 * Holds the sketch editor's shared state in static members: the list of drawn views, the layout
 * they sit in, the selected view, and the color, text size, drawing function and touch mode that
 * new and touched views read. Init must run first, since it creates the lists the other members
 * use. ObjectFactory turns the current function into a new view. LoadSketch and SaveSketch convert
 * between the views and a SketchXML document, carrying coordinates, type, RGB color, text and text
 * size.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Content;
using Nordator.Mobile.SmartMeasure.API;
using Android.Widget;
using System.IO;
using Nordator.Mobile.SmartMeasure.Data;
using Android.Views;

namespace Nordator.Mobile.Components.Droid
{
    using PointF = Android.Graphics.PointF;
    #region SketchManagerEnums
    static public class SketchManager
    {
        #region enum DrawingFunctions
        /// <summary>
        /// Only Pfeil, TextFeld and LinieFrei make a view in ObjectFactory; the other values make
        /// it return null.
        /// </summary>
        public enum DrawingFunctions
        {
            None,

            Pfeil,
            TextFeld,
            Kasten,
            KastenFrei,
            Linie,
            LinieFrei,
        }
        #endregion
        #region enum Mode
        /// <summary>
        /// Touch handlers read and change this; for example, LineView turns Move into MovePoint
        /// when an end is touched.
        /// </summary>
        public enum Mode
        {
            Draw,
            Edit,
            Move,
            MovePoint,
            MoveStartPoint,
            MoveEndPoint,
            MoveLeftTopPoint,
            MoveRightTopPoint,
            MoveLeftBottomPoint,
            MoveRightBottomPoint
        }
        #endregion
        #endregion
        // XML Classes
        static SketchXML sketchXML;
        // SketchManager members
        static public List<PointF> coordsHistory { get; set; }
        /// <summary>
        /// Throws when coordsHistory is empty; lastObject below does the same for an empty objects
        /// list.
        /// </summary>
        static public PointF lastCoord { get { return coordsHistory[coordsHistory.Count - 1]; } }

        static public List<SketchView> objects { get; set; }
        static public SketchView lastObject { get { return objects[objects.Count - 1]; } }

        static public SketchLayout currentLayout { get; set; }
        static public SketchView currentObject { get; set; }
        /// <summary>
        /// Returns -1 while currentObject is null or not in objects.
        /// </summary>
        static public int currentObjectIndex { get { return objects.IndexOf(currentObject); } }

        static public Android.Graphics.Color currentColor { get; set; }
        static public float currentTextSize { get; set; }
        static public DrawingFunctions currentFunction { get; set; }
        static public Mode currentMode { get; set; }
        static public bool isObjectTouched { get; set; }
        /// <summary>
        /// Resets state but does not touch currentLayout or any views already placed in it. New
        /// sketches start in Draw mode with the Pfeil function, a red color and 20dp text.
        /// </summary>
        static public void Init()
        {
            coordsHistory = new List<PointF>();
            objects = new List<SketchView>();
            currentObject = null;
            currentMode = Mode.Draw;
            currentFunction = DrawingFunctions.Pfeil;

            isObjectTouched = false;

            currentColor = ColorProvider.FromRGB(OrgaColors.Red, 255);
            currentTextSize = DeviceInfoProvider.DpToPx(20);
        }

        #region XmlIntegration
        static void XmlToManager(Context context)
        {
            // currentFunction is borrowed to pick each stored object's view type through
            // ObjectFactory and is restored after the loop. A type other than the three listed
            // keeps the function chosen for the previous object, or the saved function for the
            // first object.
            DrawingFunctions tempFunction = currentFunction;
            foreach (DrawObjectData dod in sketchXML.DrawnObjects)
            {
                switch (dod.Type)
                {
                    case DrawObjectData.ObjectType.Arrow:
                        currentFunction = DrawingFunctions.Pfeil;
                        break;
                    case DrawObjectData.ObjectType.Text:
                        currentFunction = DrawingFunctions.TextFeld;
                        break;
                    case DrawObjectData.ObjectType.FreeLine:
                        currentFunction = DrawingFunctions.LinieFrei;
                        break;
                    default:
                        break;
                }

                SketchView temp = ObjectFactory(context);

                // ConvertAll builds a new list, so the view's points are kept apart from the
                // loaded data.
                temp.coords = dod.Coordinates.ConvertAll(p => new PointF(p.X, p.Y));
                // At least two coordinates are required.
                temp.Refresh(temp.coords[0], temp.coords[1]);
                temp.color = new Android.Graphics.Color((int)dod.RGBColor.R, (int)dod.RGBColor.G, (int)dod.RGBColor.B);
                temp.text = dod.MainText;
                // LineWidth carries textSize, as in ManagerToXml, so the text size round-trips
                // through the file.
                temp.textSize = dod.LineWidth;

                // Loaded views join objects but are not added to any layout here.
                objects.Add(temp);
            }
            currentFunction = tempFunction;
        }
        static void ManagerToXml()
        {
            // Appends to whatever sketchXML holds, so it relies on SaveSketch having just replaced
            // it.
            foreach (SketchView o in objects)
            {
                DrawObjectData dod = new DrawObjectData();

                dod.Coordinates = o.coords.ConvertAll(p => new Nordator.Mobile.Components.PointF(p.X, p.Y));

                #region Set ObjectType

                // These type checks are not exclusive. A view that matches none of them keeps the
                // Type that new DrawObjectData starts with.
                if (o is SketchArrowView)
                {
                    dod.Type = DrawObjectData.ObjectType.Arrow;
                }

                if (o is SketchTextFieldView)
                {
                    dod.Type = DrawObjectData.ObjectType.Text;
                }

                if (o is FreeLineView)
                {
                    dod.Type = DrawObjectData.ObjectType.FreeLine;
                }

                #endregion

                dod.RGBColor = new Nordator.Mobile.SmartMeasure.Data.Color();
                dod.RGBColor.R = o.color.R;
                dod.RGBColor.G = o.color.G;
                dod.RGBColor.B = o.color.B;

                dod.MainText = o.text;
                dod.LineWidth = o.textSize;

                sketchXML.AddDrawObject(dod);
            }
        }
        /// <summary>
        /// Adds loaded views to objects without clearing the list first. When the file is missing,
        /// a new document gets fresh GUIDs and no views are made.
        /// </summary>
        static public void LoadSketch(Context context, string xmlPath)
        {
            sketchXML = new SketchXML();
            if (File.Exists(xmlPath))
            {
                sketchXML = SketchXML.LoadFromXML(xmlPath);
                XmlToManager(context);
            }
            else
            {
                sketchXML = new SketchXML();
                sketchXML.GUID = GUIDGenerator.GetNewGUID();
                sketchXML.ImageGUID = GUIDGenerator.GetNewGUID();
            }
        }
        static public void SaveSketch(string xmlPath)
        {
            // Save rebuilds the XML from scratch, keeping the GUIDs loaded or made by LoadSketch.
            sketchXML = new SketchXML() { GUID = sketchXML?.GUID, ImageGUID = sketchXML?.ImageGUID ?? string.Empty };

            // Must follow the replacement above; otherwise the current views would be appended
            // after the entries already held.
            ManagerToXml();

            sketchXML.SaveToXML(xmlPath);
        }
        #endregion
        static public void AddObject(SketchView sketchObject)
        {
            objects.Add(sketchObject);
        }
        /// <summary>
        /// Hides the selection handles of every view and redraws each one.
        /// </summary>
        static public void RemoveAllHandles()
        {
            foreach (SketchView o in objects)
            {
                o.drawHandles = false;
                o.Redraw();
            }
        }
        /// <summary>
        /// Builds a new, unattached view for currentFunction that fills its parent and uses the
        /// current color and text size; the caller must add it to objects and the layout. The text
        /// field also gets a 2dp stroke. Any other function returns null.
        /// </summary>
        static public SketchView ObjectFactory(Context context)
        {
            switch (currentFunction)
            {
                case DrawingFunctions.Pfeil:
                    SketchArrowView arrowView = new SketchArrowView(context)
                    {
                        Visibility = ViewStates.Visible,
                        Gravity = GravityFlags.Center,

                        color = currentColor,
                        textSize = currentTextSize,
                    };
                    arrowView.LayoutParameters = new FrameLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
                    return arrowView;
                case DrawingFunctions.TextFeld:
                    SketchTextFieldView textFieldView = new SketchTextFieldView(context)
                    {
                        Visibility = ViewStates.Visible,
                        Gravity = GravityFlags.Center,

                        strokeWidth = DeviceInfoProvider.DpToPx(2),
                        color = currentColor,
                        textSize = currentTextSize,
                    };
                    textFieldView.LayoutParameters = new FrameLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
                    return textFieldView;
                case DrawingFunctions.LinieFrei:
                    FreeLineView freeLineView = new FreeLineView(context)
                    {
                        Visibility = ViewStates.Visible,
                        Gravity = GravityFlags.Center,

                        color = currentColor,
                        textSize = currentTextSize
                    };
                    freeLineView.LayoutParameters = new FrameLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
                    return freeLineView;
            }
            return null;
        }

        static public void RemoveAllObjects()
        {
            // Runs backwards because RemoveObject shrinks the list on each pass.
            for (int i = objects.Count - 1; i >= 0; --i)
            {
                RemoveObject(objects[i]);
            }
        }

        static public void RemoveCurrentObject()
        {
            if (currentObject != null)
            {
                // currentObject itself stays set after removal.
                RemoveObject(currentObject);
            }
        }

        /// <summary>
        /// currentLayout must be set beforehand; Init does not set it.
        /// </summary>
        static public void RemoveObject(SketchView sketchObject)
        {
            objects.Remove(sketchObject);
            currentLayout.RemoveView(sketchObject);
        }
    }
}
