/*
 * Reports free and total space of the drive named "C:\" by scanning DriveInfo.GetDrives for a
 * ready drive whose name matches exactly. Byte counts are cut down by integer division, and each
 * getter returns -1 when no ready drive matches, so ToString can show "-1GB Free of -1GB".
 */
using System.IO;

namespace dradavo.Desktop.FingerScanner.BLL.General
{
    public class Diskspace
    {
        private string driveName = "C:\\";
        public override string ToString()
        {
            return string.Format("{0}GB Free of {1}GB", GetTotalFreeSpace(), GetTotalDiskSize());
        }

        public long GetTotalFreeSpace()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name == driveName)
                {
                    // Integer division truncates at each step, so 1,610,612,736 bytes (1.5 ×
                    // 1024³) reports as 1.
                    return drive.TotalFreeSpace / 1024 / 1024 / 1024;
                }
            }
            return -1;
        }

        public long GetTotalFreeSpaceMegaBytes()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name == driveName)
                {
                    return drive.TotalFreeSpace / 1024 / 1024;
                }
            }
            return -1;
        }

        public long GetTotalDiskSize()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name == driveName)
                {
                    return drive.TotalSize / 1024 / 1024 / 1024;
                }
            }
            return -1;
        }
    }
}
