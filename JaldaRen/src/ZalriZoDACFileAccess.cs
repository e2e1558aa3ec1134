/*
 * Gives COM clients a creatable entry point that returns a reader for a data file path.
 */
using System;
using System.Runtime.InteropServices;

namespace JaldaRen
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("464F5378-B3F1-4CAF-82FD-243080D0D14C")]
    public interface IZalriZoDACFileAccess
    {
        IAgilentDACReader Open(string filePath);
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("FBFB32CC-2682-44E0-8423-351098DEA477")]
    public class ZalriZoDACFileAccess : IZalriZoDACFileAccess
    {
        #region ZalriZoDACReaderImplements
        /// <summary>
        /// Each call builds a separate AgilentDACReader from the given path; nothing is cached or
        /// reused here.
        /// </summary>
        public IAgilentDACReader Open(string filePath)
        {
            return new AgilentDACReader(filePath);
        }
        #endregion
    }
}
