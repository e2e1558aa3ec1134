using System.Runtime.InteropServices;
using Jms.IO.Axel;
using System;

namespace PrilaRia
{
    // This class is exposed by the interface ISAJEOLmsAxelDataAccess.
    // This is the only class that can be created by the outer world
    [ComVisible(true),
    Guid("12E0DA34-230E-4393-8675-F80DEF66CDC5"),
    ClassInterface(ClassInterfaceType.None)]
    public class SAJEOLmsAxelDataAccess : ISAJEOLmsAxelDataAccess
    {
        public SAJEOLmsAxelDataAccess()
        {
        }

        /// <summary>
        /// Throws if the file opens as neither profile nor centroid data.
        /// </summary>
        public ISAJEOLmsAxelDataReader Open(string filePath)
        {
            return new SAJEOLmsAxelDataReader(filePath);
        } // SAJEOLmsAxelDataAccess::Open

    }
}
