using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Unity;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Logging;
using Wellanor.Mobile.UI.Logging.Sqlite;
using Wellanor.Mobile.UI.Storage;
using Wellanor.Mobile.UI.Storage.Sqlite;
using Wellanor.Mobile.UI.Utils;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// A Unity container as the app builds it, over SQLite storage in a fresh folder.
    /// </summary>
    public class LibraryFixture
    {
        public UnityContainer Container { get; } = new UnityContainer();
        public SqliteStorageProvider Storage { get; }
        public SqliteLogger Logger { get; }
        public TestClientInfo ClientInfo { get; } = new TestClientInfo();
        /// <summary>
        /// Each fixture gets its own folder from a new GUID, so tests never share a SQLite
        /// database.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "wellanor-" + Guid.NewGuid().ToString("N"));

        public LibraryFixture()
        {
            Directory.CreateDirectory(Folder);
            Storage = new SqliteStorageProvider(Folder);
            Logger = new SqliteLogger(Storage);
            // One provider serves both interfaces, and the logger writes through it, so messages,
            // schemas and log entries share one storage.
            Container.RegisterInstance<IMobilityStorageProvider>(Storage);
            Container.RegisterInstance<ILogStorageProvider>(Storage);
            Container.RegisterInstance<ILogger>(Logger);
            Container.RegisterInstance<IClientInfo>(ClientInfo);
        }

        public static byte[] Zip(params (string Name, string Text)[] files)
        {
            using (var memory = new MemoryStream())
            {
                // The zip stream must be disposed before ToArray so the archive is complete;
                // ToArray still works on a closed MemoryStream.
                using (var zip = new ZipOutputStream(memory))
                {
                    foreach (var file in files)
                    {
                        // A name ending in "/" with empty text gives a folder entry, as the
                        // storage test uses.
                        zip.PutNextEntry(new ZipEntry(file.Name));
                        var bytes = Encoding.UTF8.GetBytes(file.Text);
                        zip.Write(bytes, 0, bytes.Length);
                    }
                }
                return memory.ToArray();
            }
        }

        /// <summary>
        /// The queue lists three connection types, yet the parser test expects only WLAN and
        /// FastWWAN back.
        /// </summary>
        public const string ConfigXml = @"<config>
  <app><name>Tour</name><version>1.2.3</version><loglevel>Info</loglevel></app>
  <defaults><startpage>start.html</startpage><errorpage>error.html</errorpage><logpage>log.html</logpage><infopage>info.html</infopage><gpsthreshold>25</gpsthreshold></defaults>
  <queue><name>main</name><maxitems>50</maxitems><connectiontype>WLAN</connectiontype><connectiontype>FastWWAN</connectiontype><connectiontype>Carrier</connectiontype></queue>
  <message><messagetype>tour.v1</messagetype><owner>office</owner><queue>main</queue>
    <html><file>start.html</file><file>error.html</file></html>
    <schemaextensions><classname>Wellanor.Mobile.UWP.Extensions.StatusExtension</classname></schemaextensions>
    <messageextensions><classname>Wellanor.Mobile.UI.Extensions.LocationExtension</classname></messageextensions>
  </message>
  <message><messagetype>log.v1</messagetype><owner>office</owner><queue>main</queue><html><file>log.html</file></html></message>
  <backgroundworker><task><classname>Wellanor.Mobile.UI.Tasks.SendMessagesTask</classname><interval>30</interval><processtype>Background</processtype></task></backgroundworker>
</config>";
    }

    public class TestClientInfo : IClientInfo
    {
        /// <summary>
        /// Settable so a test can switch the network; WLAN by default.
        /// </summary>
        public InternetConnectionType Connection { get; set; } = InternetConnectionType.WLAN;
        public InternetConnectionType GetInetConnection() => Connection;
        // As on the phone: no connection counts as slow.
        public bool NoInetConnection => Connection == InternetConnectionType.None;
        public bool SlowInetConnection => Connection == InternetConnectionType.None || Connection == InternetConnectionType.SlowWWAN;
        public string DeviceId => "device-1";
        public VersionInfo Version { get; } = new VersionInfo("1.0.0");
        public Device GetDevice() => new Device { DeviceId = DeviceId, OperatingSystem = "test" };
    }
}
