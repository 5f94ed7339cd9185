/*
 * Declares the one operation that starts a firmware download.
 */
namespace FirmwareUpdate.Service
{
    interface IUpdateProgram
    {
        void downLoadProgram();
    }
}
