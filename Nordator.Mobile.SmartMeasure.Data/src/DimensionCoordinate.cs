/*
 * Stores the coordinate rows of a position, linked through PositionID. Each row holds points X0/Y0
 * and X1/Y1, text points TextX0/TextY0 and TextX1/TextY1, an orientation, a part number and an
 * inside-view flag. DimensionCoordinates loads the rows for one position and finds the PartialNo 0
 * entry for a given orientation and view. It also matches a coordinate to a PositionDimension by
 * part number, orientation and view, and deletes or saves the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Nordator.Mobile.Components.Database;
using SQLite.Net.Attributes;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class DimensionCoordinate : DatabaseObjectListItem
    {
        #region Members
        float x0;
        float y0;
        float x1;
        float y1;
        float textX0;
        float textY0;
        float textX1;
        float textY1;
        int positionID;
        /// <summary>
        /// 0 by default, the value the total-index lookups below search for.
        /// </summary>
        int partialNo = 0;
        bool isAutomaticFilled = false;
        /// <summary>
        /// 1 by default; GetTotalWidthIndex searches for 1 and GetTotalHeightIndex for 2.
        /// </summary>
        int orientation = 1;
        #endregion

        #region Constructor
        public DimensionCoordinate()
            : base()
        {
        }
        #endregion

        /// <summary>
        /// Clone is linked to the parent position, then inserted into the parent's coordinate list,
        /// which gives it a new ID.
        /// </summary>
        public override DatabaseObjectListItem Clone(DatabaseObjectListItem parent)
        {
            // base.Clone is a memberwise copy, so every coordinate and flag is carried over.
            DimensionCoordinate clonedEntry = base.Clone(parent) as DimensionCoordinate;
            clonedEntry.ID = -1;
            clonedEntry.PositionID = parent.ID;
            (parent as Position).DimensionCoordinates.AddNewEntry(clonedEntry);
            return clonedEntry;
        }

        /// <summary>
        /// Empty, because a coordinate has no sublists.
        /// </summary>
        protected override void loadSubLists()
        {
        }

        #region Properties

        public int PositionID
        {
            get { return positionID; }
            set { positionID = value; }
        }

        public string DefaultValue { get; set; }

        public int Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        public int PartialNo
        {
            get { return partialNo; }
            set { partialNo = value; }
        }

        public bool Full { get; set; }

        public bool InsideView { get; set; }

        public bool IsAutomaticFilled
        {
            get { return isAutomaticFilled; }
            set { isAutomaticFilled = value; }
        }

        /// <summary>
        /// The point and text coordinates are stored in the database but left out of XML.
        /// </summary>
        [XmlIgnore]
        public float X0
        {
            get { return x0; }
            set { x0 = value; }
        }

        [XmlIgnore]
        public float X1
        {
            get { return x1; }
            set { x1 = value; }
        }

        [XmlIgnore]
        public float Y0
        {
            get { return y0; }
            set { y0 = value; }
        }

        [XmlIgnore]
        public float Y1
        {
            get { return y1; }
            set { y1 = value; }
        }

        [XmlIgnore]
        public float TextX0
        {
            get { return textX0; }
            set { textX0 = value; }
        }

        [XmlIgnore]
        public float TextX1
        {
            get { return textX1; }
            set { textX1 = value; }
        }

        [XmlIgnore]
        public float TextY0
        {
            get { return textY0; }
            set { textY0 = value; }
        }

        [XmlIgnore]
        public float TextY1
        {
            get { return textY1; }
            set { textY1 = value; }
        }

        /// <summary>
        /// Left out of XML but still a database column.
        /// </summary>
        [XmlIgnore]
        public int Level { get; set; }
        #endregion
    }

    public class DimensionCoordinates : DatabaseObjectList<DimensionCoordinate>
    {
        public DimensionCoordinates(Position position)
            : base(position)
        {
        }

        protected override List<DimensionCoordinate> getTable()
        {
            var entries = Connection.Query<DimensionCoordinate>(
                "SELECT * " +
                "FROM DimensionCoordinate " +
                "WHERE PositionID = ?", ParentObject.ID);
            return entries;
        }

        public int GetTotalHeightIndex(bool inner)
        {
            try
            {
                // FirstOrDefault gives null when nothing matches and IndexOf(null) gives -1, so a
                // list with no Orientation 2, PartialNo 0 entry for the requested view returns -1.
                return IndexOf(this.Where(coord => coord.Orientation == 2 && coord.InsideView == inner && coord.PartialNo == 0).FirstOrDefault());
            }
            catch (Exception exc)
            {
                return -1;
            }
        }

        public int GetTotalWidthIndex(bool inner)
        {
            try
            {
                // Same lookup with Orientation 1; returns -1 when no such entry exists.
                return IndexOf(this.Where(coord => coord.Orientation == 1 && coord.InsideView == inner && coord.PartialNo == 0).FirstOrDefault());
            }
            catch (Exception exc)
            {
                return -1;
            }
        }

        public DimensionCoordinate GetCoordByPositionDimension(PositionDimension dimension)
        {
            foreach (DimensionCoordinate coord in this)
            {
                // The first coordinate that matches part number, orientation and view wins; null
                // if none does.
                if (coord.PartialNo == dimension.PartialNo && coord.Orientation == dimension.Orientation && coord.InsideView == dimension.InsideView)
                    return coord;
            }

            return null;
        }

        public void ClearAllEntries()
        {
            // Walks backwards because each DeleteEntry removes the database row and the list
            // entry, shifting later indices.
            for (int i = Count - 1; i >= 0; i--)
            {
                DeleteEntry(this[i]);
            }

            this.Clear();
        }

        /// <summary>
        /// The base rolls back and rethrows on a failed update; here that becomes false, the same
        /// result as an already open transaction.
        /// </summary>
        public override bool Save()
        {
            try
            {
                return base.Save();
            }
            catch (Exception exc)
            {
                return false;
            }
        }
    }
}
