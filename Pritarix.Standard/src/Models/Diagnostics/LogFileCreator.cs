/*
 * Names, prunes and prepares timestamped log files. The static methods build a name of the form
 * prefix_base_yyyy-MM-dd__HH-mm-ss_suffix.extension and delete the oldest files that match the
 * same pattern, with a wildcard in place of the timestamp. They also create the directory, and
 * PrepareLogFileCreation runs these steps in that order. An instance holds the naming settings,
 * passes them to the static version and keeps the resulting path in FileFullPathName for the log
 * writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Pritarix.Standard.Models.Diagnostics {
    public class LogFileCreator {

        #region Constructor(s)
        public LogFileCreator(string directory, string baseFileName) {
            Directory = directory;
            BaseFileName = baseFileName;
        }
        #endregion Constructor(s)

        #region Properties
        public string Extension {
            get;
            set;
        } = "log";

        public string Prefix {
            get;
            set;
        } = "";

        public string Suffix {
            get;
            set;
        } = "";

        public string Separator {
            get;
            set;
        } = "_";

        /// <summary>
        /// The default of int.MaxValue keeps every file unless the caller lowers it.
        /// </summary>
        public int MaxNumberOfFilesToKeep {
            get;
            set;
        } = int.MaxValue;

        public int MaxFileSizeInMb {
            get;
            set;
        } = int.MaxValue;

        public string Directory {
            get;
            set;
        }
        public string BaseFileName {
            get;
            set;
        }

        public string FileFullPathName {
            get;
            protected set;
        }
        #endregion Properties

        #region Methods
        public static bool CreateLogDirectory(string directory) {
            try {
                System.IO.Directory.CreateDirectory(directory);
                return true;
            }
            catch (Exception ) { 
                return false;
            }
        }

        public static string BuildLogFullFileName(string directory, string fileName, string extension = "log", string prefix = "", string suffix = "", string separator = "_") {
            try {
                var now = DateTime.Now;
                StringBuilder stringBuilder = new StringBuilder();

                // An empty part is left out together with its separator. Prefix "app", fileName
                // "trace" and no suffix give app_trace_yyyy-MM-dd__HH-mm-ss.log. A null part
                // throws, and the method returns null.
                if (prefix.Length > 0) {
                    stringBuilder.Append(prefix);
                    stringBuilder.Append(separator);
                }

                if (fileName.Length > 0) {
                    stringBuilder.Append(fileName);
                    stringBuilder.Append(separator);
                }

                // The timestamp has second resolution, so two names built within the same second
                // are identical.
                stringBuilder.Append(now.ToString("yyyy-MM-dd__HH-mm-ss"));

                if (suffix.Length > 0) {
                    stringBuilder.Append(separator);
                    stringBuilder.Append(suffix);
                }

                stringBuilder.Append("." );
                stringBuilder.Append(extension);
                return Path.Combine(directory, stringBuilder.ToString());
            }
            catch (Exception) {

                return null;
            }
        }

        public static void DeleteOldestLogFiles(string directory, string fileName, string extension = "log", int maxNumberOfFilesToKeep = 10, string prefix = "", string suffix = "", string separator = "_") {
            try {
                if (!System.IO.Directory.Exists(directory)) {
                    return;
                }

                StringBuilder stringBuilder = new StringBuilder();

                if (prefix.Length > 0) {
                    stringBuilder.Append(prefix);
                    stringBuilder.Append(separator);
                }

                if (fileName.Length > 0) {
                    stringBuilder.Append(fileName);
                    stringBuilder.Append(separator);
                }

                // The wildcard stands where BuildLogFullFileName puts the timestamp. With the same
                // settings, the pattern app_trace_*.log finds the files that method names.
                stringBuilder.Append("*");

                if (suffix.Length > 0) {
                    stringBuilder.Append(separator);
                    stringBuilder.Append(suffix);
                }

                stringBuilder.Append(".");
                stringBuilder.Append(extension);
                var dirInfo = new DirectoryInfo(directory);
                // Files are sorted newest first by creation time; the first maxNumberOfFilesToKeep
                // are skipped and the rest deleted. With 12 matches and a limit of 10, the two
                // oldest go. A negative limit skips nothing and deletes every match. Any failure,
                // including a single failed delete, ends the pass silently.
                var fileInfos = dirInfo.GetFiles(stringBuilder.ToString())
                    .OrderByDescending(fi => fi.CreationTime)
                    .Skip(maxNumberOfFilesToKeep);

                if (fileInfos == null || fileInfos.Count() == 0) {
                    return;
                }
                foreach (var file in fileInfos) {
                    if (file is null) {
                        continue;
                    }
                    file.Delete();
                }
            }
            catch (Exception ) {
            }

            return;
        }

        /// <summary>
        /// Considers every file in the directory regardless of its name and returns the one with
        /// the earliest creation time. Returns null when the directory is missing or empty.
        /// </summary>
        public static FileInfo GetOldestFile(string directory) {
            if (!System.IO.Directory.Exists(directory)) {
                return null;
            }

            var taskDir = new DirectoryInfo(directory);
            var fileInfos = taskDir?.GetFiles();
            if (fileInfos == null || fileInfos.Length == 0) {
                return null;
            }

            FileInfo oldest = fileInfos[0];
            foreach (var file in fileInfos.Skip(1)) {
                if (file is null) {
                    continue;
                }

                if (oldest == null || file.CreationTime < oldest.CreationTime) {
                    oldest = file;
                }
            }

            return oldest;
        }

        public static string PrepareLogFileCreation(string directory, string fileName, string extension = "log", string prefix = "", string suffix = "", int maxNumberOfFilesToKeep = 10, string separator = "_") {
            try {
                // Pruning runs before the new file exists. Once it is written, up to
                // maxNumberOfFilesToKeep + 1 matching files remain, for example 11 with the
                // default of 10.
                DeleteOldestLogFiles(directory, fileName, extension, maxNumberOfFilesToKeep, prefix, suffix, separator);
                if (CreateLogDirectory(directory) == false) {
                    return null;
                }

                return BuildLogFullFileName(directory, fileName, extension, prefix, suffix, separator);
            }
            catch (Exception) {

                return null;
            }
        }

        /// <summary>
        /// Fails for a null or empty name, or one shorter than four characters, and leaves
        /// FileFullPathName unchanged. On success the path is stored for the writer.
        /// </summary>
        public virtual bool PrepareLogFileCreation() {
            var logFileToCreate = PrepareLogFileCreation(Directory, BaseFileName, Extension, Prefix, Suffix, MaxNumberOfFilesToKeep, Separator);
            if (string.IsNullOrEmpty(logFileToCreate)) {
                return false;
            }
            else if (logFileToCreate.Length < 4) {
                return false;
            }
            else {
                FileFullPathName = logFileToCreate;
                return true;
            }
        }

        /// <summary>
        /// The base never asks for a new file, and a subclass can override this to roll over.
        /// </summary>
        public virtual bool IsTimeToCreateNewFile() {
            return false;
        }
        #endregion Methods
    }
}
