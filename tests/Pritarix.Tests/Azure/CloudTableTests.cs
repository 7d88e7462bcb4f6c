using System.Threading.Tasks;
using Pritarix.Standard.Azure.Mag.Models.Survey;
using Pritarix.Standard.Azure.Services;
using Xunit;

namespace Pritarix.Tests.Azure
{
    public class CloudTableTests
    {
        class Connected : INetConnectivityService
        {
            public bool IsConnected() => true;
        }

        [Fact]
        public async Task OnlineTableCreatesUpdatesReadsAndDeletes()
        {
            var service = new AzureService(null, new Connected(), "http://127.0.0.1/online-test", null, useAuthentication: false);
            await service.Initialize();
            var table = new AzureTable<StationInfo>(service.MobileClient);

            var station = await table.CreateAsync(new StationInfo { Line = 3, Station = 1 });
            station.Station = 2;
            await table.UpdateAsync(station);
            Assert.Equal(2, (await table.ReadAsync(station.Id)).Station);

            await table.DeleteAsync(station);
            Assert.Empty(await table.ReadAllAsync());
        }

        [Fact]
        public async Task SyncTableLogsInAndPushesEachChangeToTheCloud()
        {
            var service = new AzureService(null, new Connected(), "http://127.0.0.1/sync-test", "sync-test.db");
            service.LoginAction = () => { service.AzureUserId = "user-1"; return Task.CompletedTask; };
            var table = new AzureSyncTable<StationInfo>(service);

            var station = await table.CreateAsync(new StationInfo { Line = 4, Station = 1 });
            station.Station = 2;
            await table.UpdateAsync(station);
            var cloud = service.MobileClient.GetTable<StationInfo>();
            Assert.Equal(2, (await cloud.LookupAsync(station.Id)).Station);
            Assert.Equal(2, (await table.ReadAsync(station.Id)).Station);
            Assert.Equal(1, await table.TotalRows(s => s.Line == 4));

            await table.DeleteAsync(station);
            Assert.Empty(await cloud.ToListAsync());
            Assert.True(service.IsLoggedIn);
        }

        [Fact]
        public async Task TableBuiltOnAServiceReachesItsCloudTable()
        {
            var service = new AzureService(null, new Connected(), "http://127.0.0.1/service-table-test", null, useAuthentication: false);
            await service.Initialize();
            var table = new AzureTable<StationInfo>(service);

            var station = await table.CreateAsync(new StationInfo { Line = 5, Station = 1 });

            Assert.Equal(5, (await table.ReadAsync(station.Id)).Line);
        }

        [Fact]
        public async Task LoginWithoutALoginActionAnswersNotLoggedIn()
        {
            var service = new AzureService(null, new Connected(), "http://127.0.0.1/no-login-test", null);

            Assert.False(await service.LoginAsync());
        }

        [Fact]
        public async Task SyncTablePushesThroughItsOwnServiceWhenAnotherIsTheDefault()
        {
            var service = new AzureService(null, new Connected(), "http://127.0.0.1/own-service-test", "own-service-test.db");
            service.LoginAction = () => { service.AzureUserId = "user-2"; return Task.CompletedTask; };
            var table = new AzureSyncTable<StationInfo>(service);
            new AzureService(null, new Connected(), "http://127.0.0.1/other-service-test", "other-service-test.db");

            var station = await table.CreateAsync(new StationInfo { Line = 6, Station = 1 });

            Assert.Equal(6, (await service.MobileClient.GetTable<StationInfo>().LookupAsync(station.Id)).Line);
        }
    }
}
