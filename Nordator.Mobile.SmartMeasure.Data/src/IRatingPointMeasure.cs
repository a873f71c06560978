/*
 * Read-only view of a measure's point weight and its entered text value.
 */
using System;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public interface IRatingPointMeasure
	{
		Single Points { get; }
		String Value { get; }
	}
}
