using System.IO;
using Android.Content.Res;
using Nordator.Framework.Translation.Android;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// Reads the language files from the raw resources: "xx_YY", else "xx", else "en".
	/// </summary>
	public class AndroidLanguageSource : LanguageSource
	{
		public AndroidLanguageSource(Resources resources) : base(resources)
		{
		}

		public override Stream GetStreamForLanguage(string lang)
		{
			foreach (var name in new[] { lang, lang.Split('_')[0] }) {
				int id = resources.GetIdentifier(name, "raw", null);
				if (id == 0) {
					continue;
				}
				// A language the designer names may have no file.
				try {
					return resources.OpenRawResource(id);
				} catch (Resources.NotFoundException) {
				}
			}
			return resources.OpenRawResource(Resource.Raw.en);
		}
	}
}
