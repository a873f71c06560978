using System;

namespace Nordator.Mobile.Components
{
	public static class GUIDGenerator
	{
		/// <summary>
		/// A new GUID in the upper-case form with braces, e.g. "{B0AC5B90-4305-4CFD-AD87-4863C96AC228}".
		/// </summary>
		public static string GetNewGUID()
		{
			return Guid.NewGuid().ToString("B").ToUpperInvariant();
		}
	}
}
