/*
 * Holds a four-part version number with a commit, a branch and a Unix timestamp. It converts to
 * and from two text forms: compact "major.minor.build.revision_commit" through FromVersion and
 * GetVersionName, and a four-line "key: value" block through FromFile and AsFile. The static Parse
 * methods catch any exception, write it to Console.Error and return false. In that case `value`
 * may hold whatever fields were set before the exception.
 */
using System;

namespace Brineria
{
	
	[Serializable]
	public struct VersionInfo
	{
		public const string NEW_LINE = "\n";

		public int major;
		public int minor;
		public int build;
		public int revision;
		public string commit;
		public string branch;
		/// <summary>
		/// Whole seconds since 1970-01-01 UTC, as set by SetNowTime.
		/// </summary>
		public uint unixTime;

		public static VersionInfo Now
		{
			get
			{
				var r = new VersionInfo();
				r.SetNowTime();
				return r;
			}
		}
		
		
		/// <summary>
		/// Empty text returns false without parsing.
		/// </summary>
		public static bool ParseVersion(BRARIMEX.TextPiece text, out VersionInfo value)
		{
			value = new VersionInfo();
			if (text.IsEmpty) return false;
			
			try
			{
				value.FromVersion(text);
				return true;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
				return false;
			}
		}
		public static bool ParseFile(System.IO.TextReader reader, out VersionInfo value)
		{
			value = new VersionInfo();

			try
			{
				value.FromFile(reader);
				return true;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
				return false;
			}
		}
		
		public static bool ParseFile(BRARIMEX.TextPiece text, out VersionInfo value)
		{
			value = new VersionInfo();
			if (text.IsEmpty) return false;
			
			try
			{
				value.FromFile(text);
				return true;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
				return false;
			}
		}

		public bool HasVersionName
		{
			get { return major > 0; }
		}

		/// <summary>
		/// Indexes 0 to 3 map to major, minor, build and revision, and anything else throws. A
		/// version string with five dot parts therefore throws inside FromVersion.
		/// </summary>
		public void SetVersionValue(int index, int value)
		{
			if (index == 0) major = value; else
			if (index == 1) minor = value; else
			if (index == 2) build = value; else
			if (index == 3) revision = value; else
				throw new ArgumentOutOfRangeException("index", index, "Version index is out of range!");
		}
		
		public void SetNowTime()
		{
			// The cast drops fractional seconds.
			var epoch = (DateTime.UtcNow - new DateTime(1970,1,1,0,0,0));
			unixTime = (uint)epoch.TotalSeconds;
		}
		
		public string GetVersionName(bool useCommit)
		{
			using (var writer = BRARIMEX.IO.MemoryWriter.Get())
			{
				writer.Write(major);
				writer.Write('.');
				writer.Write(minor);
				writer.Write('.');
				writer.Write(build);
				writer.Write('.');
				writer.Write(revision);
				
				if (useCommit && !string.IsNullOrEmpty(commit))
				{
					writer.Write('_');
					writer.Write(commit);
				}
				
				return writer.AsText();
			}
		}
		
		/// <summary>
		/// From: 0.1.2.3_sdfg423g45g23
		/// </summary>
		/// <param name="text"></param>
		public void FromVersion(BRARIMEX.TextPiece text)
		{
			commit = null;
			// Resets every version part and the commit before parsing, so missing parts read as 0.
			// Branch and unixTime are left as they are.
			major = minor = build = revision = 0;
			
			BRARIMEX.TextPiece tp, tpVersion = default(BRARIMEX.TextPiece), tpCommit = default(BRARIMEX.TextPiece);
			using (var parts = BRARIMEX.Collections.DynamicArray<BRARIMEX.TextPiece>.Get())
			{
				text.Split('_', parts);
				if (parts.size > 0) tpVersion = parts.array[0];
				if (parts.size > 1) tpCommit = parts.array[1];

				if (tpVersion.HasText)
				{
					parts.Clear();
					tpVersion.Split('.', parts);

					int i = 0;
					for (; i < parts.size; ++i)
					{
						tp = parts.array[i];
						var value = tp.AsInt32();
						SetVersionValue(i, value);
					}
					
					// Fills the parts the text left out with 0.
					for(; i < 4; ++i) SetVersionValue(i, 0);
				}
				
				if (tpCommit.HasText)
					commit = tpCommit.AsText();
			}
		}
		
		/// <summary>
		/// From:
		/// version: 0.1.2.3
		/// commit: 723dfgsdsd
		/// branch: master
		/// unix_time: 412384958
		/// </summary>
		/// <param name="reader"></param>
		public void FromFile(System.IO.TextReader reader)
		{
			// Reads four lines in fixed order. A read failure is logged, and any line not yet read
			// stays default.
			BRARIMEX.TextPiece tpVersion=default(BRARIMEX.TextPiece), tpCommit=default(BRARIMEX.TextPiece), tpBranch=default(BRARIMEX.TextPiece), tpUnixTime=default(BRARIMEX.TextPiece);
			
			try
			{
				tpVersion = reader.ReadLine();
				tpCommit = reader.ReadLine();
				tpBranch = reader.ReadLine();
				tpUnixTime = reader.ReadLine();
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogException(ex);
			}
			
			// Clear runs first so that any field without a matching line ends up 0 or null.
			Clear();
			Parse(tpVersion, tpCommit, tpBranch, tpUnixTime);
		}
		public void FromFile(BRARIMEX.TextPiece text)
		{
			
			BRARIMEX.TextPiece tpVersion=default(BRARIMEX.TextPiece), tpCommit=default(BRARIMEX.TextPiece), tpBranch=default(BRARIMEX.TextPiece), tpUnixTime=default(BRARIMEX.TextPiece);
			
			using (var buffer = BRARIMEX.Collections.DynamicArray<BRARIMEX.TextPiece>.Lazy.Get())
			{
				// Only the first four lines are used.
				text.Split(VersionInfo.NEW_LINE, buffer);
				if (buffer.size > 0) tpVersion = buffer.array[0];
				if (buffer.size > 1) tpCommit = buffer.array[1];
				if (buffer.size > 2) tpBranch = buffer.array[2];
				if (buffer.size > 3) tpUnixTime = buffer.array[3];
			}
			
			Clear();
			Parse(tpVersion, tpCommit, tpBranch, tpUnixTime);
		}
		
		/// <summary>
		/// Writes the same four-line layout that FromFile reads. Line breaks come from the writer's
		/// NewLine, which WriteToFile sets to "\n" and ToString sets to a space.
		/// </summary>
		public void AsFile(BRARIMEX.IO.ITextWriter writer)
		{
			writer.Write("version: ");
			writer.Write(this.major);
			writer.Write('.');
			writer.Write(this.minor);
			writer.Write('.');
			writer.Write(this.build);
			writer.Write('.');
			writer.Write(this.revision);
			writer.WriteLine();
			
			writer.Write("commit: ");
			writer.Write(this.commit);
			writer.WriteLine();
			
			writer.Write("branch: ");
			writer.Write(this.branch);
			writer.WriteLine();
			
			writer.Write("unix_time: ");
			writer.Write(this.unixTime);
			writer.WriteLine();
		}
		
		public void WriteToFile(System.IO.TextWriter writer)
		{
			using (var mWriter = BRARIMEX.IO.MemoryWriter.Get())
			{
				mWriter.NewLine = VersionInfo.NEW_LINE;
				this.AsFile(mWriter);
				mWriter.WriteTo(writer);
			}
		}
		
		public void Clear()
		{
			major = minor = build = revision = 0;
			commit = branch = null;
			unixTime = 0;
		}
		
		public override string ToString()
		{
			using (var mWriter = BRARIMEX.IO.MemoryWriter.Get())
			{
				mWriter.NewLine = " ";
				this.AsFile(mWriter);
				return mWriter.AsText();
			}
		}

		
		private void Parse(BRARIMEX.TextPiece versionRef, BRARIMEX.TextPiece commitRef, BRARIMEX.TextPiece branchRef, BRARIMEX.TextPiece unixTimeRef)
		{
			if (versionRef.HasText)
			{
				int versionStartID = versionRef.IndexOf("version: ", StringComparison.OrdinalIgnoreCase);
				if (versionStartID >= 0)
					this.FromVersion(versionRef.Skip("version: ".Length));
			}
			
			if (commitRef.HasText)
			{
				int commitStartID = commitRef.IndexOf("commit: ", StringComparison.OrdinalIgnoreCase);
				if (commitStartID >= 0)
					this.commit = commitRef.Skip("commit: ".Length).AsText();
			}
			
			if (branchRef.HasText)
			{
				int branchStartID = branchRef.IndexOf("branch: ", StringComparison.OrdinalIgnoreCase);
				if (branchStartID >= 0)
					this.branch = branchRef.Skip("branch: ".Length).AsText();
			}
			
			if (unixTimeRef.HasText)
			{
				int unixStartID = unixTimeRef.IndexOf("unix_time: ", StringComparison.OrdinalIgnoreCase);
				if (unixStartID >= 0)
					this.unixTime = unixTimeRef.Skip("unix_time: ".Length).AsUInt32();
			}
		}
	}
	
}
