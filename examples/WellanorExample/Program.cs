using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.Example
{
    /// <summary>
    /// The Api calls the app does not make, against the server replacement: the admin provisions an
    /// office user, a driver and an identification; the office sends the driver an order.
    /// Arguments: [server url] [admin name] [admin password] [seconds to wait for replies].
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
            // int.Parse throws on a non-numeric fourth argument. With 0 the loop below makes a
            // single pass.
            var waitSeconds = args.Length > 3 ? int.Parse(args[3]) : 0;

            var admin = new AdminTransferHandler(server);
            // Missing arguments fall back to admin and admin.
            var token = admin.Login(args.Length > 1 ? args[1] : "admin", args.Length > 2 ? args[2] : "admin");
            admin.InsertOrUpdateUser(token, "office", "office-pw");
            admin.InsertOrUpdateUser(token, "driver", "driver-pw");
            admin.InsertOrUpdateIdentification(token, "truck-7", "truck-pw");
            using (var zip = new MemoryStream())
            {
                // The config folder must sit next to the executable, or CreateFromDirectory
                // throws. The zip is written into the MemoryStream.
                ZipFile.CreateFromDirectory(Path.Combine(AppContext.BaseDirectory, "config"), zip);
                admin.InsertOrUpdateUserConfig(token, "driver", zip.ToArray());
            }
            File.WriteAllBytes("driver-login.png", admin.CreateQrCode(token, server, "driver", false, "truck-7", false, true));
            Console.WriteLine("Users office/office-pw, driver/driver-pw, identification truck-7/truck-pw; driver's QR login in driver-login.png");

            // Only the sender needs a password, stored as the PasswordHasher hash that
            // User.Password holds. The driver is addressed by name alone.
            var office = new User() { Name = "office", Password = PasswordHasher.Create("office-pw") };
            var driver = new User() { Name = "driver" };
            var order = new MessageType() { Name = "order", Owner = driver };
            var transfer = new TransferHandler(office, null, server);

            var cached = new QueueMessage() { Id = Guid.NewGuid(), MessageType = order, Owner = office, Sender = office, Receiver = new[] { driver } };
            cached.Data = "<order><text>Tour 12: Container stellen</text><status>offen</status></order>";
            Console.WriteLine($"Cached schema sent, transaction {transfer.SendSchema(new[] { cached }).Transaction.Id}");
            var message = new Message(order, office) { Data = "<order><text>Tour 12: Container abholen</text><status>offen</status></order>", SendConfirmation = true };
            Console.WriteLine($"Order sent, transaction {transfer.Send(new[] { message }).Transaction.Id}");

            var until = DateTime.Now.AddSeconds(waitSeconds);
            // do-while makes one receive pass even when waitSeconds is 0.
            do
            {
                foreach (var confirmation in transfer.ReceiveConfirmations().ConfirmationMessages)
                    Console.WriteLine($"Confirmation from {confirmation.Owner?.Name} for transaction {confirmation.ConfirmedTransaction?.Id}");
                foreach (var change in transfer.ReceiveChanges().ChangeMessages)
                    Console.WriteLine($"Changes from {change.Owner?.Name} to {change.MessageType?.Name}:{Environment.NewLine}{change.Data}");
                // No pause without a wait, because the loop then ends after one pass.
                Thread.Sleep(waitSeconds > 0 ? 2000 : 0);
            }
            while (DateTime.Now < until);
        }
    }
}
