public static class English {
	/// <summary>
	/// Natural order. Digit runs compare by value, so "file2" sorts before "file10". Other
	/// characters compare by char code, case-sensitively.
	/// </summary>
	public static int NaturalCompareTo(this string a, string b) {
		int aPosn = 0;
		int bPosn = 0;

		while (aPosn < a.Length && bPosn < b.Length) {
			if (char.IsDigit(a[aPosn]) && char.IsDigit(b[bPosn])) {
				// We are beginning a numeric portion.  Parse it and then do a numeric compare.

				int aSpanLen;
				int bSpanLen;

				for (aSpanLen = 0; aPosn + aSpanLen < a.Length; aSpanLen++)
					if (!char.IsDigit(a[aPosn + aSpanLen]))
						break;

				for (bSpanLen = 0; bPosn + bSpanLen < b.Length; bSpanLen++)
					if (!char.IsDigit(b[bPosn + bSpanLen]))
						break;

				string aSpan = a.Substring(aPosn, aSpanLen);
				string bSpan = b.Substring(bPosn, bSpanLen);

				aPosn += aSpanLen;
				bPosn += bSpanLen;

				// Runs of any length compare by value, leading zeros ignored. "007" equals "7"
				// here, so "a007" and "a7" are decided by length below.
				string aNum = aSpan.TrimStart('0');
				string bNum = bSpan.TrimStart('0');
				int comparison = aNum.Length != bNum.Length ? aNum.Length.CompareTo(bNum.Length) : string.CompareOrdinal(aNum, bNum);

				if (comparison != 0) return comparison;
			} else if (a[aPosn] == b[bPosn]) {
				// We're not in a numeric portion, and the chars at the two positions are the same.  Skip them.
				aPosn++;
				bPosn++;
			} else {
				// We're not in a numeric portion, and the chars at the two positions are different.  Return the appropriate compare value.
				return a[aPosn].CompareTo(b[bPosn]);
			}
		}
		// Exhausted one or both of the strings.  Return the difference in the string lengths.
		return a.Length.CompareTo(b.Length);
	}
}
