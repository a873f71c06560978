/*
 * Copies settings from old short preference keys to their current names, but only while the
 * default preferences have no version key. Each old value is copied only when its old key exists
 * and its new key is absent, so an existing new value is never overwritten, and the old keys stay
 * in place. Presence is checked on the context's default preferences, while values are read and
 * written through the given settings provider.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Preferences;
using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	public static class SettingsCompat
	{
		public static void Convert(Context context, ISettingsProvider settings) {

			ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(context);

			// check for very initial version of android prefs
			if (!sharedPref.Contains("version")) {

				// mas -> dimension change threshold
				if (sharedPref.Contains("mas") && !sharedPref.Contains("DimensionChangeThreshold")) {
					// The default passed here is not used, since the old key is known to exist.
					settings.SetPreferenceValue("DimensionChangeThreshold", settings.GetPreferenceValue("mas", ""));
				}
				// editPosDim -> ElementDimensionInSiteDim;
				if (sharedPref.Contains("editPosDim") && !sharedPref.Contains("ElementDimensionInSiteDim")) {
					settings.SetPreferenceValue("ElementDimensionInSiteDim", settings.GetPreferenceValue("editPosDim", true));
				}
				// dispProfCol -> DisplayProfileColours;
				if (sharedPref.Contains("dispProfCol") && !sharedPref.Contains("DisplayProfileColours")) {
					settings.SetPreferenceValue("DisplayProfileColours", settings.GetPreferenceValue("dispProfCol", true));
				}
				// dispPosDim -> DisplayElementDim;
				if (sharedPref.Contains("dispPosDim") && !sharedPref.Contains("DisplayElementDim")) {
					settings.SetPreferenceValue("DisplayElementDim", settings.GetPreferenceValue("dispPosDim", true));
				}				
			}
		}
	}
}
