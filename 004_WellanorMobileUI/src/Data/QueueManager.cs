/*
 * Reads, writes and removes a user's stored messages through the storage provider, choosing each
 * message's queue from the configuration's message-type mapping. Save runs the configured message
 * extensions on a message before writing it. LoadChanges gives SchemaManager the pending change
 * messages in creation order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.Model.Exceptions;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Storage;
using Wellanor.Mobile.UI.Utils;
using Unity;

namespace Wellanor.Mobile.UI.Data
{
    public class QueueManager
    {
        private User user;
        private IMobilityStorageProvider storageProvider;
        private ServerInfo serverInfo;
        UserConfiguration configuration;

        public QueueManager(UnityContainer container, ServerInfo serverInfo, User user, UserConfiguration configuration)
        {
            storageProvider = container.Resolve<IMobilityStorageProvider>();
            this.serverInfo = serverInfo;
            this.user = user;
            this.configuration = configuration;
        }

        public IList<Message> Load()
        {
            // Without arguments, every queue in the configuration is read.
            return Load(configuration.Queues.ToArray());
        }

        public IList<Message> Load(Queue[] queues)
        {
            return new List<Message>(storageProvider.ReadMessages(serverInfo, user, queues));
        }

        public IList<ChangeMessage> LoadChanges()
        {
            return LoadChanges(configuration.Queues.ToArray());
        }

        public IList<ChangeMessage> LoadChanges(Queue[] queues)
        {
            // Keeps only ChangeMessage instances and sorts them by CreationTimestamp ascending, so
            // changes are applied oldest first; equal timestamps keep the order storage returned.
            return Load(queues).OfType<ChangeMessage>().OrderBy(p => p.CreationTimestamp).ToList();
        }

        public void Remove(Message message)
        {
            // A message type with no queue mapping passes a null queue instead of failing.
            storageProvider.RemoveMessage(serverInfo, user, message, (configuration.MessageQueues.ContainsKey(message.MessageType) ? configuration.MessageQueues[message.MessageType] : null));
        }

        public void Save(Message message)
        {
            Save(message, true);
        }

        public void Save(Message message, bool addExtensions)
        {
            if (addExtensions)
            {
                // Each extension may change the message before it is written; a failing extension
                // is ignored, so the remaining extensions and the write still run.
                if (configuration.MessageExtensions.Keys.Contains(message?.MessageType))
                {
                    foreach (var extension in configuration.MessageExtensions[message.MessageType])
                    {
                        try
                        {
                            extension.Extend(message);
                        }
                        catch
                        {                           
                        }
                    }
                }
            }
            // Unlike Remove, this indexer throws KeyNotFoundException when the message type has no
            // queue mapping; a mapping to null is passed through.
            storageProvider.WriteMessage(serverInfo, user, message, configuration.MessageQueues[message.MessageType]);
        }
        public void Clear()
        {
            storageProvider.EmptyQueues(serverInfo, user);
        }
    }
}
