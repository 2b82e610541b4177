/*
 * Splits a TextPiece path into directory, file name and extension pieces that share the source
 * text, and writes them back as one string.
 */
using BRARIMEX.IO;

namespace BRARIMEX
{
	public struct FilePathInfo
	{
		public TextPiece
			directory,
			file,
			extension;


		public FilePathInfo( TextPiece path )
		{
			this.file = this.directory = this.extension = new TextPiece();

			var character = default( char );

			var i = path.index;
			var n = i + path.count;


			// Scanning backwards, the first separator hit (the last one in the path) sets the
			// directory and moves i past it, which ends the loop; e.g. "a/b/c.txt" gives directory
			// "a/b" and leaves i at "c".
			for( var j = n - 1; j >= i; j-- )
			{
				character = path.text[ j ];

				switch( character )
				{
					case '/':
					case '\\':
					case ':':

						this.directory = new TextPiece( path.text, i, j - i );

						i = j + 1;

						break;
				}
			}


			// The first dot after i takes the rest as the extension and shrinks n, which ends the
			// loop, so "c.tar.gz" yields extension "tar.gz" and file "c".
			for( var j = i; j < n; j++ )
			{
				character = path.text[ j ];

				if( character != '.' ) continue;

				this.extension = new TextPiece( path.text, j + 1, n - j - 1 );

				n = j;
			}

			if( n > i ) this.file = new TextPiece( path.text, i, n - i );
		}


		public bool IsEmpty
		{
			get { return this.directory.IsEmpty && this.file.IsEmpty && this.extension.IsEmpty; }
		}


		public string AsText(
			bool tryDirectory = true,
			bool tryFile      = true, bool tryExtension = true )
		{
			var writer = TextArrayWriter.Create();

			if( tryDirectory ) tryDirectory = writer.Write( this.directory ) > 0;

			tryFile &= this.file.HasText;

			if( tryFile )
			{
				// The slash is written only between a written directory and a file, and it is
				// always '/' whatever separator was parsed.
				if( tryDirectory ) writer.Write( '/' );

				writer.Write( this.file );
			}

			tryExtension &= this.extension.HasText;

			if( tryExtension )
			{
				writer.Write( '.' );

				writer.Write( this.extension );
			}

			return writer.AsText( true );
		}


		public string GetFilePathWithoutExtension()
		{
			return AsText( tryExtension: false );
		}


		public override string ToString()
		{
			return AsText();
		}
	}
}
