/*
 * Holds the PositionDimension rows of one parent Instance, loaded by that instance's ID. Two
 * builders create one entry per dimension coordinate, copying the coordinate's ID, partial number,
 * orientation, view side and default value. Lookups match on those copied fields, and Save
 * restamps every entry with the parent's current ID.
 */
using System.Collections.Generic;
using System.Linq;
using Nordator.Mobile.Components.Database;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class PositionDimensions : DatabaseObjectList<PositionDimension>
    {
        public PositionDimensions(Instance instance)
            : base(instance)
        {

        }

        protected override List<PositionDimension> getTable()
        {
            // The query filters on the parent's ID, so the instance needs its ID before the list
            // is loaded.
            var list = Connection.Query<PositionDimension>("SELECT * FROM PositionDimension WHERE InstanceID = ?", ParentObject.ID);
            return list; 
        }

        /// <summary>
        /// Unlike GenerateNewPositionDimensions, this leaves DefaultValue and Full unset and takes
        /// the instance ID from the parent instead of from an argument.
        /// </summary>
        public void CreateDummys(DimensionCoordinates coords)
        {
            for (int i = 0; i < coords.Count;i++)
            {
                PositionDimension dim = new PositionDimension();
                dim.InstanceID = ParentObject.ID;
                dim.CoordinateID = coords[i].ID;
                dim.PartialNo = coords[i].PartialNo;
                dim.Value = coords[i].DefaultValue;
                dim.Orientation = coords[i].Orientation;
                dim.InsideView = coords[i].InsideView;
                AddNewEntry(dim);
            }
        }

        public PositionDimension GetFullDimByOrientation(int orientation,bool insideView)
        {
            // Returns the first entry with PartialNo 0 and the given orientation and view side, or
            // null if there is none.
            foreach (PositionDimension dim in this)
            {
                if (dim.PartialNo == 0 && dim.Orientation==orientation && dim.InsideView==insideView)
                    return dim;
            }
            return null;
        }

        public PositionDimension GetPartialDimByOrientation(int partialNo, int orientation,bool insideView)
        {
            foreach (PositionDimension dim in this)
            {
                if (dim.PartialNo == partialNo && dim.Orientation == orientation && dim.InsideView==insideView)
                    return dim;
            }
            return null;
        }

        public void GenerateNewPositionDimensions(Instance instance, DimensionCoordinates coordinates)
        {
            foreach (DimensionCoordinate coord in coordinates)
            {
                PositionDimension positionDimension = new PositionDimension();
                positionDimension.CoordinateID = coord.ID;
                positionDimension.Full = coord.Full;
                positionDimension.InsideView = coord.InsideView;
                positionDimension.InstanceID = instance.ID;
                positionDimension.Orientation = coord.Orientation;
                positionDimension.PartialNo = coord.PartialNo;
                positionDimension.Value = coord.DefaultValue; 
                // DefaultValue is copied from Value right after it is set, so both start equal to
                // the coordinate's default.
                positionDimension.DefaultValue = positionDimension.Value;
                AddNewEntry(positionDimension);
            }
        }

        public override bool Save()
        {       
            foreach (PositionDimension posDim in this)
            {
                // Entries created while the parent still had an older ID get its current ID before
                // the base writes them.
                posDim.InstanceID = ParentObject.ID;
            }
            return base.Save();

             
        }

        public PositionDimension GetDimensionByCoordID(int ID)
        {
            // Returns the first entry for that coordinate, or null.
            return this.Where(dim => dim.CoordinateID == ID).FirstOrDefault();
        }

       

        public void ClearAllEntries()
        {
            // Runs from the last index down, so this[i] still points at an unvisited entry if
            // DeleteEntry removes items from the list.
            for (int i = Count - 1; i >= 0; i--)
            {
                DeleteEntry(this[i]);
            }
            Clear();
        }

    }
}
