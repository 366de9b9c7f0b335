/*
 * Interop types for the native Ghostscript API. GS_Revision mirrors the native revision struct
 * with raw string pointers, GhostScriptRevision holds the managed-string equivalent, and
 * StdioCallBack matches the native stdio callback signature.
 */
using System;
using System.Runtime.InteropServices;

namespace DalviTec.OCR
{
    #region wrapper for unsafe GhostScript C++ methods

    [StructLayout(LayoutKind.Sequential)]
    internal struct GS_Revision
    {
        /// <summary>
        /// Points to native strings, so they must be marshalled, for example with
        /// Marshal.PtrToStringAnsi, to read them.
        /// </summary>
        public IntPtr strProduct;
        public IntPtr strCopyright;
        public int intRevision;
        public int intRevisionDate;
    }

    public struct GhostScriptRevision
    {
        public string ProductInformation;
        public string CopyrightInformations;
        public int intRevision;
        public int intRevisionDate;
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    //typedef int(GSDLLAPI *gsapi_stdio_fn)(void *caller_handle, const char *str, int count);
    public delegate int StdioCallBack(IntPtr handle, IntPtr strptr, int count);

    #endregion
}
