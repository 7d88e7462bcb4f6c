using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Pritarix.Standard.Azure.Services;
using RestServer;
using Xunit;

namespace Pritarix.Tests.Azure
{
    public class WebApiTests
    {
        public class Note
        {
            public int Id { get; set; }
            public string Text { get; set; }
        }

        [Fact]
        public async Task RestTableCreatesReadsUpdatesCountsAndDeletes()
        {
            using var server = new LoopbackRestServer();
            var notes = new WebApiTable<Note>(server.Url + "Notes", null);

            var first = await notes.CreateAsync(new Note { Text = "a" });
            await notes.CreateAsync(new Note { Text = "b" });
            first.Text = "c";
            await notes.UpdateAsync(first);

            Assert.Equal("c", (await notes.ReadAsync(first.Id)).Text);
            Assert.Equal(new[] { "c", "b" }, (await notes.ReadAllAsync()).Select(n => n.Text));
            Assert.Equal(1, await notes.TotalRows("?Text=b"));
            Assert.True(await notes.DeleteAsync(first.Id));
            Assert.Equal(1, await notes.TotalRows());
        }

        [Fact]
        public async Task ReadingAnIdThatIsNotThereIsRefused()
        {
            using var server = new LoopbackRestServer();
            var notes = new WebApiTable<Note>(server.Url + "Notes", null);
            await notes.CreateAsync(new Note { Text = "a" });

            await Assert.ThrowsAsync<HttpRequestException>(() => notes.ReadAsync(42));
        }

        [Fact]
        public async Task ReadingBytesThatAreNotThereIsRefused()
        {
            using var server = new LoopbackRestServer();
            var notes = new WebApiTable<Note>(server.Url + "Notes", null);
            await notes.CreateAsync(new Note { Text = "a" });

            await Assert.ThrowsAsync<HttpRequestException>(() => new WebApi().GetHttpByteArrayContent(server.Url + "Notes/42"));
        }

        [Fact]
        public async Task UploadedFileReachesTheServer()
        {
            using var server = new LoopbackRestServer();
            var path = Path.Combine(Path.GetTempPath(), "pritarix-upload-test.bin");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3, 0, 255 });

            Assert.True(await new FilesWebApi().UploadFileAsync(server.Url + "Files", path));
            Assert.Equal(new byte[] { 1, 2, 3, 0, 255 }, await new WebApi().GetHttpByteArrayContent(server.Url + "Files/pritarix-upload-test.bin"));
            File.Delete(path);
        }
    }
}
