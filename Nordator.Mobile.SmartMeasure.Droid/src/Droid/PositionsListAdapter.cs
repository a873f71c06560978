/*
 * Supplies an expandable list with one group row per Position and one child row per Instance, and
 * builds every row view up front rather than on demand. The constructor calls GetPositionsList,
 * which loads one bitmap per position through GetPositionsBitmap, inflates and fills all group and
 * child views, and stores them in listPositions. GetGroupView and GetChildView then only hand back
 * those stored views. Selection is tracked twice: by model ID in _selectedPosition and
 * _selectedInstance, applied during a rebuild, and by list index in selectedPos and selectedInst,
 * which Select uses to move the highlight. GetCellIndex turns a pair of IDs into a flat row
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Java.Lang;
using Android.Graphics;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.Components;
using System.IO;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Framework.Translation;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Group and child positions are indexes into _positions and each position's Instances, in
    /// enumeration order; listPositions and listBitmap are built in that same order, so one index
    /// serves all three.
    /// </summary>
    public class PositionsListAdapter : BaseExpandableListAdapter
    {
        private Activity _activity;
        private Positions _positions;
        /// <summary>
        /// One entry per position, null where no image file exists.
        /// </summary>
        private List<Bitmap> listBitmap;

        /// <summary>
        /// Holds one position's group view and its child views, the children in the order of the
        /// position's Instances, so listInstances[childPosition] is the row for that instance.
        /// </summary>
        public class positionsData
        {
            public positionsData()
            {
                listInstances = new List<View>();
            }

            public View viewPosition { get; set; }
            public List<View> listInstances { get; set; }
        }

        /// <summary>
        /// Position and instance IDs from the constructor; only GetPositionsList reads them, to
        /// decide which child row starts highlighted.
        /// </summary>
        private int _selectedPosition;
        private int _selectedInstance;

        /// <summary>
        /// Indexes, not IDs, of the highlighted row in listPositions; -1 means none. Reset on each
        /// rebuild and updated by Select.
        /// </summary>
        private int selectedPos = -1;
        private int selectedInst = -1;

        /// <summary>
        /// Building all views here needs an activity for its LayoutInflater, and a Positions
        /// collection in which every position has at least one instance carrying full width and
        /// height dimensions, since the rebuild reads them with ElementAt(0) and throws otherwise.
        /// </summary>
        public PositionsListAdapter(Activity activity, Positions positions, int selectedPosition = -1, int selectedInstance = -1)
        {
            _activity = activity;
            _positions = positions;
            _selectedPosition = selectedPosition;
            _selectedInstance = selectedInstance;

            GetPositionsList();
        }

        /// <summary>
        /// Counts rows one-based as if every group were expanded, each group row and each instance
        /// row adding one. Example: position ID 1 with instances 10 and 11, then position ID 2 with
        /// 20, 21 and 22; for (2, 21) i becomes 1, then 3 after skipping the first group's two
        /// instances, then 4 for the second group row, 5 for instance 20 and 6 for 21, so the
        /// result is 6.
        /// </summary>
        public int GetCellIndex(int pos, int inst)
        {
            // Either ID at -1 yields 0. An unknown instance ID leaves i just after the group's
            // last instance, and an unknown position ID leaves i at the total row count.
            if ((pos != -1) && (inst != -1))
            {
                int i = 0;

                foreach (Position position in _positions)
                {
                    i++;

                    if (position.ID == pos)
                    {
                        foreach (Instance instance in position.Instances)
                        {
                            i++;

                            if (instance.ID == inst)
                            {
                                break;
                            }
                        }

                        break;
                    }

                    // A non-matching group's instances are skipped in one step, so only the
                    // matching group is walked instance by instance.
                    i += position.Instances.Count;
                }

                return i;
            }

            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Takes IDs, not indexes, finds their indexes and moves the highlight there; returns false
        /// when the position or instance ID is not found or the indexes lie beyond the built views.
        /// </summary>
        public bool Select(int pos, int inst)
        {
            // The old highlight is cleared before the lookup, so a false result leaves no row
            // highlighted while selectedPos and selectedInst keep their previous values. The
            // cleared row gets a fixed light grey rather than the AppColors.Background used during
            // a rebuild.
            if ((selectedPos != -1) && (selectedInst != -1))
            {
                listPositions[selectedPos].listInstances[selectedInst].SetBackgroundColor(ColorProvider.FromRGB(new RGBColor(243, 243, 243, 255)));
            }

            int i = 0;
            int posIndex = -1;
            int instIndex = -1;

            foreach (Position position in _positions)
            {
                if (position.ID == pos)
                {
                    posIndex = i;
                    break;
                }

                i++;
            }

            if (posIndex != -1)
            {
                i = 0;

                foreach (Instance instance in _positions[posIndex].Instances)
                {
                    if (instance.ID == inst)
                    {
                        instIndex = i;
                        break;
                    }

                    i++;
                }

                // listPositions reflects _positions only as of the last rebuild, so the model
                // indexes are checked against the built views before use.
                if (posIndex < listPositions.Count)
                {
                    if ((instIndex != -1) && (instIndex < listPositions[posIndex].listInstances.Count))
                    {
                        listPositions[posIndex].listInstances[instIndex].SetBackgroundColor(ColorProvider.FromRGB(AppColors.PrimaryColor));
                        selectedPos = posIndex;
                        selectedInst = instIndex;
                    }

                    else
                    {
                        return false;
                    }
                }

                else
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds every group and child view from _positions and invalidates the list. The
        /// selection passed to the constructor is applied here by ID and kept in selectedPos and
        /// selectedInst, so that Select takes the highlight off it; indexes into the old rows are
        /// dropped.
        /// </summary>
        public void GetPositionsList()
        {
            // Must run before the loop because each group row takes its image from listBitmap by
            // the same index.
            GetPositionsBitmap();

            listPositions = new List<positionsData>();
            selectedPos = -1;
            selectedInst = -1;
            
            int groupPosition = 0;

            foreach (Position p in _positions)
            {
                View positionGroupView = _activity.LayoutInflater.Inflate(Resource.Layout.PositionCell, null);
                var position = positionGroupView.FindViewById<TextView>(Resource.Id.txtPosition);
                var description = positionGroupView.FindViewById<TextView>(Resource.Id.txtDescription);
                var series = positionGroupView.FindViewById<TextView>(Resource.Id.txtSeries);
                var meassures = positionGroupView.FindViewById<TextView>(Resource.Id.txtMeasurements);
                var count = positionGroupView.FindViewById<TextView>(Resource.Id.txtCount);
                var image = positionGroupView.FindViewById<ImageView>(Resource.Id.imgPositionImage);

                // p and _positions[groupPosition] are the same position, since groupPosition
                // counts the loop's iterations; the body reads through the indexer.
                position.Text = _positions[groupPosition].PosNo;
                
                // Only an exactly empty description hides the text view and frees its space.
                if (_positions[groupPosition].Description == "")
                {
                    description.Visibility = ViewStates.Gone;
                }

                else
                {
                    description.Visibility = ViewStates.Visible;
                    description.Text = _positions[groupPosition].Description;
                }

                series.Text = GlobalTranslation.Instance.Tx("Serie", 500, 471) + ": " + _positions[groupPosition].System;

                // Says whether all instances share the same full width
                // and height.
                bool sameSize = true;

                // _width uses the Full dimension with Orientation 1 and _height the one with
                // Orientation 2, both for the position's own InsideView and taken from the first
                // instance; ElementAt(0) throws if the position has no instances or no such
                // dimension.
                string _width = _positions[groupPosition].Instances.ElementAt(0).PositionDimensions.Where(x => x.Full == true && x.InsideView == _positions[groupPosition].InsideView && x.Orientation == 1).ToList().ElementAt(0).Value;
                string _height = _positions[groupPosition].Instances.ElementAt(0).PositionDimensions.Where(x => x.Full == true && x.InsideView == _positions[groupPosition].InsideView && x.Orientation == 2).ToList().ElementAt(0).Value;
                
                foreach (Instance i in _positions[groupPosition].Instances) 
                { 
                    // Values are compared as strings, so "1200" and "1200.0" count as different
                    // sizes.
                    if (_width != i.PositionDimensions.Where(x => x.Full == true && x.InsideView == _positions[groupPosition].InsideView && x.Orientation == 1).ToList().ElementAt(0).Value || _height != i.PositionDimensions.Where(x => x.Full == true && x.InsideView == _positions[groupPosition].InsideView && x.Orientation == 2).ToList().ElementAt(0).Value)
                    {
                        sameSize = false;
                        break;
                    }
                }

                meassures.Text = GlobalTranslation.Instance.Tx("Maße", 500, 472) + ": ";

                // Example: every instance with width "1200" and height "1400" shows "1200 x 1400",
                // each value passed through Inch.MmToInch when the unit setting is "inch"; any
                // mismatch shows "---- x ----".
                if (sameSize == true)
                {
                    if (SettingsProvider.Instance.MeasureUnit == "inch")
                    {
                        meassures.Text += Inch.MmToInch(Globalization.floatParse(_width)) + " x " + Inch.MmToInch(Globalization.floatParse(_height));
                    }

                    else
                    {
                        meassures.Text += _width + " x " + _height;
                    }
                }

                else
                {
                    meassures.Text += "---- x ----";
                }

                count.Text = GlobalTranslation.Instance.Tx("Anzahl", 500, 473) + ": " + _positions[groupPosition].Count;

                // A null entry from GetPositionsBitmap leaves the image view empty.
                image.SetImageBitmap(listBitmap[groupPosition]);

                var position1 = new positionsData() { viewPosition = positionGroupView };

                int instancePosition = 0;

                foreach (Instance instance in p.Instances)
                {
                    View positionInstanceView = _activity.LayoutInflater.Inflate(Resource.Layout.InstanceCell, null);
                    var index = positionInstanceView.FindViewById<TextView>(Resource.Id.txtInstanceIndex);
                    var comment = positionInstanceView.FindViewById<TextView>(Resource.Id.txtComment);
                    var locationImage = positionInstanceView.FindViewById<ImageView>(Resource.Id.imgLocationImage);
                    var details = positionInstanceView.FindViewById<ImageView>(Resource.Id.imgDetails);
                    var errors = positionInstanceView.FindViewById<ImageView>(Resource.Id.imgErrors);

                    if (_positions[groupPosition].Instances[instancePosition].LocationPictureGUID != "")
                    {
                        locationImage.SetImageResource(Resource.Drawable.place_online);
                    }

                    else
                    {
                        locationImage.SetImageResource(Resource.Drawable.location);
                    }

                    bool measurePointsFinished = true;
                    // Only wall sections whose InnerView differs from the position's InsideView
                    // are checked; one with a non-element detail still valued "?", or with
                    // SelectedWallSection at -1, marks the measure points unfinished and switches
                    // to the attention icon.
                    foreach (WallSection field in _positions[groupPosition].Instances[instancePosition].WallSections.Where(x => x.InnerView != _positions[groupPosition].InsideView))
                    {
                        if (field.Details.Where(x => x.Value == "?" && x.IsElement == false).ToList().Count != 0)
                        {
                            measurePointsFinished = false;                                                  
                        }

                        if (field.SelectedWallSection == -1)
                        {
                            measurePointsFinished = false;
                        }

                    }                                      
                       
                    if (measurePointsFinished == true)
                    {
                        details.SetImageResource(Resource.Drawable.document);
                    }

                    else
                    {
                        details.SetImageResource(Resource.Drawable.document_attention);
                    }

                    // True when any dimension differs from its default.
                    // That case shows the warning icon.
                    bool dimensionsChanged = false;
                    foreach (PositionDimension d in _positions[groupPosition].Instances[instancePosition].PositionDimensions)
                    {
                        if (d.Value != d.DefaultValue)
                        {
                            dimensionsChanged = true;
                        }
                    }
                    if (dimensionsChanged == true)
                    {
                        errors.SetImageResource(Resource.Drawable.tool_warning);
                    }

                    else
                    {
                        errors.SetImageResource(Resource.Drawable.wrench);
                    }

                    // Child labels are one-based, so the first instance shows 1.
                    index.Text = (instancePosition + 1).ToString();

                    // An empty comment is made Invisible, which keeps its space in the row, unlike
                    // the group description, which uses Gone.
                    if (_positions[groupPosition].Instances[instancePosition].InstanceDescription != "")
                    {
                        comment.Visibility = ViewStates.Visible;

                        comment.Text = _positions[groupPosition].Instances[instancePosition].InstanceDescription;
                    }

                    else
                    {
                        comment.Visibility = ViewStates.Invisible;
                    }

                    // Both IDs must match; the row's indexes are recorded so a later Select can
                    // clear this highlight.
                    if ((_positions[groupPosition].Instances[instancePosition].ID == _selectedInstance) && (_positions[groupPosition].ID == _selectedPosition))
                    {
                        positionInstanceView.SetBackgroundColor(ColorProvider.FromRGB(AppColors.PrimaryColor));
                        selectedPos = groupPosition;
                        selectedInst = instancePosition;
                    }

                    else
                    {
                        positionInstanceView.SetBackgroundColor(ColorProvider.FromRGB(AppColors.Background));
                    }

                    // Done instances stay listed but are drawn at 10 percent opacity.
                    if (_positions[groupPosition].Instances[instancePosition].InstanceState == Instance.State.done)
                    {
                        positionInstanceView.Alpha = 0.1f;
                    }
                    else
                    {
                        positionInstanceView.Alpha = 1.0f;
                    }

                   position1.listInstances.Add(positionInstanceView);

                    instancePosition++;
                }

                listPositions.Add(position1);

                groupPosition++;
            }

            // Tells the list to drop and re-request all rows, which then come back as the newly
            // built views.
            NotifyDataSetInvalidated();
        }

        /// <summary>
        /// Reads each position's image file for the colour-profile setting; the list keeps one slot
        /// per position, null where the file is missing, so its indexes match _positions.
        /// </summary>
        private void GetPositionsBitmap()
        {
            listBitmap = new List<Bitmap>();

            foreach (Position position in _positions)
            {
                string imageFilePath = position.GetImageFile(SettingsProvider.Instance.DisplayProfileColours);
                if (File.Exists(imageFilePath))
                {
                   listBitmap.Add(ImageTool.DecodeFile(imageFilePath));
                }

                else
                {
                    listBitmap.Add(null);
                }
            }
        }

        /// <summary>
        /// GetChild and GetGroup both return null; the list gets its content only through the view
        /// methods, counts and IDs.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        /// <summary>
        /// IDs come from the model; with HasStableIds false the list does not rely on them staying
        /// tied to a row across data changes.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition)
        {
           return _positions[groupPosition].Instances[childPosition].ID;
        }

        /// <summary>
        /// Counts come from _positions while the views come from listPositions, so they agree only
        /// while _positions is unchanged since the last GetPositionsList.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return _positions[groupPosition].Instances.Count;
        }

        /// <summary>
        /// convertView is ignored: each row is its prebuilt view, so the same view object is
        /// returned every time for a given group and child.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View positionInstanceView = listPositions[groupPosition].listInstances[childPosition];
            // and return the view.
            return positionInstanceView;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }
        public override long GetGroupId(int groupPosition)
        {
            return _positions[groupPosition].ID;
        }

        /// <summary>
        /// Like GetChildView, returns the stored group view and ignores convertView.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View positionGroupView = listPositions[groupPosition].viewPosition;
            return positionGroupView;
        }

        /// <summary>
        /// Every child row can be selected.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override int GroupCount
        {
            get { return _positions.Count; }
        }

        public override bool HasStableIds
        {
            get { return false; }
        }

        /// <summary>
        /// Replaced on each GetPositionsList; Select and the view getters index it directly by
        /// group and child position.
        /// </summary>
        public List<positionsData> listPositions { get; set; }
    }
}
