/*
 * Converts a numeric locale identifier string into an English language name. A specific culture is
 * walked up to its neutral parent, so 1033 yields English rather than English (United States).
 * Null, zero and non-numeric input each get their own fixed result.
 */
using System;
using System.Globalization;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model
{
	public static class FingerprintExtensions
	{
		public static string GetDisplayLanguage(this string languageCode)
		{
			if (languageCode == null)
				return Constants.ManualExport.ValNotRecognized;

			// Non-numeric codes yield null, while null input yields the not-recognized constant.
			if (!int.TryParse(languageCode, out int lcid))
				return null;

			if (lcid == 0)
				return Constants.ManualExport.ValNotApplicable;

			// An LCID the CultureInfo constructor rejects throws here, and is reported as null.
			try
			{
				return GetValidCulture(new CultureInfo(lcid)).EnglishName;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static bool IsValidCulture(CultureInfo ci) => ci.LCID == 0 || ci.LCID == CultureInfo.InvariantCulture.LCID;

		private static CultureInfo GetValidCulture(CultureInfo ci)
		{
			if (IsValidCulture(ci))
				return ci;

			// A neutral or parentless culture ends the climb.
			if (ci.IsNeutralCulture || ci.Parent == null)
				return ci;

			//recursively travers the valid parent cultures
			if (ci.Parent.LCID != ci.LCID)
				return GetValidCulture(ci.Parent);

			// A parent with the same LCID would recurse forever, so the climb stops here.
			return ci;
		}
	}
}
