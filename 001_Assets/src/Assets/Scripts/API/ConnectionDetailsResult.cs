/*
 * Login-details reply: auth key, collection, server address and port, and email, plus an ErrorCode
 * that defaults to None.
 */
using System;

namespace Assets.Scripts.API
{
    public class ConnectionDetailsResult
    {
        public Guid AuthKey { get; set; }

        public string Collection  { get; set; }

        public string ServerIp { get; set; }

        public int ServerPort { get; set; }

        public string Email { get; set; }

        public ErrorCode ErrorCode { get; set; }
    }
}
