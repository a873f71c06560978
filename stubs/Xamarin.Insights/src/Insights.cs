// Stand-in for the Xamarin.Insights analytics service (discontinued): it accepts the calls and sends nothing.
using System.Collections.Generic;

namespace Xamarin
{
	public static class Insights
	{
		public static bool IsInitialized { get; private set; }

		public static void Initialize(string apiKey, object context)
		{
			IsInitialized = true;
		}

		public static void Identify(string uid, string key, string value)
		{
		}

		public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
		{
		}
	}
}
