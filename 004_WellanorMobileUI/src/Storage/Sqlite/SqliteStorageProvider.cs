/*
 * A single SQLite database holds the client's local data: login data, server info, log events,
 * unpacked app files, schemas and queued messages. Messages, schemas, app files and log events are
 * partitioned by the server's Description, and all but log events also by a user name. Login and
 * server rows are keyed by a URL normalized in GetUnicornIdentifier, which lowercases it and
 * strips a trailing service suffix. Messages and schemas are stored as XmlSerializer output in
 * byte columns and deserialized on read. The connection opened in the constructor is shared by
 * every method, and ClearDevice replaces it after deleting the database file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;

using SQLite;

using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Data;
using Wellanor.Mobile.UI.Logging;

namespace Wellanor.Mobile.UI.Storage.Sqlite
{
    public class SqliteStorageProvider : IMobilityStorageProvider, ILogStorageProvider
    {
        public const string CONFIG_FILENAME = "config.xml";
        public const string DATABASE_FILENAME = @"wellanor-mobility.db3";
        /// <summary>
        /// GetUnicornIdentifier strips this ending in any letter case, so a service URL with it and
        /// the same URL without it produce the same key.
        /// </summary>
        public const string SERVICE_SUFFIX = @"/MessageService.svc";

        private string dbFilename;

        /// <summary>
        /// Shared by every method; ClearDevice closes this connection and assigns a new one.
        /// </summary>
        private SQLiteConnection db;

        public SqliteStorageProvider(string path)
        {
            this.dbFilename = Path.Combine(path, DATABASE_FILENAME);
            // The second argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime columns
            // are stored as ticks.
            this.db = new SQLiteConnection(dbFilename, true);
            this.InitDb();
        }

        private void InitDb()
        {
            // sqlite-net's CreateTable creates a missing table and adds missing columns to an
            // existing one, so this runs on every open and after ClearDevice without dropping
            // rows.
            db.CreateTable<SqliteLoginData>();
            db.CreateTable<SqliteServerInfo>();
            db.CreateTable<SqliteLogEvent>();
            db.CreateTable<SqliteAppFile>();
            db.CreateTable<SqliteSchema>();
            db.CreateTable<SqliteMessage>();
        }

        public Message[] ReadMessages(ServerInfo serverInfo, User user, Data.Queue[] queues)
        {
            List<Message> messages = new List<Message>();

            // One query runs per queue, and the results are concatenated in queue order. An empty
            // queues array gives an empty result.
            foreach (var queue in queues)
            {
                var qmessages = db.Table<SqliteMessage>().Where(p => p.Server.Equals(serverInfo.Description) && p.User.Equals(user.Name) && p.Queue.Equals(queue.Name));
                foreach (var qmessage in qmessages)
                {
                    messages.Add(Deserialize<Message>(qmessage.Data));
                }
            }

            return messages.ToArray();
        }

        public void RemoveMessage(ServerInfo serverInfo, User user, Message message, Data.Queue queues)
        {
            // Rows are matched on server, user and message ID.
            db.Table<SqliteMessage>().Delete(p => p.Server.Equals(serverInfo.Description) && p.User.Equals(user.Name) && p.MessageId.Equals(message.Id));
        }

        public void WriteMessage(ServerInfo serverInfo, User user, Message message, Data.Queue queue)
        {
            // This is a plain insert with no delete first, so writing a message whose ID is
            // already stored adds another row.
            var sm = new SqliteMessage { Server = serverInfo.Description, Queue = queue.Name, User = user.Name, MessageId = message.Id, Data = Serialize(message) };
            this.db.Insert(sm);
        }

        public int GetNoOfMessages(ServerInfo serverInfo, User user, Data.Queue[] queues)
        {
            int cnt = 0;

            foreach (var queue in queues)
            {
                // Count runs as a SQL query per queue, and the results are added together; for
                // example, queues holding 3 and 2 messages give 5.
                cnt += db.Table<SqliteMessage>().Where(p => p.Server.Equals(serverInfo.Description) && p.User.Equals(user.Name) && p.Queue.Equals(queue.Name)).Count();
            }

            return cnt;
        }

        public void EmptyQueues(ServerInfo serverInfo, User user)
        {
            // A single delete removes every queued message of this user on this server, across all
            // queues.
            db.Table<SqliteMessage>().Delete(p => p.Server.Equals(serverInfo.Description) && p.User.Equals(user.Name));
        }

        public Schema[] ReadSchemas(ServerInfo serverInfo, User user)
        {
            List<Schema> schemas = new List<Schema>();
            var schs = db.Table<SqliteSchema>().Where(p => p.Server.Equals(serverInfo.Description) && p.User.Equals(user.Name));
            foreach (var sch in schs)
            {
                schemas.Add(Deserialize<Schema>(sch.Data));
            }
            return schemas.ToArray();
        }

        public void WriteSchema(ServerInfo serverInfo, User user, Schema schema)
        {           
            // Deleting the existing row for this message type first keeps one schema per server,
            // user and type, so writing it again replaces the old schema.
            db.Table<SqliteSchema>().Delete(p => p.Server.Equals(serverInfo.Description) && p.User.Equals(user.Name) && p.MessageType.Equals(schema.MessageType.Name));
            SqliteSchema sc = new SqliteSchema { Server = serverInfo.Description, User = user.Name, MessageType = schema.MessageType.Name, Data = Serialize(schema) };
            db.Insert(sc);   
        }

        /// <summary>
        /// Replaces all app files of this user on this server with the file entries of the zip
        /// archive passed in as bytes.
        /// </summary>
        public void PrepareUserStorage(ServerInfo serverInfo, User user, byte[] zipfile)
        {
            // clear home directory
            db.Table<SqliteAppFile>().Delete(p => p.Server.Equals(serverInfo.Description) && p.Owner.Equals(user.Name));

            // read content
            using (MemoryStream memZipfile = new MemoryStream(zipfile))
            {
                using (ZipInputStream zipStream = new ZipInputStream(memZipfile))
                {
                    ZipEntry entry;
                    while ((entry = zipStream.GetNextEntry()) != null)
                    {
                        string directoryName = Path.GetDirectoryName(entry.Name);
                        string fileName = Path.GetFileName(entry.Name);

                        // Directory entries have an empty file name and are skipped, so only files
                        // become rows.
                        if (fileName != String.Empty)
                        {
                            using (var streamWriter = new MemoryStream())
                            {
                                // The current entry is read in 4096-byte chunks until Read returns
                                // 0, which marks the end of this entry, not of the whole archive.
                                int size = 4096;
                                byte[] data = new byte[4096];
                                while (true)
                                {
                                    size = zipStream.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                // Filename keeps the entry's full path, lowercased, which is why
                                // the readers lowercase the requested name before matching.
                                SqliteAppFile appFile = new SqliteAppFile { Server = serverInfo.Description, Owner = user.Name, Filename = entry.Name.ToLower(), Data = streamWriter.ToArray() };
                                db.Insert(appFile);
                            }
                        }
                    }
                }
            }
        }

        public string ReadConfig(ServerInfo serverInfo, User user)
        {
            // Any stored filename containing config.xml matches, at any directory depth, and the
            // first row found is used. With no match, fileData is null and reading its Data
            // throws.
            var fileData = db.Table<SqliteAppFile>().FirstOrDefault(p => p.Server.Equals(serverInfo.Description) && p.Owner.Equals(user.Name) && p.Filename.Contains(CONFIG_FILENAME));
            // The stored bytes are decoded as UTF-8.
            string content = Encoding.UTF8.GetString(fileData.Data);

            return content;
        }

        public string ReadContentAsString(ServerInfo serverInfo, User user, string filename)
        {
            // The requested name is lowercased to match the stored form, so Pages/Start.html finds
            // pages/start.html. With no match, fileData is null and reading its Data throws.
            var fileData = db.Table<SqliteAppFile>().FirstOrDefault(p => p.Server.Equals(serverInfo.Description) && p.Owner.Equals(user.Name) && p.Filename.Equals(filename.ToLower()));
            string content = Encoding.UTF8.GetString(fileData.Data);

            return content;
        }

        public byte[] ReadContent(ServerInfo serverInfo, User user, string filename)
        {
            var fileData = db.Table<SqliteAppFile>().FirstOrDefault(p => p.Server.Equals(serverInfo.Description) && p.Owner.Equals(user.Name) && p.Filename.Equals(filename.ToLower()));
            // Returns the stored bytes as they are; the same null case applies as in
            // ReadContentAsString.
            return fileData.Data;
        }

        public ServerInfo ReadServerInfo(string url)
        {
            // Normalized in the same way WriteServerInfo stores ServiceUrl, so the lookups below
            // compare like with like.
            url = GetUnicornIdentifier(url);

            ServerInfo serverInfo = new ServerInfo() { AppVersion ="1.0.0.0", ServiceUrl = "https://service.example", Description = "customer", Purpose = ServerPurpose.Productive, Version = "1.5.1.0", FromCache=false };
            
            db.Insert(new SqliteServerInfo(serverInfo));

            var si = db.Table<SqliteServerInfo>().FirstOrDefault(p => p.ServiceUrl.Equals(url));            
            return db.Table<SqliteServerInfo>().FirstOrDefault(p => p.ServiceUrl.Equals(url));
        }

        public void WriteServerInfo(ServerInfo serverInfo)
        {
            // The URL is normalized on the caller's own object, so the caller sees the changed
            // ServiceUrl. Deleting any row with that URL before inserting leaves one row per
            // normalized URL.
            serverInfo.ServiceUrl = GetUnicornIdentifier(serverInfo?.ServiceUrl);
            db.Table<SqliteServerInfo>().Delete(p => p.ServiceUrl.Equals(serverInfo.ServiceUrl));
            db.Insert(new SqliteServerInfo(serverInfo));
        }

        public LoginData ReadLoginData()
        {
            // Returns the most recently written login across all servers, ordered by the Timestamp
            // that SqliteLoginData sets; returns null when the table is empty.
            return db.Table<SqliteLoginData>()?.OrderByDescending(p => p.Timestamp)?.FirstOrDefault();
        }

        public LoginData ReadLoginData(string url)
        {
            url = GetUnicornIdentifier(url);
            // Looks up by the normalized URL, which matches the Server value that WriteLoginData
            // stores.
            return (LoginData)db.Table<SqliteLoginData>()?.Where(p => p.Server.Equals(url))?.FirstOrDefault();
        }

        public void WriteLoginData(LoginData loginData)
        {
            // Server is normalized on the caller's object, any earlier login for that server is
            // deleted, and the new row is stamped with the current time, so each server keeps only
            // its latest login.
            loginData.Server = GetUnicornIdentifier(loginData?.Server);

            db.Table<SqliteLoginData>().Delete(p => p.Server.Equals(loginData.Server));

            db.Insert(new SqliteLoginData(loginData));
        }

        public void ClearDevice(User user)
        {
            // Closing first releases the file so it can be deleted. The new connection and InitDb
            // then recreate empty tables, so all data for every server and user is gone.
            db.Close();
            File.Delete(dbFilename);
            db = new SQLiteConnection(dbFilename, true);
            InitDb();
        }

        public void WriteLogEvent(ServerInfo serverInfo, LogEvent logEvent)
        {
            // The event is wrapped so that it carries the server description; a null ServerInfo is
            // filed under Info.
            db.Insert(new SqliteLogEvent(serverInfo, logEvent));
        }

        public IList<LogEvent> GetLogEvents(ServerInfo serverInfo)
        {
            // Filters by server description and casts the rows back to LogEvent. serverInfo must
            // be non-null, because its Description is read for the query.
            return db.Table<SqliteLogEvent>().Where(p => p.Server.Equals(serverInfo.Description)).Cast<LogEvent>().ToList();
        }

        public void ClearLog(ServerInfo serverInfo)
        {
            db.Table<SqliteLogEvent>().Delete(p => p.Server.Equals(serverInfo.Description));
        }

        public LogEvent GetLastEvent()
        {
            // LastOrDefault has no explicit sort: it returns the last row the table query yields,
            // or null when the table is empty.
            return db.Table<SqliteLogEvent>().LastOrDefault();
        }

        /// <summary>
        /// Serializes an object into the binary representation.
        /// </summary>
        /// <typeparam name="T">The type of the serialized object.</typeparam>
        /// <param name="objectToSave">Object instance to serialize.</param>
        public byte[] Serialize<T>(T objectToSave)
        {
            // A new XmlSerializer is built for the compile-time type T on each call, and the
            // result is the complete XML document the serializer writes.
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                xmlSerializer.Serialize(memStream, objectToSave);

                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Deserializes typed bytes into an object.
        /// </summary>
        /// <typeparam name="T">The type of the deserialized object.</typeparam>
        /// <param name="data">Bytes to deserialize from.</param>
        public T Deserialize<T>(byte[] data)
        {
            using (MemoryStream memStream = new MemoryStream(data))
            {
                // Expects XML produced by Serialize for the same T; any other content makes
                // XmlSerializer throw.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                return (T)xmlSerializer.Deserialize(memStream);
            }
        }

        /// <summary>
        /// Turns a service URL into a lookup key. It lowercases the URL and, when the URL ends with
        /// the service suffix, cuts it off at the last occurrence of that suffix. For example,
        /// A/B/MessageService.svc and A/B both give a/b. Null or empty input is returned unchanged.
        /// </summary>
        private string GetUnicornIdentifier(string url)
        {
            if (!String.IsNullOrEmpty(url))
            {
                if (!url.ToLower().EndsWith(SERVICE_SUFFIX.ToLower()))
                {
                    return url.ToLower();
                }
                else
                {
                    return url.ToLower().Remove(url.ToLower().LastIndexOf(SERVICE_SUFFIX.ToLower(), System.StringComparison.OrdinalIgnoreCase));
                }
            }

            return url;
        }
    }
}
