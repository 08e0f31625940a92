/*
 * Builds the socket URLs for one doctor under SocketHost, one for the general entrypoint and one
 * for file messages, each with hospitalId, bizType=DOCTOR and employeeCode in the query, and hands
 * each with the consumer to a new AgentSocket.
 */
using System;
using WebSocketSharp;

namespace HisAgent.Server
{
    class WebSocketFactory
    {
        public static AgentSocket Create(int hospitalId, string userCode,EventHandler<MessageEventArgs> consumer)
        {
            return new AgentSocket( ApiRequest.SocketHost + "/socket/entrypoint?hospitalId="+hospitalId+ "&bizType=DOCTOR&employeeCode="+ userCode, consumer);
        }

        public static AgentSocket CreateFileListener(int hospitalId, string userCode, EventHandler<MessageEventArgs> consumer)
        {
            return new AgentSocket(ApiRequest.SocketHost + "/socket/file?hospitalId=" + hospitalId + "&bizType=DOCTOR&employeeCode=" + userCode, consumer);
        }
    }
}
