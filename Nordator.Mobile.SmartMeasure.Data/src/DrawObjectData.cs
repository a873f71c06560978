/*
 * Holds the data of one drawable shape, such as an arrow, text, rectangle, polygon or line: its
 * type, point list, line width, texts, colour and font. Every property setter stores the value and
 * then raises DataChanged through DataHasChanged, so listeners can react to any single assignment.
 * Changes made inside the Coordinates list, including those by CreateNewCoordinates, raise no
 * event. Color is a small mutable RGB holder used for the shape colour.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Nordator.Mobile.Components;

namespace Nordator.Mobile.SmartMeasure.Data
{
    //arrows´n´text
    public class DrawObjectData : IDisposable
    {
        /// <summary>
        /// Various drawableobject events 
        /// </summary>
        public event Action DataChanged;

        /// <summary>
        /// call event on change
        /// </summary>
        private void DataHasChanged()
        {
            // With no subscribers the event is null, so this check makes a change a no-op instead
            // of a NullReferenceException.
            if (DataChanged != null)
            {
                DataChanged();
            }
        }

        /// <summary>
        /// Replaces the coordinates with the given number of zero points
        /// </summary>
        public void CreateNewCoordinates(int NumberOfCoordinates)
        {
            // Mutates the existing list in place and raises no DataChanged. A count of zero or
            // less leaves the list empty, and a count of 3 leaves three (0,0) points.
            coordinates.Clear();

            for (int i = 0; i < NumberOfCoordinates; i++)
            {
                coordinates.Add (new PointF( 0, 0));
            }
        }

        private ObjectType type = ObjectType.Unknown;

        /// <summary>
        /// define the shape of this drawable object
        /// </summary>
        public ObjectType Type
        {
            get { return type; }
            set { type = value; DataHasChanged(); }
        }

        /// <summary>
        /// The coordinates of the drawable object
        /// </summary>
        private List<PointF> coordinates;

        public List<PointF> Coordinates
        {
            get { return coordinates; }
            set { coordinates = value; DataHasChanged(); }
        }


        public void Dispose()
        {

        }

        private float lineWidth = 2;

        public float LineWidth { get { return lineWidth; } set { lineWidth = value; DataHasChanged(); } }

        private String mainText = String.Empty;

        public String MainText { get { return mainText; } set { mainText = value; DataHasChanged();} }

        private String additionalText = String.Empty;

        public String AdditionalText { get { return additionalText; } set { additionalText = value; DataHasChanged(); } }

        /// <summary>
        /// Stays null until RGBColor is assigned.
        /// </summary>
        private Color rgbColor;

        public Color RGBColor { get { return rgbColor; } set { rgbColor = value; DataHasChanged(); } }

        private bool isMeasureArrow = false;

        public bool IsMeasureArrow { get { return isMeasureArrow; } set { isMeasureArrow = value; DataHasChanged(); } }

        private string fontName = "Helvetica";

        public string FontName
        {
            get { return fontName; }
            set { fontName = value; DataHasChanged(); }
        }

        /// <summary>
        /// Left out of XML serialization; it holds whatever runtime object is attached to this
        /// data.
        /// </summary>
        [XmlIgnore]
        public Object drawableObject { get; set; }

        public enum ObjectType
        {
            Arrow,
            Text,
            Comment,
            Unknown,
            Rectangle,
            Polygon,
            Line,
            FreeLine,
        }

        public DrawObjectData()
        {
            
            // Starts empty, so Coordinates is not null after construction unless a caller assigns
            // null.
            coordinates = new List<PointF>();
        }
    }

    public class Color
    {
        public float G;
        public float B;
        /// <summary>
        /// A new Color is red: R is 255, and G and B keep their default of 0.
        /// </summary>
        public float R = 255;
        public Color()
        {

        }
    }
}
