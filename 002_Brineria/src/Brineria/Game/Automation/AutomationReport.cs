/*
 * Base for automation reports. A subclass renders its text in WriteReport.
 * GenerateReportsForEachVerbosity renders that text once for each verbosity flag in the request
 * and sends every rendering to the Unity console, to a file, or to both. File output needs
 * outputDirectory and outputFile set, otherwise it throws InvalidOperationException; a missing
 * directory is created.
 */
using System;
using BRARIMEX.IO;
using UnityEngine;

namespace Brineria.Game.Automation
{
	public abstract class AutomationReport
	{
		public string outputDirectory;
		public string outputFile;

		protected AutomationReport() { } // ctor

		protected abstract void WriteReport( ITextWriter writer, ReportVerbosityType verbosity );

		public void GenerateReportsForEachVerbosity( ReportOutputType output, ReportVerbosityType verbosity )
		{
			if( output == ReportOutputType.Nothing )
				return;

			using( var availableMemory = MemoryWriter.Get() )
			{
				// Checks the four lowest bits, flags 1, 2, 4 and 8; a request with flags 1 and 4
				// set yields two separate renderings, each given a single flag.
				for( int i = 0; i < 4; ++i )
				{
					var verbosityFlag = (ReportVerbosityType)(1 << i);
					if( ( verbosity & verbosityFlag ) == 0 )
						continue;

					// The shared buffer is cleared so each rendering holds only the text for its
					// own flag.
					availableMemory.Clear();
					WriteReport( availableMemory, verbosityFlag );
					WriteTo( availableMemory, output, verbosityFlag );
				} // foreach
			}
		} // GenerateReportsForEachVerbosity

		//-------------------------------------------
		protected void ValidateOutputToFile()
		{
			if( string.IsNullOrEmpty( outputDirectory ) )
				throw new InvalidOperationException( "Output directory is not specified!" );

			if( string.IsNullOrEmpty( outputFile ) )
				throw new InvalidOperationException( "Output file is not specified!" );
		} // ValidateOutputToFile

		protected void WriteTo( ITextWriter writer, ReportOutputType output, ReportVerbosityType verbosity )
		{
			var buffer = writer.ToString();
			if( ( output & ReportOutputType.Console ) != 0 )
				WriteToConsole( buffer, verbosity );

			if( ( output & ReportOutputType.File ) != 0 )
				WriteToFile( buffer, verbosity );
		} // WriteTo

		protected void WriteToConsole( string contents, ReportVerbosityType verbosity )
		{
			Debug.Log( contents );
		} // WriteToConsole

		protected void WriteToFile( string contents, ReportVerbosityType verbosity )
		{
			ValidateOutputToFile();

			if( !System.IO.Directory.Exists( this.outputDirectory ) )
				System.IO.Directory.CreateDirectory( this.outputDirectory );

			string file = System.IO.Path.Combine( this.outputDirectory, this.outputFile );
			// For Details and an outputFile of logs, the path becomes
			// outputDirectory/logs-details.txt.
			var postfix = GetVerbosityPostfix( verbosity );
			if( postfix != null )
				file += "-" + postfix;

			file += ".txt";
			// WriteAllText replaces an existing file of the same name.
			System.IO.File.WriteAllText( file, contents );
		} // WriteToFile

		protected string GetVerbosityPostfix( ReportVerbosityType verbosity )
		{
			switch( verbosity )
			{
				case ReportVerbosityType.Summary:
					return "summary";
				case ReportVerbosityType.Details:
					return "details";
				case ReportVerbosityType.Verbose:
					return "verbose";
				default:
					return string.Empty;
			}
		} // GetVerbosityPostfix
	} // class AutomationReport
} // namespace Brineria.Game.Automation
