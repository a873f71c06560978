// Stand-in for the Xamarin.Insights analytics service (discontinued): it accepts the calls and sends nothing;
// tracked events are recorded in Tracked, newest last.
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

		public static readonly List<KeyValuePair<string, IDictionary<string, string>>> Tracked = new List<KeyValuePair<string, IDictionary<string, string>>>();

		public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
		{
			lock (Tracked)
				Tracked.Add(new KeyValuePair<string, IDictionary<string, string>>(trackIdentifier, table));
		}
	}
}
