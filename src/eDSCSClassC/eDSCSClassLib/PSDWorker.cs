/*
 * Wraps the native show, hide, open, close and timeout calls for one disk type and turns nonzero
 * statuses into CCheckException with a matching application code. Each method returns true
 * whenever it does not throw. The last native status is kept in a shared field, which
 * checkLockable sets before Hide reads it for its exception. An optional name set through
 * set_DiskName is passed to the show call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace eDSCS2C
{
	/// <summary>
	/// Summary description for PSDWorker.
	/// </summary>
	public partial class PSDWorker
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

		uint						m_typDiskType;
		uint						status;
		String						m_strDiskName;

		public PSDWorker(PSD_VDISK_TYPE type)
		{
            m_typDiskType = (uint)type;
			m_strDiskName = null;
		}

		public bool Show()
		{	
			unsafe
			{				
				sbyte* pchDiskName = null;
				try{
					if(m_strDiskName != null)
					{
						// The name is copied into unmanaged ANSI memory for the native call and
						// freed in finally, whether the call succeeds or throws.
						IntPtr hBuffer = Marshal.StringToHGlobalAnsi(m_strDiskName);
						pchDiskName = (sbyte*)hBuffer.ToPointer();
					}
					// Status 7014 is accepted as success along with 0.
					if (((status = Module.HTPSD_DiskShow(m_typDiskType, pchDiskName)) != 0)
							&& (status != 7014)){
						throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_CANT_SHOW_DISK, status);
					}
				}catch(OutOfMemoryException oEx){
					throw oEx;
				}catch(ArgumentException aEx){
					throw aEx;
				}catch(CCheckException cEx){
					throw cEx;
				}finally{
					if(pchDiskName != null){
						IntPtr hHandler = new IntPtr(pchDiskName);
						Marshal.FreeHGlobal(hHandler);
					}
				}
			}
			return true;
		}

		private bool checkLockable()
		{
			return ((status = Module.HTPSD_QueryLockable(m_typDiskType)) == 0);
		}

		public bool Force2Hide()
		{
			// Status 7016 is accepted as success along with 0. Unlike Hide, this path skips the
			// lockable check.
			if(((status = Module.HTPSD_DiskHide(m_typDiskType)) != 0)
					&& (status != 7016)){
				throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_CANT_HIDE_DISK, status);
			}
			return true;
		}

		public bool Hide()
		{
			if (checkLockable() == false){
				// The status passed here is the one HTPSD_QueryLockable left in checkLockable.
				throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_PSD_ONLOCK, status);
			}

			if(((status = Module.HTPSD_DiskHide(m_typDiskType)) != 0)
					&& (status != 7016)){
				throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_CANT_HIDE_DISK, status);
			}
			return true;
		}

		public bool Mount()
		{
			return true;
		}

		public bool UnMount()
		{
			return true;
		}

		public bool Open()
		{
			if((status = Module.HTPSD_DiskOpen(m_typDiskType)) != 0){
				throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_CANT_OPEN_MEDIA, status);
			}
			return true;
		}

		public bool Close()
		{
			status = Module.HTPSD_DiskClose(m_typDiskType);
			if(status != 0){
				throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_CANT_CLOSE_MEDIA, status);
			}
			return true;
		}

		public bool SetDisplay(PSD_DISPLAY_STATUS status)
		{
			if(status == PSD_DISPLAY_STATUS.SHOW){
				return Show();
			}else{			
				return Hide();
			}
		}

        public void set_DiskName(String strDiskName)
        {
            // The name must not be null.
            m_strDiskName = strDiskName.ToString();
        }

		public bool SetAutoLock(uint nSec)
		{
			if(((status = Module.HTPSD_SetDiskTimeout(m_typDiskType, nSec)) != 0)
					&& (status != 7016)){
				throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_SET_TIME_OUT, status);
			}
			return true;
		}
	}
}
