/*
 * Declares COM IDispatch as an IUnknown-based interface with only its first two methods, in vtable
 * order, so callers can ask an object for its type information.
 */
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace Seal.General
{
    /// <summary>
    /// COM の IDispatch (vtable の順に GetTypeInfo まで)
    /// </summary>
    [ComImport]
    [Guid("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDispatch
    {
        void GetTypeInfoCount(out uint count);
        void GetTypeInfo(int iTInfo, int lcid, out ComTypes.ITypeInfo typeInfo);
    }
}
