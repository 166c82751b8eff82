using System;
using System.Globalization;
using System.Text;

namespace Raldatro.CoreLib.StringPrep
{
	/// <summary>
	/// The stringprep steps of RFC 3454: mapping (table B.1, and B.2 when case folding), NFKC, the prohibited
	/// tables C.1.2 to C.9 plus the ASCII characters the profile names, and the bidi rule.
	/// </summary>
	internal static class StringPrep
	{
		internal static string Prepare(string input, bool caseFold, string prohibitedAscii)
		{
			StringBuilder mapped = new StringBuilder(input.Length);
			// Every character mapped to nothing lies in the BMP, so a per-char test is enough
			// here.
			foreach (char c in input)
				if (!(c == 0x00AD || c == 0x034F || c == 0x1806 || (c >= 0x180B && c <= 0x180D) || (c >= 0x200B && c <= 0x200D)
					|| c == 0x2060 || (c >= 0xFE00 && c <= 0xFE0F) || c == 0xFEFF))
					mapped.Append(c);
			string s = mapped.ToString();
			if (caseFold)
				s = s.ToLowerInvariant().Replace("\u00DF", "ss").Replace("\u03C2", "\u03C3");
			// This check must come before Normalize, which throws ArgumentException on an unpaired
			// surrogate; here the caller gets StringPrepException instead.
			if (!IsWellFormed(s))
				throw new StringPrepException("The string holds an unpaired surrogate.");
			s = s.Normalize(NormalizationForm.FormKC);
			// Folding again after NFKC catches capitals that normalisation produces. For example,
			// U+2122 becomes "TM" and only then "tm".
			if (caseFold)
				s = s.ToLowerInvariant().Normalize(NormalizationForm.FormKC);

			bool hasRandAL = false, hasL = false;
			// The index steps over whole surrogate pairs, so ConvertToUtf32 always starts at a
			// full code point.
			for (int i = 0; i < s.Length; i += char.IsSurrogatePair(s, i) ? 2 : 1)
			{
				int cp = char.ConvertToUtf32(s, i);
				// Below U+0080 only the profile's list counts, so an ASCII character passes unless
				// the list names it.
				if (cp < 0x80 ? prohibitedAscii.IndexOf((char)cp) >= 0 : IsProhibited(cp, CharUnicodeInfo.GetUnicodeCategory(s, i)))
					throw new StringPrepException(string.Format("The character U+{0:X4} is prohibited.", cp));
				if (IsRandAL(s, i))
					hasRandAL = true;
				else if (char.IsLetter(s, i))
					hasL = true;
			}
			// If any RandAL character is present, no L character may appear, and the first and
			// last characters must both be RandAL. An empty string never sets hasRandAL, so index
			// 0 is not read.
			if (hasRandAL && (hasL || !IsRandAL(s, 0) || !IsRandAL(s, s.Length - 1)))
				throw new StringPrepException("The string breaks the bidirectional text rule.");
			return s;
		}

		private static bool IsWellFormed(string s)
		{
			for (int i = 0; i < s.Length; i++)
				if (char.IsSurrogate(s[i]))
				{
					if (!char.IsSurrogatePair(s, i))
						return false;
					i++;
				}
			return true;
		}

		private static bool IsProhibited(int cp, UnicodeCategory category)
		{
			switch (category)
			{
				case UnicodeCategory.Control:
				case UnicodeCategory.Format:
				case UnicodeCategory.PrivateUse:
				case UnicodeCategory.SpaceSeparator:
				case UnicodeCategory.LineSeparator:
				case UnicodeCategory.ParagraphSeparator:
					return true;
			}
			// The mask catches the last two code points of every plane, for example U+FFFE,
			// U+1FFFE and U+10FFFF.
			return (cp >= 0xFDD0 && cp <= 0xFDEF) || (cp & 0xFFFE) == 0xFFFE || (cp >= 0xFFF9 && cp <= 0xFFFD)
				|| (cp >= 0x2FF0 && cp <= 0x2FFB) || cp == 0x0340 || cp == 0x0341;
		}

		private static bool IsRandAL(string s, int i)
		{
			char c = s[i];
			return c == 0x200F || (char.IsLetter(c) && ((c >= 0x0590 && c <= 0x08FF) || (c >= 0xFB1D && c <= 0xFDFF) || (c >= 0xFE70 && c <= 0xFEFF)));
		}
	}
}
