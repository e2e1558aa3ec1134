using System.Runtime.InteropServices;

namespace PrilaRia
{
    // SAJEOLmsAxelDataAccess exposes this interface, defined by a GUID
    [Guid("BB4B7C48-0DDC-485A-836F-D6439AE81058")]
    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISAJEOLmsAxelDataAccess
    {
        ISAJEOLmsAxelDataReader Open(string filePath);
    }
}
