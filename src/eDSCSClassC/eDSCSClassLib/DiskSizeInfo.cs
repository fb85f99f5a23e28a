/*
 * Takes a one-time snapshot of the volume that holds a directory and exposes it in bytes and in
 * whole megabytes. The constructor matches the path to the mounted drive with the longest matching
 * root and reads that drive's available, total and free space. When no drive matches, it falls
 * back to GetDiskFreeSpaceEx and throws Win32Exception if that fails. The properties only read the
 * stored numbers, so a new instance is needed to see later changes. An optional preserved amount,
 * given in megabytes, is held back from the reported free space.
 */
using System;
using System.Windows.Forms;

namespace eDSCS2C
{
    public partial class DiskSizeInfo
    {
        private uint m_ulFreeSpace = 0;
        private uint m_ulUsedSpace = 0;
        private uint m_ulTotalSize = 0;
        private uint m_ulDefaultPreservedSpace = 0;
        private double m_dUsedSpace = 0;
        private double m_dTotalSize = 0;
        private double m_dFreeSpace = 0;
        private ulong m_ull64FreeSpaceInByte = 0;
        private ulong m_ull64UsedSpaceInByte = 0;

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        private static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

        public DiskSizeInfo(string strDirectoryName)
        {
            initialSizeInfo(strDirectoryName, 0);
        }

        public DiskSizeInfo(string strDirectoryName, uint ulDefaultPreservedSpace)
        {
            initialSizeInfo(strDirectoryName, ulDefaultPreservedSpace);
        }

        private void initialSizeInfo(string strDirectoryName, uint ulDefaultPreservedSpace)
        {
            char chSeparator = System.IO.Path.DirectorySeparatorChar;
            // Both the path and each root end in exactly one separator, so a root matches only at
            // a directory boundary. When several roots match, the longest one wins.
            string strPath = System.IO.Path.GetFullPath(strDirectoryName).TrimEnd(chSeparator) + chSeparator;
            System.IO.DriveInfo driveInfo = null;
            foreach (System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives())
            {
                if (strPath.StartsWith(drive.Name.TrimEnd(chSeparator) + chSeparator, StringComparison.OrdinalIgnoreCase)
                    && (driveInfo == null || drive.Name.Length > driveInfo.Name.Length))
                    driveInfo = drive;
            }
            m_ulDefaultPreservedSpace = ulDefaultPreservedSpace;
            // Shifting left by 20 turns megabytes into bytes; for example, 100 becomes 104857600.
            ulong ull64PreservedSpaceInByte = (ulong)m_ulDefaultPreservedSpace << 20;
            ulong ull64AvailableInByte, ull64TotalInByte, ull64TotalFreeInByte;
            if (driveInfo != null)
            {
                ull64AvailableInByte = (ulong)driveInfo.AvailableFreeSpace;
                ull64TotalInByte = (ulong)driveInfo.TotalSize;
                ull64TotalFreeInByte = (ulong)driveInfo.TotalFreeSpace;
            }
            else if (!GetDiskFreeSpaceEx(strPath, out ull64AvailableInByte, out ull64TotalInByte, out ull64TotalFreeInByte)) // a network share has no DriveInfo
                throw new System.ComponentModel.Win32Exception();
            // Available space minus the preserved amount, floored at zero so the unsigned
            // subtraction cannot wrap. Example: 500 MB available with 100 MB preserved leaves 400
            // MB.
            m_ull64FreeSpaceInByte = (ull64AvailableInByte > ull64PreservedSpaceInByte) ? ull64AvailableInByte - ull64PreservedSpaceInByte : 0;
            // Used space is counted from total free bytes, not available bytes, so the preserved
            // amount does not change it.
            m_ull64UsedSpaceInByte = ull64TotalInByte - ull64TotalFreeInByte;
            // Shifting right by 20 truncates to whole megabytes, dropping any partial megabyte.
            m_ulTotalSize = (uint)(ull64TotalInByte >> 20);
            m_ulUsedSpace = (uint)(m_ull64UsedSpaceInByte >> 20);
            m_ulFreeSpace = (uint)(m_ull64FreeSpaceInByte >> 20);
        }

        public uint FreeSpace
        {
            get { return m_ulFreeSpace; }
        }

        public uint UsedSpace
        {
            get { return m_ulUsedSpace; }
        }

        public uint TotalSpace
        {
            get { return m_ulTotalSize; }
        }

        public uint UsedPercentage
        {
            get
            {
                // Rounds up, so any nonzero use under 1% still shows as 1. Example: 1 MB used of
                // 300 MB is 0.33, reported as 1. Results above 100 are clipped to 100.
                int iPercentage = (int)Math.Ceiling((double)(m_ulUsedSpace * 100) / (double)m_ulTotalSize);
                if (iPercentage > 100)
                    return 100;
                else
                    return (uint)iPercentage;
            }
        }

        public uint FreePercentage
        {
            get
            {
                // Integer division rounds down; for example, 299 MB free of 300 MB gives 99.
                if (m_ulFreeSpace == 0)
                    return 0;
                else
                    return ((m_ulFreeSpace * 100) / m_ulTotalSize);
            }
        }

        public ulong FreeSpaceInByte
        {
            get { return m_ull64FreeSpaceInByte; }
        }

        public ulong UsedSpaceInByte
        {
            get { return m_ull64UsedSpaceInByte; }
        }
    }
}
