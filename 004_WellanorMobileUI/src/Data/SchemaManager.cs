/*
 * Keeps each message type's schema in an in-memory dictionary backed by the storage provider, and
 * folds pending change messages from QueueManager into schemas when they are loaded or received.
 * Incoming messages and cached schemas are accepted only for message types named in the
 * configuration, and OnDataReceived is raised before each accepted update. Temporary entries
 * change only the dictionary, while Save writes to storage and then updates the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Storage;
using Unity;
using Newtonsoft.Json;
using System.Xml.Linq;

namespace Wellanor.Mobile.UI.Data
{
    public class SchemaManager
    {
        User user;
        ServerInfo serverInfo;
        UserConfiguration configuration;
        IMobilityStorageProvider storageProvider;
        QueueManager queueManager;

        Dictionary<MessageType, Schema> schemas;

        private static SemaphoreSlim semaphore = new SemaphoreSlim(1);

        public event EventHandler<DataReceivedEventArgs> OnDataReceived;

        public SchemaManager(UnityContainer container, QueueManager queueManager, ServerInfo serverInfo, User user, UserConfiguration configuration)
        {
            storageProvider = storageProvider = container.Resolve<IMobilityStorageProvider>();
            this.configuration = configuration;
            this.user = user;
            this.serverInfo = serverInfo;
            schemas = new Dictionary<MessageType, Schema>();

            this.queueManager = queueManager;
        }

        /// <summary>
        /// For each stored schema, the first one per message type enters the dictionary;
        /// ApplyPendingChanges then saves the changed result, which also replaces the dictionary
        /// entry.
        /// </summary>
        public void Load()
        {
            var retSchemas = storageProvider.ReadSchemas(serverInfo, user);
            foreach (var schema in retSchemas)
            {
                if (!schemas.ContainsKey(schema.MessageType))
                {
                    schemas.Add(schema.MessageType, schema);
                }
                ApplyPendingChanges(schema);
            }
        }

        public void Save(Schema schema)
        {
            storageProvider.WriteSchema(serverInfo, user, schema);
            // Storage is written first, so if the write throws, the dictionary keeps its old
            // entry.
            schemas[schema.MessageType] = schema;
        }

        public void CreateOrModify(Message message)
        {
            // Messages of unconfigured types are dropped before the event fires.
            if (!configuration.MessageTypes.ContainsKey(message.MessageType.Name))
            {
                return;
            }

            OnDataReceived?.Invoke(this, new DataReceivedEventArgs(DataReceivedType.SchemaMessage));

            Schema schema = null;
            if (!schemas.ContainsKey(message.MessageType))
            {
                schema = new Schema(message.MessageType, message.Owner);
                schemas.Add(schema.MessageType, schema);
            }
            else
            {
                // Fetched without extensions so the cached object itself is updated rather than a
                // clone.
                schema = Get(message.MessageType, false);
            }

            // The message data replaces the whole schema data, and ApplyPendingChanges then
            // applies queued change messages on top of it.
            schema.Data = message.Data;
            schema.ReceivingDate = DateTime.Now;

            ApplyPendingChanges(schema);
            Save(schema);
        }

        public void CreateOrModifyCachedSchema(Schema schema, bool overwrite)
        {
            if(!configuration.MessageTypes.ContainsKey(schema.MessageType.Name))
            {
                return;
            }

            OnDataReceived?.Invoke(this, new DataReceivedEventArgs(DataReceivedType.CachedSchema));

            // A schema for a new type is always stored; an existing one is replaced only when
            // overwrite is true, and otherwise the call only raises the event.
            if (!schemas.ContainsKey(schema.MessageType))
            {
                schemas.Add(schema.MessageType, schema);
                schema.ReceivingDate = DateTime.Now;
                ApplyPendingChanges(schema);
                Save(schema);
            }
            else if(overwrite)
            {
                schemas[schema.MessageType] = schema;
                schema.ReceivingDate = DateTime.Now;
                ApplyPendingChanges(schema);
                Save(schema);
            }
        }

        public Schema Get(MessageType messageType)
        {
            return Get(messageType, true);
        }

        public string GetJson(MessageType messageType)
        {
            var schema = Get(messageType, true);
            if(schema == null)
            {
                throw new Exception();
            }
            // Schema.Data must hold well-formed XML; Newtonsoft converts the document, after
            // extensions have run, to JSON.
            return JsonConvert.SerializeXNode(XDocument.Parse(schema.Data));
        }

        public Schema Get(MessageType messageType, bool addExtensions)
        {
            if (!schemas.ContainsKey(messageType))
            {
                return null;
            }

            Schema schema = null;
            // With extensions, a clone is extended so the cached schema stays unmodified; without
            // them, the cached instance itself is returned, and changes to it alter the cache.
            if (addExtensions && configuration.SchemaExtensions.ContainsKey(messageType))
            {
                schema = schemas[messageType].Clone();
                foreach (var extension in configuration.SchemaExtensions[messageType])
                {
                    extension.Extend(schema);
                }
            }
            else
            {
                schema = schemas[messageType];
            }
            return schema;
        }

        /// <summary>
        /// Replaces the dictionary entry only and writes nothing to storage, so a later Load or
        /// Save for that type replaces it.
        /// </summary>
        public void CreateOrModifyTemporary(Schema schema)
        {
            var existing = Get(schema.MessageType, false);
            if(existing != null)
            {
                schemas.Remove(existing.MessageType);
            }
            schemas.Add(schema.MessageType, schema);
        }

        /// <summary>
        /// Removes only the dictionary entry; the stored schema stays and comes back on the next
        /// Load.
        /// </summary>
        public void RemoveTemporary(MessageType messageType)
        {
            if(schemas.ContainsKey(messageType))
            {
                schemas.Remove(messageType);
            }
        }

        /// <summary>
        /// Reads every pending change from all queues, oldest first, and applies each in turn,
        /// keeping the schema each change returns; a change that throws is skipped and the rest
        /// still apply. The result is saved even when there were no changes.
        /// </summary>
        void ApplyPendingChanges(Schema schema)
        {
            var changes = queueManager.LoadChanges();
            foreach (var change in changes)
            {
                try
                {
                    schema = ((ChangeMessage)change).ApplyToSchema(schema);
                }
                catch
                {
                }
            }
            this.Save(schema);
        }
    }
}
