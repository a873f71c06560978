/*
 * Models the window and door sections measured on an instance, together with the XML-shaped
 * coordinate layouts for them. Each WallSection owns a WallSectionMeasures list of its measures.
 * From that list it works out whether the section is measured, whether the meter-level points C
 * and D are filled, and which image to show. WallSections loads the sections of one instance,
 * deletes each section's measures before the section itself, and saves the measures before the
 * sections. Throughout, a measure counts as filled only when its Value is not null, not empty and
 * not the default "?".
 */
using SQLite.Net.Attributes;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Database;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class WallSection : DatabaseObjectListItem
    {

        /// <summary>
        /// Defaults are: not meter level, a meter value of "1.00", and the indicator in the middle.
        /// Details is bound to this section as its parent.
        /// </summary>
        public WallSection() {
            Details = new WallSectionMeasures(this);
            IsMeterLevel = false;
            MeterValue = "1.00";
            IndicatorState = IndicatorState.Middle;
        }

        private int instanceID;

        [IndexedAttribute]
        public int InstanceID {
            get { return instanceID; }
            set { instanceID = value; }
        }

        /// <summary>
        /// Returns Details as the only sublist, so sublist loading reaches this section's measures.
        /// </summary>
        public override IDatabaseList[] GetSubLists()
        {
            return new IDatabaseList[]{Details};
        }

        //Ignore, because of own load method via parent instance object
        [Ignore]
        public WallSectionMeasures Details  { get; set; }

        /// <summary>
        /// Stays at -1 until an index is chosen. The value is used as the number in the image name.
        /// </summary>
        private int selectedWallSection = -1;

        public int SelectedWallSection {
            get { return selectedWallSection; }
            set { selectedWallSection = value; }
        }

        private float CountSumPoints() {

            float sumPoints = 0f;

            foreach (WallSectionMeasure measure in Details) {
                sumPoints += measure.Points;
            }

            return sumPoints;
        }

        /// <summary>
        /// True only when a measure at location D and a measure at location C both hold a filled
        /// value. Other locations are ignored, and further D or C measures just set the same flag
        /// again.
        /// </summary>
        public bool IsMeterLevelMeasureComplete() {

            bool[] values = new bool[2] {false,false};

            foreach (WallSectionMeasure measure in Details) {

                // "?" is the value a new WallSectionMeasure starts with, so here it counts as not
                // measured.
                if ((measure.Value != null) && (measure.Value != "?") && (measure.Value != String.Empty)) {
                    if (measure.LocationID == "D") {values[0] = true;}
                    if (measure.LocationID == "C") {values[1] = true;}
                }
            }

            return (values[0] && values[1]);

        }

        private float CountFilledPoints()
        {
            float sumPoints = 0f;

            foreach (WallSectionMeasure measure in Details)
            {
                if ((measure.Value != null) && (measure.Value != "?") && (measure.Value != String.Empty))
                {
                    sumPoints += measure.Points;
                }
            }

            return sumPoints;
        }

        /// <summary>
        /// True only if at least one non-element measure exists and every non-element measure is
        /// filled; element measures are skipped. For example, values "2.5" and "?" on two
        /// non-element measures return false at the second one. A list made only of element
        /// measures also gives false.
        /// </summary>
        private bool getHasMeasure() {

            bool returnValue = false;

            if (Details.Count == 0) {return returnValue;}

            foreach(WallSectionMeasure measure in Details) {
                if (!measure.IsElement) {
                    if (!String.IsNullOrEmpty(measure.Value) && (measure.Value != "?")) {
                        returnValue = true;
                    }
                    else {return false;}
                }
            }

            return returnValue;

        }
        [Ignore]
        public bool HasMeasure { get { return getHasMeasure(); } }

        public bool InnerView { get; set; }

        private bool isDoor;

        public bool IsDoor {
            get { return isDoor; }
            set { isDoor = value; }
        }

        public bool IsMeterLevel { get; set; }

        public IndicatorState IndicatorState { get; set; }

        public int Orientation { get; set; }

        /// <summary>
        /// Builds a relative image path from an orientation folder, a type folder and a file stem.
        /// Example: IsDoor true, Orientation 2, selected index 3, meter level on and indicator
        /// Middle gives Vertical/Door/Vertical_03_Middle. Orientation 1 gives Horizontal, and any
        /// other value gives Vertical.
        /// </summary>
        private string getWallSectionImageName() {

            var wallSectionType = (IsDoor) ? "Door" : "Window";
            var orientation = (Orientation == (int)OrientationType.Vertical) ? "Horizontal" : "Vertical";

            // Prefixes a single 0, so index 3 becomes 03 and index 12 becomes 012.
            var countAsString = "0" + selectedWallSection.ToString();
            var value = orientation + "/" + wallSectionType + "/" + orientation + "_" + countAsString;
            if (IsMeterLevel) {
                value = value + "_" + IndicatorState.ToString();
            }

            return value;
        }

        /// <summary>
        /// Derived on each read and not stored. The setter discards any value assigned to it.
        /// </summary>
        [Ignore]
        public string WallSectionImageName { get { return getWallSectionImageName(); } set { } }

        public string MeterValue { get; set; }

        public string LogiID { get; set; }


        /// <summary>
        /// X0, X1, Y0 and Y1 are left out of XML. Because they lack Ignore, SQLite.Net still maps
        /// them to columns.
        /// </summary>
        [XmlIgnore]
        public float X0 { get; set; }

        [XmlIgnore]
        public float X1 { get; set; }

        [XmlIgnore]
        public float Y0 { get; set; }

        [XmlIgnore]
        public float Y1 { get; set; }

        /// <summary>
        /// The copy gets ID -1 and the parent's ID as its InstanceID. It also gets a new
        /// WallSectionMeasures bound to the copy, so it does not share the original's measure list
        /// object.
        /// </summary>
        public override DatabaseObjectListItem Clone( DatabaseObjectListItem parent){

            var newWallSection = (WallSection)base.Clone(parent);

            newWallSection.ID = -1;
            newWallSection.InstanceID = parent.ID;
            newWallSection.Details = new WallSectionMeasures( newWallSection );

            return newWallSection;
        }

        /// <summary>
        /// True only when Orientation equals Vertical, which is 1.
        /// </summary>
        [Ignore]
        public Boolean Top {
            get {
                Boolean returnValue = false;

                if 	(Orientation == (int)OrientationType.Vertical) { returnValue = true; }

                return returnValue;

            }
        }

    }

    /// <summary>
    /// Root of the layout data. WallType holds Window and Door lists of Coordinates, and each
    /// Coordinates holds Top and Bottom Groups of SingleCordData lines. The constructors create
    /// every nested object, so a new tree has no null branches.
    /// </summary>
    public class WallSectionData
    {
        public WallSectionData()
        { 
            WallType = new WallType();
        }

        public WallType WallType { get; set; } 
    }

    public class WallType
    {
        public WallType()
        {
            Window = new WallSectionDataEntries();
            Door = new WallSectionDataEntries();
        }

        public WallSectionDataEntries Window { get; set; }
       
        public WallSectionDataEntries Door { get; set; }
    }

    public class Group
    {
        /// <summary>
        /// Created once in the constructor and exposed by ContentCoordData. Callers can change the
        /// list's contents but cannot replace the list.
        /// </summary>
        readonly System.Collections.Generic.List<SingleCordData> items;

        private int groupID= -1;

        public Group()
        { 
            items = new System.Collections.Generic.List<SingleCordData>();
        }

        public int GroupID { get; set; }

        public List<SingleCordData> ContentCoordData 
        {
            get{ return items;}
        }
    }

    public class WallSectionDataEntries : System.Collections.Generic.List<Coordinates>
    {

    }

    public class Coordinates
    {
        public Coordinates()
        { 
            Top = new Groups();
            Bottom = new Groups();
        }

        public Groups Top { get; set; }

        public  Groups  Bottom { get; set; }
    }

    public class Groups
    {
        public Groups()
        {
            ContentGroups = new System.Collections.Generic.List<Group>();

        }
            public String ImageName { get; set;}

            public  System.Collections.Generic.List<Group> ContentGroups { get; set; }

            /// <summary>
            /// Goes through all groups in order and keeps only the entries flagged IsDeepMeasure.
            /// For example, groups holding [deep, plain] and [deep] give two entries.
            /// </summary>
            private System.Collections.Generic.List<SingleCordData> getDeepMeasures() {

                var list = new System.Collections.Generic.List<SingleCordData> ();

                for (int i = 0; i < ContentGroups.Count; i++) {

                    for (int j = 0; j < ContentGroups[i].ContentCoordData.Count; j++) {
                        var measure = ContentGroups[i].ContentCoordData[j];
                        if (measure.IsDeepMeasure) {list.Add(measure);}
                    }
                }



                return list;
            }

        /// <summary>
        /// Recomputed on every read and left out of XML.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<SingleCordData> DeepMeasures { get { return getDeepMeasures(); }}


		private System.Collections.Generic.List<SingleCordData> getMandatoryFields() {
			var list = new System.Collections.Generic.List<SingleCordData> ();


			for (int i = 0; i < ContentGroups.Count; i++) {

				for (int j = 0; j < ContentGroups[i].ContentCoordData.Count; j++)
			{
			}
			}
			return list;
		}

		[XmlIgnore]
		public System.Collections.Generic.List<SingleCordData> MandatoryFields { get { return getMandatoryFields(); }}
    }

    /// <summary>
    /// One line from Start to End, with a location identifier that defaults to "Z" and flags for
    /// deep, element, default and auto-calculated measures.
    /// </summary>
    public class SingleCordData
    {

        public SingleCordData()
        {
            FlexCordState = FlexibleCoordState.None;
        }

        public bool IsDefault { get; set; }

        private bool isElementMeasure;

        private bool isDeepMeasure = false;

        public bool IsDeepMeasure {
            get { return isDeepMeasure; }
            set { isDeepMeasure = value; }
        }

        private bool isAutoCalced = false;

        private String locationIdentifier = "Z";

        public String LocationIdentifier {
            get { return locationIdentifier; }
            set { locationIdentifier = value; }
        }

        public  PointF Start { get; set; }

        public bool IsAutoCalced {
            get { return isAutoCalced; }
            set { isAutoCalced = value; }
        }

        public FlexibleCoordState FlexCordState { get; set; }

        public int PartialNo { get; set; }

        public bool IsElementMeasure
        {
            get { return isElementMeasure; }
            set { isElementMeasure = value; }
        }

        /// <summary>
        /// True only when PartialNo is 0.
        /// </summary>
        public bool FullMeasure { get {return PartialNo == 0; }}

        public  PointF End  { get; set; }
    }


    public class WallSectionMeasure : DatabaseObjectListItem, IRatingPointMeasure
    {

        public WallSectionMeasure() {
            // "?" marks an unmeasured value, and the filled checks in WallSection treat it like
            // null or empty.
            Value = "?";
        }

        /// <summary>
        /// Overridden as empty because a measure has no sublists to load.
        /// </summary>
        protected override void loadSubLists(){
        }

        /// <summary>
        /// Left out of XML, but because it lacks Ignore it is still a database column.
        /// </summary>
        [XmlIgnore]
        public float Points { get; set; }

        public String Value { get; set; }

        public String Comment{ get; set; }

        public bool IsElement {get;set;}

        public bool IsDefault {get;set;}

        public string LocationID {get;set;}

        public bool IsAutoCalced {get;set;}

        /// <summary>
        /// Links the measure to its WallSection; WallSectionMeasures.getTable filters on this
        /// column.
        /// </summary>
        [XmlIgnore]
        [IndexedAttribute]
        public int WallSectionID {get;set;}
        //Bundling of partial measures
        public int PartialNo { get; set; }

        [XmlIgnore]
        public float StartX {get;set;}

        [XmlIgnore]
        public float StartY {get;set;}

        [XmlIgnore]
        public float EndX {get;set;}

        [XmlIgnore]
        public float EndY {get;set;}

        /// <summary>
        /// Not stored itself. It reads and writes the StartX and StartY columns, so a point is kept
        /// as two floats.
        /// </summary>
        [Ignore]
        public PointF StartPoint { get { return new PointF(StartX, StartY);} set { StartX = value.X; StartY = value.Y; }}

        /// <summary>
        /// Split the same way over EndX and EndY.
        /// </summary>
        [Ignore]
        public PointF EndPoint { get { return  new PointF(EndX, EndY); } set { EndX = value.X; EndY = value.Y; }}

    }

    public class WallSectionMeasures : DatabaseObjectList<WallSectionMeasure> {

        public WallSectionMeasures(WallSection wallSection) : base(wallSection) {

        }

        protected override System.Collections.Generic.List<WallSectionMeasure> getTable() {
            // The query parameter is ParentObject.ID, the ID of the owning WallSection.
            var table = Connection.Query<WallSectionMeasure>(
                "SELECT * FROM WallSectionMeasure WHERE WallSectionID = ?" ,
                    ParentObject.ID
            );

            return table;
        }

        public void ClearAllEntries()
        {
            // Deletes from the last index down, so removing an entry never shifts the indices
            // still to be visited.
            for (int i = Count - 1; i >= 0; i--)
            {
                DeleteEntry(i);
            }
        }


    }

    public class WallSections : DatabaseObjectList<WallSection>
    {
        public WallSections(Instance instance) : base(instance) {

        }

        protected override System.Collections.Generic.List<WallSection> getTable()
        {
            // Loads the sections whose InstanceID matches the owning instance's ID.
            var table = DatabaseConnection.GetData<WallSection>(
                String.Format("SELECT * FROM WallSection WHERE InstanceID = \"{0}\"", 
                    ParentObject.ID)
            );

            return table;
        }

        public override void DeleteEntry(int index)
        {
            // Each measure of the section is deleted, last one first, before the base removes the
            // section itself.
            var wallSection = this[index];

            for (int i = wallSection.Details.Count - 1; i >= 0; i--)
            {
                wallSection.Details.DeleteEntry(i);
            }
            base.DeleteEntry(index);
        }

        public void GenerateNewWallSection(int orientation, bool isDoor)
        {
            // The new section keeps its constructor defaults. It is added to the list before its
            // InstanceID, Orientation and IsDoor are set.
            var wallSection = new WallSection();
            AddNewEntry(wallSection);
            wallSection.InstanceID = ParentObject.ID;
            wallSection.Orientation  =  orientation;
            wallSection.IsDoor = isDoor;
        }

        public void ClearAllEntries()
        {
            // Walks from the end and passes each section itself to DeleteEntry. Clear then empties
            // the in-memory list.
            for (int i = Count - 1; i >= 0; i--)
            {
                DeleteEntry(this[i]);
            }
            Clear();
        }

        public override bool Save()
        {
            // Measures are saved before the sections. The returned value comes from the base save.
            foreach (var wallSection in this)
            {
                wallSection.Details.Save();
            }
            return base.Save ();
        }

        /// <summary>
        /// Returns a new list of the sections that match both the orientation code and the inner or
        /// outer view. The list is empty when none match.
        /// </summary>
        public List<WallSection> GetWallSectionsByOrientation(int orientation, bool innerView) {

            List<WallSection> returnValue = new List<WallSection>();

            foreach (var wallSection in this)
            {
                if (wallSection.Orientation == orientation && wallSection.InnerView == innerView)
                {

                    returnValue.Add(wallSection);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Filters on InnerView only; true selects the inner-view sections.
        /// </summary>
        public List<WallSection> GetWallSectionsByInsideOutside(bool inside) {

            List<WallSection> returnValue = new List<WallSection>();

            foreach (var wallSection in this)
            {
                if (wallSection.InnerView == inside)
                {
                    returnValue.Add(wallSection);
                }
            }

            return returnValue;
        }



    }
}
