/*
 * Text writer contract with Write overloads for primitives, formatted numbers, objects, whole
 * strings, string slices and char slices. Each write returns an int. It also has line breaks,
 * lowercasing of the text, reading the text back and clearing it. QueryBuilder writes its output
 * through this interface.
 */
namespace BRARIMEX.IO
{
	public interface ITextWriter
	{
		string NewLine { get; set; }

		int Write(bool value);

		int Write(char value);

		int Write(char value, int count);

		int Write(int value);

		int Write(int value, string format);

		int Write(uint value);

		int Write(long value);

		int Write(long value, string format);

		int Write(ulong value);

		int Write(double value);

		int Write(double value, string format);

		int Write(object value);

		int Write(string value);

		int Write(string value, int offset);

		int Write(string value, int offset, int count);

		int Write(char[] array, int offset, int count);

		int WriteLine();

		void ToLowerCase();

		string AsText();

		void Clear();
	}
}
