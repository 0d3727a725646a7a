using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using Unity;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.Server;
using Wellanor.Mobile.UI;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Locations;
using Wellanor.Mobile.UI.Tasks;
using Xunit;
using ZXing;
using ZXing.Common;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// The server replacement, started in this process on a free loopback port, with an admin
    /// token and the office user.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const string AdminPassword = "admin-pw";

        public ServerFixture() : this(new string[0])
        { }

        private ServerFixture(string[] args)
        {
            // Port 0 lets the system pick a free loopback port. The probe is stopped so the server
            // can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            // Extra arguments come after the defaults.
            App = MobilityServer.Build(new[] { "--urls", Url, "--admin-password", AdminPassword, "--description", "Testserver" }.Concat(args).ToArray());
            App.StartAsync().Wait();
            Admin = new AdminTransferHandler(Url);
            Token = Admin.Login("admin", AdminPassword);
            Office = AddUser("office", "office-pw");
        }

        /// <summary>
        /// Each call starts its own server, which the caller disposes.
        /// </summary>
        public static ServerFixture With(params string[] args) => new ServerFixture(args);

        public WebApplication App { get; }
        public string Url { get; }
        public AdminTransferHandler Admin { get; }
        public string Token { get; }
        public User Office { get; }
        public MobilityServer Server => App.Services.GetRequiredService<MobilityServer>();

        public static string NewName(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public User AddUser(string name, string password = "pw")
        {
            Admin.InsertOrUpdateUser(Token, name, password);
            // The returned user carries the hashed password, not the plain one.
            return new User { Name = name, Password = PasswordHasher.Create(password) };
        }

        public TransferHandler Transfer(User user) => new TransferHandler(user, null, Url);

        /// <summary>
        /// A driver with the identification "truck" and the example configuration package.
        /// </summary>
        public LoginData AddDriver()
        {
            // A unique name per call keeps drivers on the shared server apart. The "truck"
            // identification is written again each time, which InsertOrUpdate allows.
            var name = NewName("driver");
            AddUser(name);
            Admin.InsertOrUpdateIdentification(Token, "truck", "truck-pw");
            Admin.InsertOrUpdateUserConfig(Token, name, ConfigPackage());
            return new LoginData { Server = Url, Username = name, Password = "pw", Identification = "truck", IdentificationPassword = "truck-pw" };
        }

        public static byte[] ConfigPackage()
        {
            var folder = AppContext.BaseDirectory;
            // Walks up from the build output to the folder holding the solution file. If none is
            // found, the path becomes null at the root and Path.Combine throws.
            while (!File.Exists(Path.Combine(folder, "WellanorMobile.slnx")))
                folder = Path.GetDirectoryName(folder);
            using (var zip = new MemoryStream())
            {
                ZipFile.CreateFromDirectory(Path.Combine(folder, "examples", "config"), zip);
                return zip.ToArray();
            }
        }

        public static string DecodeQr(byte[] png)
        {
            // The copy to Bgra8888 makes the pixel bytes match the BGRA32 format handed to ZXing.
            using (var bitmap = SKBitmap.Decode(png).Copy(SKColorType.Bgra8888))
            {
                var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                return new ZXing.QrCode.QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source))).Text;
            }
        }

        public void Dispose()
        {
            App.StopAsync().Wait();
            App.DisposeAsync().AsTask().Wait();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    { }

    /// <summary>
    /// The phone's side: a UserContext over the library container, with a location provider and
    /// a task launcher that only records.
    /// </summary>
    public class DriverApp
    {
        public DriverApp() : this(new LibraryFixture())
        { }

        public DriverApp(LibraryFixture device)
        {
            Device = device;
            // Registered before the UserContext is built over the container, so it gets these test
            // doubles.
            Device.Container.RegisterInstance<ILocationProvider>(Location);
            Device.Container.RegisterInstance<IBackgroundTasksLauncher>(Launcher);
            Context = new UserContext(Device.Container);
        }

        public LibraryFixture Device { get; }
        public TestLocationProvider Location { get; } = new TestLocationProvider();
        public TestTasksLauncher Launcher { get; } = new TestTasksLauncher();
        public UserContext Context { get; }
    }

    public class TestLocationProvider : ILocationProvider
    {
        public Location Position { get; set; }
        public int MovementThreshold { get; set; }
    }

    public class TestTasksLauncher : IBackgroundTasksLauncher
    {
        public List<IBackgroundWorkerTask> Started { get; } = new List<IBackgroundWorkerTask>();
        public bool Stopped { get; private set; }
        /// <summary>
        /// Only records the tasks; nothing is run.
        /// </summary>
        public void StartTasks(List<IBackgroundWorkerTask> tasks) => Started.AddRange(tasks);
        public void StopAllTasks() => Stopped = true;
    }
}
