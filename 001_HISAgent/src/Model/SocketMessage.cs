/*
 * Envelope of one socket message: sender and recipient user codes, hospital id, a messageType from
 * MessageTypeEnum, an operatorType string, eid, and a JObject payload whose shape differs by
 * message, so it stays untyped.
 */
using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HisAgent.Model
{
    public class SocketMessage
    {
        public String eid
        {
            get;
            set;
        }

        public String fromUserCode
        {
            get;
            set;
        }

        public int hospitalId
        {
            get;
            set;
        }

        public MessageTypeEnum messageType
        {
            get;
            set;
        }

        public String operatorType
        {
            get;
            set;
        }

        public JObject payload
        {
            get;
            set;
        }

        public String toUserCode
        {
            get;
            set;
        }
    }
}
