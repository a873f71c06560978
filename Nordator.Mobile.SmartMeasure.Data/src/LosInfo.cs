/*
 * Stores named records of a project, linked through ProjectID; LosInfos loads those of one project
 * and looks them up by GUID or name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Nordator.Mobile.Components.Database;
using SQLite.Net.Attributes;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class LosInfo : DatabaseObjectListItem
    {
        #region Constructor
        public LosInfo()
            : base()
        { }
        #endregion

        /// <summary>
        /// Empty, because a LosInfo has no sublists.
        /// </summary>
        protected override void loadSubLists()
        {
        }

        #region Properties

        [IndexedAttribute]
        public int ProjectID { get; set; } 

        public string Name { get; set; }

        /// <summary>
        /// Left out of XML but stored in the database.
        /// </summary>
        [XmlIgnore]
        public string Tag { get; set; }

        public string GUID { get; set; }
        #endregion
    }

    public class LosInfos : DatabaseObjectList<LosInfo>
    {
        #region Constructor
        public LosInfos(Project project)
            : base (project)
        { }
        #endregion

        protected override List<LosInfo> getTable()
        {
            List<LosInfo> entries = Connection.Query<LosInfo>(
                "SELECT * FROM " +
                "LosInfo " +
                "WHERE ProjectID = ?",
                ParentObject.ID);

            return entries;
        }

        /// <summary>
        /// Linear search; returns the first match, or null if none.
        /// </summary>
        public LosInfo GetLosInfoByGUID(string guid)
        {
            foreach (LosInfo info in this)
                if (info.GUID == guid)
                    return info;

            return null;
        }

        public LosInfo GetLosInfoByName(string name)
        {
            // Exact, case-sensitive comparison; with duplicate names, the first in list order
            // wins.
            foreach (LosInfo info in this)
                if (info.Name == name)
                    return info;

            return null;
        }
    }
}
