using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;
using LogManager = Pritarix.Standard.Models.Diagnostics.LogManager;
using LogMessageType = Pritarix.Standard.Models.Diagnostics.LogMessageType;

namespace Pritarix.Standard.Atoms.Services
{
    public partial class AtomSocket : ObservableObject
    {
        public async Task<bool> GetFilesList(AtomDirectory atomDirectory, bool forceFileList = false)
        {
            if (Atom == null || atomDirectory == null || (!forceFileList && atomDirectory.FilesListCommandCompleted))
            {
                return true;
            }

            if (!atomDirectory.CanRetrieveFilesList)
            {
                atomDirectory.FilesListCommandCompleted = true;

                return true;
            }

            atomDirectory.RemoveAllFiles();
            atomDirectory.FilesListCommandCompleted = false;

            bool? finalResult = false;
            atomDirectory.IsCommandInProgress = true;

            int retryCount = 0;
            do
            {
                finalResult = await GetFilesListOnce(atomDirectory);

                if (finalResult == false)
                {
                    Atom.IsConnected = ClientTCPSocket?.Connected ?? false;

                    if (Atom.IsConnected)
                    {
                        retryCount++;

                        CommandStatusDescription = string.Format(Properties.Resources.GettingFileListForDirectory, atomDirectory?.DisplayName, retryCount, MaxFileListCommandRetries);
                    }
                    else
                    {
                        UpdateCommandStatusDescriptionWhenNotConnected();
                    }

                    await Task.Delay(500);
                }
            }
            while (finalResult == false && Atom.IsCommandScheduled && retryCount <= MaxFileListCommandRetries);

            if (finalResult == true && Atom.IsCommandScheduled)
            {
                atomDirectory.FilesListCommandCompleted = true;
                atomDirectory.FilesListError = false;
            }
            else
            {
                if (retryCount > MaxFileListCommandRetries || (finalResult == null))
                {
                    atomDirectory.FilesListCommandCompleted = true;
                    atomDirectory.FilesListError = true;
                }
                else
                {
                    atomDirectory.FilesListCommandCompleted = false;
                }
            }

            atomDirectory.IsCommandInProgress = false;

            return atomDirectory.FilesListCommandCompleted;
        }

#if false // piece of another protocol stack, kept out of the build (AtomSocket.FilesListAndDataOnce / .CommandEnumAndDeleteOnce hold the member)
        public async Task<bool?> GetFilesListOnce(AtomDirectory atomDirectory)
        {
            if (Atom == null || atomDirectory == null)
            {
                return true;
            }

            if (GeneralDelay > 0)
            {
                await Task.Delay(GeneralDelay);
            }

            string request = Commands.General.CreateDirectoryFileListRequest(atomDirectory.AtomIndex);
            string expectedResponse = Commands.General.AtomAddInformationFileListCompleted;
            if (UseFileSelection)
            {
                expectedResponse += Commands.General.GroupInSpaceEnd;
            }

            var sendResult = await TCPIPSocketCommunication.SendStringWithExpectedResponse(request, expectedResponse, this);

            if (atomDirectory.IsCommandInProgress == false)
            {
                return null;
            }

            if (sendResult.IsCompleted != true)
            {
                return false;
            }

            var timeStart = DateTime.Now;

            string response = sendResult.Response;

            bool startEvaluating = false;
            bool completedEvaluating = false;
            bool failedEvaluating = false;
            AtomFile previousFile = null;
            while (!string.IsNullOrEmpty(response))
            {
                int indexAdd = response.IndexOf(Commands.General.AtomAddInformation);
                if (indexAdd >= 0)
                {
                    string fileInformation = response.Substring(indexAdd);
                    
                    var eol = fileInformation.IndexOfEndOfLine();
                    if (eol >= 0)
                    {
                        fileInformation = fileInformation.Substring(0, eol);
                    }

                    if (fileInformation == Commands.General.AtomAddInformationFileListStart)
                    {
                        response = response.Substring((indexAdd + fileInformation.Length).RemoveEOLFromStartOfLine());

                        if (response.StartsWithEOL())
                        {
                            response = response.Trim();
                        }
                        else
                        {
                            continue;
                        }

                        startEvaluating = true;

                        continue;
                    }

                    if (startEvaluating == true)
                    {
                        if (fileInformation == Commands.General.AtomAddInformationFileListCompleted)
                        {
                            completedEvaluating = true;
                        }
                        else
                        {
                            var newAtomFile = AtomFile.FromFileInformationString(this, atomDirectory, fileInformation, previousFile);
                            if (newAtomFile == null)
                            {
                                failedEvaluating = true;
                            }
                            else
                            {
                                previousFile = newAtomFile;
                            }
                        }

                        response = response.Substring((indexAdd + fileInformation.Length).RemoveEOLFromStartOfLine());
                        if (response.StartsWithEOL())
                        {
                            response = response.Trim();
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            var timeEnd = DateTime.Now;
            var totalTime = timeEnd.Subtract(timeStart).TotalSeconds;

            if (atomDirectory.FilesListCommandCompleted == false && completedEvaluating == true && failedEvaluating == false)
            {
                Atom.Select(null, BaseAtomObject.SelectionType.Files);
                if (Atom.Selected == false)
                {
                    return false;
                }

                CommandStatusDescription = $"Searching invalid file";
                HashSet<AtomFile> filesToCheckData;
                using (var tempStream = await TCPIPSocketCommunication.SendStringGetHttpInputStream(Commands.General.CreateDirectoryFilesCheckDataRequest(atomDirectory)))
                {
                    using (var streamReader = new System.IO.StreamReader(tempStream))
                    {
                        while (!streamReader.EndOfStream)
                        {
                            string fileLine = await streamReader.ReadLineAsync();
                            if (fileLine.Contains(Commands.File.HttpRequestResponseSeparator))
                            {
                                if (!await FileUtilities.DoFileCheckDataEvaluation(atomDirectory, fileLine))
                                {
                                    failedEvaluating = true;
                                    CommandStatusDescription = $"Error checking file";
                                }
                            }
                            else if (fileLine == Commands.File.HttpCheckDataRequestCompleted)
                            { 
                                break;
                            }
                        }

                        filesToCheckData = atomDirectory.AtomFiles.Where(af => af.IsFileValid == null).ToHashSet();
                        foreach (var file in filesToCheckData)
                        {
                            file.IsFileValid = false;
                        }
                    }
                }

                if (failedEvaluating == false && filesToCheckData.Count > 0)
                {
                    string filesErrors = string.Join(", ", filesToCheckData.Select(f => f.DisplayName));
                    failedEvaluating = true;
                    CommandStatusDescription = $"Error checking files data, {filesErrors}";
                }

                if (failedEvaluating == false)
                {
                    CommandStatusDescription = $"Searching invalid directories";

                    if (atomDirectory.IsDirectoryValid != false)
                    {
                        Atom.Select(null, BaseAtomObject.SelectionType.CheckDirectory);
                        if (Atom.Selected == false)
                        {
                            return false;
                        }

                        string directoryErrors;
                        using (var tempStream = await TCPIPSocketCommunication.SendStringGetHttpInputStream(Commands.General.CreateDirectoryCheckDataRequest(atomDirectory)))
                        {
                            using (var streamReader = new System.IO.StreamReader(tempStream))
                            {
                                while (!streamReader.EndOfStream)
                                {
                                    string checkDirectoryLine = await streamReader.ReadLineAsync();
                                    if (!await FileUtilities.DoDirectoryCheckDataEvaluation(atomDirectory, checkDirectoryLine))
                                    {
                                        failedEvaluating = true;
                                    }
                                }
                            }
                        }
                        if (failedEvaluating == false)
                        {
                            atomDirectory.IsDirectoryValid = true;
                        }
                    }

                    if (failedEvaluating == false && atomDirectory.IsDirectoryValid != true)
                    {
                        string checkDataInvalidReport = atomDirectory.CheckDataInvalidReport;
                        if (checkDataInvalidReport == null || checkDataInvalidReport.Length == 0 || checkDataInvalidReport == "0000000000000000\r\n0000000000000000\r\n")
                        {
                            atomDirectory.IsDirectoryValid = false;
                            atomDirectory.CheckDataInvalidReport = "";
                            atomDirectory.IsDirectoryValid = true;
                        }
                    }
                }

                if (failedEvaluating == false)
                {
                    failedEvaluating = !await UpdateListOfInvalidDirectories();
                }

                if (failedEvaluating == false)
                {
                    if (Atom.AtomDirectories != null)
                    {
                        atomDirectory.SortFiles();
                        atomDirectory.FilesListCommandCompleted = true;
                        atomDirectory.FilesListError = false;
                    }
                    else
                    {
                        failedEvaluating = true;
                    }
                }
            }
            else if (failedEvaluating == false)
            {
                failedEvaluating = true;
            }

            return !failedEvaluating;
        }
#endif

        public async Task<bool> GetFilesData(BaseAtomObject.SelectionType selectionType, TimePeriodCollection timePeriodCollection)
        {
            if (Atom == null)
            {
                return true;
            }

            if ((selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms)
            {
                if (Atom.Selected == false)
                {
                    return true;
                }
            }

            bool useSelectionForFiles = (selectionType & BaseAtomObject.SelectionType.Files) == BaseAtomObject.SelectionType.Files;
            bool evaluateDirectories = (selectionType & BaseAtomObject.SelectionType.InvalidFiles) == BaseAtomObject.SelectionType.InvalidFiles;
            bool evaluateFiles = (selectionType & BaseAtomObject.SelectionType.InvalidDirectories) == BaseAtomObject.SelectionType.InvalidDirectories;
            BaseAtomObject.SelectionType toKeepOnEvaluation = (selectionType & BaseAtomObject.SelectionType.InvalidDirectories) | (selectionType & BaseAtomObject.SelectionType.InvalidFiles);

            if (useSelectionForFiles == false)
            {
                if (timePeriodCollection == null)
                {
                    if (UseFileSelection)
                    {
                        selectionType = BaseAtomObject.SelectionType.All_Download | toKeepOnEvaluation;
                    }
                }
                else
                {
                    useSelectionForFiles = true;
                    selectionType = BaseAtomObject.SelectionType.All_Download | toKeepOnEvaluation;
                }
            }
            else
            {
                if (timePeriodCollection == null)
                {
                    if (Atom.FilesListCommandCompleted == false)
                    {
                        useSelectionForFiles = false;
                        selectionType = toKeepOnEvaluation;
                    }
                }
                else if (Atom.FilesListCommandCompleted == true)
                {
                    timePeriodCollection = null;
                }
            }
            Atom.FilesDataCommandCompleted = false;
            bool commandCompleted = true;

            if (Atom.FilesListCommandCompleted == false)
            {
                if (await GetFilesList(false, timePeriodCollection) == false)
                {
                    return false;
                }
            }

            if (timePeriodCollection != null)
            {
                Atom.Select(timePeriodCollection, selectionType);
                if (Atom.Selected == false)
                {
                    Atom.FilesDataCommandCompleted = true;
                    return true;
                }
            }
            else if (useSelectionForFiles == false)
            {
                if (UseFileSelection)
                {
                    Atom.Select(null, selectionType);
                }
            }

            bool result = true;
            int standardErrorCount = 0;
            foreach (var atomDirectory in Atom.AtomDirectories.GetList())
            {
                if (atomDirectory != null)
                {
                    if (LogPacket)
                    {
                        LogManager.WriteAll($"Getting file Data for Directory {atomDirectory.Index + 1} of {Atom.AtomDirectories.Count}");
                    }
                    var commandResult = await GetFilesDataWithCommandResult(atomDirectory, selectionType, null);
                    if (commandResult.IsCompleted == false)
                    {
                        if (commandResult.IsCriticalFailure == true || commandResult.IsCanceled)
                        {
                            commandCompleted = false;
                            result = false;
                            break;
                        }

                        standardErrorCount++;
                    }

                    if (Atom.IsCommandScheduled == false)
                    {
                        commandCompleted = false;
                        result = false;
                        break;
                    }
                }
            }

            if (standardErrorCount > 0)
            {
                commandCompleted = false;
                result = false;
            }

            Atom.FilesDataCommandCompleted = commandCompleted;

            return result;
        }

        public async Task<bool> GetFilesData(AtomDirectory atomDirectory, BaseAtomObject.SelectionType selectionType, TimePeriodCollection timePeriodCollection)
        {
            if (UseFileSelection)
            {
                Atom?.Unselect(BaseAtomObject.SelectionType.Download);
            }

            return (await GetFilesDataWithCommandResult(atomDirectory, selectionType, timePeriodCollection)).IsCompleted == true;
        }

        public async Task<bool> GetFilesData(AtomFile atomFile, BaseAtomObject.SelectionType selectionType)
        {
            if (UseFileSelection)
            {
                Atom?.Unselect(BaseAtomObject.SelectionType.Download);
                Atom?.SelectFile(atomFile, selectionType | BaseAtomObject.SelectionType.All_Download);
            }

            return (await GetFileDataWithCommandResult(atomFile, selectionType)).IsCompleted == true;
        }

        public async Task<CommandResult> GetFilesDataWithCommandResult(AtomDirectory atomDirectory, BaseAtomObject.SelectionType selectionType, TimePeriodCollection timePeriodCollection)
        {
            if (Atom == null || atomDirectory == null)
            {
                return new CommandResult(true, false, false, ErrorType.None, null, null);
            }

            CommandResult dirCommandResult = null;

            if ((selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms)
            {
                if (Atom.Selected == false)
                {
                    return new CommandResult(true, false, false, ErrorType.None, null, null);
                }
            }

            if ((selectionType & BaseAtomObject.SelectionType.Directories) == BaseAtomObject.SelectionType.Directories)
            {
                if (atomDirectory.Selected == false)
                {
                    return new CommandResult(true, false, false, ErrorType.None, null, null);
                }
            }

            bool forceInvalid = (selectionType & BaseAtomObject.SelectionType.InvalidDirectories) == BaseAtomObject.SelectionType.InvalidDirectories;
            if (forceInvalid == false)
            {
                if (atomDirectory.IsDirectoryValid == false)
                {
                    return new CommandResult(true, false, false, ErrorType.None, null, null);
                }
            }

            bool useSelectionForFiles = (selectionType & BaseAtomObject.SelectionType.Files) == BaseAtomObject.SelectionType.Files;
            BaseAtomObject.SelectionType toKeepOnEvaluation = (selectionType & BaseAtomObject.SelectionType.InvalidDirectories) | (selectionType & BaseAtomObject.SelectionType.InvalidFiles);

            if (useSelectionForFiles == false)
            {
                if (timePeriodCollection == null)
                {
                    if (UseFileSelection)
                    {
                        selectionType = BaseAtomObject.SelectionType.All_Download | toKeepOnEvaluation;
                    }
                }
                else
                {
                    useSelectionForFiles = true;
                    selectionType = BaseAtomObject.SelectionType.All_Download | toKeepOnEvaluation;
                }
            }
            else
            {
                if (timePeriodCollection == null)
                {
                    if (atomDirectory.FilesListCommandCompleted == false)
                    {
                        useSelectionForFiles = false;
                        selectionType = toKeepOnEvaluation;
                    }
                }
                else if (atomDirectory.FilesListCommandCompleted == true)
                {
                    timePeriodCollection = null;
                }
            }

            if (atomDirectory.FilesListCommandCompleted == false)
            {
                if (await GetFilesList(atomDirectory, false) == false)
                {
                    return new CommandResult(false, false, false, ErrorType.PCError, 10, $"Getting file list from directory {atomDirectory?.DisplayName} failed");
                }
            }

            if (timePeriodCollection != null)
            {
                atomDirectory.Select(timePeriodCollection, selectionType);
                if (atomDirectory.Selected == false)
                {
                    return new CommandResult(true, false, false, ErrorType.None, null, null);
                }
            }
            else if (useSelectionForFiles == false)
            {
                if (UseFileSelection)
                {
                    Atom.SelectDirectory(atomDirectory, selectionType | BaseAtomObject.SelectionType.All_Download);
                }
            }

            atomDirectory.IsCommandInProgress = true;
            int standardErrorCount = 0;
            foreach (var atomFile in atomDirectory.AtomFiles.GetList())
            {
                if (atomFile != null)
                {
                    if (LogPacket)
                    {
                        LogManager.WriteAll($"Getting files data for File {atomFile.Index + 1} of {atomDirectory.AtomFiles.Count}");
                    }

                    var commandResult = await GetFileDataWithCommandResult(atomFile, selectionType);
                    if (commandResult.IsCompleted == false)
                    {
                        if (commandResult.IsCriticalFailure == true && commandResult.ErrorType == ErrorType.PCError && commandResult.ErrorCode == 2)
                        {
                            commandResult.IsCriticalFailure = false;
                            if (commandResult.ErrorMessage != null)
                            {
                                if (standardErrorCount > 0)
                                {
                                    commandResult.ErrorMessage = $"The command to get the data files from directory {atomDirectory?.DisplayName} Atom {Atom?.SerialNumber} had at least failed for {standardErrorCount} files due to errors and stopped the download of any other files due to a critical error with file {atomFile.DisplayName}. {commandResult.ErrorMessage ?? ""}";
                                }
                                else
                                {
                                    commandResult.ErrorMessage = $"The command to get the data files from directory {atomDirectory?.DisplayName} Atom {Atom?.SerialNumber} failed due to a critical error with file {atomFile.DisplayName} and the command was aborted to download any others files. " + commandResult.ErrorMessage ?? "";
                                }
                            }

                            dirCommandResult = commandResult;

                            break;
                        }

                        if (commandResult.IsCanceled)
                        {
                            dirCommandResult = commandResult;

                            break;
                        }

                        standardErrorCount++;
                    }

                    if (Atom.IsCommandScheduled == false)
                    {
                        dirCommandResult = new CommandResult(false, false, true, ErrorType.None, null, null);
                        break;
                    }
                }
            }

            atomDirectory.IsCommandInProgress = false;

            if (dirCommandResult == null)
            {
                if (standardErrorCount > 0)
                {
                    dirCommandResult = new CommandResult(false, false, false, ErrorType.PCError, 9, $"Getting file data from directory {atomDirectory?.DisplayName} had {standardErrorCount} files with errors");
                }
                else
                {
                    dirCommandResult = new CommandResult(true, false, false, ErrorType.None, null, null);
                }
            }

            return dirCommandResult;
        }

        public async Task<CommandResult> GetFileDataWithCommandResult(AtomFile atomFile, BaseAtomObject.SelectionType selectionType)
        {
            CommandResult commandResult = new CommandResult(true, false, false, ErrorType.None, null, null);
            if (Atom == null || atomFile == null)
            {
                return commandResult;
            }

            if ((selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms)
            {
                if (Atom.Selected == false)
                {
                    return commandResult;
                }
            }

            if ((selectionType & BaseAtomObject.SelectionType.Files) == BaseAtomObject.SelectionType.Files)
            {
                if (atomFile.Selected == false)
                {
                    return commandResult;
                }
            }

            bool forceInvalid = (selectionType & BaseAtomObject.SelectionType.InvalidFiles) == BaseAtomObject.SelectionType.InvalidFiles;
            if (forceInvalid == false)
            {
                if ((atomFile.IsFileValid == false) || (atomFile.CanRetrieveFileData == false))
                {
                    return new CommandResult(true, false, false, ErrorType.None, null, null);
                }
            }

            atomFile.IsCommandInProgress = true;

            CommandStatusDescription = string.Format(Properties.Resources.GettingDataFile, atomFile.DisplayName);
            CommandErrorDescription = "";

            int retryCount = 0;
            while (true)
            {
                commandResult = await GetFileDataOnceWithCommandResult(atomFile, selectionType);

                if (commandResult.IsCompleted == false)
                {
                    if (Atom.IsConnected)
                    {
                        retryCount++;
                        CommandStatusDescription = string.Format(Properties.Resources.GettingDataFileRetry, atomFile.DisplayName, retryCount, MaxDownloadDataCommandRetries);
                    }
                    else
                    {
                        UpdateCommandStatusDescriptionWhenNotConnected();
                    }

                    CommandErrorDescription = commandResult.ErrorMessage;
                    atomFile.DownloadedSucceed = false;

                    if (commandResult.IsCriticalFailure != false || commandResult.IsCanceled || retryCount > MaxDownloadDataCommandRetries)
                    {
                        break;
                    }

                    if (Atom.IsCommandScheduled == false)
                    {
                        commandResult = new CommandResult(false, false, true, ErrorType.None, null, null);
                        break;
                    }

                    await Task.Delay(500);
                }
                else
                {
                    break;
                }
            }
            
            atomFile.IsCommandInProgress = false;

            CommandStatusDescription = "";

            return commandResult;
        }

#if false // piece of another protocol stack, kept out of the build (AtomSocket.FilesListAndDataOnce / .CommandEnumAndDeleteOnce hold the member)
        async Task<CommandResult> GetFileDataOnceWithCommandResult(AtomFile atomFile, BaseAtomObject.SelectionType selectionType)
        {
            atomFile.DownloadedSucceed = false;
            bool streamFile = true;
            string request = Commands.General.CreateFileDataRequest(atomFile.AtomParentDirectoryIndex, atomFile.AtomIndex);

            string expectedResponse;
            bool waitExpectedResponse;
            if (atomFile.CanDisplayFileData)
            {
                expectedResponse = null;
                waitExpectedResponse = false;
            }
            else
            {
                expectedResponse = Commands.General.CreateAtomFileDownloadStatus(atomFile.AtomIndex);
                if (atomFile.ShouldSelectRun)
                {
                    if (UseFileSelection)
                    {
                        expectedResponse += Commands.General.GroupInSpaceEnd;
                    }
                }
                else
                {
                    expectedResponse += Commands.General.GroupInSpaceEnd;
                }

                waitExpectedResponse = true;
            }

            var result = (await TCPIPSocketCommunication.SendStringWithExpectedResponse(request, expectedResponse, this, waitExpectedResponse: waitExpectedResponse));
            if (result.IsCompleted == false)
            {
                atomFile.LastFileCommandTimedOut = (result.IsCriticalFailure && result.ErrorType == ErrorType.TimedOut);

                return result;
            }

            if (atomFile.CanDisplayFileData == false)
            {
                bool descriptionDone = false, dataDone = false;
                do
                {
                    int dataCommandStartIndex = result.Response.IndexOf(Commands.File.StartOfFileDataResponse);
                    if (dataCommandStartIndex >= 0)
                    {
                        result.Response = result.Response.Substring(dataCommandStartIndex);
                        dataCommandStartIndex = 0;
                        int dataClusterWithEOLStartIndex = result.Response.IndexOf(Commands.File.StartOfDataCluster);
                        if (dataClusterWithEOLStartIndex >= 0)
                        {
                            int dataClusterStartIndex = dataClusterWithEOLStartIndex + Commands.File.StartOfDataCluster.Length;
                            var dataClusterEndIndex = result.Response.IndexOf(Commands.File.EndOfDataCluster, dataClusterStartIndex);
                            if (dataClusterEndIndex >= 0)
                            {
                                dataCommandStartIndex += Commands.File.StartOfFileDataResponse.Length + Commands.General.GroupInSpaceEnd.Length;

                                var descriptionString = result.Response.Substring((dataCommandStartIndex + Commands.File.StartOfDataCluster.Length).RemoveEOLFromStartOfLine());
                                var eol = descriptionString.IndexOfEndOfLine();
                                if (eol >= 0)
                                {
                                    atomFile.ClusterCount = int.Parse(descriptionString.Substring(0, eol), NumberStyles.Any, ResourceHelper.CurrentCulture);

                                    if (dataClusterEndIndex >= 0)
                                    {
                                        int dataStartIndex = dataClusterEndIndex + Commands.File.EndOfDataCluster.Length;

                                        atomFile.ResponseBuilder.Remove(0, (dataStartIndex));
                                        result.Response = atomFile.ResponseBuilder.ToString();

                                        descriptionDone = true;
                                    }
                                }
                            }
                        }
                    }

                    int dataEndIndex = result.Response.IndexOf(Commands.File.EndOfFileDataResponse);
                    if (dataEndIndex >= 0)
                    {
                        int dataClusterEndIndex = result.Response.LastIndexOf(Commands.File.EndOfDataCluster, dataEndIndex - Commands.File.EndOfFileDataResponse.Length);
                        if (dataClusterEndIndex >= 0)
                        {
                            if (descriptionDone == false)
                            {
                                result = new CommandResult(false, true, false, ErrorType.PCError, 4, $"Requested file {atomFile.FilePath} data command response was not complete {Resources.AtomErrorCompleteDescription}\r\nwith result {result.Response}");
                            }

                            dataDone = true;
                            atomFile.DownloadedSucceed = true;

                            break;
                        }
                    }

                    if (descriptionDone == false)
                    {
                        result = new CommandResult(false, true, false, ErrorType.PCError, 5, $"Requested file {atomFile.FilePath} data command response failed, {Resources.AtomErrorMessage}\r\nwith result {result.Response}");

                        break;
                    }

                    if (descriptionDone == true)
                    {
                        result = new CommandResult(false, true, false, ErrorType.PCError, 6, $"Requested file {atomFile.FilePath} data response has a corrupted description and data end {Resources.AtomErrorCompleteDescription}\r\nwith result {result.Response}");

                        break;
                    }
                }
                while (result.IsCompleted == false);

                if (result.IsCompleted == false)
                {
                    return result;
                }
            }

            if (atomFile.ProgramType == (ProgramType)TitanProgramType.KMI_T_DATA_HDD_RAM ||
                (atomFile.Atom.IsRxx(true) && atomFile.ProgramType == (ProgramType)MT24ProgramType.RAM))
            {
                if (atomFile != null)
                {
                    if (atomFile.ClusterCount != null)
                    {
                        if ((bool)atomFile.IsFileValid)
                        {
                            if (atomFile.ResponseBuilder.Length > 0)
                            {
                                if (atomFile.PrepareChannelsResultFile() == false)
                                {
                                    result = new CommandResult(false, false, false, ErrorType.PCError, 3, $"Failed preparing the result stream of file {atomFile.DisplayName} with size {atomFile.Size} due to bad byte location set, the problem is with the offline file and not with the local station");
                                }
                            }
                            else
                            {
                                result = new CommandResult(false, false, false, ErrorType.PCError, 2, $"Failed getting the result stream of file {atomFile.DisplayName} with size {atomFile.Size}");
                            }
                        }
                        else
                        {
                            return new CommandResult(false, true, false, ErrorType.PCError, 1, $"The hdr0000idx.dat file of the requested data file {atomFile.FilePath} has at least one corrupted field");
                        }
                    }
                    else
                    {
                        result = new CommandResult(false, false, false, ErrorType.PCError, 0, $"Getting {atomFile.DisplayName} file data failed due to file version read as incompatible in the case there is a new Atom type");
                    }
                }
            }

            return result;
        }
#endif

        public async Task<bool> DeleteFile(AtomFile atomFile, BaseAtomObject.SelectionType selectionType)
        {
            return (await DeleteFileWithCommandResult(atomFile, selectionType)).IsCompleted == true;
        }

        public async Task<CommandResult> DeleteFileWithCommandResult(AtomFile atomFile, BaseAtomObject.SelectionType selectionType)
        {
            CommandResult commandResult = new CommandResult(true, false, false, ErrorType.None, null, null);
            if (Atom == null || atomFile == null)
            {
                return commandResult;
            }

            if ((selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms)
            {
                if (Atom.Selected == false)
                {
                    return commandResult;
                }
            }

            if ((selectionType & BaseAtomObject.SelectionType.Files) == BaseAtomObject.SelectionType.Files)
            {
                if (atomFile.Selected == false)
                {
                    return commandResult;
                }
            }

            bool forceInvalid = (selectionType & BaseAtomObject.SelectionType.InvalidFiles) == BaseAtomObject.SelectionType.InvalidFiles;
            if (forceInvalid == false)
            {
                if (atomFile.IsFileValid == false)
                {
                    return new CommandResult(true, false, false, ErrorType.None, null, null);
                }
            }

            atomFile.IsCommandInProgress = true;

            CommandStatusDescription = string.Format(Properties.Resources.DeletingDataFile, atomFile.DisplayName);
            CommandErrorDescription = "";
            while (true)
            {
                commandResult = await DeleteFileOnceWithCommandResult(atomFile, selectionType);

                if (commandResult.IsCompleted == false)
                {
                    CommandErrorDescription = commandResult.ErrorMessage;

                    if (commandResult.IsCriticalFailure != false || commandResult.IsCanceled)
                    {
                        break;
                    }

                    if (Atom.IsCommandScheduled == false)
                    {
                        commandResult = new CommandResult(false, false, true, ErrorType.None, null, null);
                        break;
                    }

                    await Task.Delay(500);
                }
                else
                {
                    break;
                }
            }

            atomFile.IsCommandInProgress = false;

            CommandStatusDescription = "";

            return commandResult;
        }

#if false // piece of another protocol stack, kept out of the build (AtomSocket.FilesListAndDataOnce / .CommandEnumAndDeleteOnce hold the member)
        async Task<CommandResult> DeleteFileOnceWithCommandResult(AtomFile atomFile, BaseAtomObject.SelectionType selectionType)
        {
            string request = Commands.General.CreateFileDeleteRequest(atomFile.AtomParentDirectoryIndex, atomFile.AtomIndex);
            string expectedResponse = Commands.General.CreateAtomFileDeleteStatus(atomFile.AtomIndex);
            if (atomFile.ShouldSelectRun)
            {
                if (UseFileSelection)
                {
                    expectedResponse += Commands.General.GroupInSpaceEnd;
                }
            }
            else
            {
                expectedResponse += Commands.General.GroupInSpaceEnd;
            }

            var result = await TCPIPSocketCommunication.SendStringWithExpectedResponse(request, expectedResponse, this);
            if (result.IsCompleted == false)
            {
                atomFile.LastFileCommandTimedOut = (result.IsCriticalFailure && result.ErrorType == ErrorType.TimedOut);

                return result;
            }

            int dataStartIndex = result.Response.IndexOf(Commands.File.StartOfFileDataResponse);
            if (dataStartIndex >= 0)
            {
                dataStartIndex += Commands.File.StartOfFileDataResponse.Length + Commands.General.GroupInSpaceEnd.Length;
                atomFile.ResponseBuilder = new StringBuilder(result.Response.ToString(dataStartIndex));
                result.Response = atomFile.ResponseBuilder.ToString();
            }
            else
            {
                bool canceled = false, readCompleted = false;
                TimerUtility watchgDog = new TimerUtility(TimeSpan.FromMilliseconds(Delays.LastCommandDataReceivedWatchDog), async () =>
                {
                    if (readCompleted == true)
                    {
                        return;
                    }

                    canceled = true;
                    atomFile.LastFileCommandTimedOut = true;

                    await Task.Delay(Delays.ShortDelay);
                    if (readCompleted == false)
                    {
                        ClientTCPSocket.Close();
                    }
                });

                watchgDog.Start();
                do
                {
                    result = await TCPIPSocketCommunication.ReadString(this);
                    result.IsCompleted = (result.IsCompleted == true);
                    result.IsCriticalFailure = (result.IsCriticalFailure == true || canceled == true);

                    if (result.IsCriticalFailure == true)
                    {
                        break;
                    }

                    dataStartIndex = result.Response.IndexOf(Commands.File.StartOfFileDataResponse);
                    if (dataStartIndex >= 0)
                    {
                        dataStartIndex += Commands.File.StartOfFileDataResponse.Length + Commands.General.GroupInSpaceEnd.Length;
                        atomFile.ResponseBuilder = new StringBuilder(result.Response.ToString(dataStartIndex));
                        result.Response = atomFile.ResponseBuilder.ToString();
                    }

                    int dataClusterEndIndex = result.Response.LastIndexOf(Commands.File.EndOfDataCluster);
                    if (dataClusterEndIndex >= 0)
                    {
                        watchgDog.Stop();
                        readCompleted = true;
                    }
                    else
                    {
                        watchgDog.Restart();
                    }
                }
                while (result.IsCompleted == false);

                watchgDog.Stop();

                if (readCompleted == false && result.IsCriticalFailure == true)
                {
                    result = new CommandResult(false, true, false, ErrorType.PCError, 8, $"Deleting file {atomFile.DisplayName}, response {result.Response} {Resources.AtomErrorMessage}");

                    return result;
                }
            }

            return new CommandResult(true, false, false, ErrorType.None, null, null);
        }
#endif

        public async Task<bool> DeleteDirectories(BaseAtomObject.SelectionType selectionType, TimePeriodCollection timePeriodCollection = null)
        {
            if (Atom == null)
            {
                return true;
            }

            if ((selectionType & BaseAtomObject.SelectionType.Atoms) == BaseAtomObject.SelectionType.Atoms)
            {
                if (Atom.Selected == false)
                {
                    return true;
                }
            }

            bool evaluateDirectories = (selectionType & BaseAtomObject.SelectionType.Directories) == BaseAtomObject.SelectionType.Directories;
            bool evaluateFiles = (selectionType & BaseAtomObject.SelectionType.InvalidDirectories) == BaseAtomObject.SelectionType.InvalidDirectories;
            BaseAtomObject.SelectionType toKeepOnEvaluation = (selectionType & BaseAtomObject.SelectionType.InvalidDirectories);

            if (evaluateDirectories == false)
            {
                if (timePeriodCollection != null)
                {
                    evaluateDirectories = true;
                    selectionType = BaseAtomObject.SelectionType.Directories | toKeepOnEvaluation;
                }
            }
            else
            {
                if (timePeriodCollection == null)
                {
                    if (Atom.DirectoriesListCommandCompleted == false)
                    {
                        evaluateDirectories = false;
                        selectionType = toKeepOnEvaluation;
                    }
                }
                else if (Atom.DirectoriesListCommandCompleted == true)
                {
                    timePeriodCollection = null;
                }
            }

            if (Atom.DirectoriesListCommandCompleted == false)
            {
                if (await GetDirectoriesList(true) == false)
                {
                    return false;
                }
            }

            if (timePeriodCollection != null)
            {
                Atom.Select(timePeriodCollection, selectionType);
                if (Atom.Selected == false)
                {
                    return true;
                }
            }

            bool result = true;
            bool deleteSocceded = true;
            int directoryCount = 0;
            int totalDir = Atom.AtomDirectories.Count;

            int standardErrorCount = 0;
            int maxDeletes = 5;
            foreach (var atomDirectory in Atom.AtomDirectories.GetList())
            {
                if (atomDirectory != null)
                {
                    directoryCount++;

                    if (LogPacket)
                    {
                        LogManager.WriteAll($"Deleting Directory {atomDirectory.Index + 1} of {totalDir}");
                    }

                    if ((timePeriodCollection != null) && (timePeriodCollection.HasIntersectionPeriods(atomDirectory.TimeRange) == false))
                    {
                        deleteSocceded = false;

                        if (Atom.IsCommandScheduled == false)
                        {
                            result = false;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    CommandStatusDescription = string.Format(Properties.Resources.DeletingDirectory, atomDirectory.Index + 1, totalDir);

                    CommandResult commandResult = await DeleteDirectoryWithCommandResult(atomDirectory, selectionType);
                    if (commandResult.IsCompleted == false)
                    {
                        if (commandResult.IsCriticalFailure == true || commandResult.IsCanceled)
                        {
                            deleteSocceded = false;
                            result = false;
                            break;
                        }

                        standardErrorCount++;
                    }

                    if (Atom.IsCommandScheduled == false)
                    {
                        deleteSocceded = false;
                        result = false;
                        break;
                    }
                }
            }

            if (standardErrorCount > 0)
            {
                deleteSocceded = false;
                result = false;
            }

            CommandStatusDescription = "";

            return result;
        }
    }
}
