using System;
using System.Globalization;

namespace Solnorel.JMail {
	/// <summary>
	/// Rfc822Date is the value of a Date header, written and parsed in the form of
	/// RFC 822 and RFC 2822: Sun, 13 Dec 2026 16:02:19 +0100
	/// </summary>
	public class Rfc822Date : ICloneable {
		/// <summary>
		/// The month names in the order of their numbers.
		/// </summary>
		private const string MONTHS = "JANFEBMARAPRMAYJUNJULAUGSEPOCTNOVDEC";
		/// <summary>
		/// The date and time.
		/// </summary>
		private DateTime m_date;

		/// <summary>
		/// Creates a date header value for the given time.
		/// </summary>
		public Rfc822Date(DateTime date) {
			m_date = date;
		}

		/// <summary>
		/// Creates a copy of this date.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}

		/// <summary>
		/// Parses an RFC 822 or RFC 2822 date; the day name and the seconds are optional,
		/// the zone is numeric or GMT/UT, and a trailing comment in parentheses is ignored.
		/// </summary>
		/// <exception cref="FormatException">Thrown if the value is not such a date.</exception>
		/// <param name="value">The header value.</param>
		/// <returns>The date, in local time.</returns>
		public static Rfc822Date Parse(string value) {
			int index = value.IndexOf('(');
			if (index >= 0) {
				value = value.Substring(0, index);
			}
			value = value.Substring(value.IndexOf(',') + 1);
			string[] parts = value.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			int month = (parts.Length < 4 || parts[1].Length != 3) ? -1 : MONTHS.IndexOf(parts[1].ToUpper());
			if (month < 0 || month % 3 != 0) {
				throw new FormatException("Invalid date: '" + value.Trim() + "'");
			}
			int year = Int32.Parse(parts[2], CultureInfo.InvariantCulture);
			if (parts[2].Length == 2) {
				year += (year < 50) ? 2000 : 1900;
			}
			string[] time = parts[3].Split(':');
			TimeSpan offset = TimeSpan.Zero;
			// A numeric zone is +hhmm or -hhmm; named zones count as GMT.
			if (parts.Length > 4 && parts[4].Length == 5 && (parts[4][0] == '+' || parts[4][0] == '-')) {
				offset = new TimeSpan(Int32.Parse(parts[4].Substring(1, 2)), Int32.Parse(parts[4].Substring(3, 2)), 0);
				if (parts[4][0] == '-') {
					offset = offset.Negate();
				}
			}
			DateTimeOffset date = new DateTimeOffset(year, month / 3 + 1, Int32.Parse(parts[0]),
				Int32.Parse(time[0]), Int32.Parse(time[1]), (time.Length > 2) ? Int32.Parse(time[2]) : 0, offset);
			return new Rfc822Date(date.LocalDateTime);
		}

		/// <summary>
		/// Returns the header value, such as: Sun, 13 Dec 2026 16:02:19 +0100
		/// </summary>
		public override string ToString() {
			string s = new DateTimeOffset(m_date).ToString("ddd, d MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture);
			// The zone is written +hhmm, without the colon of "zzz".
			return s.Remove(s.Length - 3, 1);
		}

		/// <summary>
		/// Gets or sets the date and time.
		/// </summary>
		public DateTime Date {
			get {
				return m_date;
			}
			set {
				m_date = value;
			}
		}

		/// <summary>
		/// Gets a date header value for the current time.
		/// </summary>
		public static Rfc822Date Now {
			get {
				return new Rfc822Date(DateTime.Now);
			}
		}
	}
}
