/*
 * Polls one file's length on a dedicated thread that the constructor starts, and calls the virtual
 * FileSizeChanged whenever the length differs from the last one seen. It passes the previous
 * length, so a subclass can read only what was added; the base hook does nothing.
 */
using System.IO;
using System.Threading;

namespace Pritarix.Standard.Models.Diagnostics
{
    public class MonitorLogFile
    {
        #region Private member variables

        private string _fullFileName;
        string _elementName;

        #endregion Private member variables

        #region Constructors

        public MonitorLogFile(string fullFileName, string elementName = "LogMessage")
        {
            this.FullFileName = fullFileName;
            this.ElementName = elementName;


            // The thread is not marked background, so it keeps the process alive until Cancel is
            // set.
            Thread workingThread = new Thread(new ThreadStart(this.MonitorFile));
            workingThread.Start();
        }

        #endregion Constructors



        private void MonitorFile()
        {
            // Starts at 0, so a file that already has content triggers a first call with 0 and is
            // read from the start.
            long lastIndex = 0;

            if (string.IsNullOrEmpty(this.FullFileName))
                return;

            // Cancel is checked once per pass, so stopping can take up to the full five second
            // sleep.
            while (!Cancel)
            {
                if (File.Exists(FullFileName))
                {
                    FileInfo fii2 = new FileInfo(FullFileName);

                    if (fii2.Length != lastIndex)
                    {
                        this.FileSizeChanged(lastIndex);
                        lastIndex = fii2.Length;
                    }
                }

                //
                // Wait for file change again
                //
                Thread.Sleep(5000);
            }
        }

        #region Public member variables

        public bool Cancel { get; set; } = false;

        public string FullFileName { get => _fullFileName; set => _fullFileName = value; }
        public string ElementName { get => _elementName; set => _elementName = value; }
        #endregion Public member variables

        public virtual void FileSizeChanged(long lastSize)
        {
        }
    }

}
