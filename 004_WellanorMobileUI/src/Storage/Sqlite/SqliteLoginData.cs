/*
 * A stored login row. It copies the server, user and identification fields of a LoginData and
 * stamps them with the local time; ReadLoginData orders rows by that time.
 */
using System;

using Wellanor.Mobile.UI.Config;

namespace Wellanor.Mobile.UI.Storage.Sqlite
{
    public class SqliteLoginData : LoginData
    {
        public SqliteLoginData()
        {
        }

        public SqliteLoginData(LoginData loginData)
        {
            this.Timestamp = DateTime.Now;
            this.Server = loginData.Server;
            this.Username = loginData.Username;
            this.Password = loginData.Password;
            this.Identification = loginData.Identification;
            this.IdentificationPassword = loginData.IdentificationPassword;
        }

        public DateTime Timestamp { get; set; }
    }
}
