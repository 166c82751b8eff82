/*
 * Holds a month code letter and a year string, compared and hashed by both strings together and
 * written to a bit archive after a version byte. It derives a month name and a last-two-digits
 * year number on demand. Both properties have private setters, so after construction only
 * Deserialize changes them.
 */
namespace QUAREVIA.Options.OptionWindow.Domain
{
	using System;

	using QUAREVIA.Framework.Core.Utility;
	using QUAREVIA.Framework.Domain.Data;
	using QUAREVIA.Framework.Domain.DataContract;

	/// <summary>
	/// This class incapsulates the "month" and "year" information
	/// </summary>
	public sealed class MonthSpecification : IEquatable<MonthSpecification>, IArchiveSerializable
	{
		/// <summary>
		/// Shared instance whose MonthCode and Year are both empty strings, so Month on it logs and
		/// returns "Unknown Month" and YearCode returns -1.
		/// </summary>
		public static readonly MonthSpecification Empty = new MonthSpecification();

		public MonthSpecification()
		{
			MonthCode = String.Empty;
			Year = String.Empty;
		}

		public MonthSpecification(string monthCode, string year)
		{
			MonthCode = monthCode;
			Year = year;
		}

		#region IArchiveSerializable Members

		/// <summary>
		/// Writes the version byte, then MonthCode, then Year; Deserialize reads in exactly this
		/// order.
		/// </summary>
		public void Serialize(IBitWriter archive)
		{
			archive.WriteByte(SERIALIZATION_VERSION);
			archive.WriteString(MonthCode);
			archive.WriteString(Year);
		}

		public void Deserialize(IBitReader archive)
		{
			byte serializationVersion = archive.ReadByte();
			// On any other version byte both properties keep their previous values.
			if (serializationVersion == SERIALIZATION_VERSION)
			{
				MonthCode = archive.ReadString();
				Year = archive.ReadString();
			}
			else
			{
				QUAREVIAUtils.Verify(false, "Not supported serialization version {0} of type {1}.", serializationVersion, typeof(MonthSpecification));
			}
		}

		#endregion

		public string Month
		{
			get
			{
				// Upper-casing makes "f" and "F" give the same name; MonthCode must not be null
				// here.
				switch (MonthCode.ToUpper())
				{
					case "F":
						return "January";

					case "G":
						return "February";

					case "H":
						return "March";

					case "J":
						return "April";

					case "K":
						return "May";

					case "M":
						return "June";

					case "N":
						return "July";

					case "Q":
						return "August";

					case "U":
						return "September";

					case "V":
						return "October";

					case "X":
						return "November";

					case "Z":
						return "December";

					default:
						Log.Error("[MonthSpecification.Month] Unknown month code: {0}.", MonthCode.ToUpper());
						return "Unknown Month";
				}
			}
		}

		public string MonthCode { get; private set; }

		public string Year { get; private set; }

		/// <summary>
		/// The year parsed as an integer modulo 100, e.g. "123" gives 23 and "7" gives 7; text that
		/// does not parse gives -1.
		/// </summary>
		public int YearCode
		{
			get
			{
				int result;
				if (!int.TryParse(Year, out result))
				{
					return -1;
				}
				return result%100;
			}
		}

		public bool Equals(MonthSpecification other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			// The comparison is case-sensitive, so codes "f" and "F" are unequal even though Month
			// gives the same name for both.
			return MonthCode == other.MonthCode &&
				   Year == other.Year;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as MonthSpecification);
		}

		public override int GetHashCode()
		{
			// Hashes the same two strings that Equals compares, so equal values hash alike.
			return HashCodeUtility.hash(HashCodeUtility.hash(HashCodeUtility.SEED, MonthCode), Year);
		}

		public override string ToString()
		{
			return
				new ToStringUtility(typeof (MonthSpecification))
					.Append("MonthCode", MonthCode)
					.Append("Year", Year).ToString();
		}

		private const byte SERIALIZATION_VERSION = 0x01;
	}
}
