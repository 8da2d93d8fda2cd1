/*
 * Turns an optional date into a status label by comparing it with the local current time.
 */
using System;

namespace App.Extensions
{
    internal static class ExpiryExtensions
    {
        internal static string GetExpiryLabel(this DateTime? m)
        {
            if (m.HasValue)
            {
                if (m < DateTime.Now)
                {
                    return "Expired";
                }
                return "Planned";
            }
            // A null date is labelled expired as well, the same as a past one.
            return "Expired";
        }
    }
}
