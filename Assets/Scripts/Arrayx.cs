using System;

/// <summary>
/// Array helpers. Arrays cannot shrink in place, so each method returns a new array.
/// </summary>
public static class Arrayx
{
	/// <summary>
	/// A copy of the array without the element at index; e.g. {a, b, c}.RemoveAt(1) is {a, c}. An
	/// index outside the array throws ArgumentOutOfRangeException.
	/// </summary>
	public static T[] RemoveAt<T>(this T[] array, int index)
	{
		if (index < 0 || index >= array.Length)
		{
			throw new ArgumentOutOfRangeException("index", index, "RemoveAt index outside an array of length " + array.Length);
		}

		T[] result = new T[array.Length - 1];
		Array.Copy(array, 0, result, 0, index);
		Array.Copy(array, index + 1, result, index, array.Length - index - 1);
		return result;
	}
}
