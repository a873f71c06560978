/*
 * Keeps one door or window wall section's list of measures in step with a layout of coordinate
 * groups, and works out a missing measure from the known ones. The constructor picks a layout,
 * builds one measure per coordinate and maps each coordinate to its measure in MeasureCoords. Each
 * later change rebuilds that list and map, then raises NeedsRefresh. Calculate reads that map,
 * solves groups with GroupID 0, raises OnError and OnWarning, and saves the details. Snapshots of
 * the Top, Middle and Bottom states let a section move between indicator states and get back
 * values entered earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.API
{
    public class WallSectionLogic  
    {
        /// <summary>
        /// Raised after the section's measures or settings change.
        /// </summary>
        public event Action NeedsRefresh;

        /// <summary>
        /// Raised with the error flag: false after details are rebuilt, and Calculate's result
        /// after each calculation.
        /// </summary>
        public event Action<bool> OnError;
        /// <summary>
        /// Raised by Calculate, when warnings are requested, with a shortfall message.
        /// </summary>
        public event Action<string> OnWarning;

        /// <summary>
        /// Used only by SetAllML and RemoveAllML, so it must be set before either is called.
        /// </summary>
        public WallSectionsLogic ParentLogic;
        /// <summary>
        /// Steps run in a set order. A section with no selection (-1) gets a default first, because
        /// SetGroups indexes with SelectedWallSection - 1. IsBock is computed only after _instance
        /// is read, so SetGroups and CreateMeasureCoordsDictionary run again at the end, letting
        /// the map skip element measures once IsBock is known.
        /// </summary>
        public WallSectionLogic(WallSection wallSection)
        {
            WallSection = wallSection;
            if (WallSection.SelectedWallSection == -1)
            {
                SetDefaultSection();
            }
            else
            {
                if (WallSection.Details.Count == 0)
                {
                    RenewDetails();
                }   
            }

            // No handler can be attached while the constructor is still running, so this call
            // reaches one only through code outside this class.
            if (OnError != null)
                OnError(false);

            _instance = ProjectsProvider.Instance.GetCurrentInstance();

            IsBock = CheckIsBock();

            SetGroups();

            CreateMeasureCoordsDictionary();

        }

        public WallSection WallSection { get; internal set; }

        public Groups Groups { get; internal set; }

        public bool IsBock { get; internal set; }

       

        /// <summary>
        /// Drops the references so the section can be released. After this, any member that reads
        /// WallSection or Groups dereferences null.
        /// </summary>
        public void CleanUp()
        {
            Groups = null;
            WallSection = null;
            ParentLogic = null;
        }

        /// <summary>
        /// Returns false only when exactly two inner-view wall sections exist and their Orientation
        /// values differ. Zero, one or three or more such sections, or two with the same
        /// Orientation, all give true.
        /// </summary>
        private bool CheckIsBock()
        {
            var sections = _instance.WallSections.Where(x => x.InnerView).ToList();
            if (sections.Count == 2)
            {
                if (sections[0].Orientation != sections[1].Orientation)
                {
                    return false;
                }
            }
            return true;
        }

     

       
        /// <summary>
        /// Rebuilds the measure list from the current layout. Values restore only when
        /// restoreValues is true and IsMeterLevel is set; otherwise all three snapshots are
        /// dropped. The list then saves and errors clear.
        /// </summary>
        internal void RenewDetails(bool restoreValues=false)
        {
            SetGroups();
            // Entries are removed from the end backward, so each deletion leaves the indexes still
            // to visit unchanged.
            for (int i = WallSection.Details.Count - 1; i >= 0; i--)
            {
                WallSection.Details.DeleteEntry(WallSection.Details[i]);
            }
            WallSection.Details.Clear();

            for (var groupId = 0; groupId < Groups.ContentGroups.Count; groupId++)
            {

                for (var corId = 0; corId < Groups.ContentGroups[groupId].ContentCoordData.Count; corId++)
                {
                    var cordData = Groups.ContentGroups[groupId].ContentCoordData[corId];
                    if (cordData == null)
                        continue;
                    // Deep measures get no stored entry, so CreateMeasureCoordsDictionary maps
                    // them to null.
                    if (cordData.IsDeepMeasure)
                        continue;

                    var data = new WallSectionMeasure();

                    data.WallSectionID = WallSection.ID;
                    data.IsElement = cordData.IsElementMeasure;
                    data.LocationID = cordData.LocationIdentifier;
                    data.IsAutoCalced = false;
                    data.IsDefault = cordData.IsDefault;
                    data.StartX = cordData.Start.X;
                    data.StartY = cordData.Start.Y;
                    data.EndX = cordData.End.X;
                    data.EndY = cordData.End.Y;
                    data.PartialNo = cordData.PartialNo;

                    WallSection.Details.AddNewEntry(data);
                    // Points is set after AddNewEntry. Element measures get 0 and every other
                    // measure gets 1.
                    if (cordData.IsElementMeasure)
                        data.Points = 0;
                    else
                        data.Points = 1;
                    
                }
            }
            CreateMeasureCoordsDictionary();
            if (restoreValues == true)
            {
                RestoreValues();
            }
            else
            {
                detailsBottom = null;
                detailsMiddle = null;
                detailsTop = null;
            }
            ProjectsProvider.Instance.GetCurrentInstance().WallSections.Save();

            if (OnError != null)
                OnError(false);
           
        }
        /// <summary>
        /// Copies Value, IsAutoCalced and Comment by index from the snapshot for the current
        /// IndicatorState. This relies on the rebuilt list having the same order as the snapshot
        /// and no more entries than it.
        /// </summary>
        private void RestoreValues()
        {
            if (WallSection.IsMeterLevel)
            {
                switch (WallSection.IndicatorState)
                {
                    case IndicatorState.Top:
                        if (detailsTop != null)
                            for (var i = 0; i < WallSection.Details.Count; i++)
                            {
                                WallSection.Details[i].Value = detailsTop[i].Value;
                                WallSection.Details[i].IsAutoCalced = detailsTop[i].IsAutoCalced;
                                WallSection.Details[i].Comment = detailsTop[i].Comment;
                            }
                        break;
                    case IndicatorState.Middle:
                        if (detailsMiddle != null)
                            for (var i = 0; i < WallSection.Details.Count; i++)
                            {
                                WallSection.Details[i].Value = detailsMiddle[i].Value;
                                WallSection.Details[i].IsAutoCalced = detailsMiddle[i].IsAutoCalced;
                                WallSection.Details[i].Comment = detailsMiddle[i].Comment;
                            }
                        break;
                    case IndicatorState.Bottom:
                        if (detailsBottom != null)
                            for (var i = 0; i < WallSection.Details.Count; i++)
                            {
                                WallSection.Details[i].Value = detailsBottom[i].Value;
                                WallSection.Details[i].IsAutoCalced = detailsBottom[i].IsAutoCalced;
                                WallSection.Details[i].Comment = detailsBottom[i].Comment;
                            }
                    break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Maps each coordinate to the first detail whose LocationID equals its LocationIdentifier,
        /// or to null if none matches. When IsBock is true, element measures are left out.
        /// Dictionary.Add throws if the same key appears twice.
        /// </summary>
        private void CreateMeasureCoordsDictionary()
        {
            MeasureCoords = new Dictionary<SingleCordData,  WallSectionMeasure>();
            foreach (var group in Groups.ContentGroups)
            {
                foreach (var itemCoord in group.ContentCoordData)
                {
                    if (IsBock && itemCoord.IsElementMeasure)
                    {
                        continue;
                    }
                    var result = WallSection.Details.Where(x => x.LocationID == itemCoord.LocationIdentifier).ToList();

                    var measure = result.FirstOrDefault();

                    MeasureCoords.Add(itemCoord, measure);
                }
            }
        }

        /// <summary>
        /// The layout comes from wsdml when IsMeterLevel is set and from wsd otherwise. Door or
        /// window picks the wall type, SelectedWallSection picks the entry, and Top picks the top
        /// or bottom groups. A selection of 1 reads index 0.
        /// </summary>
        private void SetGroups()
        {
            var wsd = WallSection.IsMeterLevel ? ProjectsProvider.Instance.wsdml : ProjectsProvider.Instance.wsd;

            var wallType = WallSection.IsDoor ? wsd.WallType.Door : wsd.WallType.Window;
            //Wandtypen beginnen mit 1
            var sections = wallType[WallSection.SelectedWallSection - 1];
            Groups = WallSection.Top ? sections.Top : sections.Bottom;
        }

        public Dictionary<SingleCordData, WallSectionMeasure> MeasureCoords { get; internal set; }

        /// <summary>
        /// The first door section and the first window section become shared defaults on
        /// ProjectsProvider. Later sections of the same kind copy the selection those objects hold
        /// when the later section is created. Orientation 1 always clears IsMeterLevel, and other
        /// orientations use the global DefaultIsMeterLevel.
        /// </summary>
        private void SetDefaultSection()
        {
            if (WallSection.IsDoor)
            {
                if (ProjectsProvider.Instance.DefaultWallSectionTypeForDoor != null)
                {
                    WallSection.SelectedWallSection = ProjectsProvider.Instance.DefaultWallSectionTypeForDoor.SelectedWallSection;
                    WallSection.IsMeterLevel = (WallSection.Orientation == 1) ? false : ProjectsProvider.Instance.DefaultIsMeterLevel;
                    WallSection.IndicatorState = IndicatorState.Middle;
                }
                else
                {
                    WallSection.SelectedWallSection = 1;
                    WallSection.IsMeterLevel = (WallSection.Orientation == 1) ? false : ProjectsProvider.Instance.DefaultIsMeterLevel;
                    WallSection.IndicatorState = IndicatorState.Middle;
                    ProjectsProvider.Instance.DefaultWallSectionTypeForDoor = WallSection;
                }
            }
            else
            {
                if (ProjectsProvider.Instance.DefaultWallSectionTypeForWindow != null)
                {
                    WallSection.SelectedWallSection = ProjectsProvider.Instance.DefaultWallSectionTypeForWindow.SelectedWallSection;
                    WallSection.IsMeterLevel = (WallSection.Orientation == 1) ? false : ProjectsProvider.Instance.DefaultIsMeterLevel;
                    WallSection.IndicatorState = IndicatorState.Middle;
                }
                else
                {
                    WallSection.SelectedWallSection = 1;
                    WallSection.IsMeterLevel = (WallSection.Orientation == 1) ? false : ProjectsProvider.Instance.DefaultIsMeterLevel;
                    WallSection.IndicatorState = IndicatorState.Middle;
                    ProjectsProvider.Instance.DefaultWallSectionTypeForWindow = WallSection;
                }
            }
            RenewDetails();

            if (NeedsRefresh != null)
                NeedsRefresh();

            
        }

        #region Changing ML Position
        
        /// <summary>
        /// Does nothing if the state is unchanged. Otherwise it snapshots the current details under
        /// the old state, switches state, and rebuilds with restore. For example, going Middle to
        /// Top saves detailsMiddle, then copies in detailsTop if Top was visited before.
        /// </summary>
        public void ChangeMLPosition(IndicatorState indicatorState)
        {
            if (WallSection.IndicatorState != indicatorState)
            {
                switch (WallSection.IndicatorState)
                {
                    case IndicatorState.Top:
                        detailsTop = new WallSectionMeasure[ WallSection.Details.Count];
                        WallSection.Details.CopyTo(detailsTop);
                        break;
                    case IndicatorState.Middle:
                        detailsMiddle = new WallSectionMeasure[WallSection.Details.Count];
                        WallSection.Details.CopyTo(detailsMiddle);
                        break;
                    case IndicatorState.Bottom:
                        detailsBottom = new WallSectionMeasure[WallSection.Details.Count];
                        WallSection.Details.CopyTo(detailsBottom);
                        break;
                    default:
                        break;
                }

                // IsMeterLevel must be true before RenewDetails(true), because RestoreValues does
                // nothing without it and SetGroups picks the wsdml layout only when it is set.
                WallSection.IsMeterLevel = true;
                WallSection.IndicatorState = indicatorState;
                RenewDetails(true);

                if (NeedsRefresh != null)
                    NeedsRefresh();
            }
        }

        public void SetAllML()
        {
            ParentLogic.SetML();
        }

        /// <summary>
        /// Acts only on Orientation 2 sections that are not yet IsMeterLevel. It starts them at
        /// Middle with fresh details and sets the global default, so later new sections pick up
        /// IsMeterLevel too.
        /// </summary>
        public void SetML()
        {
            if (WallSection.Orientation == 2)
                if (!WallSection.IsMeterLevel)
                {

                    WallSection.IsMeterLevel = true;
                    WallSection.IndicatorState = IndicatorState.Middle;
                    RenewDetails();
                    ProjectsProvider.Instance.DefaultIsMeterLevel = true;
                    if (NeedsRefresh != null)
                        NeedsRefresh();
                }

        }

        public void RemoveAllML()
        {
            ParentLogic.RemoveML();
        }
        
        /// <summary>
        /// Clears IsMeterLevel and rebuilds details from the wsd layout. The global
        /// DefaultIsMeterLevel is left as it is.
        /// </summary>
        public void RemoveML()
        {

            if (WallSection.IsMeterLevel)
            {

                WallSection.IsMeterLevel = false;
                RenewDetails();

                if (NeedsRefresh != null)
                    NeedsRefresh();
            }
        }
        #endregion


        /// <summary>
        /// Every coordinate in a GroupID 0 group must be a key in MeasureCoords with a non-null
        /// measure, since each one is read through the indexer. Values are strings, and "?" marks
        /// an unknown.
        /// </summary>
        public void Calculate(bool withWarnings=false)
        {
            bool hasError = false;
            string message = string.Empty;
            foreach (var group in Groups.ContentGroups.Where(x => x.GroupID == 0))
            {
                // changableCoord is the group's whole measure, against which the other coordinates
                // are summed.
                SingleCordData changableCoord = null;
                SingleCordData autocalcCoord = null;
                //Nur oben bewegliche Koordinaten, wenn ML auf oben gesetzt ist.
                if (WallSection.Orientation == 2 && WallSection.IsMeterLevel)
                {
                    switch (WallSection.IndicatorState)
                    {
                        // With IsMeterLevel on Orientation 2, the state picks the whole: Top uses
                        // the Start flexible coordinate, Bottom the End one, and Middle the full
                        // measure.
                        case IndicatorState.Top:
                            changableCoord =  group.ContentCoordData.Where(x => x.FlexCordState == FlexibleCoordState.Start).ToList().FirstOrDefault();
                            break;
                        case IndicatorState.Middle:
                            changableCoord = group.ContentCoordData.Where(x => x.FullMeasure == true).ToList().FirstOrDefault();
                            break;
                        case IndicatorState.Bottom:
                            changableCoord = group.ContentCoordData.Where(x => x.FlexCordState == FlexibleCoordState.End).ToList().FirstOrDefault();
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    changableCoord = group.ContentCoordData.Where(x => x.FullMeasure == true).ToList().FirstOrDefault();
                }

                // Earlier auto-calculated values count as unknown, so they are worked out again
                // from the current inputs each time.
                if (group.ContentCoordData.Where(x => MeasureCoords[x].IsAutoCalced || MeasureCoords[x].Value == "?").Count() == 1) 
                {
                    float sign = 1;
                    float result = 0f;
                    foreach (var Coord in group.ContentCoordData)
                    {
                        if ((MeasureCoords[Coord].Value != "?") && (!MeasureCoords[Coord].IsAutoCalced))
                        {
                            float d = Globalization.floatParse(MeasureCoords[Coord].Value);
                            // This lookup assumes a whole was found; if no coordinate matched,
                            // changableCoord is null.
                            if (Coord.LocationIdentifier == changableCoord.LocationIdentifier)
                            {
                                sign = -1;
                                result -= d;
                            }
                            else
                            {
                                result += d;
                            }
                        }
                        else
                        {
                            autocalcCoord = Coord;
                        }
                        // Each auto value goes back to "?" and its flag clears, so only the newly
                        // calculated value stays marked.
                        if (MeasureCoords[Coord].IsAutoCalced)
                        {
                            MeasureCoords[Coord].Value = "?";
                        }
                        MeasureCoords[Coord].IsAutoCalced = false;
                    }
                    // The changeable measure is the whole, the rest are parts. If the whole is
                    // known, result = parts - whole and sign = -1, so the missing part is
                    // whole - parts; e.g. whole 2000, parts 800 and 700 give result -500 and the
                    // missing part 500. If the whole is missing, sign stays 1 and it becomes
                    // the sum of the parts. A negative answer means the values contradict each
                    // other and is flagged instead of stored.
                    if (sign * result >= 0)
                    {
                        MeasureCoords[autocalcCoord].Value = (sign * result).ToString();
                        MeasureCoords[autocalcCoord].IsAutoCalced = true;
                    }
                    else
                    {
                        hasError = true;
                    }
                }
                else
                {
                    // With zero or two or more unknowns nothing is solved. Auto values go back to
                    // "?", and result becomes whole minus the known parts.
                    foreach (var Coord in group.ContentCoordData)
                    {
                        if (MeasureCoords[Coord].IsAutoCalced)
                        {
                            MeasureCoords[Coord].Value = "?";
                        }
                        MeasureCoords[Coord].IsAutoCalced = false;
                    }
                    float result = 0;
                    foreach (var Coord in group.ContentCoordData)
                    {
                        if (MeasureCoords[Coord].Value != "?")
                        {
                            if (Coord == changableCoord)
                            {
                                result += Globalization.floatParse(MeasureCoords[Coord].Value);
                            }
                            else
                            {
                                result -= Globalization.floatParse(MeasureCoords[Coord].Value);
                            }
                        }
                    }
                    // A negative result with a known whole means the parts exceed it. For example,
                    // a whole of 1000 with parts 600 and 500 gives result -100.
                    if (result < 0 && MeasureCoords[changableCoord].Value != "?")
                    {
                        hasError = true;
                    }
                    // When every value is known, the parts must add up to the whole. For example,
                    // 2000 against 800 and 700 leaves 500 and is flagged.
                    if ((group.ContentCoordData.Where(x => MeasureCoords[x].IsAutoCalced || MeasureCoords[x].Value == "?").ToList().Count == 0) && (result != 0))
                    {
                        hasError = true;
                    }
                }
            }

            // Warnings are checked over all groups, not only GroupID 0. Each group compares its
            // first full, non-deep measure with PositionDimension. A later shortfall replaces an
            // earlier message, so only the last one is reported.
            if (withWarnings && !IsBock)
            {
                foreach (var group in Groups.ContentGroups)
	            {
                    var groupCoords = group.ContentCoordData.Where(x => x.FullMeasure && x.IsDeepMeasure == false);
                    if (groupCoords.Count() > 0)
                    {
                        var value = MeasureCoords[ groupCoords.ToList().FirstOrDefault()].Value;
                        if (value != "?")
                        {
                            var parsed = Globalization.floatParse(value);
                            var parsedPos = Globalization.floatParse(PositionDimension);
                            if (parsed < parsedPos)
                            {
                                // The message carries the shortfall: a total of 1800 against a
                                // position dimension of 2000 passes "200".
                                message = Framework.Translation.GlobalTranslation.Instance.Tx("Das Gesamtmaß unterschreitet das Elementmaß um #1", 500, 600, new string[] { (parsedPos - parsed).ToString() });
                            }
                        }
                    }
	            }
            }
            if (withWarnings && OnWarning != null && message != string.Empty)
            {
                OnWarning (message);

            }
            if (OnError != null)
                OnError(hasError);

            if (NeedsRefresh != null)
                NeedsRefresh();

            // Details save after the events are raised, so handlers see the values before they are
            // written.
            WallSection.Details.Save();
        }

        /// <summary>
        /// A value2 of 0 means a single value goes to one default coordinate. Otherwise two values
        /// are spread over two default coordinates.
        /// </summary>
        internal void SetDefaultValues(MeasureDirection direction, float value1, float value2)
        {
            if (value2 == 0)
            {
                SingleCordData defaultCoord = null;
                if (WallSection.Orientation == 2 && WallSection.IsMeterLevel)
                {
                    // On Orientation 2 with IsMeterLevel, Up selects the default with End state
                    // and Down selects Start. Any other direction keeps None.
                    FlexibleCoordState flexState = FlexibleCoordState.None;
                    switch (direction)
                    {
                        case MeasureDirection.Up:
                            flexState = FlexibleCoordState.End;
                            break;
                        case MeasureDirection.Down:
                            flexState = FlexibleCoordState.Start;
                            break;
                        default:
                            break;
                    }
                    defaultCoord = MeasureCoords.Keys.Where(x => x.IsDefault && x.FlexCordState == flexState).ToList().FirstOrDefault();
                }
                else
                {
                    defaultCoord = MeasureCoords.Keys.Where(x => x.IsDefault).ToList().FirstOrDefault();
                }
                SetValue(value1.ToString(), MeasureCoords[defaultCoord]);
            }
            else
            {
                SingleCordData defaultCoordBottom = null;
                SingleCordData defaultCoordUp = null;
                // The larger value always goes to defaultCoordBottom. For example, value1 900 and
                // value2 1200 give 1200 to bottom and 900 to up.
                var dValue1 = Math.Max(value1, value2);
                var dValue2 = Math.Min(value1, value2);
                // Only Top and Bottom choose coordinates, and each maps the two default
                // coordinates to opposite flex states. In any other state both stay null when the
                // map is indexed.
                switch (WallSection.IndicatorState)
                {
                    case IndicatorState.Top:
                        defaultCoordBottom = MeasureCoords.Keys.Where(x => x.IsDefault && x.FlexCordState == FlexibleCoordState.Start).ToList().FirstOrDefault();
                        defaultCoordUp = MeasureCoords.Keys.Where(x => x.IsDefault && x.FlexCordState == FlexibleCoordState.End).ToList().FirstOrDefault();
                        break;
                    case IndicatorState.Bottom:
                        defaultCoordBottom = MeasureCoords.Keys.Where(x => x.IsDefault && x.FlexCordState == FlexibleCoordState.End).ToList().FirstOrDefault();
                        defaultCoordUp = MeasureCoords.Keys.Where(x => x.IsDefault && x.FlexCordState == FlexibleCoordState.Start).ToList().FirstOrDefault();
                        break;
                    default:
                        break;
                }
                SetValues(dValue1.ToString(), MeasureCoords[defaultCoordBottom],dValue2.ToString(), MeasureCoords[defaultCoordUp]);
            }
        }

        /// <summary>
        /// Both values are written before one Calculate, so the calculation sees them together; the
        /// project is then marked changed.
        /// </summary>
        internal void SetValues(string value1, WallSectionMeasure detail1, string value2, WallSectionMeasure detail2)
        {
            detail1.Value = value1;
            detail2.Value = value2;
            Calculate(true);
            ProjectsProvider.Instance.SetHasChanges(true);
        }

        /// <summary>
        /// Writes the value, then recalculates with warnings so auto values, error and warning
        /// events follow the new input before the project is marked changed.
        /// </summary>
        public void SetValue(string value, WallSectionMeasure detail)
        {
            detail.Value = value;
            Calculate(true);
            ProjectsProvider.Instance.SetHasChanges(true);


        }

        /// <summary>
        /// Returns the first full position dimension for this section's orientation whose
        /// InsideView matches the instance. A matching entry must exist, because FirstOrDefault's
        /// result is read without a null check.
        /// </summary>
        public string PositionDimension
        {
            get
            {
                var result = _instance.PositionDimensions.Where(x => x.Orientation == WallSection.Orientation && x.Full && x.InsideView == _instance.InsideView).ToList();

                return result.FirstOrDefault().Value;
            }
            
        }
        /// <summary>
        /// Captured once in the constructor and read by CheckIsBock and PositionDimension.
        /// </summary>
        private readonly Instance _instance;

        /// <summary>
        /// Snapshots of the details taken when leaving an indicator state, and used by
        /// RestoreValues on return. A plain rebuild without restore clears all three.
        /// </summary>
        private WallSectionMeasure[] detailsTop;
        private WallSectionMeasure[] detailsMiddle;
        private WallSectionMeasure[] detailsBottom;
         
    }
}
