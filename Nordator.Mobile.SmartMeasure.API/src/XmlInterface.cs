/*
 * Imports an exported XML document of projects into the app's project data and writes or reads
 * single objects with XmlSerializer. LoadDocument keeps an XDocument on the instance.
 * ExtractIntoProjects then walks each Project element: it updates a project already known by GUID
 * or creates a new one, and descends into los infos, positions, dimension coordinates, instances,
 * position dimensions, mounting lines and article infos. Stored entries are reconciled against the
 * XML, so matches are updated, absent ones deleted and new ones added, with state flags recording
 * what changed. LoadDocument must succeed before ExtractIntoProjects, and setLogikalVersion must
 * come before it when new projects need a version other than the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.Components;
using System.Xml.Serialization;
using System.IO;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;


namespace Nordator.Mobile.SmartMeasure.API
{
    public class XmlInterface : IDisposable
    {

        #region fields

        /// <summary>
        /// Set only by LoadDocument and read by ExtractIntoProjects; it stays null until a load
        /// finds its file, and ExtractIntoProjects calls Descendants on it without a null check.
        /// </summary>
        private XDocument document;

        /// <summary>
        /// Version stamped onto projects that ExtractIntoProjects creates; projects matched by GUID
        /// keep their own version.
        /// </summary>
        private float _logikalVersion = 9.1f;

        #endregion

        #region static fields

        private static XmlSerializer wallSectionDataSerializer = new XmlSerializer(typeof(WallSectionData));
        private static XmlSerializer projectSerializer = new XmlSerializer(typeof(Project));

        /// <summary>
        /// Resolved once when the class is first used, so an IFileSystem must already be registered
        /// with DependencyFactory by then; every file access in this class goes through it.
        /// </summary>
        private static IFileSystem fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();
        #endregion

        #region ctors

        public XmlInterface()
        {

        }

        #endregion

        #region events

        /// <summary>
        /// Raised once for each newly created project after its los infos and positions are
        /// extracted, with the guid passed to ExtractIntoProjects.
        /// </summary>
        public event Action<Project, string> ProjectAdded;
        /// <summary>
        /// Raised for every project matched by GUID after its positions are merged, whether or not
        /// any position changed.
        /// </summary>
        public event Action<Project, string> ProjectUpdated;

        #endregion

        #region methods

        /// <summary>
        /// Releases this instance's document; the static serializers are shared by every instance
        /// and by SaveProject and ExtractWallSectionData, so they stay.
        /// </summary>
        public void Dispose()
        {
            document = null;
        }

        /// <summary>
        /// If the file is not found, the previously loaded document, or null, stays in place.
        /// </summary>
        public void LoadDocument(string path)
        {

			
			
				// Existence is checked on path as given, while the load uses it combined with the
				// installation path; Path.Combine returns path unchanged when path is rooted.
				if (fileSystem.FileExists(path))	
				{
					document = XDocument.Load(Path.Combine(fileSystem.Pathes.InstallationPath, path));
				}
				
            
        }


        public static void SaveProject(Project project, string path)
        {
			   // The existing file is deleted first and the project is written as XML into a new
			   // stream, which the using block closes even if serialization throws.
			   fileSystem.DeleteFile(path);
				using (var stream = fileSystem.CreateFileStream(path, false))
				{
					projectSerializer.Serialize(stream, project);
				}
            
        }
        #region extractions

        public static WallSectionData ExtractWallSectionData(Stream stream)
        {
            // Yields null when the root element deserializes to another type, because of the 'as'
            // cast; malformed XML makes XmlSerializer throw InvalidOperationException.
            return wallSectionDataSerializer.Deserialize(stream) as WallSectionData;
        }

        public static WallSectionData ExtractWallSectionData(string path)
        {
			// A missing file returns null instead of throwing.
			if (!fileSystem.FileExists(path)) return null;	
			
			{
				// The whole file is read into a byte array and deserialized from memory through
				// the Stream overload.
				var memForStream = new MemoryStream(fileSystem.ReadAllBytes(path));
				return ExtractWallSectionData(memForStream);
			}
			
        }

        /// <summary>
        /// Affects only projects created by later ExtractIntoProjects calls.
        /// </summary>
        public void setLogikalVersion(float value)
        {
            this._logikalVersion = value;
        }

        public void ExtractIntoProjects(Projects projects, string guid)
        {
            
            // Descendants finds Project elements at any depth, so nested ones are processed too;
            // guid is stored as WebserviceGUID on every project touched.
            var projectNodes = document.Descendants("Project")
                .Select(proj => proj);


            foreach (var project in projectNodes)
            {
                Project projectAdded;
                
                // A missing GUID attribute reads as an empty string, which is then looked up like
                // any other GUID.
                if (projects.ContainsGUID(getStringValueFromXElement(project, "GUID")))
                {
                    projectAdded = (Project) projects.GetObjectByGUID(getStringValueFromXElement(project, "GUID"));
                    // Stored positions and los infos are loaded first so the merge compares
                    // against what is persisted.
                    projectAdded.Positions.Load();
                    projectAdded.LosInfos.Load();

                    projectAdded.WebserviceGUID = guid;

                    // ExtractIntoPositions and ExtractIntoInstances test for Updating; they mark
                    // positions and instances new to this project as Updated and matched positions
                    // with changes as HasChanges.
                    ProjectState oldState = projectAdded.ProjectState;

                    projectAdded.ProjectState = ProjectState.Updating;

                    ExtractIntoPositions(projectAdded, project);

                    bool hasChanges = false;
                    foreach (Position position in projectAdded.Positions)
                    {
                        // The project counts as changed if any one position ended as HasChanges;
                        // only positions that existed before get that state, so a project that
                        // merely gained positions gets its old state back.
                        hasChanges |= (position.PositionState == PositionState.HasChanges);
                    }
                    if (!hasChanges)
                    {
                        projectAdded.ProjectState = oldState;
                    } 

                    if (ProjectUpdated != null)
                    {
                        ProjectUpdated.Invoke(projectAdded, guid);
                    }


                }
                else
                {

                    // The new project joins the collection before its children are extracted, and
                    // those children copy project.ID into their ProjectID.
                    projectAdded = new Project();
                    projectAdded.GUID = getStringValueFromXElement(project, "GUID");
                    projectAdded.Name = getStringValueFromXElement(project, "Name");
                    projectAdded.Version = _logikalVersion;
                    projectAdded.WebserviceGUID = guid;

                    projects.AddNewEntry(projectAdded);

                    // Los infos go in before positions because GetLosGUID looks each position's
                    // Phase up among them; for a project matched by GUID, los infos are only
                    // loaded, never re-extracted.
                    ExtractLosInfosIntoProject(projectAdded, project);
                    ExtractIntoPositions(projectAdded, project);

                    // Set only after extraction, so during it the project is not Updating: new
                    // positions stay Added and their instances are not marked Updated.
                    projectAdded.ProjectState = ProjectState.Added;

                    if (ProjectAdded != null)
                    {
                        ProjectAdded.Invoke(projectAdded, guid);
                    }

                }



                // Both branches stamp the current local time, formatted with the current culture.
                projectAdded.LastUpdate = DateTime.Now.ToString();
            }
        }

        /// <summary>
        /// Los infos are keyed by Name: one whose name the project already has is skipped, so among
        /// duplicates in the XML the first one wins. ProjectID is set after the entry is added.
        /// </summary>
        private void ExtractLosInfosIntoProject(Project project, XElement projectNode)
        {
            var losInfos = projectNode.Descendants("TEELosInfo")
                .Select(info => info);


            foreach (var info in losInfos)
            {
                var losInfo = new LosInfo();

                losInfo.GUID = getStringValueFromXElement(info, "Guid");
                losInfo.Name = getStringValueFromXElement(info, "Name");
                losInfo.Tag = getStringValueFromXElement(info, "Tag");
                
                if (project.LosInfos.GetLosInfoByName(losInfo.Name) == null)
                {
                    project.LosInfos.AddNewEntry(losInfo);
                    losInfo.ProjectID = project.ID;
                }
            }
        }

        /// <summary>
        /// Maps the position's Phase attribute to the GUID of the los info with that name; when
        /// there is none, or the lookup throws, each call returns a fresh GUID that matches no los
        /// info.
        /// </summary>
        private string GetLosGUID(XElement pos, Project project)
        {
            try
            {
                var phase = getStringValueFromXElement(pos,"Phase");

                LosInfo los = project.LosInfos.GetLosInfoByName(phase);
                if (los != null)
                     return los.GUID;

                return GUIDGenerator.GetNewGUID();
            }
            catch (Exception e)
            {
               return GUIDGenerator.GetNewGUID();
            }
        }

        /// <summary>
        /// Runs after all positions are merged and walks backwards so index-based deletion skips
        /// nothing. Positions with no instances are deleted whether new or old; positions still
        /// flagged old have their instances deleted before they go.
        /// </summary>
        private void SetOldPositionsDeleted(Project project)
        {
            for (int i = project.Positions.Count - 1; i >= 0; i--)
            {
                Position p = project.Positions[i];

                if (p.Instances.Count == 0)
                {
                    project.Positions.DeleteEntry(p);
                }
                else if (p.IsOldPosition)
                {
                    for (int j = p.Instances.Count - 1; j >= 0; j--)
                    {
                        p.Instances.DeleteEntry(j);
                    }

                    project.Positions.DeleteEntry(p);
                }
            }

        }

        private void ExtractIntoPositions(Project project, XElement projectNode)
        {

             // All stored positions are flagged old first; each TPositionExport whose BaseGUID
             // matches one clears the flag, and SetOldPositionsDeleted removes the rest at the
             // end.
             var positions = projectNode.Descendants("TPositionExport")
                .Select(pos => pos);

             project.Positions.Load();

             foreach (var position in project.Positions)
             {
                 position.IsOldPosition = true;
             }

            foreach (var pos in positions)
            {
                var hasChanges = false;
                Position p;

                var positionState = PositionState.Added;

                // The BaseGUID element and its Value attribute are read directly, not through
                // getStringValueFromXElement, so a position without them throws
                // NullReferenceException.
                if (project.Positions.ContainsGUID(pos.Element("BaseGUID").Attribute("Value").Value))
                {
                    p = (Position) project.Positions.GetObjectByGUID(pos.Element("BaseGUID").Attribute("Value").Value);
                    p.IsOldPosition = false;
                    p.IsNewCreated = false;
                }
                else
                {
                    p = new Position();

                    // A position new to a project being updated is marked Updated, not Added.
                    if (project.ProjectState == ProjectState.Updating)
                    {
                        positionState = PositionState.Updated;
                    }

                    p.ProjectID = project.ID;
                    p.IsOldPosition = false; 
                    p.GUID = pos.Element("BaseGUID").Attribute("Value").Value;
                    project.Positions.AddNewEntry(p);
                    p.SetParentProject(project);
                }
                // Missing attributes read as empty strings, and flags are true only for the exact
                // text "True".
                p.BaseColor = getStringValueFromXElement(pos, "BaseColor");
                p.WindowColor = getStringValueFromXElement(pos, "WindowColor");

                p.InsideView = getStringValueFromXElement(pos, "InsideView") == "True";
                p.System = getStringValueFromXElement(pos, "System");
                p.ScaleFactor = Globalization.floatParse(getStringValueFromXElement(pos, "ScaleFactor"));
                p.ImageHeight = Globalization.floatParse(getStringValueFromXElement(pos, "Height"));
                p.ImageWidth = Globalization.floatParse(getStringValueFromXElement(pos, "Width"));
                p.isDoor = getStringValueFromXElement(pos, "IsDoor") == "True";
                p.PosNo = getStringValueFromXElement(pos, "PosNo");
                p.Description = getStringValueFromXElement(pos, "ShortDescription");
                p.IsFreeCreated = getStringValueFromXElement(pos, "isFreeCad") == "True";
                p.HasAlignedProfiles = getStringValueFromXElement(pos, "HasAlignedProfiles") == "True";
                p.IsFArchedOrSlanced = getStringValueFromXElement(pos, "IsArchedOrSlanted") == "True";
                p.LosGUID = GetLosGUID(pos, project);

                // Coordinates are merged first: their change flag decides the instances' states,
                // and ExtractIntoPositionDimensions builds from the merged coordinates.
                hasChanges = ExtractIntoDimensionCoords(p, pos);

                // Counted before instance extraction so that an added, moved or deleted instance
                // also counts as a change.
                int oldCount = p.Instances.Count;

                ExtractIntoInstances(project, p, pos, hasChanges, project.ProjectState == ProjectState.Updating);

                ExtractIntoPositionDimensions(p, pos);
                ExtractIntoMountingLines(p, pos);
                ExtractIntoArticleInfos(p, pos);

                if (!hasChanges)
                {
                    hasChanges |= (oldCount != p.Instances.Count);
                }

                // Only a position that existed before (its state still Added) in an Updating
                // project becomes HasChanges; in a new project every position stays Added.
                if ((hasChanges) && (positionState == PositionState.Added) && (project.ProjectState == ProjectState.Updating))
                {
                    positionState = PositionState.HasChanges;
                }


                p.PositionState = positionState;


                // Coordinates are saved for every position, including when
                // ExtractIntoDimensionCoords left them unchanged.
                p.DimensionCoordinates.Save();

             }

            SetOldPositionsDeleted(project);
        } 


        /// <summary>
        /// Any exception, such as a missing attribute (Attribute returns null) or a null element,
        /// yields an empty string instead.
        /// </summary>
        private string getStringValueFromXElement(XElement element, string attributeName)
        {
            try
            {   
                 return element.Attribute(attributeName).Value;
            }
            catch (Exception e)
            {
               return string.Empty;
            }
        }


        private void ExtractIntoArticleInfos(Position position, XElement posNode)
        {
            var infoNodes = posNode.Descendants("TArticleInfo")
                        .Select(infos => infos);
            
            // Loaded before ClearAll so stored entries are cleared too; article infos are replaced
            // wholesale on every import.
            position.ArticleInfos.Load();

            position.ArticleInfos.ClearAll();
            
            foreach (var infoNode in infoNodes)
            {
                var a = new ArticleInfo();
                a.PositionID = position.ID;
                a.PartNo = getStringValueFromXElement(infoNode, "PartNo");
                a.InternalNo = getStringValueFromXElement(infoNode, "InternalNo");
                a.Typ = getStringValueFromXElement(infoNode, "Typ");
                a.FullNumber = getStringValueFromXElement(infoNode, "FullNumber");
                position.ArticleInfos.AddNewEntry(a);
            }
        }


        /// <summary>
        /// A mounting line's identity is Orientation, X0, Y0 and InnerView, compared with exact
        /// float equality; X1, Y1, ID and the door flag are ignored.
        /// </summary>
        private bool ContainsMountingline(List<WallSection> wallSections, WallSection wallSection)
        {
            foreach (var wSection in wallSections)
            {
                if ((wSection.Orientation == wallSection.Orientation)
                    && (wSection.X0 == wallSection.X0)
                    && (wSection.Y0 == wallSection.Y0)
                    && (wSection.InnerView == wallSection.InnerView))
                {
                    return true;
                }
            }

            return false;
        }

        public void ExtractIntoMountingLines(Position position, XElement posNode)
        {
            var mountingLines = posNode.Descendants("TMountingLine")
            .OrderByDescending(mountLines => mountLines.Attribute("Orientation").Value);

            for (int i = 0; i < position.Instances.Count; i++)
            {
                // Fresh WallSection objects are built for each instance because each carries that
                // instance's ID.
                var wallSections = new List<WallSection>();

                var instance = position.Instances[i];
                instance.WallSections.Load();

                foreach (var wall in mountingLines)
                {
                    var wallSection = new WallSection();

                    wallSection.InstanceID = instance.ID;
                    wallSection.X0 = Globalization.floatParse(getStringValueFromXElement(wall, "X0"));
                    wallSection.X1 = Globalization.floatParse(getStringValueFromXElement(wall, "X1"));
                    wallSection.Y0 = Globalization.floatParse(getStringValueFromXElement(wall, "Y0"));
                    wallSection.Y1 = Globalization.floatParse(getStringValueFromXElement(wall, "Y1"));
                    wallSection.Orientation = int.Parse(getStringValueFromXElement(wall, "Orientation"));

                    wallSection.LogiID = getStringValueFromXElement(wall, "ID").Trim();

                    wallSection.IsDoor = getStringValueFromXElement(wall, "Door") == "True";
                    wallSection.SelectedWallSection = -1;
                    wallSection.InnerView = getStringValueFromXElement(wall, "InnerView") == "True";


                    wallSections.Add(wallSection);
                }

                // When the counts differ the lists are reconciled by identity: new lines are
                // added, and stored lines absent from the XML are deleted, walking backwards.
                if (instance.WallSections.Count != wallSections.Count)
                {

                    foreach (WallSection wall in wallSections)
                    {
                        if (!ContainsMountingline(instance.WallSections, wall))
                            instance.WallSections.AddNewEntry(wall);
                    }

                    for (int k = instance.WallSections.Count - 1; k >= 0; k--)
                    {
                        if (!ContainsMountingline(wallSections, instance.WallSections[k]))
                            instance.WallSections.DeleteEntry(k);
                    }
                }
                else
                {

                    // With equal counts, stored and new sections are paired by index k and only
                    // X0, X1, Y0 and Y1 are copied; orientation, InnerView, ID and door flag of
                    // stored sections stay as they were.
                    for (int k = 0; k < instance.WallSections.Count; k++)
                    {
                        var oldWallSection = instance.WallSections[k];
                        var newWallSection = wallSections[k];

                        oldWallSection.X0 = newWallSection.X0;
                        oldWallSection.X1 = newWallSection.X1;
                        oldWallSection.Y0 = newWallSection.Y0;
                        oldWallSection.Y1 = newWallSection.Y1;

                    }
                }

                // Saved per instance, in both branches.
                instance.WallSections.Save();
            }
        }

        /// <summary>
        /// Deletes, walking backwards, every instance whose GUID is not in newGUIDs.
        /// </summary>
        private void SetOldInstancesDeleted(Position position, List<string> newGUIDs)
        {
            for (int i = position.Instances.Count - 1; i >= 0; i--)
            {
                if (!newGUIDs.Contains(position.Instances[i].GUID))
                {
                    position.Instances.DeleteEntry(i);
                }
            }
        }

        /// <summary>
        /// Returns the first position holding an instance with that GUID, or null if none does.
        /// </summary>
        private Position FindPositionByInstanceGUID(Project project, string oldGUID)
        {
            foreach (var position in project.Positions)
            {
                foreach (var instance in position.Instances)
                {
                    if (instance.GUID == oldGUID)
                    {
                        return position;
                    }
                }
            }

            return null;
        }

        private void MoveInstanceToPosition(Position position, Position oldPosition, Instance instance)
        {
			// Each position dimension is relinked to the target's coordinate matching it; when
			// there is no match, its CoordinateID is left unchanged.
			instance.ElevationId = position.ID;

            foreach (var posDim in instance.PositionDimensions)
            {
                DimensionCoordinate dimCoord = position.DimensionCoordinates.GetCoordByPositionDimension(posDim);
                if (dimCoord != null)
                    posDim.CoordinateID = dimCoord.ID;
            }

            try
            {
                // The instance folder under the target position is created if missing, and any
                // failure here is ignored.
                if (!fileSystem.DirectoryExists(position.Folder + "/" + instance.GUID))
                {
                    fileSystem.ForceDirectories(position.Folder + "/" + instance.GUID);
                }
            }
            catch (Exception e)
            {

            }

            // The instance is added to the target and saved there before it is removed from the
            // old position's collection, which is not saved here.
            position.Instances.Add(instance);

            position.Instances.Save();

            oldPosition.Instances.Remove(instance);

        }

        public void ExtractIntoInstances(Project project, Position position, XElement posNode, bool positionHasChanges, bool positionUpdate)
        {
            var instances = posNode.Descendants("TPosInstance")
                .Select(inst => inst);

            var newGUIDs = new List<string>();

            position.Instances.Load();

            foreach (var inst in instances)
            {
                Instance i;
                // GUID and OldGuid elements with a Value attribute are required here; a missing
                // one throws NullReferenceException.
                if (!position.Instances.ContainsGUID(inst.Element("GUID").Attribute("Value").Value))
                {
                    i = new Instance();
                    i.GUID = inst.Element("GUID").Attribute("Value").Value;
                    i.OldGUID = inst.Element("OldGuid").Attribute("Value").Value;
                    i.ElevationId = position.ID;
                    i.FromLogiKal = true;
                    i.InsideView = position.InsideView;

                    // OldGuid can name an instance anywhere in the project; if one is found, it is
                    // reused and the newly built instance is dropped.
                    var oldPosition = FindPositionByInstanceGUID(project, i.OldGUID);

                    Instance oldInstance = null;

                    if (oldPosition != null)
                    {
                        oldInstance = (Instance) oldPosition.Instances.GetObjectByGUID(i.OldGUID);
                    }

                    if (oldInstance != null)
                    {
                        // An instance an earlier import already moved here stays where it is.
                        if (oldPosition != position)
                        {
                            MoveInstanceToPosition(position, oldPosition, oldInstance);
                            // The position is moved to just before the old one: with [A, B, C] and
                            // an instance moved from A to C, removing C gives [A, B] and inserting
                            // at A's index 0 gives [C, A, B].
                            project.Positions.RemoveAt(project.Positions.IndexOf(position));
                            project.Positions.Insert(project.Positions.IndexOf(oldPosition), position);
                        }

                        // The reused instance keeps its stored GUID, which is the old one, so that
                        // GUID goes into newGUIDs and SetOldInstancesDeleted keeps it. On the next
                        // import the XML GUID again misses, and the OldGuid lookup finds the
                        // instance already in this position.
                        i = oldInstance;
                        i.InstanceState = positionHasChanges ? Instance.State.HasChanges : Instance.State.Unchanged;
                    }
                    else
                    {
                        position.Instances.AddNewEntry(i);
                    }

                    // In an Updating project this overrides the state set for a reused instance.
                    if (positionUpdate)
                    {
                        i.InstanceState = Instance.State.Updated;
                    }

                }
                else
                {
                    i = (Instance)position.Instances.GetObjectByGUID(inst.Element("GUID").Attribute("Value").Value);
                    // An instance already here is HasChanges only if the position's coordinates
                    // changed.
                    i.InstanceState = positionHasChanges ? Instance.State.HasChanges : Instance.State.Unchanged;
                }

                newGUIDs.Add(i.GUID);
            }

            SetOldInstancesDeleted(position, newGUIDs);
        }

        private void ExtractIntoPositionDimensions(Position position, XElement posNode)
        {
            // One dimension is built per instance for each coordinate of the position.
            foreach (var instance in position.Instances)
            {
                instance.PositionDimensions.Load();
                // Position dimensions are rebuilt on every import from the position's coordinates;
                // one whose coordinate kept its default value keeps its measured value, the others
                // start at the default value.
                var measured = instance.PositionDimensions.ToList();
                instance.PositionDimensions.ClearAllEntries();

                foreach (var dimension in position.DimensionCoordinates)
                {
                    var posDim = new PositionDimension();
                    posDim.DefaultValue = dimension.DefaultValue;
                    posDim.InstanceID = instance.ID;
                    posDim.Orientation = dimension.Orientation;
                    posDim.PartialNo = dimension.PartialNo;
					posDim.IsAutoCalced = dimension.IsAutomaticFilled;
                    // The match is the first stored dimension with the same orientation, partial
                    // number, inside view and default value. For example, a coordinate with
                    // default "1200" and a stored dimension measured at "1195" gives Value "1195";
                    // if the default became "1210", there is no match and Value is "1210".
                    var kept = measured.FirstOrDefault(d => d.Orientation == dimension.Orientation && d.PartialNo == dimension.PartialNo && d.InsideView == dimension.InsideView && d.DefaultValue == dimension.DefaultValue);
                    posDim.Value = kept != null ? kept.Value : dimension.DefaultValue;
                    // CoordinateID links the dimension to its coordinate; MoveInstanceToPosition
                    // relinks it through GetCoordByPositionDimension.
                    posDim.CoordinateID = dimension.ID;
                   posDim.Full = dimension.Full;
                   posDim.InsideView = dimension.InsideView;
                    
                    instance.PositionDimensions.AddNewEntry(posDim);
                }
            }
        }

        /// <summary>
        /// A coordinate's identity is PartialNo, Orientation, InsideView and DefaultValue; X0 to
        /// Y1, Full and the auto flag are ignored.
        /// </summary>
        private bool ContainsDimCoord(IEnumerable<DimensionCoordinate> coordinates, DimensionCoordinate coordinate)
        {
            foreach (var posCoord in coordinates)
            {
                if ((posCoord.PartialNo == coordinate.PartialNo) && (posCoord.Orientation == coordinate.Orientation) && (posCoord.InsideView == coordinate.InsideView) && (posCoord.DefaultValue == coordinate.DefaultValue))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns whether the XML coordinates differ from the stored ones in either direction;
        /// stored coordinates are replaced only then. A change confined to X0 to Y1, Full or the
        /// auto flag therefore keeps the stored coordinates.
        /// </summary>
        private bool ExtractIntoDimensionCoords(Position position, XElement posNode)
        {


            var dimCoords = posNode.Descendants("TPositionDim")
            .Select(dim => dim);

            bool hasChanges = false;

            var coordinates = new List<DimensionCoordinate>();
            position.DimensionCoordinates.Load();

            foreach (var dim in dimCoords)
            {
                var posDimCoord = new DimensionCoordinate();

                // int.Parse throws FormatException on the empty string produced by a missing
                // Orientation or PartialNo attribute.
                posDimCoord.Orientation = int.Parse(getStringValueFromXElement(dim, "Orientation"));

	posDimCoord.Full = getStringValueFromXElement(dim, "Full") == "True";
                posDimCoord.IsAutomaticFilled = getStringValueFromXElement(dim, "Auto") == "True";

                posDimCoord.PartialNo = int.Parse(getStringValueFromXElement(dim, "PartialNo"));

                posDimCoord.PositionID = position.ID;

                posDimCoord.X0 = Globalization.floatParse((getStringValueFromXElement(dim, "X0")));

	posDimCoord.X1 = Globalization.floatParse((getStringValueFromXElement(dim, "X1")));

                posDimCoord.Y0 = Globalization.floatParse((getStringValueFromXElement(dim, "Y0")));

	posDimCoord.Y1 = Globalization.floatParse((getStringValueFromXElement(dim, "Y1")));

               // The value is read with "." or "," as decimal separator, whatever the culture; if
               // parsing fails the value becomes 0 and is stored as "0".
               var value = getStringValueFromXElement(dim, "Value").Replace(",", ".");

               double exactValue;

               double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out exactValue);

                // Rounded to one decimal with banker's rounding and formatted in the current
                // culture: "1234,56" becomes 1234.6 and is stored as "1234,6" under a comma
                // culture.
                value = Math.Round(exactValue, 1).ToString();

                posDimCoord.DefaultValue = value;

                posDimCoord.InsideView = getStringValueFromXElement(dim, "InsideView") == "True";

                coordinates.Add(posDimCoord);

                // A new coordinate with no stored counterpart counts as a change.
                if (!ContainsDimCoord(position.DimensionCoordinates, posDimCoord))
                {
                    hasChanges = true;

                }
            }

            foreach (var posCoord in position.DimensionCoordinates)
            {
                // A stored coordinate that the XML no longer has also counts as a change.
                if (!ContainsDimCoord(coordinates, posCoord))
                {
                    hasChanges = true;
                }
            }
            
            if (hasChanges)
            {
                // The whole set is replaced, so every coordinate gets a new entry even when only
                // one differed.
                position.DimensionCoordinates.ClearAllEntries();

                foreach (var coord in coordinates)
                {
                    position.DimensionCoordinates.AddNewEntry(coord);
                }
            }

            return hasChanges;

        }

        /// <summary>
        /// Assigns a Level to each coordinate within its orientation and inside-view group;
        /// coordinates are grouped there by PartialNo.
        /// </summary>
        public static void FixPartialDimensionSpaces(DimensionCoordinates coordinates)
        {
            var horizontalCoordinates = new List<DimensionCoordinate>();
            var verticalCoordinates = new List<DimensionCoordinate>();

            foreach (var dimCoord in coordinates)
            {
                if (dimCoord.PartialNo != 0)
                {
                    if (dimCoord.Orientation == 1)
                        horizontalCoordinates.Add(dimCoord);
                    else
                        verticalCoordinates.Add(dimCoord);
                }
            }


            var groups = coordinates.GroupBy(arg => arg.Orientation);
            foreach (var group in groups)
            {
                var insideGroups = group.GroupBy(arg => arg.InsideView);

                foreach (var insideGroup in insideGroups)
                {

                    var sub =
                        insideGroup.GroupBy(x => x.PartialNo).ToList();

                    // Every coordinate after the first of its partial-number group gets level 2,
                    // and the first of each group gets level 1.
                    var lastDims = sub.SelectMany(group2 => group2.Skip(1));
                    var firstDims = sub.Select(group3 => group3.First());

                    int level = 2;
                    foreach (var lastDim in lastDims)
                    {
                        lastDim.Level = level;
                    }

                    foreach (var firstDim in firstDims)
                    {
                        firstDim.Level = 1;
                        // The first coordinate with partial number 0 is placed above the rest.
                        // With partial 0 holding two coordinates and partials 1 and 2 one each,
                        // one coordinate is an extra and there are three groups, so its level is 1
                        // + 2 = 3; a single partial-0 coordinate alone gets 0 + 1 = 1.
                        if (firstDim.PartialNo == 0)
                        {
                            firstDim.Level = lastDims.Count() + (firstDims.Count() > 1 ? 2 : 1);
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
