/*
 * Hosts a drawing paper view and lets the options menu change it. Four items pick a paper type
 * through the static DrawManager setting and redraw the view. Others toggle the margin or
 * snap-to-grid, and two remove drawn child views from the paper layout. The item IDs added in
 * OnCreateOptionsMenu are the same numbers matched in OnOptionsItemSelected, so the two methods
 * must change together.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.Droid;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    [Activity(Label = "Smart Measure")]
	public class PaperActivity : Activity
	{
		PaperView paper;
		PaperLayout paperLayout;

		protected override void OnCreate(Bundle bundle)
		{
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Paper);

            paper = FindViewById<PaperView>(Resource.Id.paper);

            paperLayout = FindViewById<PaperLayout>(Resource.Id.mainLayout);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			base.OnCreateOptionsMenu(menu);
			// Each item's ID also serves as its order value, so the menu shows items in ID order.
			menu.Add(0, 0, 0, "Grid Paper");
			menu.Add(0, 1, 1, "Linear Paper");
			menu.Add(0, 2, 2, "Plotting Paper");
			menu.Add(0, 3, 3, "White Paper");
			menu.Add(0, 4, 4, "Own Grid");
			menu.Add(0, 5, 5, "Swap Margin");
			menu.Add(0, 6, 6, "Snap To Grid");
			menu.Add(0, 7, 7, "Clear");
			menu.Add(0, 8, 8, "Undo");

			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case 0:
					DrawManager.PaperType = DrawManager.PaperTypes.GridPaper;
					paper.Invalidate();
					break;
				case 1:
					DrawManager.PaperType = DrawManager.PaperTypes.LinearPaper;
					paper.Invalidate();
					break;
				case 2:
					DrawManager.PaperType = DrawManager.PaperTypes.PlottingPaper;
					paper.Invalidate();
					break;
                case 3:
                    DrawManager.PaperType = DrawManager.PaperTypes.WhitePaper;
                    paper.Invalidate();
                    break;
                case 4:
					break;
				case 5:
					paper.WithMargin = !paper.WithMargin;
					break;
				case 6:
					// SnapToGrid is a static DrawManager flag, so this toggle affects everything
					// that reads it, not just this view.
					DrawManager.SnapToGrid = !DrawManager.SnapToGrid;
					break;
				case 7:
					paperLayout.RemoveAllViews();
					break;
				case 8:
					// Undo removes only the most recently added child of the layout. The guard
					// stops RemoveViewAt from being called with index -1 on an empty layout.
					if (paperLayout.ChildCount > 0)
						paperLayout.RemoveViewAt(paperLayout.ChildCount-1);
					break;
				// The Home ID belongs to the action bar's up button, which is handled like a back
				// press.
				case Android.Resource.Id.Home:
					OnBackPressed ();
					break;
			}

			return true;
		}
	}
}
