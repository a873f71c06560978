/*
 * Holds one shared, lazily created object that keeps the loaded project list and the IDs of the
 * currently selected project, position and instance. Loading happens on demand: the constructor
 * fetches only the project main list, and LoadPositionsMainList or LoadPositionAndInstance fill a
 * project's positions, instances and their child lists only while those lists are still empty. The
 * GetCurrent methods resolve the stored IDs through those loaders, so ProjID, PosID and InstID
 * must be set before they are called. Index helpers map IDs to list positions, and
 * SetupDemoProject writes fixed picture placement values into the first project's instances.
 */
using Nordator.Framework.Translation;
using Nordator.Mobile.SmartMeasure.Data;
using System.Linq;

namespace Nordator.Mobile.SmartMeasure.API
{
    public sealed class ProjectsProvider
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards; nothing shown here resets
        /// it.
        /// </summary>
        static ProjectsProvider _instance;

        /// <summary>
        /// Private, so Instance is the only way to get an object. The project list is loaded first.
        /// ProjID is not set here and keeps its default of 0, while PosID and InstID start at -1,
        /// the same value the index helpers return when nothing matches.
        /// </summary>
        private ProjectsProvider()
        {
          RefreshProjectsMainList();
            index = 0;
            top = 0;
            PosID = -1;
            InstID = -1;
            DefaultIsMeterLevel = true;
        }
        public static ProjectsProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProjectsProvider();
                }
                return _instance;
            }
        }
        public Projects projects { get; set; }
        public int ProjID { get; set; }
        public int InstID { get; set; }
        public int PosID { get; set; }

        public WallSectionData wsd { get; set; }
        public WallSectionData wsdml { get; set; }
        public WallSection DefaultWallSectionTypeForDoor { get; set; }
        public WallSection DefaultWallSectionTypeForWindow { get; set; }
        public bool DefaultIsMeterLevel { get; set; }
        public int index { get; set; }
        public int top { get; set; }

        /// <summary>
        /// Returns the row of an instance in a flattened list where each position takes one row
        /// followed by one row per instance, counting from 1. For positions P0 with instances A, B
        /// and P1 with C, rows are P0=1, A=2, B=3, P1=4, C=5, so C gives 5. Returns -1 if no
        /// instance has the ID; the local index hides the index property.
        /// </summary>
        public int GetCellIndexByInstanceID(Positions positions, int instID)
        {
            int index = 0;
            foreach (Position P in positions)
            {
                // Counts the position row before its instances, so each instance's number includes
                // all rows above it.
                index++;
                foreach (Instance I in P.Instances)
                {
                    index++;
                    if (I.ID == instID)
                    {
                        return index;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Zero-based position of the first entry with the given ID, or -1. The counter grows only
        /// after a non-match, so a match on the first entry gives 0.
        /// </summary>
        public int GetPositionIndexByID(Positions positions, int ID)
        {
            int index = 0;
            foreach (Position P in positions)
            {
                if (P.ID == ID)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Same search as GetPositionIndexByID, run over instances.
        /// </summary>
        public int GetInstanceIndexByID(Instances instances, int ID)
        {
            int index = 0;
            foreach (Instance I in instances)
            {
                if (I.ID == ID)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Replaces the whole project list with a freshly loaded one, so every previously loaded
        /// position and instance is dropped and the lazy loaders will load them again.
        /// </summary>
        public void RefreshProjectsMainList()
        {
            projects = new Projects();
            projects.LoadMainList();
        }
        /// <summary>
        /// Runs LoadPositionsMainList for each project; projects whose positions are already loaded
        /// are skipped by that method's empty check.
        /// </summary>
        public void LoadAllProjectsMainLists()
        {
            foreach (Project item in projects)
            {
                LoadPositionsMainList(item.ID);
            }
        }
        public Positions LoadPositionsMainList(long projID)
        {
            // ToList()[0] throws ArgumentOutOfRangeException when no project has the ID; every
            // lookup below uses the same pattern.
            Project proj = projects.Where(x => x.ID == projID).ToList()[0];
            // The whole tree is loaded only when the project has no positions yet. If positions
            // exist, their instances and child lists are not reloaded here.
            if (proj.Positions.Count == 0)
            {
                proj.Positions.LoadMainList();

                //  PosList
                foreach (Position _pos in proj.Positions)
                {
                    _pos.Instances.LoadMainList();
                    //  InstList
                    foreach (Instance I in _pos.Instances)
                    {
                        I.PositionDimensions.LoadMainList();
                        I.WallSections.Load();
                    }
                    _pos.DimensionCoordinates.LoadMainList();
                }
            }

            return proj.Positions;
        }
        /// <summary>
        /// Loads, one list at a time, just what is needed to work on one position and one instance,
        /// and returns the position rather than the instance. Each list is loaded only if it is
        /// empty, so repeated calls leave already loaded lists as they are.
        /// </summary>
        public Position LoadPositionAndInstance(long projID, long posID, long instID)
        {
            Project proj = projects.Where(x => x.ID == projID).ToList()[0];
            // Positions must be loaded before the position lookup, or that lookup would find
            // nothing and throw.
            if (proj.Positions.Count == 0)
            {
                proj.Positions.LoadMainList();
            }

            Position pos = proj.Positions.Where(x => x.ID == posID).ToList()[0];
            if (pos.DimensionCoordinates.Count == 0)
            {
                pos.DimensionCoordinates.Load();
            }

            if (pos.Instances.Count == 0)
            {
                pos.Instances.LoadMainList();
            }
            if (pos.ArticleInfos.Count == 0)
            {
                pos.ArticleInfos.LoadMainList();
            }
            // Instances were loaded above, so this lookup runs against a filled list.
            Instance instance = pos.Instances.Where(x => x.ID == instID).ToList()[0];
            if (instance.PositionDimensions.Count == 0)
            {
                instance.PositionDimensions.Load();
            }
            if (instance.WallSections.Count == 0)
            {
                instance.WallSections.Load();
            }
            if (instance.Comments.Count == 0)
            {
                instance.Comments.Load();
            }

            return pos;
        }
        /// <summary>
        /// Marks the current project as changed, or unchanged when false is passed, then saves the
        /// project main list entry for ProjID. The flag is set before the save call.
        /// </summary>
        public void SetHasChanges(bool value = true)
        {
            GetCurrentProject().HasChanges = value;
            projects.SaveOneProjectMainList(this.ProjID);
        }


        public Project GetCurrentProject()
        {
            // Throws if ProjID matches no loaded project, for example while it still holds its
            // default 0 and no project has that ID.
            return projects.Where(x => x.ID == this.ProjID).ToList()[0];
        }
        public Position GetCurrentPosition()
        {
            // Goes through the loader, so asking for the current position also loads the current
            // instance's child lists.
            return LoadPositionAndInstance(ProjID, PosID, InstID);
        }
        public Instance GetCurrentInstance()
        {
            // The instance is looked up a second time after LoadPositionAndInstance has already
            // found it, because that method returns only the position.
            return GetCurrentPosition().Instances.Where(x => x.ID == InstID).ToList()[0];
        }

        /// <summary>
        /// Needs at least 14 loaded positions in the first project, with two instances in positions
        /// 0 and 6 and at least one in each of the others; otherwise indexing throws. Positions
        /// must already be loaded, because this method does not load them.
        /// </summary>
        public void SetupDemoProject()
        {
            Project proj = projects[0];

            // Variable names do not follow position order: i6 comes from Positions[1] and i2 from
            // Positions[3].
            var i = proj.Positions[0].Instances[0];
            var i1 = proj.Positions[0].Instances[1];
            var i6 = proj.Positions[1].Instances[0];
            var i8 = proj.Positions[2].Instances[0];
            var i2 = proj.Positions[3].Instances[0];
            var i3 = proj.Positions[4].Instances[0];
            var i4 = proj.Positions[5].Instances[0];
            var i5 = proj.Positions[6].Instances[0];
            var i5_1 = proj.Positions[6].Instances[1];
            var i7 = proj.Positions[7].Instances[0];
            var i9 = proj.Positions[8].Instances[0];
            var i10 = proj.Positions[9].Instances[0];
            var i11 = proj.Positions[10].Instances[0];
            var i12 = proj.Positions[11].Instances[0];
            var i13 = proj.Positions[12].Instances[0];
            var i14 = proj.Positions[13].Instances[0];

            // Every instance gets the same 2448 by 2448 picture size. Each Left plus
            // WidthInPicture and each Top plus HeightInPicture stays within it; here 1337 + 315 =
            // 1652 and 591 + 414 = 1005.
            i.LocationPictureGUID = "00000000-0000-0000-0000-000000000070";
            i.PictureWidth = 2448;
            i.PictureHeight = 2448;
            i.Left = 1337;
            i.Top = 591;
            i.HeightInPicture = 414;
            i.WidthInPicture = 315;
            i1.LocationPictureGUID = "00000000-0000-0000-0000-000000000070";
            i1.PictureWidth = 2448;
            i1.PictureHeight = 2448;
            i1.Left = 1855;
            i1.Top = 671;
            i1.HeightInPicture = 376;
            i1.WidthInPicture = 284;
            i2.LocationPictureGUID = "00000000-0000-0000-0000-00000000006A";
            i2.PictureWidth = 2448;
            i2.PictureHeight = 2448;
            i2.Left = 1426;
            i2.Top = 980;
            i2.HeightInPicture = 634;
            i2.WidthInPicture = 331;
            i3.LocationPictureGUID = "00000000-0000-0000-0000-000000000065";
            i3.PictureWidth = 2448;
            i3.PictureHeight = 2448;
            i3.Left = 648;
            i3.Top = 1139;
            i3.HeightInPicture = 573;
            i3.WidthInPicture = 512;
            i4.LocationPictureGUID = "00000000-0000-0000-0000-000000000065";
            i4.PictureWidth = 2448;
            i4.PictureHeight = 2448;
            i4.Left = 1255;
            i4.Top = 1132;
            i4.HeightInPicture = 593;
            i4.WidthInPicture = 512;
            i5.LocationPictureGUID = "00000000-0000-0000-0000-00000000006F";
            i5.PictureWidth = 2448;
            i5.PictureHeight = 2448;
            i5.Left = 1514;
            i5.Top = 1213;
            i5.HeightInPicture = 515;
            i5.WidthInPicture = 472;
            i5_1.LocationPictureGUID = "00000000-0000-0000-0000-000000000074";
            i5_1.PictureWidth = 2448;
            i5_1.PictureHeight = 2448;
            i5_1.Left = 1558;
            i5_1.Top = 1170;
            i5_1.HeightInPicture = 404;
            i5_1.WidthInPicture = 357;
            i6.LocationPictureGUID = "00000000-0000-0000-0000-00000000006A";
            i6.PictureWidth = 2448;
            i6.PictureHeight = 2448;
            i6.Left = 756;
            i6.Top = 1095;
            // One of the taller boxes: 1095 + 1089 = 2184, still below 2448.
            i6.HeightInPicture = 1089;
            i6.WidthInPicture = 400;
            i7.LocationPictureGUID = "00000000-0000-0000-0000-000000000066";
            i7.PictureWidth = 2448;
            i7.PictureHeight = 2448;
            i7.Left = 1632;
            i7.Top = 1003;
            i7.HeightInPicture = 573;
            i7.WidthInPicture = 249;
            i8.LocationPictureGUID = "00000000-0000-0000-0000-000000000072";
            i8.PictureWidth = 2448;
            i8.PictureHeight = 2448;
            i8.Left = 939;
            i8.Top = 1217;
            i8.HeightInPicture = 646;
            i8.WidthInPicture = 451;
            i9.LocationPictureGUID = "00000000-0000-0000-0000-000000000065";
            i9.PictureWidth = 2448;
            i9.PictureHeight = 2448;
            i9.Left = 732;
            i9.Top = 617;
            i9.HeightInPicture = 489;
            i9.WidthInPicture = 327;
            i10.LocationPictureGUID = "00000000-0000-0000-0000-000000000065";
            i10.PictureWidth = 2448;
            i10.PictureHeight = 2448;
            i10.Left = 1323;
            i10.Top = 614;
            i10.HeightInPicture = 489;
            i10.WidthInPicture = 350;
            i11.LocationPictureGUID = "00000000-0000-0000-0000-000000000074";
            i11.PictureWidth = 2448;
            i11.PictureHeight = 2448;
            i11.Left = 561;
            i11.Top = 459;
            i11.HeightInPicture = 466;
            i11.WidthInPicture = 432;
            i12.LocationPictureGUID = "00000000-0000-0000-0000-000000000074";
            i12.PictureWidth = 2448;
            i12.PictureHeight = 2448;
            i12.Left = 1551;
            i12.Top = 544;
            i12.HeightInPicture = 439;
            i12.WidthInPicture = 343;
            i13.LocationPictureGUID = "00000000-0000-0000-0000-000000000073";
            i13.PictureWidth = 2448;
            i13.PictureHeight = 2448;
            i13.Left = 1097;
            i13.Top = 440;
            i13.HeightInPicture = 1164;
            i13.WidthInPicture = 793;
            i14.LocationPictureGUID = "00000000-0000-0000-0000-00000000006F";
            i14.PictureWidth = 2448;
            i14.PictureHeight = 2448;
            i14.Left = 1486;
            i14.Top = 353;
            i14.HeightInPicture = 625;
            i14.WidthInPicture = 498;

            // The name is set through GlobalTranslation.Instance.Tx with an empty argument array
            // instead of being assigned as a plain string.
            proj.Name = GlobalTranslation.Instance.Tx("Nordator Beispiel Projekt", 500, 645, new string[0]);
        }
    }
}
