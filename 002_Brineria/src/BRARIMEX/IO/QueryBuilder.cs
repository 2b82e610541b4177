namespace BRARIMEX.IO
{
	/// <summary>
	/// Writes "name=value" pairs joined by '&amp;'. With a base URL the pairs follow it after '?';
	/// without one they form a form body. Values are written as they are, not escaped.
	/// </summary>
	public class QueryBuilder
	{
		protected readonly ITextWriter writer;
		protected readonly bool hasBase;
		protected int count;

		public QueryBuilder(ITextWriter writer, string baseUrl = null)
		{
			this.writer = writer;

			if (!string.IsNullOrEmpty(baseUrl))
			{
				writer.Write(baseUrl);
				hasBase = true;
			}
		}

		public QueryBuilder Param(string name, object value)
		{
			if (count > 0)
				writer.Write('&');
			else if (hasBase)
				writer.Write('?');

			writer.Write(name);
			writer.Write('=');

			if (value != null)
				writer.Write(value);

			count++;
			return this;
		}
	}
}
