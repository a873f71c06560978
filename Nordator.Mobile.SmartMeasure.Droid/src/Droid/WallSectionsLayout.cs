using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// The wall sections of an instance as pages (one SectionLayout each) over one
    /// WallSectionsLogic. The current page fills the layout, the others lie beside it; a swipe or
    /// MoveToSection changes the page and raises SectionChanged. A laser meter reading shows the
    /// page it went to.
    /// </summary>
    public class WallSectionsLayout : FrameLayout
    {
        private float downX;

        public WallSectionsLayout(Context context) : base(context)
        {
        }

        public WallSectionsLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IBluetoothLE BtInterface { get; set; }

        public WallSectionsLogic WallSectionsLogic { get; private set; }

        public IList<WallSection> WallSections
        {
            get { return WallSectionsLogic.WallSections; }
        }

        public int CurrentSection { get; private set; }

        public event Action<int> SectionChanged;

        /// <summary>
        /// Makes one page per section, in the order given; BtInterface must be set before.
        /// </summary>
        public void SetWallSections(List<WallSection> wallSections)
        {
            for (int i = ChildCount - 1; i >= 0; i--)
            {
                ((SectionLayout)GetChildAt(i)).UnsubscribeEvents();
                RemoveViewAt(i);
            }

            if (WallSectionsLogic == null)
            {
                WallSectionsLogic = new WallSectionsLogic(BtInterface);
                WallSectionsLogic.NeedsRefresh += WallSectionsLogic_NeedsRefresh;
                WallSectionsLogic.OnMeasureReceived += MoveToSection;
                WallSectionsLogic.OnFirstMeasureReceived += (msg) =>
                {
                    Toast.MakeText(Context, msg, ToastLength.Short).Show();
                };
            }
            WallSectionsLogic.SetWallSections(wallSections);

            foreach (var section in wallSections)
            {
                var page = new SectionLayout(Context);
                page.LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
                page.WallSectionLogic = WallSectionsLogic.GetLogicForSection(section);
                page.SetWallSection(section, BtInterface);
                AddView(page);
            }
            CurrentSection = 0;
        }

        public void MoveToSection(int section)
        {
            if (section < 0 || section >= ChildCount)
                return;
            CurrentSection = section;
            RequestLayout();
            if (SectionChanged != null)
                SectionChanged(section);
        }

        /// <summary>
        /// Section types or values were renewed: every page calculates and redraws.
        /// </summary>
        private void WallSectionsLogic_NeedsRefresh()
        {
            for (int i = 0; i < ChildCount; i++)
            {
                ((SectionLayout)GetChildAt(i)).WallSectionLogic.Calculate(false);
            }
            RequestLayout();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            int width = right - left;
            for (int i = 0; i < ChildCount; i++)
            {
                int x = (i - CurrentSection) * width;
                GetChildAt(i).Layout(x, 0, x + width, bottom - top);
            }
        }

        /// <summary>
        /// A horizontal swipe of more than 50 dp that no page took moves to the next page (to the
        /// left) or to the previous one (to the right).
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    downX = e.GetX();
                    return true;
                case MotionEventActions.Up:
                    var dx = e.GetX() - downX;
                    if (Math.Abs(dx) > 50 * Resources.DisplayMetrics.Density)
                    {
                        MoveToSection(dx < 0 ? CurrentSection + 1 : CurrentSection - 1);
                    }
                    return true;
            }
            return base.OnTouchEvent(e);
        }
    }
}
