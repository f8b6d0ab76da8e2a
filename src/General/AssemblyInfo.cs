using System;
using System.IO;
using System.Reflection;

namespace Seal.General
{
    /// <summary>
    /// AssemblyInfo
    /// </summary>
    public class AssemblyInfo
    {
        protected Assembly Assembly;

        /// <summary>
        /// FullPathName
        /// </summary>
        public string FullPathName { get; private set; }

        /// <summary>
        /// FileName
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// OEM
        /// </summary>
        public string Oem { get; private set; }

        /// <summary>
        /// ProductName
        /// </summary>
        public string Product { get; private set; }

        /// <summary>
        /// Version
        /// </summary>
        public string Version { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AssemblyInfo()
        {
            try
            {
                Assembly = Assembly.GetExecutingAssembly();
                var assemblyName = Assembly.GetName();

                // Retrieve FullPathName (includes protocol scheme)
                FullPathName = assemblyName.CodeBase;

                // Retrieve Version
                Version = assemblyName.Version.ToString();

                // Retrieve OEM name
                var myAttribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly, typeof(AssemblyCompanyAttribute));
                Oem = myAttribute.Company;

                // Retrieve Product name
                Product = assemblyName.Name;

                // Validate information
                if (string.IsNullOrEmpty(Oem)
                    || string.IsNullOrEmpty(Product))
                {
                    throw new Exception("Cannot get assembly information!");
                }

                // Retrieve Filename
                FileName = Path.GetFileName(FullPathName);
            }
            catch
            {
                throw;
            }
        }
    }
}
