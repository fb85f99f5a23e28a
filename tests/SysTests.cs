/*
 * Checks DiskSizeInfo against the df command, CCheckException against its text and Module's error
 * output, SysCheck against named mutexes, and SysEnv against the settings file. The assembly-wide
 * switch in PSDTests that stops parallel runs also keeps the HT_INI change here from overlapping
 * those tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using eDSCS2C;
using Xunit;

namespace eDSCS2C.Tests
{
    public class SysTests
    {
        /// <summary>
        /// Runs df -Pm on the folder and takes total, used and available megabytes from the last
        /// line, below the header; a row "/dev/sda1 1000 400 550 43% /" gives 1000, 400, 550.
        /// </summary>
        static uint[] dfMegabytes(string strDir)
        {
            Process df = Process.Start(new ProcessStartInfo("df", "-Pm " + strDir) { RedirectStandardOutput = true, UseShellExecute = false });
            string[] lines = df.StandardOutput.ReadToEnd().Trim().Split('\n');
            df.WaitForExit();
            string[] fields = lines[lines.Length - 1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new[] { uint.Parse(fields[1]), uint.Parse(fields[2]), uint.Parse(fields[3]) };
        }

        [Fact]
        public void DiskSizeMatchesDfAndLeavesPreservedSpaceOut()
        {
            string strDir = Path.GetTempPath();
            DiskSizeInfo info = new DiskSizeInfo(strDir);
            uint[] df = dfMegabytes(strDir);
            // Up to 2 MB either way is allowed, absorbing rounding and writes between the two
            // readings.
            Assert.InRange((int)info.TotalSpace - (int)df[0], -2, 2);
            Assert.InRange((int)info.UsedSpace - (int)df[1], -2, 2);
            Assert.InRange((int)info.FreeSpace - (int)df[2], -2, 2);
            // Megabyte values are the byte counts shifted right by 20, so they are truncated:
            // 1,572,864 bytes is 1 MB.
            Assert.Equal(info.FreeSpace, (uint)(info.FreeSpaceInByte >> 20));
            Assert.Equal(info.UsedSpace, (uint)(info.UsedSpaceInByte >> 20));

            // A second argument of 100 must lower free space by about 100 MB, and reserving more
            // than is free must give 0.
            Assert.InRange((int)info.FreeSpace - 100 - (int)new DiskSizeInfo(strDir, 100).FreeSpace, -2, 2);
            Assert.Equal(0u, new DiskSizeInfo(strDir, info.FreeSpace + 100).FreeSpace);
        }

        [Fact]
        public void ErrorNamesItsCodesAndShowsThem()
        {
            CCheckException ex = new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_CANT_SHOW_DISK, 7);
            Assert.Equal("ERROR_CANT_SHOW_DISK", ex.ErrorTitle);
            Assert.Contains("6109", ex.ErrorMessage);
            Assert.Contains(": 7", ex.ErrorMessage);

            TextWriter stderr = Console.Error;
            StringWriter captured = new StringWriter();
            // ShowMessageBox is expected to reach Module.ShowErrorMessage, which writes to
            // standard error, so standard error is captured here.
            Console.SetError(captured);
            try
            {
                Assert.True(ex.ShowMessageBox());
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("6109", captured.ToString());
            Assert.Contains(" 7", captured.ToString());
        }

        [Fact]
        public void OtherProgramIsSeenByItsMutexBit()
        {
            Assert.False(SysCheck.IsCCPSDRunning() || SysCheck.IsEFSRunning() || SysCheck.IsChgSuPswdRunning());
            using (new Mutex(false, "CCPSD"))
            {
                Assert.True(SysCheck.IsCCPSDRunning());
                Assert.False(SysCheck.IsEFSRunning());
            }
            using (new Mutex(false, "EFS_DECRYPTION"))
                Assert.True(SysCheck.IsEFSRunning());
            using (new Mutex(false, "RF"))
                Assert.True(SysCheck.IsChgSuPswdRunning());
            Assert.False(SysCheck.IsCCPSDRunning() || SysCheck.IsEFSRunning() || SysCheck.IsChgSuPswdRunning());
        }

        [Fact]
        public void SettingsAreWrittenAndReplacedInPlace()
        {
            string strIni = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("HT_INI", strIni);
            try
            {
                SysEnv.set_EnableFlag(true);
                Assert.Equal(new[] { "1=1" }, File.ReadAllLines(strIni));
                SysEnv.set_PSDStatus("HIDE");
                SysEnv.set_EnableFlag(false);
                Assert.Equal(new[] { "1=0", "18=HIDE" }, File.ReadAllLines(strIni));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HT_INI", null);
                File.Delete(strIni);
            }
        }
    }
}
