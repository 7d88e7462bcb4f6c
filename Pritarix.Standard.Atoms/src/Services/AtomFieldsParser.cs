/*
 * Extracts fields from byte packets returned by an Atom and from Neo file headers, each field at a
 * fixed byte offset. Most text fields go through ParseStringField, which copies a fixed-width
 * slice and converts it with BytesToString. The typed parsers then run int or float TryParse on
 * that text and fall back to 0, -1 or null when it does not parse. ParseFileInFilesListPacket
 * instead decodes one file entry at a caller-given position, mixing binary date and size bytes
 * with text, and builds an AtomFile, logging rather than throwing when a part cannot be parsed.
 * The class holds no state, so calls may come in any order.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pritarix.Standard.Atoms.Services
{
    public static class AtomFieldsParser
    {
        /// <summary>
        /// Parses string field starting at fieldFirstByteIndexInPacket.
        /// Reads a maximum of fieldMaxSizeInBytes;
        /// </summary>
        /// <param name="atomPacket">A packet (also referred to as a response) received from an Atom in Response 
        /// to a command (also referred to as request).</param>
        /// <param name="fieldFirstByteIndexInPacket">Index of the first byte in the atomPacket that contains 
        /// the field to be parsed.</param>
        /// <param name="fieldMaxSizeInBytes">Maximum size of the field in bytes.</param>
        /// <returns></returns>
        public static string ParseStringField(byte[] atomPacket, int fieldFirstByteIndexInPacket, int fieldMaxSizeInBytes)
        {
            // The slice is copied byte by byte, so atomPacket must hold at least
            // fieldFirstByteIndexInPacket + fieldMaxSizeInBytes bytes, or an
            // IndexOutOfRangeException reaches the caller; the full width is always copied.
            byte[] fieldBytes = new byte[fieldMaxSizeInBytes];

            for (int b = 0; b < fieldMaxSizeInBytes; b++)
            {
                fieldBytes[b] = atomPacket[fieldFirstByteIndexInPacket++];
            }
            
            var returnString = fieldBytes.BytesToString();

            // A null result from BytesToString becomes an empty string, so this method does not
            // return null.
            if (returnString == null)
            {
                returnString = "";
            }

            return returnString; 
        }

        public static string ParseSerialNumberInDiscoveryPacket(this byte[] atomPacket)
        {
            // The serial number is the 6 bytes at 23 to 28 of a discovery packet.
            int firstByteOfTheTimeField = 23;
            int maxSizeOfTheTimeField = 6;
            return ParseStringField(atomPacket, firstByteOfTheTimeField,
                maxSizeOfTheTimeField);
        }

        public static string ParseMCFirmwareVersionInDiscoveryPacket(this byte[] atomPacket)
        {
            // The three firmware version fields sit 6 bytes apart and are 5 bytes wide each: 98 to
            // 102 here, 104 to 108 and 110 to 114 in the next two methods.
            int firstByteOfTheTimeField = 98;
            int maxSizeOfTheTimeField = 5;
            return ParseStringField(atomPacket, firstByteOfTheTimeField,
                maxSizeOfTheTimeField);
        }
        public static string ParseTCFirmwareVersionInDiscoveryPacket(this byte[] atomPacket)
        {
            int firstByteOfTheTimeField = 104;
            int maxSizeOfTheTimeField = 5;
            return ParseStringField(atomPacket, firstByteOfTheTimeField,
                maxSizeOfTheTimeField);
        }
        public static string ParseSGFirmwareVersionInDiscoveryPacket(this byte[] atomPacket)
        {
            int firstByteOfTheTimeField = 110;
            int maxSizeOfTheTimeField = 5;
            return ParseStringField(atomPacket, firstByteOfTheTimeField,
                maxSizeOfTheTimeField);
        }
        public static string ParseCommandVersionInDiscoveryPacket(this byte[] atomPacket)
        {
            // The command version is the 5 bytes at 10 to 14, ahead of every other discovery field
            // read here.
            int firstByteOfTheTimeField = 10;
            int maxSizeOfTheTimeField = 5;
            return ParseStringField(atomPacket, firstByteOfTheTimeField,
                maxSizeOfTheTimeField);
        }


        public static float ParseBatteryVoltageInDiscoveryPacket(this byte[] atomPacket)
        {
            float packetBatteryVoltage = 0;

            // Voltage is sent as text: one digit of whole volts at byte 72 and three digits of
            // thousandths at bytes 73 to 75.
            int firstByteOfBatteryVoltageLeftOfDecimalPoint = 72;
            string leftOfDecimalPointString = ParseStringField(atomPacket, firstByteOfBatteryVoltageLeftOfDecimalPoint, 1);

            if (leftOfDecimalPointString == null)
            {
                return packetBatteryVoltage;
            }

            int leftOfDecimalPoint;

            // If the whole-volt digit does not parse, the method returns 0 without reading the
            // fraction.
            if (int.TryParse(leftOfDecimalPointString, out leftOfDecimalPoint))
            {
                int firstByteOfBatteryVoltageRightOfDecimalPoint = 73;
                string rightOfDecimalPointString = ParseStringField(atomPacket, firstByteOfBatteryVoltageRightOfDecimalPoint, 3);

                if (rightOfDecimalPointString != null)
                {
                    int rihgtOfDecimalPoint;

                    if (int.TryParse(rightOfDecimalPointString, out rihgtOfDecimalPoint))
                    {
                        // For example, "3" and "712" give 3 + 712 / 1000 = 3.712.
                        packetBatteryVoltage =
                            leftOfDecimalPoint + ((float)rihgtOfDecimalPoint / (float)1000.0);
                    }
                    else
                    {
                        // A fraction that does not parse as an integer is dropped, leaving whole
                        // volts only.
                        packetBatteryVoltage = leftOfDecimalPoint;
                    }
                }
                else
                {
                    packetBatteryVoltage = leftOfDecimalPoint;
                }
            }

            return packetBatteryVoltage;
        }

        public static float ParseBatteryCurrentInDiscoveryPacket(this byte[] atomPacket)
        {
            // Five text characters at bytes 77 to 81 are read as a float and divided by 1000, so
            // "01250" gives 1.25; text that does not parse yields 0.
            int firstByteOfBatteryCurrent = 77;
            string batteryCurrentString = ParseStringField(atomPacket, firstByteOfBatteryCurrent, 5);

            float mAh;

            // float.TryParse here uses the current culture's number format.
            if (batteryCurrentString != null &&
            float.TryParse(batteryCurrentString, out mAh))
            {
                return mAh / 1000;
            }

            return 0;
        }

        public static float ParseBatteryChargeInDiscoveryPacket(this byte[] atomPacket)
        {
            // Four characters at bytes 83 to 86, returned unscaled, unlike the current, which is
            // divided by 1000.
            int firstByteOfBatteryCurrent = 83;
            string batteryCurrentString = ParseStringField(atomPacket, firstByteOfBatteryCurrent, 4);

            float mAh;

            if (batteryCurrentString != null &&
            float.TryParse(batteryCurrentString, out mAh))
            {
                return mAh;
            }

            return 0;
        }

        public static float ParseSampleRateInDiscoveryPacket(this byte[] atomPacket)
        {
            int sampleRateIndexInPacket = 125;
            // Byte 125 holds an ASCII digit code; subtracting '0' turns '0' to '5' into 0 to 5.
            byte sampleRateIndex = atomPacket[sampleRateIndexInPacket];

            // The subtraction is done in int, so a byte below '0' gives a negative value; it and
            // anything above 5 fall through to 0. For example '3' (0x33) minus '0' (0x30) is 3,
            // which returns 0.5.
            switch (sampleRateIndex - (byte)'0')
            {
                case 0: return 4;
                case 1: return 2;
                case 2: return 1;
                case 3: return 0.5f;
                case 4: return 0.25f;
                case 5: return 10;
            }
            return 0;
        }

        /// <summary>
        /// Parses the fourth byte in Discovery packet returning preamp gin in db: AC Derby=0db, DC Derby=6db.
        /// </summary>
        /// <param name="atomPacket"></param>
        /// <returns>Preamp gain in db or -1 on parse error.</returns>
        public static int ParsePreampGainInDiscoveryPacket(this byte[] atomPacket)
        {
            int preampIndexInPacket = 126;
            byte preampIndex = atomPacket[preampIndexInPacket];
            // Unlike the sample-rate subtraction, this result is stored back into a byte, so in an
            // unchecked context a character below '0' wraps to a large value, fails the <= 6 test
            // and returns -1.
            preampIndex -= (byte)'0';

            if (preampIndex <= 6)
            {
                // Each step is 6 dB, so '0' to '6' map to 0 to 36; for example '2' gives 12.
                return preampIndex * 6;
            }
            return -1;
        }

        /// <summary>
        /// Parses the number of folders to be returned in DirectoryList Packet.
        /// </summary>
        /// <param name="atomPacket"></param>
        /// <returns>Number of folders in Directory List Packet or -1 on error.</returns>
        public static int ParseNumberOfFoldersInPacketInDirectoryListPacket(byte[] atomPacket)
        {
            // The folder count is three text characters at bytes 15 to 17; -1 when the conversion
            // gives null or the text is not an integer.
            int indexOfFirstByteOfFolders = 15;
            int numberOfBytesInFolders = 3;
            string numberOfPacketsString = atomPacket.BytesToString(indexOfFirstByteOfFolders, numberOfBytesInFolders);

            if (numberOfPacketsString == null)
            {
                return -1;
            }

            if (int.TryParse(numberOfPacketsString, out int nPackets))
            {
                return nPackets;
            }

            return -1;
        }

        /// <summary>
        /// Parses the number of Atom folder (director with A202008110941 like name)
        /// to be returned in DirectoryList Packet.
        /// </summary>
        /// <param name="atomPacket"></param>
        /// <returns>Number of Atom folders in Directory List Packet or -1 on error.</returns>
        public static int ParseNumberOfAtomFoldersInDirectoryListPacket(byte[] atomPacket)
        {
            // Four characters at bytes 19 to 22, with the same -1 rules as the folder count.
            int indexOfFirstByteOfFolders = 19;
            int numberOfBytesInFolders = 4;
            string numberOfPacketsString = atomPacket.BytesToString(indexOfFirstByteOfFolders, numberOfBytesInFolders);

            if (numberOfPacketsString == null)
            {
                return -1;
            }

            if (int.TryParse(numberOfPacketsString, out int nPackets))
            {
                return nPackets;
            }

            return -1;
        }

        /// <summary>
        /// Parse Atom's SN from a response packet with a header bigger than normal discovery header.
        /// </summary>
        /// <param name="atomPacket"></param>
        /// <returns></returns>
        public static string ParseAtomSerialNumberInResponsePacket(byte[] atomPacket)
        {
            // The serial number here starts at byte 24, one byte later than in the discovery
            // packet read by ParseSerialNumberInDiscoveryPacket.
            int packetOffset = 24;
            int serialNumberSize = 6;
            return ParseStringField(atomPacket, packetOffset, serialNumberSize);
        }

        /// <summary>
        /// Parses the number of files to be returned in FileList Packet.
        /// </summary>
        /// <param name="atomPacket"></param>
        /// <returns>Number of folders in File List Packet or -1 on error.</returns>
        public static int ParseNumberOfFilesInPacketInFileListPacket(byte[] atomPacket)
        {
            // Reads the same bytes 19 to 22 as ParseNumberOfAtomFoldersInDirectoryListPacket, here
            // in a file-list packet.
            int indexOfFirstByteOfFolders = 19;
            int numberOfBytesInFolders = 4;
            string numberOfPacketsString = atomPacket.BytesToString(indexOfFirstByteOfFolders, numberOfBytesInFolders);

            if (numberOfPacketsString == null)
            {
                return -1;
            }

            if (int.TryParse(numberOfPacketsString, out int nPackets))
            {
                return nPackets;
            }

            return -1;
        }

        /// <summary>
        /// Decodes the file entry starting at fileIndex into an AtomFile of atomDirectory; returns
        /// null when the entry runs past the packet or its name cannot be copied, while a date that
        /// cannot form a DateTime is logged and left null.
        /// </summary>
        public static AtomFile ParseFileInFilesListPacket(AtomDirectory atomDirectory,
            byte[] atomPacket, int fileIndex)
        {
            // Entry layout relative to fileIndex: name in bytes 0 to 7, a two-character minute
            // text at 6 and 7 (inside the name bytes), binary month, day, year, hour and minute at
            // 8 to 12, and a four-byte size at 13 to 16.
            int fileNameLen = 8;
            int hourLen = 2;
            int hourIndex = fileIndex + 6;
            int monthIndex = fileIndex + 8;
            int fileLenIndex = fileIndex + 13;
            int index = fileIndex + 16;
            string alternateMinuteString = null;

            // Offset 16 is the last byte the entry uses, so this one check covers every fixed read
            // below; a short packet returns null instead of throwing.
            if (index >= atomPacket.Length)
            {
                return null;
            }

            byte[] fileFinalName = new byte[fileNameLen];

            try
            {
                Array.Copy(atomPacket, fileIndex, fileFinalName, 0, fileNameLen);
                // The name is cut at the first '.' found from position 1 on, so "ABCD12.X" becomes
                // "ABCD12"; a '.' at position 0 is kept, and a name with no '.' stays 8 bytes.
                for (var i=1; i < fileFinalName.Length; i++)
                {
                    if (fileFinalName[i] == '.')
                    {
                        Array.Resize(ref fileFinalName, i);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = "Exception when copying file name from Atom " +
                     atomDirectory?.Atom?.SerialNumber + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
                return null;
            }

            int month = atomPacket[monthIndex++];
            int day  = atomPacket[monthIndex++];
            // The year byte counts from 2000, so 21 gives 2021 and the range is 2000 to 2255.
            int year = 2000 + atomPacket[monthIndex++];
            int hour = atomPacket[monthIndex++];
            int min = atomPacket[monthIndex++];

            try
            {
                // The text minute overrides the binary minute byte only when it parses to 0 to 59;
                // any other text leaves the binary value in place.
                alternateMinuteString = atomPacket.BytesToString(hourIndex, hourLen);
                if (int.TryParse(alternateMinuteString, out int alternateMinute))
                {
                    if (alternateMinute >= 0 && alternateMinute <= 59)
                    {
                        min = alternateMinute;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = "Exception when parsing file alternate minute in File List Packet response in Atom " +
                  atomDirectory?.Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }

            // When the directory carries a valid start date, its month, day, year and hour replace
            // the entry's and only the minute comes from the entry. atomDirectory is read here
            // without a null check, so it must not be null.
            if (atomDirectory.IsDateTimeValid)
            {
                month = atomDirectory.StartDate.Month;
                day = atomDirectory.StartDate.Day;
                year = atomDirectory.StartDate.Year;
                hour = atomDirectory.StartDate.Hour;
            }

            DateTime? fileCreatedDateTime = null;

            try
            {
                // An out-of-range part, such as month 13 or minute 60, throws; the error is logged
                // and the file keeps a null creation time instead of being dropped.
                fileCreatedDateTime = new DateTime(year, month, day, hour, min, 0, DateTimeKind.Utc);
            }
            catch(ArgumentOutOfRangeException ex)
            {
                string message = "ArgumentOutOfRangeException when parsing file Date and Time in File List Packet response in Atom " +
                    atomDirectory?.Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }
            catch (ArgumentException ex)
            {
                string message = "ArgumentException when parsing file Date and Time in File List Packet response in Atom " +
                   atomDirectory?.Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }
            catch (Exception ex)
            {
                string message = "Exception when parsing file Date and Time in File List Packet response in Atom " +
                   atomDirectory?.Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }


            uint? fileSize = null;
            // The four size bytes are decoded by BitConverter in the machine's byte order, as
            // reported by BitConverter.IsLittleEndian.
            byte[] fileSizeBytes = new byte[] { atomPacket[fileLenIndex],
                atomPacket[fileLenIndex + 1], atomPacket[fileLenIndex + 2],
                atomPacket[fileLenIndex + 3] };

            try
            {
                fileSize = BitConverter.ToUInt32(fileSizeBytes, 0);
            }
            catch (ArgumentNullException ex)
            {
                string message = "ArgumentNullException when parsing file size in File List Packet response in Atom " +
                    atomDirectory?.Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                string message = "ArgumentOutOfRangeException when parsing file size in File List Packet response in Atom " +
                    atomDirectory?.Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }
            catch (ArgumentException ex)
            {
                string message = "ArgumentException when parsing file size in File List Packet response in Atom " +
                    atomDirectory?.Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }
            catch (Exception ex)
            {
                string message = "Exception when parsing file size in File List Packet response in Atom " +
                    atomDirectory?.Atom?.SerialNumber + " Directory " + atomDirectory?.DisplayName + ": " + ex.Message;
                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
            }

            // The truncated name bytes and the literal "atm" are passed through, and the creation
            // time may be null here.
            AtomFile file = new AtomFile(atomDirectory, fileFinalName, "atm",
                    fileCreatedDateTime, fileSize);

            return file;
        }

        public static int ParseSampleRateInNeoFileHeader(byte[] atomPacket, int offset)
        { // "011000103002201711081002210004000000212787104007100020 abcd211213"
            // Three characters at offset + 63 hold the rate code: 101 maps to 250 and 102 to 500,
            // and any other integer is multiplied by 1000, so "004" gives 4000; text that does not
            // parse gives -1.
            int firstByteOfBatteryCurrent = offset + 63;
            string sampleRateString = ParseStringField(atomPacket, firstByteOfBatteryCurrent, 3);

            if (sampleRateString != null &&
            int.TryParse(sampleRateString, out int sampleRateInt))
            {
                if (sampleRateInt == 101)
                {
                    return 250;
                }
                if (sampleRateInt == 102)
                {
                    return 500;
                }

                return sampleRateInt * 1000;
            }

            return -1;
        }

        public static int ParseGainInNeoHeader(byte[] atomPacket, int offset)
        { // "011000103002201711081002210004000000212787104007100020abcd211220"
            // Three characters at offset + 68, returned as parsed, or -1 when they are not an
            // integer.
            int firstByteOfBatteryCurrent = offset + 68;
            string gainString = ParseStringField(atomPacket, firstByteOfBatteryCurrent, 3);

            if (gainString != null &&
            int.TryParse(gainString, out int gainInt))
            {
                return gainInt;
            }

            return -1;
        }

        /// <summary>
        /// Parses dateTime and returns atom directory name following the Type 0 naming convention.
        /// </summary>
        /// <param name="atomPacket">Bytes of the file being parsed.</param>
        /// <param name="offset">offset where the file is located.</param>
        /// <returns>Returns final Atom Directory name following Type 0 naming convention.</returns>
        public static string ParseNeoHeaderToGetAtomDirectoryName(byte[] atomPacket, int offset,
            out DateTime dateTime)
        {
            // dateTime stays default whenever the method returns null, since every failure path
            // exits before it is assigned.
            dateTime = default;

            // Two-character text fields sit at offset + 90 (year), 93 (month), 96 (day), 100
            // (hour), 103 (minute) and 106 (second).
            int index = offset + 90;
            string yearString = ParseStringField(atomPacket, index, 2);

            if (yearString == null)
            {
                return null;
            }

            index = offset + 93;
            string monthString = ParseStringField(atomPacket, index, 2);

            if (monthString == null)
            {
                return null;
            }

            index = offset + 96;
            string dayString = ParseStringField(atomPacket, index, 2);

            if (dayString == null)
            {
                return null;
            }

            index = offset + 100;
            string hourString = ParseStringField(atomPacket, index, 2);

            if (hourString == null)
            {
                return null;
            }

            index = offset + 103;
            string minString = ParseStringField(atomPacket, index, 2);

            if (minString == null)
            {
                return null;
            }

            index = offset + 106;
            string secString = ParseStringField(atomPacket, index, 2);

            if (secString == null)
            {
                return null;
            }

            // The four-digit year at offset + 88 covers bytes 88 to 91, so the two-digit year text
            // at 90 is its last two characters; only this four-digit value goes into the DateTime,
            // while the two-digit text goes into the name.
            String cYearString = ParseStringField(atomPacket, offset + 88, 4);

            if (cYearString == null)
            {
                return null;
            }

            if (!int.TryParse(cYearString, out int cYear))
            {
                return null;
            }

            if (!int.TryParse(monthString, out int month))
            {
                return null;
            }

            if (!int.TryParse(dayString, out int day))
            {
                return null;
            }

            if (!int.TryParse(hourString, out int hour))
            {
                return null;
            }

            if (!int.TryParse(minString, out int min))
            {
                return null;
            }

            if (!int.TryParse(secString, out int sec))
            {
                return null;
            }

            try
            {
                // DateTime rejects impossible values such as day 31 in April, which returns null.
                // On success the name is built from the raw text, not the parsed numbers: "2021",
                // "03", "15", "09" for year, month, day and hour give "21031509".
                dateTime = new DateTime(cYear, month, day, hour, min, sec, DateTimeKind.Utc);
            }
            catch (Exception)
            {
                return null;
            }

            // returns final folder name following Type 0 naming convention.
            return yearString + monthString + dayString + hourString;
        }

        /// <summary>
        /// Parses dateTime and returns atom file name following the Type 0 naming convention.
        /// </summary>
        /// <param name="atomPacket">Bytes of the file being parsed.</param>
        /// <param name="offset">offset where the file is located.</param>
        /// <returns>Returns final Atom file name following Type 0 naming convention.</returns>
        public static string ParseNeoHeaderToGetAtomFileName(byte[] atomPacket, int offset)
        {
            // The name joins the six characters at offset + 8 with the two at offset + 103, the
            // same bytes ParseNeoHeaderToGetAtomDirectoryName reads as the minute, giving eight
            // characters.
            int len = 6;
            int index = offset + 8;

            string fileHeadName = ParseStringField(atomPacket, index, len);

            if (fileHeadName == null)
            {
                return null;
            }

            len = 2;
            index = offset + 103;
            string seconds = ParseStringField(atomPacket, index, len);

            if (seconds == null)
            {
                return null;
            }

            // returns final file name following Type 0 naming convention.
            return fileHeadName + seconds;
        }

    }
}
