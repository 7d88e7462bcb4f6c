using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Services;
using Xunit;

namespace Pritarix.Tests.Atoms
{
    [Collection("Atoms on loopback")]
    public class ListingTests
    {
        private readonly AtomsOnLoopback _net;

        public ListingTests(AtomsOnLoopback net) => _net = net;

        private static byte[] FileEntry(string name, int minute, uint size)
        {
            var entry = new byte[17];
            Encoding.Latin1.GetBytes(name).CopyTo(entry, 0);
            new byte[] { 3, 15, 24, 12, (byte)minute }.CopyTo(entry, 8);
            BitConverter.GetBytes(size).CopyTo(entry, 13);
            return entry;
        }

        [Fact]
        public async Task Directory_list_page_gives_the_directories_in_time_order()
        {
            var (atom, device) = _net.Connect("127.0.0.10", "A20001");
            using (device)
            {
                var listing = AtomsCommand.DirectoriesList(atom, forceDirectoriesList: true);

                Assert.Equal("Atom v1.00 Cmd:00200      ", AtomsOnLoopback.ReadCommand(device));
                device.Send(AtomsOnLoopback.OkPacket((15, "004"), (19, "0004"), (24, "A20001"), (32, "24031512" + "24031510" + "24139912" + "70010100")));

                Assert.True(await listing);
            }
            var directories = atom.AtomDirectories.ToList();
            Assert.Equal(new[] { "70010100", "24031510", "24031512", "24139912" }, directories.Select(d => d.OriginalNameAsString));
            Assert.Equal(new DateTime(2024, 3, 15, 10, 0, 0), directories[1].StartDate);
            Assert.Equal(new DateTime(2024, 3, 15, 11, 0, 0), directories[1].EndDate);
            Assert.False(directories[0].IsDateTimeValid);     // 1970 lies before 2015
            Assert.False(directories[3].IsNameValid);         // month 13
            Assert.False(directories[3].CanRetrieveFilesList);
        }

        [Fact]
        public async Task File_list_reply_gives_names_dates_and_sizes()
        {
            var (atom, device) = _net.Connect("127.0.0.11", "A20002");
            atom.AddDirectory(atom, Encoding.Latin1.GetBytes("24031512"));
            var directory = atom.AtomDirectories.Single();
            using (device)
            {
                var listing = AtomsCommand.FilesList(atom, directory, forceFileList: true);

                Assert.Equal("Atom v1.00 Cmd:002000     24031512", AtomsOnLoopback.ReadCommand(device));
                device.Send(AtomsOnLoopback.OkPacket((19, "0003"), (24, "A20002"),
                    (32, FileEntry("00120030", 30, 3840512).Concat(FileEntry("00120005", 5, 1024)).Concat(FileEntry("00120045", 45, 100)).ToArray())));

                Assert.True(await listing);
            }
            var files = directory.AtomFiles.ToList();
            Assert.Equal(new[] { "00120005", "00120030", "00120045" }, files.Select(f => f.DisplayName));
            Assert.Equal(new DateTime(2024, 3, 15, 12, 5, 0), files[0].DateTime);
            Assert.Equal(new uint[] { 1024, 3840512, 0 }, files.Select(f => f.FileSizeInBytes));
            Assert.False(files[2].IsFileSizeValid);           // below the 512-byte minimum
            Assert.False(files[2].CanRetrieveFileData);
            Assert.True(directory.IsDirectoryContentValid);
        }

        [Fact]
        public async Task File_list_of_more_than_60_files_marks_the_directory_invalid()
        {
            var (atom, device) = _net.Connect("127.0.0.12", "A20003");
            atom.AddDirectory(atom, Encoding.Latin1.GetBytes("24031512"));
            var directory = atom.AtomDirectories.Single();
            using (device)
            {
                var listing = AtomsCommand.FilesList(atom, directory, forceFileList: true);

                AtomsOnLoopback.ReadCommand(device);
                var entries = Enumerable.Range(0, 61).SelectMany(i => FileEntry($"001200{i % 60:00}", i % 60, 2048)).ToArray();
                device.Send(AtomsOnLoopback.OkPacket((19, "0061"), (24, "A20003"), (32, entries.Take(1460 - 32).ToArray())));

                Assert.True(await listing);
            }
            Assert.False(directory.IsDirectoryContentValid);
        }
    }
}
