/*
 * Plain data holder of settings and credentials for a sync operation, with no behaviour of its
 * own.
 */
using System;
using System.Linq.Expressions;

namespace ContentEngine.Core.Interfaces
{
    public class SyncParams
    {
        public bool IsContinuous;
        public string[] TagsToPush;
        public string[] TagsToPull;
        public string SyncGatewayURL;
        public string LoginUser;
        public string LoginPass;
        public string LoginCookie;
        public DateTime LoginCookieExpiry;
    }
}
