/*
 * Stored form of ServerInfo. The copying constructor transfers the description, purpose, service
 * URL, versions and cache flag so that a ServerInfo can be inserted as a row.
 */
using System;

using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.UI.Storage.Sqlite
{
    public class SqliteServerInfo : ServerInfo
    {
        public SqliteServerInfo()
        {
        }

        public SqliteServerInfo(ServerInfo serverInfo)
        {
            this.Description = serverInfo.Description;
            this.Purpose = serverInfo.Purpose;
            this.ServiceUrl = serverInfo.ServiceUrl;
            this.Version = serverInfo.Version;
            this.AppVersion = serverInfo.AppVersion;
            this.FromCache = serverInfo.FromCache;
        }
    }
}
