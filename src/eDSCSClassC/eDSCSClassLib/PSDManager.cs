/*
 * Gives callers one entry point for showing or hiding the disk and hands the native calls to a
 * PSDWorker built for the VDISK type. Hiding is forced through PSDWorker.Force2Hide and then
 * followed by Module.HT_HidePSDAsStartup. A nonzero status from that second call is raised as
 * ERROR_REGISTRY.
 */
using System.Windows.Forms;
using System.Security.Principal;

namespace eDSCS2C
{
    /// <summary>
    /// Summary description for PSDManager.
    /// </summary>
    public partial class PSDManager
    {
        public enum PSD_DISPLAY_STATUS
        {
            HIDE = 1,
            SHOW = 0,
        }

        public enum PSD_VDISK_TYPE
        {
            VDISK_TEMP = 1,
            VDISK = 0,
        }

        uint					m_typDiskType;
        uint					status;
        PSDWorker workerPSD;
        PSDObserver observerPSD;

        public PSDManager()
        {
            workerPSD = new PSDWorker(PSDWorker.PSD_VDISK_TYPE.VDISK);
            // Building the observer runs its Refresh, so constructing a PSDManager can throw a
            // CCheckException from the native queries.
            observerPSD = new PSDObserver();
        }

        public void Show()
        {
            workerPSD.Show();
        }

        public void Hide()
        {
            // Force2Hide either returns true or throws, so the startup-hide call runs every time
            // hiding succeeds.
            if (workerPSD.Force2Hide() == true)
            {
                status = Module.HT_HidePSDAsStartup();
                if (0 != status)
                {
                    throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_REGISTRY, status);
                }
            }
        }

        public void Mount()
        {
        }

        public void UnMount()
        {
        }

        public void SetDisplay(PSD_DISPLAY_STATUS status)
        {
            try
            {
                if (status == PSD_DISPLAY_STATUS.SHOW)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
            catch (CCheckException cEx)
            {
                throw cEx;
            }
        }

        public uint MinAvailableNewPSDCapacity
        {
            get { return 0; }
        }

        public uint MaxAvailableNewPSDCapacity
        {
            get { return 0; }
        }
    }
}
