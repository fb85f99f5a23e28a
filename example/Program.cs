/*
 * Walks the library through one session in a fixed order: a PSDManager switches the PSD on, a
 * PSDObserver reads its state, a PSDWorker for the VDISK type changes the auto-lock period, and
 * the manager switches it off again. The observer is refreshed after each change before it is read
 * again. A CCheckException from any step is printed and shown, and it makes the exit code 1; other
 * exceptions are not caught.
 */
using System;
using eDSCS2C;

namespace eDSCSExample
{
    // Prints a directory's drive space, shows the PSD, reads its status, sets its auto-lock period and hides it.
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                DiskSizeInfo size = new DiskSizeInfo(args.Length > 0 ? args[0] : ".");
                Console.WriteLine("Drive: {0} MB total, {1} MB used ({2}%), {3} MB free ({4}%)",
                    size.TotalSpace, size.UsedSpace, size.UsedPercentage, size.FreeSpace, size.FreePercentage);

                PSDManager manager = new PSDManager();
                PSDObserver observer = new PSDObserver();
                manager.SetDisplay(PSDManager.PSD_DISPLAY_STATUS.SHOW);
                observer.Refresh();
                // The letter is the disk name with its trailing colon trimmed, so "P:" prints as
                // P.
                Console.WriteLine("PSD letter: {0}, disk name: {1}", observer.get_PSDDiskName().TrimEnd(':'), observer.get_PSDDiskName());
                Console.WriteLine("PSD file: {0}, capacity: {1} MB, auto-lock: {2} s",
                    observer.get_FilePath(), observer.get_PSDCapacity(), observer.get_PSDDiskAutolock());

                new PSDWorker(PSDWorker.PSD_VDISK_TYPE.VDISK).SetAutoLock(PSDObserver.DEFAULT_PSD_AUTO_LOCK_PERIOD);
                observer.Refresh();
                Console.WriteLine("Auto-lock set to {0} s", observer.get_PSDDiskAutolock());

                manager.SetDisplay(PSDManager.PSD_DISPLAY_STATUS.HIDE);
                observer.Refresh();
                Console.WriteLine("PSD visible: {0}", observer.IsVisible());
                return 0;
            }
            catch (CCheckException cEx)
            {
                Console.WriteLine("{0}: {1}", cEx.ErrorTitle, cEx.ErrorMessage);
                cEx.ShowMessageBox();
                return 1;
            }
        }
    }
}
