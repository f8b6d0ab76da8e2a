/*
 * Stand-in for a COM server under Mono, which has none: a plain stub. Wraps the dispatch object
 * that comserver.c makes as a COM object.
 */
using System;
using System.Runtime.InteropServices;

namespace Seal.Stubs
{
    public static class ComServer
    {
        [DllImport("comserver", CharSet = CharSet.Unicode)]
        static extern IntPtr comserver_create(string typeName);

        // A COM object whose type information is named typeName.
        public static object Create(string typeName)
        {
            var unknown = comserver_create(typeName);
            try
            {
                return Marshal.GetObjectForIUnknown(unknown);
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }
    }
}
