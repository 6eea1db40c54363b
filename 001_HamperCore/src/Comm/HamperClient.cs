/*
 * Posts serialized request bytes to one configured server address with a single WebClient and
 * returns the response bytes. A failure is logged and comes back as a null result instead of an
 * exception.
 */
using Hamper.Core.Util;
using System;
using System.Net;

namespace Hamper.Core.Comm
{
    public class HamperClient
    {
        private string webserver_ip;
        private WebClient client;

        public HamperClient(string webserver_ip)
        {
            this.webserver_ip = webserver_ip;

            // create a default web client
            client = new WebClient();
        }

        private void _InitRequest()
        {

        }

        public byte[] Send(byte[] data)
        {
            try
            {
                // UploadData posts the bytes to webserver_ip as the full address and blocks until
                // the response body arrives.
                return client.UploadData(webserver_ip, data);
            }
            catch (Exception e)
            {
                Logger.Instance.Info(e.Message, this.GetType().Name);
                Logger.Instance.Info(e.StackTrace, this.GetType().Name);
                // DataProvider's SendReceiveHPacket turns this null into a NullReferenceException
                // that it catches.
                return null;
            }
        }
    }
}
