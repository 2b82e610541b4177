namespace BRARIMEX.IO
{
	public interface IIndentedWriter : ITextWriter
	{
		int Indent { get; set; }

		string Tab { get; set; }

		int WriteLineNoTabs();
	}
}
