/*
 * Shows the header of the selected position instance and lets the user swipe horizontally to the
 * previous or next instance across all positions of the project. OnCreate resolves the project,
 * position and instance from the IDs held by ProjectsProvider into static fields. OnCreateView
 * builds a three-page ViewFlipper with the current header in the middle, and OnActivityCreated
 * overlays wall section lines on its drawing. A swipe fills a neighbouring page and animates to
 * it. 650 ms later it writes the new IDs back to ProjectsProvider and swaps in a fresh
 * DetailsFragment, which repeats the cycle from those IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.Database;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Framework.Translation;
using Nordator.Mobile.Components;
using Android.Content;
using Android.Graphics;


namespace Nordator.Mobile.SmartMeasure.Droid
{
    using Color = Android.Graphics.Color;

    public class DetailsFragment : Android.App.Fragment
    {
        /// <summary>
        /// Static, so shared by every DetailsFragment; each OnCreate overwrites them, so they
        /// describe the most recently created fragment.
        /// </summary>
        static Project _project;
        static Position _position;
        static Instance _instance;
        /// <summary>
        /// Copies of the provider's IDs, taken in LoadCurrentInstance.
        /// </summary>
        private int projID;
        private int posID;
        private int instID;

        /// <summary>
        /// Set on every UpdateView call, so they refer to the last header filled. After
        /// OnCreateView that is the middle flipper page, which DrawSectionLinesOnPositionDrawing
        /// relies on.
        /// </summary>
        ImageView imageHeaderPosition;
        RelativeLayout relativeLayoutHeader;
        /// <summary>
        /// Raised after a swipe has replaced this fragment; subscribers are copied onto the
        /// replacement so they keep receiving it.
        /// </summary>
        public event Action changePage;

        public DetailsFragment()
        {
            
        }

        /// <summary>
        /// Reads the selected IDs from ProjectsProvider and loads the position with its instances,
        /// then picks the instance whose ID equals instID; ToList()[0] throws if no instance
        /// matches.
        /// </summary>
        private void LoadCurrentInstance()
        {
            projID = ProjectsProvider.Instance.ProjID;
            posID = ProjectsProvider.Instance.PosID;
            instID = ProjectsProvider.Instance.InstID;

            _position = ProjectsProvider.Instance.LoadPositionAndInstance(projID, posID, instID);
            _instance = _position.Instances.Where(x => x.ID == instID).ToList()[0];
        }

        public override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

            LoadCurrentInstance();

            // AdjustNothing keeps the layout from resizing or panning when the keyboard opens for
            // the description field.
            Activity.Window.SetSoftInputMode(SoftInput.AdjustNothing);

            // Must run after LoadCurrentInstance, which fills projID, posID and instID. The project lookup
            // throws if ProjID matches no loaded project.
            _project = ProjectsProvider.Instance.projects.Where(x => x.ID == ProjectsProvider.Instance.ProjID).ToList()[0];
            _position = ProjectsProvider.Instance.LoadPositionAndInstance(projID, posID, instID);
            _instance = _position.Instances.Where(x => x.ID == instID).ToList()[0];
        }

        View GetEmptyView(LayoutInflater inflater, ViewGroup container)
        {
            // Placeholder header page for the flipper's neighbour slots; it stays blank until a
            // swipe calls UpdateView on it.
            return inflater.Inflate(Resource.Layout.Header, container, false);
        }

        /// <summary>
        /// Fills a Header layout with the given position and instance. It runs for the middle page
        /// at creation and for a neighbour page on each swipe, and rebinds the class fields and
        /// ViewProvider.textHeaderDimensions to this view.
        /// </summary>
        void UpdateView(Position posItem, Instance instItem, View view)
        {
            imageHeaderPosition = view.FindViewById<ImageView>(Resource.Id.imageHeaderPosition);
            TextView textHeaderPositionName = view.FindViewById<TextView>(Resource.Id.textHeaderPositionName);
            TextView textHeaderSeries = view.FindViewById<TextView>(Resource.Id.textHeaderSystem);
            TextView textHeaderBaseColor = view.FindViewById<TextView>(Resource.Id.textHeaderBaseColor);
            TextView textHeaderInsertionsColor = view.FindViewById<TextView>(Resource.Id.textHeaderInsertionsColor);
            TextView textHeaderDimensions = view.FindViewById<TextView>(Resource.Id.textHeaderDimensions);
            EditText editDescriptionText = view.FindViewById<EditText>(Resource.Id.editDescriptionText);


            editDescriptionText.Hint = Nordator.Framework.Translation.GlobalTranslation.Instance.Tx("Beschreibung", 500, 476, new string[0]);
            // The Done action is what the EditorAction handler below reacts to.
            editDescriptionText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;

            relativeLayoutHeader = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutHeader);

            textHeaderPositionName.Text = posItem.PosNo;
            textHeaderSeries.Text = Nordator.Framework.Translation.GlobalTranslation.Instance.Tx("Serie", 500, 477, new string[0]) + ": " + posItem.System;
            textHeaderBaseColor.Text = Nordator.Framework.Translation.GlobalTranslation.Instance.Tx("Grundelement", 500, 478, new string[0]) + ": " + posItem.BaseColor;
            textHeaderInsertionsColor.Text = Nordator.Framework.Translation.GlobalTranslation.Instance.Tx("Einsätze", 500, 479, new string[0]) + ": " + posItem.WindowColor;

            editDescriptionText.Text = instItem.InstanceDescription;

            // Width is the first full dimension of this instance with the instance's own
            // InsideView and Orientation 1, height the same with Orientation 2; if either is
            // missing, ToList()[0] throws. The stored strings are shown unchanged unless the unit
            // setting is inch, where they are parsed and converted.
            String width = instItem.PositionDimensions.Where(x => x.InstanceID == instItem.ID && x.Full == true && x.InsideView == instItem.InsideView && x.Orientation == 1).ToList()[0].Value;
            String height = instItem.PositionDimensions.Where(x => x.InstanceID == instItem.ID && x.Full == true && x.InsideView == instItem.InsideView && x.Orientation == 2).ToList()[0].Value;
            textHeaderDimensions.Text = Nordator.Framework.Translation.GlobalTranslation.Instance.Tx("Maße", 500, 480, new string[0])+": ";
            if (SettingsProvider.Instance.MeasureUnit == "inch")
            {
                textHeaderDimensions.Text += Inch.MmToInch(Globalization.floatParse(width)) + " x " + Inch.MmToInch(Globalization.floatParse(height));
            }
            else
            {
                textHeaderDimensions.Text += width + " x " + height;
            }

            String imageFile = posItem.GetImageFile(SettingsProvider.Instance.DisplayProfileColours);
            if (System.IO.File.Exists(imageFile))
            {
                // The drawing is shown 96 dp high and its width follows the image aspect ratio: if
                // DpToPx(96) gives 192 and the image is 400 by 200, ratio is 2 and the view gets
                // 384 px.
                var ratio = posItem.ImageWidth / posItem.ImageHeight;
                float heightPx = DeviceInfoProvider.DpToPx(96f);
                imageHeaderPosition.LayoutParameters.Width = Convert.ToInt32(heightPx * ratio);
                imageHeaderPosition.SetImageBitmap(ImageTool.DecodeFile(imageFile));
            }
            else
            {
                // Clears the bitmap so a reused page shows no stale drawing.
                imageHeaderPosition.SetImageBitmap(null);
            }

            // Each call adds another handler to this EditText. On Done the text is saved to the
            // shared _instance, focus moves to the name label so the field loses it, the keyboard
            // is hidden and MainActivity's list is refreshed, which requires the host to be a
            // MainActivity.
            editDescriptionText.EditorAction += (object sender, TextView.EditorActionEventArgs e) =>
            {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    _instance.InstanceDescription = editDescriptionText.Text;
                    textHeaderPositionName.RequestFocus();
                    var inputMethodManager = Activity.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
                    inputMethodManager.HideSoftInputFromWindow(editDescriptionText.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                    (Activity as MainActivity).RefreshPositionsList();
                }
            };
            
            // Exposes the latest dimensions label to ViewProvider.
            ViewProvider.textHeaderDimensions = textHeaderDimensions;

        }

        /// <summary>
        /// Inflates a fresh header and fills it; used for the middle page only.
        /// </summary>
        View GetViewForHeader(LayoutInflater inflater, ViewGroup container, Position posItem, Instance instItem)
        {
            View header = inflater.Inflate(Resource.Layout.Header, container, false);
           
            
            UpdateView(posItem, instItem, header);

            return header;
        }

        /// <summary>
        /// Builds three pages: index 0 for the previous instance, 1 for the current one, 2 for the
        /// next. currPos and currInst start at the indexes of the static position and instance and
        /// then track the target of a swipe.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.PositionHeaderFragment, container, false);
            ViewFlipper viewFlipper = view.FindViewById<ViewFlipper>(Resource.Id.viewFlipper);
            
            int currPos = _project.Positions.IndexOf(_position);
            int currInst = _position.Instances.IndexOf(_instance);

            float lastX=0, lastY=0;
            // Allows one accepted swipe per fragment; it is never set back, because the fragment
            // is replaced afterwards.
            bool isMovePossible = true;
            for (int i = 0; i < 3; i++)
            {
                if (i == 1)
                    viewFlipper.AddView(GetViewForHeader(inflater, container, _position, _instance));
                else
                    viewFlipper.AddView(GetEmptyView(inflater, container));
            }

            viewFlipper.DisplayedChild = 1;

            viewFlipper.Touch += (object sender, View.TouchEventArgs e) => 
            {
                // A swipe is judged only from Down and Up: it counts if it lasts at most 1000 ms
                // and moves further horizontally than vertically. Rightward goes to the previous
                // instance, leftward to the next.
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        lastX = e.Event.GetX();
                        lastY = e.Event.GetY();
                        break;
                    case MotionEventActions.Move:
                        break;
                    case MotionEventActions.Up:
                    {
                        if (e.Event.EventTime - e.Event.DownTime <= 1000)
                        {
                            if(isMovePossible)
                            {
                                float event_x = e.Event.GetX();
                                float event_y = e.Event.GetY();
                                if (Math.Abs(event_x - lastX) > Math.Abs(event_y - lastY))
                                {
                                    // Stops at the ends of the project: no previous from the first
                                    // instance of the first position, no next from the last
                                    // instance of the last position.
                                    if (lastX < event_x && (currPos == 0 && currInst == 0)) break;
                                    if (lastX > event_x && (currPos == _project.Positions.Count - 1 && currInst == _position.Instances.Count - 1)) break;
                                    isMovePossible = false;
                                    // The runnable runs 650 ms later, after the flip animation. It
                                    // captures currPos and currInst as variables, so it sees the
                                    // values changed by the code below, which runs first.
                                    viewFlipper.PostOnAnimationDelayed(new Java.Lang.Runnable(() =>
                                    {
                                        // Writes the target IDs back so the new fragment's
                                        // OnCreate loads them; ProjID stays the same. The list
                                        // index is looked up for the new instance and the scroll
                                        // offset reset.
                                        ProjectsProvider.Instance.InstID = _project.Positions[currPos].Instances[currInst].ID;
                                        ProjectsProvider.Instance.PosID = _project.Positions[currPos].ID;
                                        ProjectsProvider.Instance.index =ProjectsProvider.Instance.GetCellIndexByInstanceID(ProjectsProvider.Instance.LoadPositionsMainList(_position.ProjectID), ProjectsProvider.Instance.InstID);
                                        ProjectsProvider.Instance.top = 0;
                                        if (DeviceInfoProvider.isTablet)
                                        {
                                            (Activity as MainActivity).RefreshPositionsList();
                                        }

                                        // Without an expandedPositionFragment container the
                                        // fragment sits in headerFragment and is removed then
                                        // added; otherwise the one in the expanded container is
                                        // replaced.
                                        if (Activity.FindViewById(Resource.Id.expandedPositionFragment) == null)
                                        {
                                            DetailsFragment details = new DetailsFragment();
                                            details.changePage = changePage;

                                            FragmentTransaction ft = FragmentManager.BeginTransaction();
                                            ft.Remove(FragmentManager.FindFragmentById<DetailsFragment>(Resource.Id.headerFragment));
                                            ft.Add(Resource.Id.headerFragment, details);
                                            ft.Commit();
                                        }
                                        else
                                        {
                                            DetailsFragment details = new DetailsFragment();
                                            details.changePage = changePage;

                                            FragmentTransaction ft = FragmentManager.BeginTransaction();
                                            ft.Replace(Resource.Id.expandedPositionFragment, details);
                                            ft.Commit();
                                        }
                                        if (changePage != null)
                                            changePage();

                                    }), 650);

                                    // Example: with currPos 1 and currInst 0, a right swipe sets
                                    // currPos 0 and takes currInst from position 0's Count minus
                                    // 1; with positions of 2 and 3 instances, a left swipe from
                                    // currPos 0, currInst 1 gives currPos 1, currInst 0.
                                    if (lastX < event_x)
                                    {
                                        if (currInst == 0)
                                        {
                                            currPos--;
                                            currInst = _project.Positions[currPos].Count - 1;
                                        }
                                        else
                                        {
                                            currInst--;
                                        }
                                        // Because only one swipe is accepted, DisplayedChild is
                                        // still 1 here, so the previous page is child 0 and the
                                        // next page child 2.
                                        UpdateView(_project.Positions[currPos], _project.Positions[currPos].Instances[currInst], viewFlipper.GetChildAt(viewFlipper.DisplayedChild - 1));
                                        viewFlipper.SetInAnimation(Activity, Resource.Animation.in_from_left);
                                        viewFlipper.SetOutAnimation(Activity, Resource.Animation.out_to_right);
                                        viewFlipper.ShowPrevious();
                                    }
                                    if (lastX > event_x)
                                    {
                                        if (currInst == _project.Positions[currPos].Instances.Count - 1)
                                        {
                                            currPos++;
                                            currInst = 0;
                                        }
                                        else
                                        {
                                            currInst++;
                                        }
                                        UpdateView(_project.Positions[currPos], _project.Positions[currPos].Instances[currInst], viewFlipper.GetChildAt(viewFlipper.DisplayedChild + 1));
                                        viewFlipper.SetInAnimation(Activity, Resource.Animation.in_from_right);
                                        viewFlipper.SetOutAnimation(Activity, Resource.Animation.out_to_left);
                                        viewFlipper.ShowNext();
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
            };

            return view;
        }

        /// <summary>
        /// Runs after OnCreateView, so View and relativeLayoutHeader already point at the filled
        /// middle page.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            DrawSectionLinesOnPositionDrawing();
        }

        /// <summary>
        /// Overlays one SectionLineView per inner-view wall section on the header drawing, in
        /// Orientation order; the first is red, the rest black, and sectionID counts them from 0.
        /// </summary>
        private void DrawSectionLinesOnPositionDrawing()
        {
            var headerImageView = View.FindViewById<ImageView>(Resource.Id.imageHeaderPosition);
            int id=0;
            foreach (var wallsection in _instance.WallSections.Where(x => x.InnerView == true).OrderBy(x=> x.Orientation))
            {
                // Scale from image coordinates to pixels, matching the 96 dp drawing height used
                // in UpdateView.
                float ratio = DeviceInfoProvider.DpToPx(96f) / _position.ImageHeight;
                var sectionLine = new SectionLineView(Activity);
                sectionLine.sectionID = id;
                if (id == 0)
                {
                    sectionLine.sectionLineColor = Color.Red;
                }
                else
                {
                    sectionLine.sectionLineColor = Color.Black;
                }
                id++;

                RelativeLayout.LayoutParams layoutParams;

                // Lines are anchored to the drawing's top right corner, so a negative TranslationX
                // moves them left. For inside views x is measured from the image's left edge; for
                // outside views the offset is -X0 from the right edge, which mirrors it. Example
                // inside, with ImageWidth 300, ImageHeight 200 and DpToPx(96) 192: ratio 0.96, and
                // a vertical section with X0 50, X1 150, Y0 100 becomes 96 px by 10 px, shifted 96
                // px down and 144 px left of the right edge.
                if (_position.InsideView)
                {
                    if (wallsection.Orientation == WallSectionOrientation.vertical)
                    {
                        // Vertical sections become a 10 px high strip spanning X0 to X1, placed at
                        // Y0.
                        int length = Convert.ToInt32((wallsection.X1 - wallsection.X0) * ratio);
                        layoutParams = new RelativeLayout.LayoutParams(length, 10);
                        sectionLine.TranslationY = wallsection.Y0 * ratio;
                        sectionLine.TranslationX = (-_position.ImageWidth + wallsection.X1) * ratio;
                    }
                    else
                    {
                        // Other sections become a 10 px wide strip as tall as the Y distance, with
                        // its top at Y1.
                        int length = Convert.ToInt32(Math.Abs(wallsection.Y0 - wallsection.Y1) * ratio);
                        layoutParams = new RelativeLayout.LayoutParams(10, length);
                        sectionLine.TranslationX = (-_position.ImageWidth + wallsection.X0) * ratio;
                        sectionLine.TranslationY = wallsection.Y1 * ratio;
                    }
                }
                else
                {

                    if (wallsection.Orientation == WallSectionOrientation.vertical)
                    {
                        int length = Convert.ToInt32((wallsection.X1 - wallsection.X0) * ratio);
                        layoutParams = new RelativeLayout.LayoutParams(length, 10);
                        sectionLine.TranslationY = wallsection.Y0 * ratio;
                        sectionLine.TranslationX = -wallsection.X0 * ratio;
                    }
                    else
                    {
                        int length = Convert.ToInt32(Math.Abs(wallsection.Y0 - wallsection.Y1) * ratio);
                        layoutParams = new RelativeLayout.LayoutParams(10, length);
                        sectionLine.TranslationX = -wallsection.X0 * ratio;
                        sectionLine.TranslationY = wallsection.Y1 * ratio;

                    }
                }

                layoutParams.AddRule(LayoutRules.AlignRight, Resource.Id.imageHeaderPosition);
                layoutParams.AddRule(LayoutRules.AlignTop, Resource.Id.imageHeaderPosition);
                // Lines go into the header layout of the middle page, alongside the drawing they
                // are aligned to.
                relativeLayoutHeader.AddView(sectionLine, layoutParams);
            }

            SectionLinesManager.relativeLayoutHeader = this.relativeLayoutHeader;
            SectionLinesManager.hideSectionLines(false);
        }
    }
}
