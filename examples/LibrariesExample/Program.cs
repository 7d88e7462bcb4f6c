/*
 * Calls each job of the libraries 007 (Pritarix.Standard.Azure), 008 (Pritarix.Standard.Azure.Location)
 * and 009 (Pritarix.Standard.Azure.Mag) once and prints what came back. Nothing leaves 127.0.0.1: the
 * cloud tables are the in-memory stand-in of stubs/AzureMobileClient, and the REST server is
 * stubs/RestServer, started here on a free loopback port. The last section runs the GPS simulator, station,
 * acquisition-mode and update-mode view models of 010 (Pritarix.XF) on these records.
 * Run: dotnet run --project examples/LibrariesExample
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.Azure.Location.ExtensionsUtils;
using Pritarix.Standard.Azure.Location.Pin;
using Pritarix.Standard.Azure.Location.UserPositions;
using Pritarix.Standard.Azure.Mag.Models.Acquisition;
using Pritarix.Standard.Azure.Mag.Models.Hardware.Events;
using Pritarix.Standard.Azure.Mag.Models.Survey;
using Pritarix.Standard.Azure.Mag.Pin;
using Pritarix.Standard.Azure.Services;
using Pritarix.XF.ViewModels;
using RestServer;

namespace LibrariesExample
{
    class Program
    {
        // Only a key for the in-memory cloud tables; no request is sent.
        const string CloudAppUrl = "http://127.0.0.1/pritarix-app";

        static async Task Main()
        {
            await CloudTableOnline();
            await CloudTableSync();
            using (var server = new LoopbackRestServer())
            {
                await RestTable(server);
                await FileUpload(server);
            }
            Positions();
            Circle();
            UserPositionThrottle();
            MapPins();
            Records();
            FieldViewModels();
        }

        static void Section(string title) => Console.WriteLine(Environment.NewLine + "== " + title);

        static async Task CloudTableOnline()
        {
            Section("Cloud table, online (AzureTable)");
            var service = new AzureService(null, new AlwaysConnected(), CloudAppUrl, null, useAuthentication: false);
            await service.Initialize();
            var table = new AzureTable<StationInfo>(service.MobileClient);

            var station = await table.CreateAsync(new StationInfo { Line = 1, Station = 10 });
            Console.WriteLine($"created  {station.Id} line {station.Line} station {station.Station}");
            station.Station = 11;
            await table.UpdateAsync(station);
            var read = await table.ReadAsync(station.Id);
            Console.WriteLine($"read     {read.Id} line {read.Line} station {read.Station}");
            Console.WriteLine($"all      {(await table.ReadAllAsync()).Count} item(s)");
            await table.DeleteAsync(read);
            Console.WriteLine($"deleted, {(await table.ReadAllAsync()).Count} item(s) left");
        }

        static async Task CloudTableSync()
        {
            Section("Cloud table with offline sync (AzureSyncTable, LoginAsync)");
            var service = new AzureService(null, new AlwaysConnected(), CloudAppUrl, "pritarix-sync.db");
            // Plain sign-in stand-in: the login action only names a user.
            service.LoginAction = () =>
            {
                service.AzureUserId = "example-user";
                service.AuthenticationToken = "example-token";
                return Task.CompletedTask;
            };
            Console.WriteLine($"logged in: {await service.LoginAsync()} as {service.AzureUserId}");

            AzureSyncTableLocator.Instance.Add<SurveyInfo>();
            var table = new AzureSyncTable<StationInfo>(service);
            var station = await table.CreateAsync(new StationInfo { Line = 2, Station = 20 });
            Console.WriteLine($"created  {station.Id} (offline sync: {table.OffLineSyncEnable})");
            var surveys = AzureSyncTableLocator.Instance.Resolve<SurveyInfo>();
            var survey = await surveys.CreateAsync(new SurveyInfo { SurveyName = "Synced survey" });
            Console.WriteLine($"located  survey table: created '{(await surveys.ReadAsync(survey.Id)).SurveyName}'");
            station.Station = 21;
            await table.UpdateAsync(station);
            var read = await table.ReadAsync(station.Id);
            Console.WriteLine($"read     {read.Id} line {read.Line} station {read.Station}");
            Console.WriteLine($"rows     {await table.TotalRows()} (line 2: {await table.TotalRows(s => s.Line == 2)})");
            Console.WriteLine($"in cloud {(await service.MobileClient.GetTable<StationInfo>().ToListAsync()).Count} item(s) after push");
            await table.DeleteAsync(read);
            Console.WriteLine($"deleted, {(await table.ReadAllAsync()).Count} item(s) left");
        }

        static async Task RestTable(LoopbackRestServer server)
        {
            Section("REST table (WebApiTable) against " + server.Url);
            var notes = new WebApiTable<Note>(server.Url + "Notes", new PlainSignIn());
            var first = await notes.CreateAsync(new Note { Text = "first" });
            var second = await notes.CreateAsync(new Note { Text = "second" });
            Console.WriteLine($"created  {first.Id} '{first.Text}', {second.Id} '{second.Text}'");
            first.Text = "first, edited";
            await notes.UpdateAsync(first);
            var read = await notes.ReadAsync(first.Id);
            Console.WriteLine($"read     {read.Id} '{read.Text}'");
            Console.WriteLine($"all      {string.Join(", ", (await notes.ReadAllAsync()).Select(n => n.Text))}");
            Console.WriteLine($"count    {await notes.TotalRows()} (text 'second': {await notes.TotalRows("?Text=second")})");
            Console.WriteLine($"deleted  {await notes.DeleteAsync(second.Id)}, count {await notes.TotalRows(n => true)}");
            try
            {
                await notes.ReadAsync(99);
            }
            catch (HttpRequestException exc)
            {
                Console.WriteLine($"read 99  refused: {exc.Message}");
            }
        }

        static async Task FileUpload(LoopbackRestServer server)
        {
            Section("File upload (FilesWebApi)");
            var path = Path.Combine(Path.GetTempPath(), "pritarix-example-upload.txt");
            File.WriteAllText(path, "Line 1, station 10: 48123.4 nT");
            var uploaded = await new FilesWebApi(new PlainSignIn()).UploadFileAsync(server.Url + "Files", path,
                new List<NameValueHeaderValue> { new NameValueHeaderValue("survey", "demo") });
            var back = await new WebApi().GetHttpStringContent(server.Url + "Files/" + Path.GetFileName(path));
            Console.WriteLine($"uploaded {uploaded}, server holds: '{back}'");
            File.Delete(path);
        }

        static void Positions()
        {
            Section("Positions (GeoPosition, PositionExtension)");
            var start = new TimedPosition(45.0, 5.0, new DateTime(2024, 6, 1, 10, 0, 0, DateTimeKind.Utc));
            var end = new TimedPosition(45.01, 5.0, start.UtcTime.AddMinutes(1));
            Console.WriteLine($"distance {GeoPosition.CalculateDistance(start, end):F1} m");
            Console.WriteLine($"speed    {GeoPosition.CalculateSpeed(start, end):F1} km/h");
            Console.WriteLine($"bearing  {GeoPosition.CalculateBearing(start, end):F1} deg");
            var east = start.CalculateDerivedPosition(1000, 90);
            Console.WriteLine($"1 km east of start: {east.Latitude:F5}, {east.Longitude:F5}");
            var path = new List<TimedPosition> { start, end, east };
            Console.WriteLine($"path     {GeoPosition.ComputePathLength(path):F1} m over {path.Count} points");
            Console.WriteLine($"as basic {start.ToBasicPosition().Latitude}, {start.ToBasicPosition().Longitude}");
        }

        static void Circle()
        {
            Section("Circle (GeoCircle)");
            var circle = new GeoCircle { RadiusInMeter = 100 };
            circle.UpdateCircle(new BasicPosition(45.0, 5.0), circle.RadiusInMeter);
            var north = circle.CirconferencePositions[0];
            Console.WriteLine($"{circle.CirconferencePositions.Count} points, north point {north.Latitude:F5}, {north.Longitude:F5}, " +
                              $"{GeoPosition.CalculateDistance(circle.Center, north):F1} m from the center");
        }

        static void UserPositionThrottle()
        {
            Section("User position throttling (UserPosition kinds)");
            var user = new CircleUserPosition();
            user.UserLocationUpdated += (s, e) => Console.WriteLine($"  event: {e.DisplayType} at {e.UserLocation.Latitude:F5}, {e.UserLocation.Longitude:F5}");
            var t0 = new DateTime(2024, 6, 1, 10, 0, 0, DateTimeKind.Utc);
            Console.WriteLine("first fix:         " + user.UpdateUserLocation(new TimedPosition(45.0, 5.0, t0), 10, 5, UpdateOperationType.BY_TIME_AND_DISTANCE));
            Console.WriteLine("2 s, 1 m later:    " + user.UpdateUserLocation(new TimedPosition(45.00001, 5.0, t0.AddSeconds(2)), 10, 5, UpdateOperationType.BY_TIME_AND_DISTANCE));
            Console.WriteLine("30 s, 111 m later: " + user.UpdateUserLocation(new TimedPosition(45.001, 5.0, t0.AddSeconds(30)), 10, 5, UpdateOperationType.BY_TIME_AND_DISTANCE));
            var bitmap = new BitmapUserPosition();
            bitmap.UpdateUserLocation(new TimedPosition(45.0, 5.0, t0), 10, 5, UpdateOperationType.BY_TIME);
            Console.WriteLine($"bitmap kind shows {bitmap.LastSymbolType}");
        }

        static void MapPins()
        {
            Section("Map pins");
            var place = new PlacePin(45.0, 5.0, "Base camp") { Url = "http://127.0.0.1/base-camp" };
            var station = new StationPin(new TimedPosition(45.001, 5.0), "L1 S10") { Info = new StationInfo { Line = 1, Station = 10 } };
            Console.WriteLine($"{place.Label} at {place.Position.Latitude}, {place.Position.Longitude} ({place.Url})");
            Console.WriteLine($"{station.Label} at {station.Position.Latitude}, {station.Position.Longitude}, line {station.Info.Line}");
        }

        static void Records()
        {
            Section("Survey, station, field note and acquisition records");
            var survey = new SurveyInfo { SurveyName = "Demo grid", GroupId = "group-1" };
            survey.SurveyType.Id = SurveyType.Type.MAG;
            survey.SurveySubType.Id = SurveySubType.Type.LAND;
            survey.SurveySpecificType.Id = SurveySpecificType.Type.MAPPED_SURVEY;
            Console.WriteLine("survey      " + JsonConvert.SerializeObject(survey));

            var station = new StationInfo { Line = 1, Station = 10, StationType = MarkerType.START, SurveyInfoId = survey.Id,
                TimedGPSPosition = new TimedPosition(45.0, 5.0) };
            Console.WriteLine($"station     line {station.Line} station {station.Station} {station.StationType} at {station.GPSPositionLatitude}, {station.GPSPositionLongitude}");

            var note = new FieldNote(45.0005, 5.0, "Fence, readings noisy") { TabletTime = DateTime.Now };
            Console.WriteLine($"field note  '{note.Note}' at {note.TimedGPSPosition.Latitude}, {note.TimedGPSPosition.Longitude}");

            var parameters = new MagSurveyAcquisitionParameters { CycleTimeInMicroSeconds = 100000, SurveyInfoId = survey.Id };
            parameters.AcquisitionMode.Id = Mode.CONTINUOUS;
            var magSurvey = new MagSurveyInfo(survey, parameters);
            Console.WriteLine($"acquisition {magSurvey.MagSurveyAcquisitionParameters.AcquisitionModeString}, " +
                              $"{magSurvey.MagSurveyAcquisitionParameters.CycleTimeInMicroSeconds} us, for '{magSurvey.SurveyInfo.SurveyName}'");

            Key.KeyEvent += (s, e) => Console.WriteLine($"key         {e.KeyType} pressed");
            Key.SendKeyEvent(KeyType.Mark);
        }

        static void FieldViewModels()
        {
            Section("Simulated GPS track, station, acquisition and update modes (Pritarix.XF view models)");
            // The simulator's timer hands its ticks to the Xamarin.Forms main thread: the desktop host's platform stands in.
            Xamarin.Forms.Device.PlatformServices = new Pritarix.AtomDownloaderHost.DesktopPlatformServices(
                new Pritarix.AtomDownloaderHost.UiThread(), _ => { }, () => { });
            GPSSimulatorViewModel._position = new TimedPosition(45.0, 5.0);
            var simulator = new GPSSimulatorViewModel(5, 10, 100, 45);
            var track = new List<TimedPosition>();
            simulator.GPSPositionAdded += (s, e) => { lock (track) track.Add(e.GPSPosition); };
            simulator.Start();
            // The walker stands still until the key that sets it off along its line.
            Key.SendKeyEvent(KeyType.Pause);
            for (int i = 0; i < 30 && track.Count < 5; i++)
                System.Threading.Thread.Sleep(100);
            simulator.Stop();
            lock (track)
            {
                foreach (var position in track.Take(5))
                    Console.WriteLine($"gps         {position.Latitude:F7}, {position.Longitude:F7} at {position.UtcTime:HH:mm:ss.fff}");
                Console.WriteLine($"track       {GeoPosition.CalculateDistance(track.First(), track.Last()):F2} m at bearing {simulator.UserBearing} deg");
            }

            var station = new StationInfoViewModel();
            station.ResetPosition();
            station.IncrementLineNumber();
            station.IncrementStationNumber();
            station.IncrementStationNumber();
            station.TimedGPSPosition = track.Last();
            Console.WriteLine($"station     line {station.Line} station {station.Station} {station.StationType} at {station.TimedGPSPosition.Latitude:F7}, {station.TimedGPSPosition.Longitude:F7}");

            var acquisition = new AcquisitionModeViewModel();
            acquisition.SelectedMode = acquisition.AcquisitionModeList.Last();
            Console.WriteLine($"acquisition {string.Join(" / ", acquisition.AcquisitionModeList.Select(m => $"{m.Name} ({m.Id})"))}, selected {acquisition.DisplayedMode}");

            var update = new UpdateOperationModeViewModel();
            update.SelectedMode = update.UpdateOperationModeList[2];
            Console.WriteLine($"update      {string.Join(" / ", update.UpdateOperationModeList.Select(m => $"{m.Name} ({m.Id})"))}, selected {update.DisplayedMode}");
        }
    }

    class AlwaysConnected : INetConnectivityService
    {
        public bool IsConnected() => true;
    }

    // Plain sign-in stand-in for the REST calls: hands out a fixed token.
    class PlainSignIn : IAuthenticationBaseService
    {
        public Task<string> GetAccessToken() => Task.FromResult("example-token");
    }

    class Note
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }
}
