/*
 * Creates sequential GUIDs through the native Windows RPC runtime and returns them as strings,
 * turning any non-zero native status into an ApplicationException that carries the status code.
 */
using System;
using System.Runtime.InteropServices;

namespace MivoDex.Backend
{
    internal class UUID
    {
        [DllImport("rpcrt4.dll", SetLastError = true)]
        private static extern int UuidCreateSequential(out Guid guid);

        public static string GetUUID()
        {
            // Default Guid formatting gives lowercase hex digits in hyphenated 8-4-4-4-12 groups.
            return CreateUUID().ToString();
        }

        private static Guid CreateUUID()
        {
            Guid guid;
            int status = UuidCreateSequential(out guid);
            if (status != 0)
            {
                throw new ApplicationException("UuidCreateSequential failed: " + status);
            }
            return guid;
        }
    }
}
