/*
 * Keeps article records attached to a position: ArticleInfo is one row of the ArticleInfo table,
 * linked to its position through PositionID. ArticleInfos loads the rows whose PositionID equals
 * the parent position's ID and can delete them all.
 */
using System.Collections.Generic;
using Nordator.Mobile.Components.Database;
using SQLite.Net.Attributes;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class ArticleInfo : DatabaseObjectListItem
    {
        #region Members
        string partNo = string.Empty;
        string internalNo = string.Empty;
        string typ = string.Empty;
        string fullNumber = string.Empty;
        /// <summary>
        /// Stays -1 until a position ID is assigned, and a row saved with -1 matches no position's
        /// query.
        /// </summary>
        int posID = -1;
        #endregion

        #region Constructor
        public ArticleInfo()
            : base()
        { }
        #endregion

        #region Properties
        [IndexedAttribute]
        public int PositionID
        {
            get { return posID; }
            set { posID = value; }
        }

        public string PartNo
        {
            get { return partNo; }
            set { partNo = value; }
        }

        public string InternalNo
        {
            get { return internalNo; }
            set { internalNo = value; }
        }

        public string FullNumber
        {
            get { return fullNumber; }
            set { fullNumber = value; }
        }

        public string Typ
        {
            get { return typ; }
            set { typ = value; }
        }
        #endregion

        /// <summary>
        /// Empty, so loading sublists does nothing for an article, which has none.
        /// </summary>
        protected override void loadSubLists()
        {
        }
    }

    public class ArticleInfos : DatabaseObjectList<ArticleInfo>
    {
        #region Constructor
        public ArticleInfos(Position position)
        : base(position)
        { }
        #endregion

        protected override List<ArticleInfo> getTable()
        {
            List<ArticleInfo> entries = Connection.Query<ArticleInfo>(
                "SELECT * FROM " +
                "ArticleInfo " +
                "WHERE PositionID = ?",
                ParentObject.ID);

            return entries;
        }

        public void ClearAll()
        {
            // Runs from the last index down, so the RemoveAt inside DeleteEntry never shifts an
            // entry still to be visited; each entry's row is deleted from the database before the
            // entry leaves the list.
            for (int i = Count - 1; i >= 0; i--)
            {
                DeleteEntry(i);
            }

            this.Clear();
        }
    }

}
