using System.Text;

/// <summary>
/// String helpers.
/// </summary>
public static class Stringx
{
	/// <summary>
	/// Turns the backslash escapes that translation files and text assets are written with into
	/// the characters they stand for: \n (new line), \t (tab), \r (carriage return), \\
	/// (backslash), \" and \'. Any other backslash, and a backslash at the end, is kept as it is,
	/// so "C:\data" comes back unchanged. Null gives null.
	/// </summary>
	public static string InterpretEscapeStrings(string s)
	{
		if (s == null || s.IndexOf('\\') < 0)
		{
			return s;
		}

		StringBuilder result = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; ++i)
		{
			char c = s[i];
			if (c != '\\' || i + 1 >= s.Length)
			{
				result.Append(c);
				continue;
			}

			char next = s[i + 1];
			switch (next)
			{
				case 'n': result.Append('\n'); ++i; break;
				case 't': result.Append('\t'); ++i; break;
				case 'r': result.Append('\r'); ++i; break;
				case '\\': result.Append('\\'); ++i; break;
				case '"': result.Append('"'); ++i; break;
				case '\'': result.Append('\''); ++i; break;
				default: result.Append(c); break;
			}
		}
		return result.ToString();
	}
}
