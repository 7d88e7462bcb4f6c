/*
 * Reacts to growth of a monitored log file by reading from the previous length onward as an XML
 * fragment and printing each element named ElementName to the console.
 */
using System;
using System.IO;

using System.Xml;

namespace Pritarix.Standard.Models.Diagnostics
{
    public class MonitorPritarixXmlLogFile : MonitorLogFile
    {
        #region Constructors

        public MonitorPritarixXmlLogFile(string fullFileName, string elementName = "LogMessage") : base(fullFileName, elementName)
        {
        }

        #endregion Constructors

        public override void FileSizeChanged(long lastSize)
        {
            // FileShare.ReadWrite allows reading while the writer keeps the file open; any
            // failure, including one from a partly written trailing element, is swallowed here.
            try
            {
                //
                // Open the file
                //
                using (FileStream fs = new FileStream(this.FullFileName, FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite))
                {
                    //
                    // Move file cursor to the last read records
                    //
                    fs.Seek(lastSize, SeekOrigin.Begin);

                    //
                    // Build fragment reader
                    //
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Fragment conformance accepts a run of top-level elements with no single
                    // root, which is what the appended tail holds.
                    settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                    settings.CheckCharacters = false;

                    XmlReader reader = XmlReader.Create(fs, settings);

                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    // ReadOuterXml returns the whole element and moves past it, so
                                    // this inner loop consumes consecutive matching siblings;
                                    // otherwise the outer Read would skip the node that follows.
                                    while (reader.NodeType == XmlNodeType.Element && reader.Name == ElementName)
                                    {
                                        var sOuterXml = reader.ReadOuterXml();
                                        Console.WriteLine(sOuterXml);
                                    }

                                    break;
                                }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

}
