/*
 * Windows version of the native activity service. It reports no browser-profile or guided-access
 * restriction and reads free disk space through the Win32 GetDiskFreeSpaceEx call.
 */
using System;
using System.Runtime.InteropServices;

namespace Brineria.Game {
    public class WindowsActivity : INativeActivity, BRARIMEX.ServiceLocation.IService {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool GetDiskFreeSpaceEx (string lpDirectoryName,
                                    out ulong lpFreeBytesAvailable,
                                    out ulong lpTotalNumberOfBytes,
                                    out ulong lpTotalNumberOfFreeBytes);
        #region INativeActivity implementation

        public bool IsRestrictedBrowserProfile {
            get {
                return false;
            }
        }

        public bool IsGuidedAcccess {
            get {
                return false;
            }
        }

        /// <summary>
        /// Returns the bytes available to the calling user on the volume that holds path. When the
        /// call fails, it writes the Win32 error to standard error and returns -1. The unsigned
        /// result is cast to long.
        /// </summary>
        public long GetAvailableSpace (string path)
        {
            ulong freeBytesAvailable, totalNumberOfBytes, totalNumberOfFreeBytes;
            if (GetDiskFreeSpaceEx (path, out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes))
                return (long)freeBytesAvailable;
            
            int hr = Marshal.GetLastWin32Error();
            Exception ex = Marshal.GetExceptionForHR (hr);
            Console.Error.WriteLine ("Error occurred: {0}", ex);
            return -1;
        }
        #endregion


    }
}
