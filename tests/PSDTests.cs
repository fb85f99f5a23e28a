/*
 * Checks PSDManager, PSDWorker and PSDObserver against the disk state Module keeps in statics and
 * against the settings file that HT_INI names. That disk state outlives each test object, so the
 * constructor and Dispose bracket every test. The constructor builds a private folder with the
 * settings and image files and points HT_INI at it, and Dispose resets the VDISK disk and removes
 * both.
 */
using System;
using System.IO;
using eDSCS2C;
using Xunit;

// The stand-in keeps the driver's state in statics, and the settings file is named by the environment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace eDSCS2C.Tests
{
    // A settings file naming a 110 MB PSD file and a supervisor key; the disk is hidden and closed after each test.
    public class PSDTests : IDisposable
    {
        protected readonly string m_strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly string m_strIni;
        protected readonly string m_strPSDFile;

        public PSDTests()
        {
            Directory.CreateDirectory(m_strDir);
            m_strIni = Path.Combine(m_strDir, "HT.ini");
            m_strPSDFile = Path.Combine(m_strDir, "psd.img");
            using (FileStream fs = File.Create(m_strPSDFile))
                fs.SetLength(110L << 20);
            // Module copies exactly 16 key characters and fails on fewer.
            File.WriteAllText(m_strIni, "PSDFile=" + m_strPSDFile + "\nSupervisorKey=0123456789ABCDEF\n");
            Environment.SetEnvironmentVariable("HT_INI", m_strIni);
        }

        public void Dispose()
        {
            PSDWorker worker = new PSDWorker(PSDWorker.PSD_VDISK_TYPE.VDISK);
            // Close clears the open-media flag first, because Module keeps it for the whole
            // process and an open disk refuses a plain hide; Force2Hide then returns the disk to
            // hidden.
            worker.Close();
            worker.Force2Hide();
            Environment.SetEnvironmentVariable("HT_INI", null);
            Directory.Delete(m_strDir, true);
        }

        [Fact]
        public void ManagerShowsAtPAndHidesRecordingItInSettings()
        {
            PSDManager manager = new PSDManager();
            manager.SetDisplay(PSDManager.PSD_DISPLAY_STATUS.SHOW);
            PSDObserver observer = new PSDObserver();
            Assert.True(observer.IsVisible());
            // P: is Module's letter when no disk name reaches it.
            Assert.Equal("P:", observer.get_PSDDiskName());

            manager.SetDisplay(PSDManager.PSD_DISPLAY_STATUS.HIDE);
            observer.Refresh();
            Assert.False(observer.IsVisible());
            Assert.Contains("HidePSDAsStartup=1", File.ReadAllLines(m_strIni));
        }

        [Fact]
        public void WorkerShowsAtChosenDriveAndRepeatsAreNoError()
        {
            PSDWorker worker = new PSDWorker(PSDWorker.PSD_VDISK_TYPE.VDISK);
            worker.set_DiskName("E:");
            Assert.True(worker.SetDisplay(PSDWorker.PSD_DISPLAY_STATUS.SHOW));
            // The second show meets a disk that is already shown, for which Module returns 7014,
            // and Hide after HIDE meets 7016; both must still succeed.
            Assert.True(worker.Show());
            PSDObserver observer = new PSDObserver();
            Assert.True(observer.IsVisible());
            Assert.Equal("E:", observer.get_PSDDiskName());

            Assert.True(worker.SetDisplay(PSDWorker.PSD_DISPLAY_STATUS.HIDE));
            Assert.True(worker.Hide());
            observer.Refresh();
            Assert.False(observer.IsVisible());
            // A hidden disk has letter 0 in Module, which the observer must report as an empty
            // name.
            Assert.Equal("", observer.get_PSDDiskName());
        }

        [Fact]
        public void HideIsRefusedWhileMediaIsOpenButForce2HideHides()
        {
            PSDWorker worker = new PSDWorker(PSDWorker.PSD_VDISK_TYPE.VDISK);
            worker.Show();
            worker.Open();
            // Open makes Module report the disk as lockable, and hiding a lockable disk must throw
            // ERROR_PSD_ONLOCK and leave it shown.
            CCheckException ex = Assert.Throws<CCheckException>(() => worker.Hide());
            Assert.Equal((uint)CCheckException.AP_ERROR_DEF.ERROR_PSD_ONLOCK, ex.APErrorCode);
            Assert.True(new PSDObserver().IsVisible());

            worker.Close();
            worker.Hide();
            Assert.False(new PSDObserver().IsVisible());

            worker.Show();
            worker.Open();
            worker.Force2Hide();
            Assert.False(new PSDObserver().IsVisible());
        }

        [Fact]
        public void AutoLockPeriodIsReadBack()
        {
            new PSDWorker(PSDWorker.PSD_VDISK_TYPE.VDISK).SetAutoLock(300);
            Assert.Equal(300u, new PSDObserver().get_PSDDiskAutolock());
        }

        [Fact]
        public unsafe void ObserverReadsFileCapacityKeyAndFreeLetters()
        {
            PSDObserver observer = new PSDObserver();
            Assert.Equal(m_strPSDFile, observer.get_FilePath());
            Assert.Equal(100ul, observer.get_PSDCapacity());
            byte* puchKey = observer.get_AuthKey();
            // The key bytes must equal the SupervisorKey characters, as Module copies them.
            for (int i = 0; i < 16; i++)
                Assert.Equal((byte)"0123456789ABCDEF"[i], puchKey[i]);
            Assert.True(observer.get_AvailableDiskCount() >= 1);
            for (uint i = 0; i < observer.get_AvailableDiskCount(); i++)
                Assert.Matches("^[D-Z]:$", observer.get_AvailableDiskLetter(i));

            // With the image deleted, the capacity must read 0 after Refresh rather than throw.
            File.Delete(m_strPSDFile);
            observer.Refresh();
            Assert.Equal(0ul, observer.get_PSDCapacity());
        }

        [Fact]
        public void ObserverFailsWithoutFileOrKeyEntry()
        {
            // Without a PSDFile entry, Module's path read returns 1, which is expected as error
            // 6001; without SupervisorKey the key read fails, which is expected as 6021.
            File.WriteAllText(m_strIni, "SupervisorKey=0123456789ABCDEF\n");
            Assert.Equal(6001u, Assert.Throws<CCheckException>(() => new PSDObserver()).APErrorCode);

            File.WriteAllText(m_strIni, "PSDFile=" + m_strPSDFile + "\n");
            Assert.Equal(6021u, Assert.Throws<CCheckException>(() => new PSDObserver()).APErrorCode);
        }
    }
}
