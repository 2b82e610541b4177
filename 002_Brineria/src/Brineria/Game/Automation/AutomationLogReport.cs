/*
 * Collects Unity log messages of chosen log types into a time-stamped list, counts errors,
 * assertions and exceptions, and writes them as a pass/fail report through the AutomationReport
 * base. Track drops any type that was not registered, so call TrackLogType for each wanted type
 * first. TrackUnhandled sends unhandled exceptions through the same Track path as
 * LogType.Exception, so that type must also be registered for them to count. Any Assert, Error or
 * Exception entry marks the report as FAIL until Clear resets it.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Brineria.Game.Automation
{
	using global::Project.Game.Automation;

	public class AutomationLogReport : AutomationReport
	{
		/// <summary>
		/// Only messages of these types are stored or counted; when the set is empty, Track ignores
		/// everything.
		/// </summary>
		protected readonly HashSet<LogType> logTypes;

		protected readonly DynamicArray<AutomationLogEntry> logs;
		//-------------------------------------------
		protected bool trackLogs;
		protected bool hasAnyError;
		protected bool trackUnhandledExceptions;
		protected int errorsCount;
		protected int assertionsCount;
		protected int exceptionsCount;
		//-------------------------------------------

		public AutomationLogReport()
			: base()
		{
			logs = new DynamicArray<AutomationLogEntry>();
			logTypes = new HashSet<LogType>( EnumComparer<LogType>.Default );
		} // ctor

		public void TrackLogType( LogType logType )
		{
			logTypes.Add( logType );
		} // TrackLogType

		public void Track( string message, string stackTrace, LogType type )
		{
			if( !logTypes.Contains( type ) )
				return;

			switch( type )
			{
				case LogType.Assert:
				case LogType.Error:
				case LogType.Exception:
					hasAnyError = true;
					break;
				default: break;
			} // switch

			switch( type )
			{
				case LogType.Error:
					++errorsCount;
					break;
				case LogType.Assert:
					++assertionsCount;
					break;
				case LogType.Exception:
					++exceptionsCount;
					break;
				default: break;
			} // switch

			// TrackUnhandled takes this same lock before calling Track, which works because C#
			// locks are reentrant on the same thread.
			lock( logs )
			{
				logs.Add( new AutomationLogEntry
				{
					utc = DateTime.UtcNow,
					message = message,
					stackTrace = stackTrace,
					type = type,
				} );
			}
		} // Track

		public void TrackUnhandled( object sender, UnhandledExceptionEventArgs e )
		{
			lock( logs )
			{
				var exception = e.ExceptionObject;
				// ExceptionObject may be an object that is not an Exception; its ToString then
				// becomes the message, and no stack trace is kept.
				var genuine = exception as Exception;
				Track( genuine != null ? genuine.Message : exception.ToString(), genuine != null ? genuine.StackTrace : null, LogType.Exception );
			}
		} // TrackUnhandled

		/// <summary>
		/// Resets the entries, counters and FAIL flag, but keeps the registered log types.
		/// </summary>
		public void Clear()
		{
			logs.Clear();
			hasAnyError = false;
			errorsCount = 0;
			assertionsCount = 0;
			exceptionsCount = 0;
		} // Clear

		/// <inheritdoc/>
		protected override void WriteReport( ITextWriter writer, ReportVerbosityType verbosity )
		{
			writer.WriteLine( "# Report of testing Logs" );
			writer.WriteFormatLine( "# Result: {0}", hasAnyError ? "FAIL" : "SUCCESS" );
			if( verbosity >= ReportVerbosityType.Details )
			{
				writer.WriteFormatLine( "## Errors : {0}", errorsCount );
				writer.WriteFormatLine( "## Exceptions : {0}", exceptionsCount );
				writer.WriteFormatLine( "## Assertions : {0}", assertionsCount );
				writer.WriteLine();

				// At Details only one line per entry is written; at Verbose each entry's stack
				// trace follows on the next line.
				for( int i = 0; i < logs.size; ++i )
				{
					var log = logs.array[ i ];
					writer.Write( "[" );
					// The hh format is the 12-hour clock, so the time carries no AM or PM marker.
					writer.Write( log.utc.ToString( "hh:mm:ss.ffff" ) );
					writer.Write( "] > " );
					writer.Write( log.type );
					writer.Write( " $ " );
					writer.WriteLine( log.message );
					if( verbosity >= ReportVerbosityType.Verbose )
					{
						writer.WriteLine( log.stackTrace );
					}
				} // foreach
			}
		} // WriteReport
	} // class AutomationLogReport
} // namespace Brineria.Game.Automation
