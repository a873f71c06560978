using System.Linq;
using Android.App;
using Android.OS;
using Android.Util;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Base of the tabs of the main screen that show the current instance: OnCreate loads the
    /// current project, position and instance (ProjectsProvider's ProjID, PosID and InstID) and
    /// gives the tab an options menu.
    /// </summary>
    public class TabFragment : Fragment
    {
        protected Activity _activity;
        protected Project _project;
        protected Position _position;
        protected Instance _instance;
        protected DisplayMetrics displayMetrics = new DisplayMetrics();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _activity = Activity;
            _activity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

            var projID = ProjectsProvider.Instance.ProjID;
            var posID = ProjectsProvider.Instance.PosID;
            var instID = ProjectsProvider.Instance.InstID;
            _project = ProjectsProvider.Instance.projects.Where(x => x.ID == projID).ToList()[0];
            _position = ProjectsProvider.Instance.LoadPositionAndInstance(projID, posID, instID);
            _instance = _position.Instances.Where(x => x.ID == instID).ToList()[0];

            SetHasOptionsMenu(true);
        }

        /// <summary>
        /// Converts dp to whole pixels with the screen density.
        /// </summary>
        protected int dp(int value)
        {
            return (int)(value * displayMetrics.Density);
        }
    }
}
