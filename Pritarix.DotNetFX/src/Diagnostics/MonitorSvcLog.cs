/*
 * Prints to the console every ElementName element inside E2ETraceEvent records appended to an XML
 * log since a given byte offset.
 */
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.IO;
using System.Xml;

namespace Pritarix.DotNetFX.Diagnostics
{
	public class MonitorSvcLog : MonitorLogFile
	{
		public MonitorSvcLog(string fullFileName, string elementName = "LogMessage") : base(fullFileName, elementName) { }

		public override void FileSizeChanged(long lastSize)
		{
			try
			{
				// Sharing read/write lets the log stay open for writing by another process.
				using (var fs = new FileStream(FullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					// Seeking to lastSize skips entries already read, so only newly appended bytes
					// are parsed.
					fs.Seek(lastSize, SeekOrigin.Begin);
					XmlReaderSettings settings = new XmlReaderSettings();
					settings.CheckCharacters = false;
					// Fragment conformance lets the reader accept many top-level elements with no
					// single root.
					settings.ConformanceLevel = ConformanceLevel.Fragment;
					XmlReader reader = XmlReader.Create(fs, settings);
					while (reader.Read())
						if (reader.NodeType == XmlNodeType.Element && reader.Name == "E2ETraceEvent")
						{
							var eventReader = reader.ReadSubtree();
							while (eventReader.Read())
								if (reader.NodeType == XmlNodeType.Element && eventReader.Name == ElementName)
									System.Console.WriteLine(eventReader.ReadOuterXml());
						}
				}
			}
			catch (Exception) { }
		}
	}
}
