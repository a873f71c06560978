/*
 * Hosts the wall-sections page. It owns one Bluetooth LE interface, hands it to the
 * WallSectionsLayout, and fills that layout with the instance's wall sections, leaving out those
 * whose inner view is the position's inside view and ordering the rest by orientation. A row of
 * page indicators mirrors the layout's sections and is kept in step through the layout's
 * SectionChanged event, which also selects the matching section line through SectionLinesManager.
 * The fragment lifecycle drives the Bluetooth interface in pairs: Init on start and Dispose on
 * stop, Connect on resume and Disconnect on pause. The options menu opens the info dialog, window
 * or door selection dialogs for the current section, and a confirmed reset of all sections.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Nordator.Framework.Common;
using Nordator.Framework.Translation;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
  public class TSDFragment : TabFragment
  {
    /// <summary>
    /// Created in OnCreate, so it exists before OnCreateView passes it to the layout and before the
    /// lifecycle calls from OnStart onward use it.
    /// </summary>
    private IBluetoothLE BtInterface;
    private WallSectionsLayout wallSectionLayout;
    private LinearLayout linearPagesIndicatorLayout;

    public TSDFragment()
    {
    }

    #region Overrides
    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      
      //Create Bluetooth LE interface
      this.BtInterface = new BluetoothLEAndroid(this.Activity);
    }

    #region Properties
    /// <summary>
    /// Null until OnCreateView has run, since it returns the field set there.
    /// </summary>
    public WallSectionsLayout WallSectionsLayout
    {
      get { return this.wallSectionLayout; }
      internal set { this.wallSectionLayout = value; }
    }
    #endregion

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
      base.OnCreateView(inflater, container, savedInstanceState);

      //Create view
      View view = inflater.Inflate(Resource.Layout.TSDFragment, container, false);

      // Init wall section layout and fill it with sections not including the inside view
      this.wallSectionLayout = view.FindViewById<WallSectionsLayout>(Resource.Id.wallSectionLayout);
      this.wallSectionLayout.BtInterface = this.BtInterface;      
      this.wallSectionLayout.SetWallSections(
        _instance.WallSections
          .Where(x => x.InnerView != _position.InsideView)
          .OrderBy(x => x.Orientation)
          .ToList());

      // Init page indication view
      this.linearPagesIndicatorLayout = view.FindViewById<LinearLayout>(Resource.Id.linearPagesIndicatorLayout);
      // One indicator per child view the layout holds after SetWallSections, numbered from 0 so
      // PageID matches the index used by MoveToSection and SectionChanged.
      for (int i = 0; i < this.wallSectionLayout.ChildCount; i++)
      {
        // Declared inside the loop, so each Click handler captures its own indicator and moves to
        // that indicator's page, not to the last one created.
        PageIndicatorView pageIndicatorView = new PageIndicatorView(this.Activity);
        pageIndicatorView.PageID = i;
        pageIndicatorView.Click += (sender, e) =>
        {
          //Move to current selected page
          this.wallSectionLayout.MoveToSection(pageIndicatorView.PageID);
        };
        pageIndicatorView.LayoutParameters = new LinearLayout.LayoutParams(dp(8), dp(8)) { LeftMargin = dp(8), RightMargin = dp(8) };
        if (i == this.wallSectionLayout.CurrentSection)
          pageIndicatorView.IsSelected = true;
        this.linearPagesIndicatorLayout.AddView(pageIndicatorView);
      }
      // Marks only the indicator whose index equals the new section as selected, then highlights
      // the same section's line on the inside page.
      this.wallSectionLayout.SectionChanged += (section) =>
      {
        for (int i = 0; i < this.linearPagesIndicatorLayout.ChildCount; i++)
        {
          ((PageIndicatorView)this.linearPagesIndicatorLayout.GetChildAt(i)).IsSelected = (i == section);
        }

        //select current section line in inside page
        SectionLinesManager.selectSectionLineByID(section);
      };

      return view;
    }

    public override void OnStart()
    {
      base.OnStart();

      // Initialize the bt-interface
      this.BtInterface.Init();
    }

    public override void OnResume()
    {
      base.OnResume();

      //Connect
      this.BtInterface.Connect();
      
      //Select first section
      SectionLinesManager.selectSectionLineByID(0);

      //show sectionlines in inside page
      SectionLinesManager.showSectionLines();
    }

    public override void OnPause()
    {
      base.OnPause();

      //Disconnect bt-interface
      this.BtInterface.Disconnect();
    }

    /// <summary>
    /// Undoes OnStart: Dispose pairs with Init, and the section lines are hidden again.
    /// </summary>
    public override void OnStop()
    {
      base.OnStop();

      //Clean up
      this.BtInterface.Dispose();

      //hide sectionlines in inside page
      SectionLinesManager.hideSectionLines(true);
    }

    public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
    {
      //Inflate the menu
      inflater.Inflate(Resource.Menu.SiteDimensions, menu);

      // Declare addSection icon
      IMenuItem menuItemAddDoorSection = menu.FindItem(Resource.Id.menu_door_wall_section);
      IMenuItem menuItemAddWindowSection = menu.FindItem(Resource.Id.menu_window_wall_section);
      // Titles come from GlobalTranslation, looked up by the given numbers alongside the German
      // source text.
      menuItemAddDoorSection.SetTitle(GlobalTranslation.Instance.Tx("Tür", 500, 524, new string[0]));
      menuItemAddWindowSection.SetTitle(GlobalTranslation.Instance.Tx("Fenster", 500, 525, new string[0]));

      base.OnCreateOptionsMenu(menu, inflater);
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      switch (item.ItemId)
      {
        case Resource.Id.menu_info:
          ArticlesInfoFragment newFragment = new ArticlesInfoFragment();
          newFragment.ShowsDialog = true;
          newFragment.Show(this.FragmentManager, "Info");
          break;
        case Resource.Id.menu_window_wall_section:
          // Without a section (an instance with only inside-view sections) there is none to change.
          if (this.wallSectionLayout.ChildCount == 0)
            break;
          SelectSectionDialogFragment dialogSelectWindowSection = new SelectSectionDialogFragment(
            ProjectsProvider.Instance.wsdml.WallType.Window, this.wallSectionLayout.WallSections[this.wallSectionLayout.CurrentSection], false);
          dialogSelectWindowSection.ShowsDialog = true;
          dialogSelectWindowSection.Show(this.FragmentManager, "Window wall sections");
          break;
        case Resource.Id.menu_door_wall_section:
          if (this.wallSectionLayout.ChildCount == 0)
            break;
          SelectSectionDialogFragment dialogSelectDoorSection = new SelectSectionDialogFragment(
            ProjectsProvider.Instance.wsdml.WallType.Door, this.wallSectionLayout.WallSections[this.wallSectionLayout.CurrentSection], true);
          dialogSelectDoorSection.ShowsDialog = true;
          dialogSelectDoorSection.Show(this.FragmentManager, "Door wall sections");
          break;
        case Resource.Id.reset:
          // Asks for confirmation first; only the Yes button renews all sections through the
          // layout's logic, and No closes without changes.
          AlertDialog dialog = new AlertDialog.Builder(this.Activity)
            .SetTitle(GlobalTranslation.Instance.Tx("Bestätigung", 500, 526, new string[0]))
            .SetMessage(GlobalTranslation.Instance.Tx("Soll das Element wirklich gelöscht werden?", 500, 527, new string[0]))
            .SetNegativeButton(GlobalTranslation.Instance.Tx("Nein", 500, 528, new string[0]), (s, a) => { }) // do nothing
            .SetPositiveButton(GlobalTranslation.Instance.Tx("Ja", 500, 529, new string[0]), (s, a) => { this.WallSectionsLayout.WallSectionsLogic.RenewAllSections(); })
            .Create();
          dialog.Show();

          break;
        default:
          break;
      }
      // Every case, handled or not, ends here, so the result is whatever the base implementation
      // returns.
      return base.OnOptionsItemSelected(item);
    }
    #endregion
  }
}
