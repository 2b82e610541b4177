/*
 * Extends ITextWriter with an indent count, the Tab text and disposal.
 */
namespace BRARIMEX.IO
{
	public interface IIndentedWriter : ITextWriter, System.IDisposable
	{
		int Indent { get; set; }

		string Tab { get; set; }

		int WriteLineNoTabs();
	}
}
