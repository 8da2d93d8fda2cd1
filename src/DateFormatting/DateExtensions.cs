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
				DateTime? value = date;
				DateTime now = DateTime.Now;
				if ((value.HasValue ? new bool?(value.GetValueOrDefault() < now) : new bool?()).GetValueOrDefault())
				{
					return "Expired";
				}
				return "Valid";
			}
			return "Unknown";
		}
	}
}
