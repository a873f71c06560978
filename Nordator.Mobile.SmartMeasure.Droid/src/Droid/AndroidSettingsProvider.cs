/*
 * Reads and writes string and boolean settings in Android shared preferences, starting with the
 * default preferences of the given context. SetPreferences swaps in another preference store, and
 * every later read or write goes to whichever store was set last. Each write opens an editor, puts
 * one value and commits it synchronously before returning.
 */
using System.Text;
using Android.Content;
using Android.Preferences;
using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	public class AndroidSettingsProvider : ISettingsProvider
	{
		private ISharedPreferences _sharedPref { get; set; }


		public AndroidSettingsProvider(Context context) {
			_sharedPref = PreferenceManager.GetDefaultSharedPreferences(context);
		}

		public void SetPreferences(ISharedPreferences sharedPref) {
			this._sharedPref = sharedPref;
		}

		public string GetPreferenceValue(string name, string defaultVal) {
			return _sharedPref.GetString(name, defaultVal);
		}

		public bool GetPreferenceValue(string name, bool defaultVal) {
            return _sharedPref.GetBoolean(name, defaultVal);
		}

        public void SetPreferenceValue(string name, string value){
            var edit = _sharedPref.Edit();
            edit.PutString (name, value);
            edit.Commit ();
        }

        public void SetPreferenceValue(string name, bool value){
            var edit = _sharedPref.Edit();
            edit.PutBoolean(name, value);
            edit.Commit ();
        }
	}
}
