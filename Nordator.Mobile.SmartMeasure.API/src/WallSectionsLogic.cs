/*
 * Keeps wall sections with one WallSectionLogic per section at the same index. It turns Bluetooth
 * meter readings into default values for a pair of sections. The constructor subscribes to
 * readings, and a small state machine in lastValue and secoundValue decides which section a
 * reading feeds. SetWallSections must run before lookup, meter-level and refresh calls, since they
 * read the lists it builds. Section changes and meter-level switches also update ProjectsProvider
 * defaults.
 */
using Nordator.Mobile.SmartMeasure.Data;
using System;
using System.Collections.Generic;
using Xamarin;
using Nordator.Framework.Translation;

namespace Nordator.Mobile.SmartMeasure.API
{
    public class WallSectionsLogic
    {

        #region Fields

        /// <summary>
        /// Same list object the caller passed to SetWallSections, so CleanUp empties the caller's
        /// list in place.
        /// </summary>
        private List<WallSection> _wallSections;

        /// <summary>
        /// Attached in the constructor and detached only by UnsubscribeMeasurements.
        /// </summary>
        IBluetoothLE BtInterface;

        /// <summary>
        /// Reading waiting to be applied; 0 means none is stored, so a real reading of 0 cannot be
        /// held.
        /// </summary>
        float lastValue;

        /// <summary>
        /// Value parked by the first step of a meter-level two-step measure; 0 means no first step
        /// is pending.
        /// </summary>
        float secoundValue;
        #endregion

        #region Properties

        public List<WallSection> WallSections
        {
            get
            {
                return _wallSections;
            }
            internal set
            {
                _wallSections = value;
            }
        }

        /// <summary>
        /// Entry i belongs to WallSections[i].
        /// </summary>
        public List<WallSectionLogic> WallSectionLogics { get; internal set; }
        #endregion

        #region Events
        public event Action NeedsRefresh;

        public event Action<int> OnMeasureReceived;

        public event Action<string> OnFirstMeasureReceived;

        public event Action OnSecoundMeasureReceived;

        #endregion

        #region Constructors
        public WallSectionsLogic(IBluetoothLE btInterface)
        {
            this.BtInterface = btInterface;

            this.SubscribeMeasurements();
        }
        #endregion

        #region Methods
        /// <summary>
        /// A section missing from the list gives index -1, and indexing with -1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public WallSectionLogic GetLogicForSection(WallSection wallSection)
        {
            var index = this.WallSections.IndexOf(wallSection);

            return this.WallSectionLogics[index];
        }

        /// <summary>
        /// Each call adds the handler once more, so a second call without unsubscribing makes every
        /// reading handled twice.
        /// </summary>
        public void SubscribeMeasurements()
        {
            this.BtInterface.OnReceiveMeasurement += BtInterface_OnReceiveMeasurement;
        }

        public void UnsubscribeMeasurements()
        {
            this.BtInterface.OnReceiveMeasurement -= BtInterface_OnReceiveMeasurement;
        }

        /// <summary>
        /// Cleans up each section logic from last to first, then empties both lists; the Bluetooth
        /// subscription stays attached.
        /// </summary>
        public void CleanUp()
        {
            if (this.WallSections != null)
            {
                this.WallSections.Clear();
            }

            if (this.WallSectionLogics != null)
            {
                for (int i = this.WallSectionLogics.Count - 1; i >= 0; i--)
                {
                    this.WallSectionLogics[i].CleanUp();
                }
                this.WallSectionLogics.Clear();
            }
        }

        /// <summary>
        /// Builds a new logic per section in list order, each linked back through ParentLogic; a
        /// null list throws in the foreach.
        /// </summary>
        public void SetWallSections(List<WallSection> wallSections)
        {
            this.WallSections = wallSections;

            if (this.WallSectionLogics != null)
            {
                this.WallSectionLogics.Clear();
            }

            this.WallSectionLogics = new List<WallSectionLogic>();

            foreach (var wsection in this.WallSections)
            {
                var sectionLogic = new WallSectionLogic(wsection);

                sectionLogic.ParentLogic = this;

                this.WallSectionLogics.Add(sectionLogic);
            }
        }

        /// <summary>
        /// Sorts the inclination by fractions of π: Front between -π/4 and π/4, Up between π/4 and
        /// 3π/4, Down between -3π/4 and -π/4, Back beyond ±3π/4 up to and including ±π. The bounds
        /// are strict, so ±π/4, ±3π/4 and values outside [-π, π] give None; e.g. 1.0 lies between
        /// 0.785 and 2.356 and gives Up.
        /// </summary>
        private MeasureDirection GetDirection(float inclination) 
        {
            var axis = MeasureDirection.None;
            // Without this check, 0 would fall into the Front range.
            if(inclination == 0) 
            {
                return axis;
            }
            if(inclination < Math.PI * 0.25 && inclination > Math.PI * -0.25)
            {
                axis = MeasureDirection.Front;
            }

            if(inclination > Math.PI * 0.75 && inclination <= Math.PI) 
            {
                axis = MeasureDirection.Back;
            }

            if(inclination >= -Math.PI && inclination < -Math.PI * 0.75) 
            {
                axis = MeasureDirection.Back;             
            }

      
            if(inclination < Math.PI * 0.75 && inclination > Math.PI * 0.25) 
            {
                axis = MeasureDirection.Up;
            }

            if(inclination > -(Math.PI * 0.75) && inclination < -(Math.PI * 0.25)) 
            {
                axis = MeasureDirection.Down;                
            }

            return axis;
        }

        /// <summary>
        /// Sets the global default first, then every section; throws while WallSectionLogics is
        /// null.
        /// </summary>
        public void SetML()
        {
            ProjectsProvider.Instance.DefaultIsMeterLevel = true;
            foreach (var section in this.WallSectionLogics)
            {
                section.SetML();
            }
        }

        /// <summary>
        /// Mirrors SetML with the default and every section switched off, under the same
        /// precondition.
        /// </summary>
        public void RemoveML()
        {
            ProjectsProvider.Instance.DefaultIsMeterLevel = false;
            foreach (var section in this.WallSectionLogics)
            {
                section.RemoveML();
            }
        }
        #endregion

        /// <summary>
        /// Acts only when there are exactly two sections with different Orientation. A reading is
        /// stored, and the next one's direction picks the target, while its own value is dropped.
        /// E.g. 2.5 arrives, then 3.1 at 0.1 rad: the Front section gets 2.5 with 0 as second
        /// value, and both fields reset.
        /// </summary>
        private void BtInterface_OnReceiveMeasurement(float value, float inclination)
        {
            // WallSections is null until SetWallSections runs; a reading before then is ignored.
            if(this.WallSections != null && this.WallSections.Count == 2 && this.WallSections[0].Orientation != this.WallSections[1].Orientation) 
            {
                MeasureDirection direction = GetDirection(inclination);
                // The section with Orientation 1 takes Front/Back readings and the other takes
                // Up/Down; e.g. orientations (2,1) give fId 1 and bId 0.
                var fId = this.WallSections[0].Orientation == 1 ? 0 : 1;
                var bId = this.WallSections[0].Orientation == 1 ? 1 : 0;

                if(this.lastValue != 0 && direction != MeasureDirection.None) 
                {
                    if(direction == MeasureDirection.Front || direction == MeasureDirection.Back) 
                    {                    
                        if(this.secoundValue == 0) 
                        {
                            if(OnMeasureReceived != null)
                            {
                                this.OnMeasureReceived(fId);
                            }

                            this.SetDefaultValues(fId, direction);

                            this.lastValue = 0;
                            this.secoundValue = 0;
                        }

                        // Returns even while a second value is pending, so a Front/Back reading
                        // then changes nothing and lastValue is kept.
                        return ;
                    }

                    if(direction == MeasureDirection.Up || direction == MeasureDirection.Down) 
                    {
                        // Without meter level, the back section takes a single reading; the blocks
                        // below all require IsMeterLevel, so they do nothing here.
                        if(!this.WallSections[bId].IsMeterLevel) 
                        {
                            if(this.secoundValue == 0) 
                            {
                                if(OnMeasureReceived != null)
                                {
                                    this.OnMeasureReceived(bId);
                                }

                                this.SetDefaultValues(bId, direction);

                                this.lastValue = 0;
                                this.secoundValue = 0;
                            }
                        }
                    }

                    // With meter level on, a level in the middle takes a single reading, like the
                    // case without meter level.
                    if(direction == MeasureDirection.Up &&
                       this.WallSections[bId].IsMeterLevel &&
                        this.WallSections[bId].IndicatorState == IndicatorState.Middle &&
                       this.secoundValue == 0) 
                    {
                        if(OnMeasureReceived != null)
                        {
                            this.OnMeasureReceived(bId);
                        }

                        this.SetDefaultValues(bId, direction);

                        this.lastValue = 0;
                        this.secoundValue = 0;
                    }

                    // Meter-level combinations not matched here or below, such as Down with the
                    // level at Bottom, leave lastValue stored until a matching reading arrives.
                    if (direction == MeasureDirection.Down && 
                        this.WallSections[bId].IsMeterLevel && 
                        this.WallSections[bId].IndicatorState == IndicatorState.Middle &&
                        this.secoundValue == 0)
                    {
                        if (OnMeasureReceived != null)
                        {
                            this.OnMeasureReceived(bId);
                        }

                        this.SetDefaultValues(bId, direction);


                        this.lastValue = 0;
                        this.secoundValue = 0;
                    }

                    // Meter-level two-step case (level at the bottom, both readings up; at the top,
                    // both down): the first pass moves lastValue into secoundValue and waits; the
                    // second pass applies both values to the back section.
                    if ((direction == MeasureDirection.Up &&
                        this.WallSections[bId].IsMeterLevel &&
                        this.WallSections[bId].IndicatorState == IndicatorState.Bottom)
                        ||
                        (direction == MeasureDirection.Down && 
                        this.WallSections[bId].IsMeterLevel && 
                        this.WallSections[bId].IndicatorState == IndicatorState.Top))
                    {

                        // On the second pass, lastValue holds the reading stored since the first
                        // step and secoundValue the earlier one; SetDefaultValues reads both
                        // before they are zeroed.
                        if (this.secoundValue != 0)
                        {
                            if (this.OnSecoundMeasureReceived != null)
                            {
                                this.OnSecoundMeasureReceived();
                            }

                            if(OnMeasureReceived != null)
                            {
                                this.OnMeasureReceived(bId);
                            }

                            this.SetDefaultValues(bId, direction);

                            this.secoundValue = 0;

                            this.lastValue = 0;

                            return;
                        }

                        if(this.OnFirstMeasureReceived != null) 
                        {
                            this.OnFirstMeasureReceived(GlobalTranslation.Instance.Tx("Nächstes maß erwarten...", 500, 663));
                        }

                        // E.g. with 1.2 stored, an Up reading with the level at Bottom parks 1.2
                        // here; then 0.8 is stored, and a second Up sends 0.8 and 1.2 to the back
                        // section.
                        this.secoundValue = lastValue;
                        this.lastValue = 0;
                    }
                }
                else
                {
                    // Also reached with a value already stored when the direction is None, so that
                    // reading replaces the stored value instead of applying it.
                    this.lastValue = value;
                }
            }
        }

        /// <summary>
        /// Drops stored and parked values, so the next reading starts a new measure.
        /// </summary>
        public void CancelMeasureProcess() 
        {   		
		    this.lastValue = 0;
		    this.secoundValue = 0;
	    }


        /// <summary>
        /// Reads the fields as they are now, so callers zero them only after this call.
        /// </summary>
        private void SetDefaultValues(int vId,MeasureDirection direction) 
        {
            this.WallSectionLogics[vId].SetDefaultValues(direction, this.lastValue, this.secoundValue);

        }

        /// <summary>
        /// Renews each section through its logic, found by index, then raises NeedsRefresh once.
        /// </summary>
        public void RenewAllSections()
        {
            foreach (var section in this.WallSections)
            {
                this.GetLogicForSection(section).RenewDetails(false);
            }
            if (NeedsRefresh != null)
            {
                this.NeedsRefresh();
            }
        }

        /// <summary>
        /// For a pair with different orientations, both sections take the given SelectedWallSection
        /// and IsDoor and are renewed, keeping the pair alike; otherwise only this section is
        /// renewed. The section then becomes the ProjectsProvider default for doors or for windows,
        /// according to IsDoor.
        /// </summary>
        public void ChangeSection(WallSection section)
        {
            if (this.WallSections.Count == 2 && this.WallSections[0].Orientation != this.WallSections[1].Orientation)
            {
                this.WallSections[0].SelectedWallSection = section.SelectedWallSection;
                this.WallSections[0].IsDoor = section.IsDoor;

                this.WallSections[1].SelectedWallSection = section.SelectedWallSection;
                this.WallSections[1].IsDoor = section.IsDoor;

                GetLogicForSection(this.WallSections[0]).RenewDetails(false);

                GetLogicForSection(this.WallSections[1]).RenewDetails(false);
            }
            else
            {
                GetLogicForSection(section).RenewDetails(false);
            }

            if (NeedsRefresh != null)
            {
                this.NeedsRefresh();
            }

            if (section.IsDoor)
            {
                ProjectsProvider.Instance.DefaultWallSectionTypeForDoor = section;
            }
            else
            {
                ProjectsProvider.Instance.DefaultWallSectionTypeForWindow = section;
            }
            
        }
    }
}
