/*
 * Reads the disk's current state from the native layer and caches it for the getters. Each
 * constructor allocates unmanaged buffers for the physical file path and the supervisor key, then
 * calls Refresh. Refresh queries, in order, the drive letter, file path, free drive letters, file
 * size, auto-lock timeout and key. The getters return these cached values until Refresh runs
 * again. A failed path or key query is thrown as CCheckException.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;

namespace eDSCS2C
{
    public partial class PSDObserver
    {
        public enum PSD_VDISK_TYPE
        {
            VDISK_TEMP = 1,
            VDISK = 0,
        }

        public const uint SUPERVISOR_KEY_LENGTH = 16;
        public const uint MIN_PSD_CAPACITY = 33;
        public const uint MAX_PSD_CAPACITY = 4000;
        public const uint EMPTY_PSD_SIZE = 0;
        public const uint MAX_HEADER_SIZE = 3072;
        public const uint DEF_PSD_SIZE = 100;
        public const uint DEFAULT_PSD_TABLE_SIZE = 10;
        public const uint SLEEP_PERIOD = 2000;	// 2000 ms.
        public const uint DEFAULT_PSD_AUTO_LOCK_PERIOD = 600;	// 10 Min
        public const uint MAX_PSD_AUTO_LOCK_PERIOD = 3600;
        public const uint MIN_PSD_AUTO_LOCK_PERIOD = 0;
        public static String DEF_PSD_PHYSICAL_DISK;
        public static String PSD_UNC_NAME;
        public static String PSD_FILE_NAME;
        private static String TEMP_FILE_NAME = @"c:\temp.psd";
        public static String TEMP_PSD_FILE_NAME;

        private uint status;

        private uint m_typDiskType;
        private StringBuilder m_strAvailableDiskLetter;
        private uint nAvailableDiskCount;
        private String m_strPSDPhysicalFilePath;
        private String m_strPSDDiskName;
        private unsafe sbyte* m_pchPSDPhysicalFilePath;
        private sbyte m_chPSDDiskLetter;
        private unsafe byte* m_puchSupervisorKey;
        private ulong m_ullPSDCapacity; // in Bytes
        private uint ulPSDAutolock;

        private unsafe bool checkAccessable(sbyte* chDiskLetter)
        {
            return true;
        }

        private unsafe void update_PSDPhysicalDiskFilePath()
        {
            status = Module.HT_GetPSDDiskFilePathA(m_pchPSDPhysicalFilePath);
            if (status != 0)
            {
                throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_REGISTRY);
            }
            // Copies the buffer up to its first zero byte, so the native call must have ended the
            // path within the 260 bytes.
            m_strPSDPhysicalFilePath = new string(m_pchPSDPhysicalFilePath);
        }

        private unsafe void update_component(PSD_VDISK_TYPE type)
        {
            m_typDiskType = (uint)type;
            // The 260-byte path buffer and the key buffer are allocated once per instance, and
            // their pointers are passed to the native calls on every Refresh.
            m_pchPSDPhysicalFilePath = (sbyte*)Marshal.AllocHGlobal(260).ToPointer();
            m_puchSupervisorKey = (byte*)Marshal.AllocHGlobal((int)SUPERVISOR_KEY_LENGTH).ToPointer();
            m_strAvailableDiskLetter = new StringBuilder();
            Refresh();
        }

        private void update_AvailableDiskLetter()
        {
            // Joins roots such as "C:\" and "E:\" into one upper-case string, so each candidate
            // letter can be checked with a single IndexOf.
            String strUsedDrives = String.Join("|", Environment.GetLogicalDrives()).ToUpper();
            m_strAvailableDiskLetter.Length = 0;
            // Only D to Z are offered, so A, B and C are never listed even when they are free.
            for (char chLetter = 'D'; chLetter <= 'Z'; chLetter++)
            {
                // Each free letter adds exactly three characters (letter, colon, space), so "F: G:
                // " has length 6 and gives a count of 2. The indexed getter relies on this
                // spacing.
                if (strUsedDrives.IndexOf(chLetter + ":") < 0)
                    m_strAvailableDiskLetter.Append(chLetter + ": ");
            }
            nAvailableDiskCount = (uint)(m_strAvailableDiskLetter.Length / 3);
        }

        private void update_PSDCapacity()
        {
            // A missing file gives EMPTY_PSD_SIZE, which is 0. The file path must already be
            // current, which Refresh ensures by updating it first.
            m_ullPSDCapacity = System.IO.File.Exists(get_FilePath()) ? (ulong)new System.IO.FileInfo(get_FilePath()).Length : EMPTY_PSD_SIZE;
        }

        private void update_PSDAutolockPeriod()
        {
            ulPSDAutolock = Module.HTPSD_QueryDiskTimeout(m_typDiskType);
        }

        private unsafe void update_PSDAuthKey()
        {
            status = Module.HT_GetSupervisorKey(m_puchSupervisorKey);
            if (status != 0)
            {
                throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_GETKEY_FAIL, status);
            }
        }

        public PSDObserver(PSD_VDISK_TYPE type)
        {
            update_component(type);
        }

        public PSDObserver()
        {
            update_component(PSD_VDISK_TYPE.VDISK);
        }

        public String get_AvailableDiskLetter(uint ulIndex)
        {
            // Index n reads the two characters starting at n*3; for example, index 1 of "F: G: "
            // gives "G:". An index at or past the count throws ArgumentOutOfRangeException.
            return m_strAvailableDiskLetter.ToString().Substring(((int)ulIndex) * 3, 2);
        }

        public String get_AvailableDiskLetter()
        {
            return m_strAvailableDiskLetter.ToString();
        }

        public String get_PSDDiskName()
        {
            return m_strPSDDiskName;
        }

        public uint get_AvailableDiskCount()
        {
            return nAvailableDiskCount;
        }

        public ulong get_PSDCapacity()
        {
            // Reports whole megabytes after removing the 10 MB DEFAULT_PSD_TABLE_SIZE; a file of
            // 10 MB or less reports 0. Example: a 110 MB file of 115343360 bytes gives 100.
            return (m_ullPSDCapacity > (DEFAULT_PSD_TABLE_SIZE << 20)) ? (m_ullPSDCapacity - (DEFAULT_PSD_TABLE_SIZE << 20)) >> 20 : 0;
        }

        public uint get_PSDDiskAutolock()
        {
            return ulPSDAutolock;
        }

        public unsafe byte* get_AuthKey()
        {
            return m_puchSupervisorKey;
        }

        public String get_FilePath()
        {
            return m_strPSDPhysicalFilePath;
        }

        public bool IsVisible()
        {
            // The disk counts as visible only when the queried drive letter is alphabetic; any
            // other value, such as 0, means it has no letter.
            return Char.IsLetter((char)m_chPSDDiskLetter);
        }

        public void Refresh()
        {
            // The drive letter is read first because the disk name depends on it. The capacity
            // step needs the file path, which is updated before it.
            m_chPSDDiskLetter = Module.HTPSD_QueryDriveLetter(0);
            m_strPSDDiskName = IsVisible() ? ((char)m_chPSDDiskLetter) + ":" : String.Empty;
            update_PSDPhysicalDiskFilePath();
            update_AvailableDiskLetter();
            update_PSDCapacity();
            update_PSDAutolockPeriod();
            update_PSDAuthKey();
        }
    }
}
