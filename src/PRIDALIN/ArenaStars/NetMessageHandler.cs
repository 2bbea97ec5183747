using System;
using System.Collections.Generic;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The callbacks the current connection state registered, one per message type.
    /// </summary>
    public class NetMessageHandler
    {
        private readonly Dictionary<NetMessageType, Action<NetMessageTable>> _handlers = new Dictionary<NetMessageType, Action<NetMessageTable>>();

        /// <summary>
        /// A later registration for the same type replaces the earlier one.
        /// </summary>
        public void RegisterMessage<T>(NetMessageType type, Action<T> callback) where T : struct, IFlatbufferObject
        {
            _handlers[type] = (table) =>
            {
                T? msg = table.Message<T>();
                // A message type sent with no table (offset 0) still reaches its handler, as an
                // empty table.
                callback(msg.HasValue ? msg.Value : default(T));
            };
        }

        public void UnRegisterMessage(NetMessageType type)
        {
            _handlers.Remove(type);
        }

        /// <summary>
        /// Returns false when no handler is registered for the table's type.
        /// </summary>
        public bool Handle(NetMessageTable table)
        {
            Action<NetMessageTable> handler;
            if (!_handlers.TryGetValue(table.MessageType, out handler))
            {
                return false;
            }

            handler(table);
            return true;
        }
    }
}
