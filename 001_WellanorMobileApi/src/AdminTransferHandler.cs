/*
 * Wraps an admin HTTP API behind blocking calls. Login posts credentials and returns a bearer
 * token, and every other public method takes that token and passes it on to manage users, their
 * config data, identifications and QR codes. Each call appends a path to the base URL. The private
 * wrappers then block on RequestAsync or GetAsync, which attach the token and throw on a
 * non-success status. Callers therefore log in first and hand the token to each later call.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Wellanor.Mobile.Api
{
    public class AdminTransferHandler
    {
        /// <summary>
        /// Base address kept without a trailing slash, because every request path is appended to it
        /// and begins with a slash.
        /// </summary>
        private string url;

        public AdminTransferHandler(string url)
        {
            this.url = url.TrimEnd('/');
        }


        public string Login(string adminUsername, string adminPassword)
        {
            var data = new JObject();
            data.Add("username", adminUsername);
            data.Add("password", adminPassword);
            // The reply is read as text, and stripping the surrounding double quotes turns a JSON
            // string body such as "abc" into the bare token abc. No token is passed because this
            // call is what obtains one.
            return PostJson($"/login", data.ToString(), null).Trim('"');
        }

        public void InsertOrUpdateUser(string token, string username, string password)
        {
            var data = new JObject();
            data.Add("username", username);
            data.Add("password", password);
            // The role is fixed, so this method only creates or updates ordinary users.
            data.Add("role", "user");
            PostJson($"/users", data.ToString(), token);
        }

        public void DeleteUser(string token, string username)
        {
            // Escaping keeps a name containing "/" or spaces inside one path segment, e.g. "a b"
            // becomes "a%20b".
            Delete($"/users/{Uri.EscapeDataString(username)}", token);
        }

        public void InsertOrUpdateUserConfig(string token, string username, byte[] config)
        {
            PostBytes($"/users/{Uri.EscapeDataString(username)}/config", config, token);
        }

        public void DeleteUserConfig(string token, string username)
        {
            Delete($"/users/{Uri.EscapeDataString(username)}/config", token);
        }

        public void InsertOrUpdateIdentification(string token, string identification, string password)
        {
            var data = new JObject();
            // The identification is sent under the "username" key and, unlike a user, with no
            // role.
            data.Add("username", identification);
            data.Add("password", password);
            PostJson($"/identifications", data.ToString(), token);
        }

        public void DeleteIdentification(string token, string identification)
        {
            Delete($"/identifications/{Uri.EscapeDataString(identification)}", token);
        }

        public byte[] CreateQrCode(
            string token,
            string server,
            string username,
            bool clearUsername,
            string identification,
            bool clearIdentification,
            bool login)
        {
            // Strings are URL-encoded, while the bools go through bool.ToString and appear as True
            // or False. The result is the raw response bytes, not decoded text.
            return Get($"/login/qr?server={WebUtility.UrlEncode(server)}&user={WebUtility.UrlEncode(username)}&clearUsername={clearUsername}&id={WebUtility.UrlEncode(identification)}&clearId={clearIdentification}&login={login}", token);
        }

        private string PostJson(string uriPath, string json, string token)
        {
            // Task.Run moves the await onto the thread pool and .Result blocks until it finishes,
            // so a failed request surfaces as an AggregateException wrapping the original error.
            return Task.Run(async () =>
            {
                return await RequestAsync(uriPath, json, token, HttpMethod.Post);
            }).Result;
        }

        private string PostBytes(string uriPath, byte[] data, string token)
        {
            return Task.Run(async () =>
            {
                return await RequestAsync(uriPath, data, token, HttpMethod.Post);
            }).Result;
        }

        private string Delete(string uriPath, string token)
        {
            return Task.Run(async () =>
            {
                // A null string matches neither content branch in RequestAsync, so the DELETE is
                // sent with no body.
                return await RequestAsync(uriPath, null as string, token, HttpMethod.Delete);
            }).Result;
        }

        private byte[] Get(string uriPath, string token)
        {
            return Task.Run(async () =>
            {
                return await GetAsync(uriPath, token);
            }).Result;
        }

        private async Task<string> RequestAsync(string uriPath, object data, string token, HttpMethod method)
        {
            var uri = new Uri(url + uriPath);
            var client = new HttpClient();
            var request = new HttpRequestMessage()
            {
                Method = method,
                RequestUri = uri
            };
            // A null or empty token skips the header, which is how Login calls without
            // authorization.
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
            }
            if (data is string)
            {
                // StringContent with this encoding labels the body text/plain; charset=utf-8, even
                // when it carries JSON.
                request.Content = new StringContent(data as string, Encoding.UTF8);
            }
            if (data is byte[])
            {
                request.Content = new ByteArrayContent(data as byte[], 0, (data as byte[]).Length);
            }
            var response = await client.SendAsync(request);
            // Throws HttpRequestException for any non-2xx status before the body is read.
            response.EnsureSuccessStatusCode();
            var bytes = await response?.Content?.ReadAsByteArrayAsync();
            // The whole body is decoded as UTF-8 text, and only Login uses the result.
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        private async Task<byte[]> GetAsync(string uriPath, string token)
        {
            var uri = new Uri(url + uriPath);
            var client = new HttpClient();
            var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Get,
                RequestUri = uri
            };
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Add("Authorization", $"Bearer {token}");
            }
            var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            // Unlike RequestAsync, the body is returned as bytes without decoding.
            return await response?.Content?.ReadAsByteArrayAsync();
        }
    }
}
