/*
 * Holds the server address and credentials for a login and raises PropertyChanged with the
 * property's name after each setter stores its value, so listeners such as data bindings see each
 * change. Setters raise the event even when the new value equals the old one.
 */
using System.ComponentModel;

namespace Wellanor.Mobile.UI.Config
{
    public class LoginData : INotifyPropertyChanged
    {
        /// <summary>
        /// Preset server addresses; the loadDefaults constructor below chooses only between
        /// DEFAULT_SERVER and PELDEZO_SERVER2.
        /// </summary>
        public static readonly string DEFAULT_SERVER = "https://server.example/";
        public static readonly string PELDEZO_SERVER = "https://portal.example/";
        public static readonly string PELDEZO_SERVER2 = "https://gateway.example";

        private string server;
        public string Server
        {
            get { return server; }
            set
            {
                server = value;
                // The null-conditional invoke skips raising when nothing has subscribed; every
                // setter below uses the same pattern.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Server"));
            }
        }
        private string username;
        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Username"));
            }
        }
        private string password;
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Password"));
            }
        }
        private string identification;
        public string Identification
        {
            get { return identification; }
            set
            {
                identification = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Identification"));
            }
        }
        private string identificationPassword;
        public string IdentificationPassword
        {
            get { return identificationPassword; }
            set
            {
                identificationPassword = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IdentificationPassword"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves every field null, including Server.
        /// </summary>
        public LoginData()
        {
        }

        /// <summary>
        /// A true argument starts with DEFAULT_SERVER and false starts with PELDEZO_SERVER2; the
        /// parameterless constructor leaves Server null.
        /// </summary>
        public LoginData(bool loadDefaults)
        {
            // Assigning through the Server property raises PropertyChanged, but no handler can be
            // attached yet inside the constructor, so the event has no listeners at this point.
            if(loadDefaults)
            {
                Server = DEFAULT_SERVER;
            }
            else
            {
                Server = PELDEZO_SERVER2;
            }
        }
    }
}
