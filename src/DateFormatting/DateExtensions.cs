/*
 * Classifies an optional date against the local current time: no value gives Unknown, and an
 * earlier date gives Expired.
 */
using System;
using System.Collections.Generic;

namespace DateFormatting
{
	internal static class DateExtensions
	{
		internal static string ToExpiryStatus(this DateTime? date)
		{
			if (date.HasValue)
			{
				// A date exactly equal to now is not earlier, so it counts as Valid.
				if (date < DateTime.Now)
				{
					return "Expired";
				}
				return "Valid";
			}
			return "Unknown";
		}
	}
}
