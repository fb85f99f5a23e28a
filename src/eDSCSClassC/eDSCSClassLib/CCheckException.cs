/*
 * Carries an application error code and a native status code up from the disk and environment
 * wrappers as an exception the UI can show. The numeric constructors store both codes and then
 * derive the title and message from them through updateErrorMessage. The string constructor stores
 * the title and message it is given and leaves both codes at zero. ShowMessageBox resets the
 * floating-point control word first, then passes the codes to Module.ShowErrorMessage and returns
 * its result.
 */
using System;
using System.Windows.Forms;

namespace eDSCS2C
{
	/// <summary>
	/// Summary description for CCheckException.
	/// </summary>
	public partial class CCheckException : Exception
	{
		/// <summary>
		/// These are the application codes the constructors store. Three members share the value 3,
		/// so turning 3 back into a name gives only one of them.
		/// </summary>
		public enum AP_ERROR_DEF
		{
			ERROR_GETKEY_FAIL					= 6021,
			ERROR_GET_TIME_OUT					= 6114,
			ERROR_REG_LOGIC_FAIL				= 6016,
			ERROR_LOG_LOGIN_FAIL				= 6015,
			ERROR_ALRIRIO_CHECK_DLL_NOT_FOUND		= 6014,
			ERROR_NOT_ALRIRIO_MACHINE				= 6013,
			ERROR_GET_GROUP_FAIL				= 6012,
			ERROR_NON_ADMIN_GROUP				= 6011,
			ERROR_AP_RUNNING					= 6010,
			ERROR_CSP_RUNNING					= 6008,
			ERROR_PSD_RUNNING					= 6009,
			ERROR_LICENSE_AGREEMENT_FILE_NOT_EXIST = 6007,
			ERROR_SHOW_ERROR_MSG_UI_DLL_NOT_EXIST = 3,
			ERROR_CHG_PWD_EXE_NOT_EXIST			= 3,
			ERROR_ONLINE_HELP_NOT_EXIST			= 6005,
			ERROR_LANG_INI_NOT_EXIST			= 6004,
			ERROR_REGISTRY						= 6001,
			ERROR_TOO_MANY_OBJECTS				= 6000,
			ERROR_INVOKE_AP_FAIL				= 3,
			ERROR_NONAP_ERROR					= 0,
			UNCATCH_EXCEPTION					= 6999,
			ERROR_USER_CANCEL					= 6998,
			ERROR_PSD_ONLOCK					= 6716,
			ERROR_GetSPWUsedTimeFail			= 6714,
			ERROR_AP_CHECK						= 6125,
			ERROR_ERROR_DELETE_LOG				= 6124,
			ERROR_CHECK_OPEN					= 6123,
			ERROR_CANT_CLOSE_MEDIA				= 6122,
			ERROR_CANT_HIDE_DISK				= 6121,
			ERROR_CANT_GET_DISK_SPACE			= 6120,
			ERROR_CANT_UNMOUNT_PSD				= 6119,
			ERROR_COPY_FAIL						= 6118,
			ERROR_READ_HEADER_FAIL				= 6117,
			ERROR_INVALID_DISK					= 6116,
			ERROR_SET_TIME_OUT					= 6113,
			ERROR_LOCK_CHECK_FAIL				= 6111,
			ERROR_CRC_FAIL						= 6110,
			ERROR_CANT_SHOW_DISK				= 6109,
			ERROR_CANT_OPEN_MEDIA				= 6108,
			ERROR_CANT_INSERT_MEDIA				= 6107,
			ERROR_CANT_MOVE_FILE				= 6106,
			ERROR_CANT_DELETE_PSD				= 6105,
			ERROR_CANT_MOUNT_PSD				= 6104,
			ERROR_CANT_REMOVE_PSD				= 6103,
		}

		// for show MessageBox
		public static AP_ERROR_DEF AP_ERROR_CODE;

		// for HTEXPT
		uint						m_errAPErrorCode;
		uint						m_ulAPIErrorCode;
		String						m_strErrTitle;
		String						m_strErrMsg;

		public CCheckException(string strErrTitle, string strErrMsg)
		{
			m_strErrTitle = strErrTitle;
			m_strErrMsg	  = strErrMsg;
		}

		public CCheckException(uint errAPErrorCode, uint ulAPIErrorCode)
		{
			m_errAPErrorCode = errAPErrorCode;
			m_ulAPIErrorCode = ulAPIErrorCode;

			updateErrorMessage();
		}

		public CCheckException(AP_ERROR_DEF errAPErrorCode, uint ulAPIErrorCode)
		{
			m_errAPErrorCode = (uint)errAPErrorCode;
			m_ulAPIErrorCode = ulAPIErrorCode;

			updateErrorMessage();
		}

		public CCheckException(AP_ERROR_DEF errAPErrorCode)
		{
			m_errAPErrorCode = (uint)errAPErrorCode;
			m_ulAPIErrorCode = 0;

			updateErrorMessage();
		}

		private void updateErrorMessage()
		{
			// The title is the enum member name for the stored code. A code with no member, such
			// as a raw uint passed to the (uint, uint) constructor, becomes its decimal digits
			// instead. Example: 6121 gives ERROR_CANT_HIDE_DISK.
			m_strErrTitle = ((AP_ERROR_DEF)m_errAPErrorCode).ToString();
			// Example: ERROR_GETKEY_FAIL with status 5 gives "AP error code: 6021, API error code:
			// 5".
			m_strErrMsg	  = String.Format("AP error code: {0}, API error code: {1}", m_errAPErrorCode, m_ulAPIErrorCode);
		}

		public uint APErrorCode
		{
			get { return m_errAPErrorCode;}
		}

		public uint APIErrorCode
		{
			get { return m_ulAPIErrorCode;}
		}

		public String ErrorMessage
		{
			get { return m_strErrMsg;}
		}

		public String ErrorTitle
		{
			get { return m_strErrTitle;}
		}

		public bool ShowMessageBox()
		{
			FixFPU.ResetFPU();
			return Module.ShowErrorMessage(0, (int)m_errAPErrorCode, m_ulAPIErrorCode);
		}
	}
}
