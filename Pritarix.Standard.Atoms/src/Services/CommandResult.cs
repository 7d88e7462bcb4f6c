/*
 * Carries the outcome of a device command: completion and critical-failure flags, a cancel flag,
 * an error category, a numeric code and a message. The constructor's defaults describe a
 * completed, non-critical, uncanceled result with no error, and the integer constants are the
 * values stored in ErrorCode.
 */
namespace Pritarix.Standard.Atoms.Services
{
    public class CommandResult
    {
        #region Constants

        public const int WriteFileError = 1;
        public const int CreateDirectoryError = 2;
        public const int InvalidAtomDirectoryName = 3;
        public const int InvalidAtomFileName = 4;
        public const int InvalidAtomFile = 5;
        public const int TcpSendError = 6;
        public const int NetworkCardRemoved = 7;
        public const int InvalidTcpSocket = 8;
        public const int FilesDataErrorsInDirectory = 9;
        public const int FilesListFailed = 10;
        #endregion Constants
        public bool IsCanceled;

        public ErrorType ErrorType = ErrorType.None;

        public int? ErrorCode = null;
        public string ErrorMessage = null;

        /// <summary>
        /// Nullable, so callers that test IsCompleted == true treat null as not completed.
        /// </summary>
        public bool? IsCompleted = true;
        public bool? IsCriticalFailure = false;

        public CommandResult(bool? completed = true, bool? criticalFailure = false, bool canceled = false, ErrorType errorType = ErrorType.None, int? errorCode = null, string errorMessage = null)
        {
            this.IsCompleted = completed;
            this.IsCanceled = canceled;
            this.IsCriticalFailure = criticalFailure;
            this.ErrorType = errorType;
            this.ErrorCode = errorCode;
            this.ErrorMessage = errorMessage;
        }
    }
}
