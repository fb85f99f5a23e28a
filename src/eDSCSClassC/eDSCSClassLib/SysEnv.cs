/*
 * Writes two settings through Module.HT_WriteINIFileA, with 1 and 18 as the first argument.
 * set_EnableFlag writes "1" or "0", and set_PSDStatus writes the caller's string. Both copy the
 * text into unmanaged ANSI memory, raise ERROR_REGISTRY on a nonzero result, and free the memory
 * in finally.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace eDSCS2C
{
	/// <summary>
	/// Summary description for SysEnv.
	/// </summary>
    public class SysEnv
    {
        // for ini
        const int iPluginID = 2000;

        // for HTINI setting EnableFlag
        static public void set_EnableFlag(bool bEnableFlag)
        {
            unsafe
            {
                sbyte* pschAuth = null;
                // Converting 1 or 0 in base 10 gives the text "1" or "0".
                String strFlag = System.Convert.ToString(bEnableFlag ? 1 : 0, 10);
                try
                {
                    IntPtr hBuffer = Marshal.StringToHGlobalAnsi(strFlag);
                    pschAuth = (sbyte*)hBuffer.ToPointer();

                    if (Module.HT_WriteINIFileA(1, pschAuth) != 0)
                    {
                        throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_REGISTRY);
                    }
                }
                catch (OutOfMemoryException oEx)
                {
                    throw oEx;
                }
                catch (ArgumentException aEx)
                {
                    throw aEx;
                }
                catch (CCheckException cEx)
                {
                    throw cEx;
                }
                finally
                {
                    // The pointer stays null if allocation throws, so finally frees only memory
                    // that was actually obtained.
                    if (pschAuth != null)
                    {
                        IntPtr hHandler = new IntPtr(pschAuth);
                        Marshal.FreeHGlobal(hHandler);
                    }
                }
            }
        }

        // for HTINI PSD is showing/hiding
        static public void set_PSDStatus(String strStatus)
        {
            unsafe
            {
                sbyte* pchStatus = null;
                try
                {
						// strStatus must not be null; its text is written unchanged.
						IntPtr hBuffer = Marshal.StringToHGlobalAnsi(strStatus.ToString());
						pchStatus = (sbyte*)hBuffer.ToPointer();
                    if (Module.HT_WriteINIFileA(18, pchStatus) != 0)
                    {
                        throw new CCheckException(CCheckException.AP_ERROR_DEF.ERROR_REGISTRY);
                    }
                }
                catch (OutOfMemoryException oEx)
                {
                    throw oEx;
                }
                catch (ArgumentException aEx)
                {
                    throw aEx;
                }
                catch (CCheckException cEx)
                {
                    throw cEx;
                }
                finally
                {
                    // The memory is freed on every path, including when the write fails and
                    // ERROR_REGISTRY is thrown.
                    if (pchStatus != null)
                    {
                        IntPtr hHandler = new IntPtr(pchStatus);
                        Marshal.FreeHGlobal(hHandler);
                    }
                }
            }
        }
    }
}
