/*
 * Manages the positions of one project. Each entry's folder is the project folder plus the
 * position's GUID, with PositionPicture and Documents subfolders created. Positions are loaded by
 * ProjectID in ID order. Deleting a position first deletes its instances and coordinates, and
 * saving first saves each position's instances and article infos.
 */
using System.Collections.Generic;
using Nordator.Mobile.Components.Database;
using System.IO;
using Nordator.Mobile.Components;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class Positions : AdvDataBaseObjectList<Position>
    {
        public Positions() : base(null)
        { }

        public Positions(Project project)
            : base(project)
        {
            
        }

        protected override string getFolderForEntry(AdvDatabaseObjectListItem entry)
        {
            string folder = Path.Combine(((Project)ParentObject).Folder, entry.GUID);

            // Creates both subfolders every time a folder is asked for, so later picture or
            // document writes find them.
            fileSystem.ForceDirectories(Path.Combine(folder, "PositionPicture"));
            fileSystem.ForceDirectories(Path.Combine(folder, "Documents"));

            return folder;
        }

        protected override List<Position> getTable()
        {
            var list = Connection.Query<Position>("SELECT * FROM Position WHERE ProjectID = ? order by ID", ParentObject.ID);
            return list;
        }



        public override void  DeleteEntry(int index)
        {
            Position position = this[index];
            // Child lists are emptied from the last index down before the position itself is
            // deleted.
            for (int i = position.Instances.Count - 1; i >= 0; i--)
            {
                position.Instances.DeleteEntry(i);
            }

            for (int i=position.DimensionCoordinates.Count-1; i>= 0;i--)
            {
                position.DimensionCoordinates.DeleteEntry(i);
            }

            base.DeleteEntry(index);
        }

        public override bool Save()
        {
            foreach (Position position in this)
            {
                position.Instances.Save();
                position.ArticleInfos.Save();
            }
            return base.Save();
        }

        public Position CreateNewEntry(Project project, string name, bool isDoor)
        {
            Position position = new Position();
            position.GUID = GUIDGenerator.GetNewGUID();
            position.ProjectID = project.ID;
            position.isDoor = isDoor;
            position.PosNo = name;
            // The position is added before its single instance is generated, and a separate fresh
            // GUID becomes its TemplateGuid.
            AddNewEntry(position);
            position.Instances.GenerateNewInstances(1);
            position.TemplateGuid = GUIDGenerator.GetNewGUID();
            return position;
        }
    }
}
