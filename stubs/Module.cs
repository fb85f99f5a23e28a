// Stand-in for the vendor's native libraries that eDSCSClassLib calls as Module.* and that can't be had
// here: the PSD virtual-disk driver, the settings (HTINI) library, the error-message window and the C
// runtime's _controlfp. Driver state (per disk type) lives in memory; settings live in a plain key=value
// file, named by the environment variable HT_INI, else HT.ini in the current directory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace eDSCS2C
{
    public static unsafe class Module
    {
        class Disk
        {
            public sbyte Letter;
            public bool MediaOpen;
            public uint TimeoutSec;
        }

        static readonly Dictionary<uint, Disk> s_disks = new Dictionary<uint, Disk>();
        static uint s_controlWord;

        static Disk disk(uint type)
        {
            Disk d;
            if (!s_disks.TryGetValue(type, out d))
                s_disks[type] = d = new Disk();
            return d;
        }

        static string iniPath()
        {
            return Environment.GetEnvironmentVariable("HT_INI") ?? "HT.ini";
        }

        static string readEntry(string key)
        {
            if (!File.Exists(iniPath()))
                return null;
            foreach (string line in File.ReadAllLines(iniPath()))
                if (line.StartsWith(key + "="))
                    return line.Substring(key.Length + 1);
            return null;
        }

        static uint writeEntry(string key, string value)
        {
            try
            {
                List<string> lines = File.Exists(iniPath()) ? new List<string>(File.ReadAllLines(iniPath())) : new List<string>();
                int i = lines.FindIndex(line => line.StartsWith(key + "="));
                if (i < 0)
                    lines.Add(key + "=" + value);
                else
                    lines[i] = key + "=" + value;
                File.WriteAllLines(iniPath(), lines);
                return 0;
            }
            catch (IOException)
            {
                return 1;
            }
        }

        public static sbyte HTPSD_QueryDriveLetter(uint type)
        {
            return disk(type).Letter;
        }

        public static uint HTPSD_DiskShow(uint type, sbyte* diskName)
        {
            if (disk(type).Letter != 0)
                return 7014;
            disk(type).Letter = (diskName == null) ? (sbyte)'P' : (sbyte)char.ToUpper((char)diskName[0]);
            return 0;
        }

        public static uint HTPSD_DiskHide(uint type)
        {
            if (disk(type).Letter == 0)
                return 7016;
            disk(type).Letter = 0;
            return 0;
        }

        public static uint HTPSD_DiskOpen(uint type)
        {
            disk(type).MediaOpen = true;
            return 0;
        }

        public static uint HTPSD_DiskClose(uint type)
        {
            disk(type).MediaOpen = false;
            return 0;
        }

        public static uint HTPSD_QueryLockable(uint type)
        {
            return disk(type).MediaOpen ? 1u : 0u;
        }

        public static uint HTPSD_SetDiskTimeout(uint type, uint sec)
        {
            disk(type).TimeoutSec = sec;
            return 0;
        }

        public static uint HTPSD_QueryDiskTimeout(uint type)
        {
            return disk(type).TimeoutSec;
        }

        public static uint HT_HidePSDAsStartup()
        {
            return writeEntry("HidePSDAsStartup", "1");
        }

        public static uint HT_GetPSDDiskFilePathA(sbyte* path)
        {
            string value = readEntry("PSDFile");
            if (value == null)
                return 1;
            byte[] bytes = Encoding.Default.GetBytes(value);
            int n = Math.Min(bytes.Length, 259);
            for (int i = 0; i < n; i++)
                path[i] = (sbyte)bytes[i];
            path[n] = 0;
            return 0;
        }

        public static uint HT_GetSupervisorKey(byte* key)
        {
            string value = readEntry("SupervisorKey");
            if (value == null || value.Length < 16)
                return 1;
            for (int i = 0; i < 16; i++)
                key[i] = (byte)value[i];
            return 0;
        }

        public static uint HT_WriteINIFileA(int id, sbyte* value)
        {
            return writeEntry(id.ToString(), new string(value));
        }

        public static bool ShowErrorMessage(int hWnd, int apError, uint apiError)
        {
            Console.Error.WriteLine("AP error code: {0}, API error code: {1}", apError, apiError);
            return true;
        }

        /// <summary>
        /// Only a value held in this class is masked and returned, starting from zero; unlike the C
        /// runtime's _controlfp, which sets and reports the processor's floating-point control
        /// word, nothing in the floating-point unit changes.
        /// </summary>
        public static uint _controlfp(int newControl, int mask)
        {
            s_controlWord = (s_controlWord & ~(uint)mask) | ((uint)newControl & (uint)mask);
            return s_controlWord;
        }
    }
}
