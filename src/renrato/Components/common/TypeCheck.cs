using System;
using System.Globalization;

namespace renrato.Components.common
{
	/// <summary>
	/// Checks and conversions of the text values that the screens send.
	/// </summary>
	public sealed class TypeCheck
	{
		private TypeCheck() {}

		public static bool IsDate(string value)
		{
			DateTime d;
			return value != null && DateTime.TryParse(value, out d);
		}

		public static bool IsNumeric(string value)
		{
			double d;
			return value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		/// <summary>A blank or non-numeric value is 0.</summary>
		public static double ToDouble(string value)
		{
			double d;
			return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		/// <summary>Substring that clamps the start and the length to the value; null stays null.</summary>
		public static string SubString(string value, int start, int length)
		{
			if (value == null) return null;
			if (start >= value.Length) return "";
			return value.Substring(start, Math.Min(length, value.Length - start));
		}

		/// <summary>A GUID in the braced form "{XXXXXXXX-...}" that the tables keep; other text is returned trimmed.</summary>
		public static string ChkSeqno(string seqno)
		{
			Guid g;
			if (seqno == null) return null;
			if (Guid.TryParse(seqno.Trim(), out g)) return g.ToString("B").ToUpperInvariant();
			return seqno.Trim();
		}
	}
}
