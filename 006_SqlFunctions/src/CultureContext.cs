/*
 * Holds a name and optional culture settings, returning the current culture when no culture is set
 * and the invariant culture when no fallback is set.
 */
using System;
using System.Globalization;

namespace SqlFunctions {
	internal class CultureContext {
		string name = null;

		Type targetType = null;

		CultureInfo culture;
		CultureInfo fallbackCulture;

		public string GetName() {
			return name;
		}

		public void SetName(string s) {
			name = s;
		}

		public Type GetTargetType() {
			return targetType;
		}

		/// <summary>
		/// CurrentCulture is read on each call, so until a culture is set the result follows the
		/// thread's current culture.
		/// </summary>
		public CultureInfo GetCulture() {
			CultureInfo cultureInfo;
			if (culture != null) {
				cultureInfo = culture;
			}
			else {
				cultureInfo = CultureInfo.CurrentCulture;
			}

			return cultureInfo;
		}

		public void SetCulture(CultureInfo couCult) {
			culture = couCult;
		}

		public CultureInfo GetFallbackCulture() {
			CultureInfo cultureInfo;
			if (fallbackCulture != null) {
				cultureInfo = fallbackCulture;
			}
			else {
				cultureInfo = CultureInfo.InvariantCulture;
			}

			return cultureInfo;
		}

		public void SetFallbackCulture(CultureInfo couCult) {
			fallbackCulture = couCult;
		}
	}
}
