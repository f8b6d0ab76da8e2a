/*
 * Returns a COM object's type name, read from the type information its IDispatch exposes. Null,
 * non-COM or non-dispatch objects, and any failure along the way, give an empty string.
 */
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace Seal.General
{
    public class ComHelper
    {
        public static string GetTypeName(object comObj)
        {
            if (comObj == null)
            {
                return string.Empty;
            }

            if (!Marshal.IsComObject(comObj))
            {
                return string.Empty;
            }

            // Objects that do not expose the dispatch interface fail this cast and give an empty
            // string.
            var iDispatchObj = comObj as IDispatch;
            if (iDispatchObj == null)
            {
                return string.Empty;
            }

            ComTypes.ITypeInfo typeInfo = null;

            try
            {
                try
                {
                    // Asks for the first type-info entry, which is the object's own type
                    // description.
                    iDispatchObj.GetTypeInfo(0, 0, out typeInfo);
                }
                catch
                {
                    return string.Empty;
                }

                var strName = "";
                string strDocString, strHelpFile;
                var helpContext = -1;

                try
                {
                    // A member id of -1 asks for documentation of the type itself rather than of a
                    // member, and the name comes back in the first out parameter.
                    typeInfo.GetDocumentation(-1, out strName, out strDocString, out helpContext, out strHelpFile);
                }
                catch
                {
                    return string.Empty;
                }

                return strName;
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                // Runs on every path, including the early empty returns inside the try, so the
                // type-info wrapper is always released once it has been obtained.
                if (typeInfo != null)
                {
                    Marshal.ReleaseComObject(typeInfo);
                }
            }
        }
    }
}
