/*
 * Device storage contract keyed mostly by ServerInfo and User. Queued messages can be read,
 * written, counted, removed or emptied, and schemas can be read and written. A zip file prepares a
 * user's storage, and config and named content files are read as text or bytes. Server info and
 * login data are stored separately and looked up by URL, and ClearDevice takes a user.
 */
using System.Collections.Generic;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Data;
using Wellanor.Mobile.UI.Utils;

namespace Wellanor.Mobile.UI.Storage
{
    public interface IMobilityStorageProvider
    {
        Message[] ReadMessages(ServerInfo serverInfo, User user, Queue[] queues);
        void RemoveMessage(ServerInfo serverInfo, User user, Message message, Queue queues);
        void WriteMessage(ServerInfo serverInfo, User user, Message message, Queue queue);
        int GetNoOfMessages(ServerInfo serverInfo, User user, Queue[] queues);
        void EmptyQueues(ServerInfo serverInfo, User user);
        Schema[] ReadSchemas(ServerInfo serverInfo, User user);
        void WriteSchema(ServerInfo serverInfo, User user, Schema schema);
        void PrepareUserStorage(ServerInfo serverInfo, User user, byte[] zipfile);
        string ReadConfig(ServerInfo serverInfo, User user);
        string ReadContentAsString(ServerInfo serverInfo, User user, string filename);
        byte[] ReadContent(ServerInfo serverInfo, User user, string filename);
        ServerInfo ReadServerInfo(string url);
        void WriteServerInfo(ServerInfo serverInfo);
        LoginData ReadLoginData();
        LoginData ReadLoginData(string url);
        void WriteLoginData(LoginData loginData);
        void ClearDevice(User user);

    }
}
