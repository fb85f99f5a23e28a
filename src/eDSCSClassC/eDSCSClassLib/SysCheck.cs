/*
 * Detects whether related applications are running by probing named mutexes, one for each bit of
 * EDS_AP_ID. Each public check passes a mask, and CheckOtherAPsRunning tests the set bits from
 * 0x01 to 0x80.
 */
using System.Windows.Forms;
using System.Timers;
using System.Text;

namespace eDSCS2C
{
	/// <summary>
	/// Summary description for SysCheck.
	/// </summary>
	public partial class SysCheck
	{		
		static unsafe void* hMutexObject;
		public enum EDS_AP_ID
		{
			ALRIRIO_LAUNCHER		= 0x80,
			EFS_BOTH			= EFS_DECRYPTION | EFS_ENCRYPTION,
			EFS_DECRYPTION		= 0x40,
			EFS_ENCRYPTION		= 0x20,
			LOADER				= 0x10,
			CSP_ALL				= CSP | RF | SCPRF,
			SCPRF				= 0x08,
			RF					= 0x04,
			CSP					= 0x02,
			CCPSD				= 0x01
		}

		static bool CheckOtherAPsRunning(EDS_AP_ID idAPs)
		{
			for (int iBit = 0x01; iBit <= 0x80; iBit <<= 1)
			{
				if (((int)idAPs & iBit) == 0)
					continue;
				strAPName.Length = 0;
				// The mutex name is the member name of the single bit; for example, CSP_ALL (0x0E)
				// probes "CSP", "RF" and "SCPRF".
				strAPName.Append(((EDS_AP_ID)iBit).ToString());
				System.Threading.Mutex hMutex;
				if (System.Threading.Mutex.TryOpenExisting(strAPName.ToString(), out hMutex))
				{
					// Only existence matters, so the handle is closed at once and the first match
					// ends the scan.
					hMutex.Close();
					return true;
				}
			}
			return false;
		}

		public static bool IsEFSRunning()
		{
			return CheckOtherAPsRunning(EDS_AP_ID.EFS_BOTH);
		}

		public static bool IsChgSuPswdRunning()
		{
			return CheckOtherAPsRunning(EDS_AP_ID.CSP_ALL);
		}

		public static bool IsCCPSDRunning()
		{
			return CheckOtherAPsRunning(EDS_AP_ID.CCPSD);
		}
        static StringBuilder strAPName = new StringBuilder(16);
	}
}
