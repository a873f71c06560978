/*
 * Stores one measured value of an instance. InstanceID links it to the instance, and CoordinateID
 * links it to the dimension coordinate it was created from. PartialNo 0 marks a full dimension for
 * PositionDimensions lookups. The ID fields and PartialNo default to -1 and Orientation defaults
 * to 1.
 */
using System.Xml.Serialization;
using SQLite.Net.Attributes;
using Nordator.Mobile.Components.Database;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class PositionDimension : DatabaseObjectListItem
    {
        private int coordinateID = -1;
        private string _value = string.Empty;
        private string defaultValue = string.Empty;
        private int instanceID = -1;


        [XmlIgnore]
        public int CoordinateID
        {
            get { return coordinateID; }
            set { coordinateID = value; }
        }

        [XmlIgnore]
        [Indexed]
        public int InstanceID
        {
            get { return instanceID; }
            set { instanceID = value; }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                // Only Value raises a change notification; DefaultValue and the other setters do
                // not.
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public bool IsAutoCalced { get; set; }

        public bool Full { get; set; }

        public bool InsideView { get; set; }

        private int partialNo = -1;

        public int PartialNo
        {
            get { return partialNo; }
            set { partialNo = value; }
        }

        private int orientation = 1;

        public int Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        public PositionDimension()
        {
        }


        /// <summary>
        /// Left empty because a dimension has no child lists to load.
        /// </summary>
        protected override void loadSubLists()
        {
            
        }
    }   
}
