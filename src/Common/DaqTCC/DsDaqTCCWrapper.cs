/*
 * These are P/Invoke bindings to a native trigger condition compiler library. They validate a
 * condition and return its variable aliases, convert a condition plus variable descriptions into
 * an array of unsigned integers, and read error records and an error message. Each public method
 * marshals its input into structs or unmanaged memory, calls the native function, and copies the
 * results into managed arrays. Where the native side hands back memory, the method then calls the
 * matching native free function. The error methods take no input, so they report whatever error
 * state the native library currently holds.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace torneTec.Common.DaqTCC
{
    /// <summary>
    /// Wrapper for DaqTCC
    /// </summary>
    /// <remarks>
    /// Should not be called direclty but should be called via a 
    /// managed wrapper class
    /// </remarks>
    internal class DsDaqTCCWrapper
    {
        #region Constructor

        /// <summary>
        /// Standard C# constructor
        /// </summary>
        public DsDaqTCCWrapper()
        {

        }

        #endregion

        #region Tcc Constants

        /// <summary>
        /// NativeDllName has to be a compile-time constant because every DllImport attribute below
        /// uses it.
        /// </summary>
        public static class TCCConsts
        {
            #region Error Types

            /// <summary>
            /// Enum for error types
            /// </summary>
            public enum ErrorTypes
            {
                TCC_ET_NO_ERROR,
                TCC_ET_SYNTAX_ERROR,               /// <remarks>Errors occur if the trigger condition fails Backus-Naur-Form</remarks>
                TCC_ET_COMPILER_ERROR              /// <remarks>Errors occur while compile process</remarks>
            }
            #endregion
            /// <summary>
            /// Sets the number of inline characters in DsSTccErrorInfo.ErrorMsg, so it fixes that
            /// struct's size and the stride used by GetErrorInfos.
            /// </summary>
            internal const int TCC_ERROR_MSG_LENGTH = 256;
            internal const string NativeDllName = "CmnDsTriggerConditionCompiler2.dll";
        }

        #endregion

        #region Tcc Setructs and Methods

        #region Validate

        /// <summary>
        /// VariableNames points to VariableCount pointers, each to a null-terminated ANSI string,
        /// in memory that DaqTcc_FreeDsDTccInfo releases.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DsSTccInfo
        {
            public IntPtr VariableNames;
            public uint VariableCount;
        }

        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool DaqTcc_Validate(string condition, ref DsSTccInfo tccInfo);
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool DaqTcc_FreeDsDTccInfo(ref DsSTccInfo pSTccInfo);

        /// <summary>
        /// Returns the native validation result. On success the aliases are copied out; on failure
        /// or with zero variables, variableAliases is an empty array, never null.
        /// </summary>
        public static bool ValidateCondition(string condition, out String[] variableAliases)
        {

            variableAliases = new string[] { };
            bool returnValue = false;
            DsSTccInfo condInfo = new DsSTccInfo();

            returnValue = DaqTcc_Validate(condition, ref condInfo);

            if (returnValue == true)
            {
                // With VariableCount 3, for example, three pointers are copied and each one is
                // read as an ANSI string.
                int varCount = (int)condInfo.VariableCount;
                if (varCount > 0)
                {
                    IntPtr[] ptrArray = new IntPtr[varCount];
                    Marshal.Copy(condInfo.VariableNames, ptrArray, 0, varCount);
                    variableAliases = new string[varCount];
                    for (int i = 0; i < varCount; i++)
                    {
                        variableAliases[i] = Marshal.PtrToStringAnsi(ptrArray[i]);
                    }
                }
            }
            // Runs whatever the result was. The names were already copied into managed strings, so
            // the aliases stay valid after the native memory is released.
            DaqTcc_FreeDsDTccInfo(ref condInfo);
            return returnValue;
        }


        #endregion

        #region Converter

        /// <summary>
        /// TriggerEqnLength counts the 32-bit values that RpnTriggerEqn points to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DsSTccStack
        {
            public uint TriggerEqnLength;                                                       // Length of Trigger Eqaution
            public IntPtr RpnTriggerEqn;

        }

        /// <summary>
        /// Marshalled to native layout with Identifier as a pointer to an ANSI string and
        /// AddressOffset as an inline array of three values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DsSTriggerVariableInfo
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Identifier;
            public uint RpnEqnVarType;
            public uint TargetAddress;
            public ushort DereferenceDepth;                                 ///Dereference depth for pointer variable
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public uint[] AddressOffset;
        }


        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool DaqTcc_Convert(string pcszTriggerCondition, uint ulNumVariables, IntPtr pVariableInfos, ref DsSTccStack pDsSTccStack);
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool DaqTcc_FreeDsSTccStack(ref DsSTccStack pDsSTccStack);

        /// <summary>
        /// Copies each variable info into its own unmanaged block and builds an unmanaged array of
        /// those block pointers for the native call. On failure triggerEqnArray stays null.
        /// </summary>
        public static bool Convert(string condition, DsSTriggerVariableInfo[] triggerVariableInfos, out uint[] triggerEqnArray)
        {
            bool retVal = false;
            int varCount = triggerVariableInfos.Length;
            triggerEqnArray = null;

            IntPtr[] ptrVarArray = new IntPtr[varCount];

            for (int i = 0; i < varCount; i++)
            {
                IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(triggerVariableInfos[i]));
                Marshal.StructureToPtr(triggerVariableInfos[i], p, false);
                ptrVarArray[i] = p;
            }
            // Marshal.SizeOf(IntPtr.Zero) is the pointer size, so two variables on a 64-bit
            // process take 16 bytes.
            IntPtr ptrVariable = Marshal.AllocHGlobal(Marshal.SizeOf(IntPtr.Zero) * varCount);
            Marshal.Copy(ptrVarArray, 0, ptrVariable, varCount);

            DsSTccStack condInfo = new DsSTccStack();

            retVal = DaqTcc_Convert(condition, (uint)varCount, ptrVariable, ref condInfo);

            if (retVal == true)
            {
                // Resolve trigger equation
                int cLength = (int)condInfo.TriggerEqnLength;      // Length of trigger equation

                triggerEqnArray = new uint[cLength];
                // Marshal.Copy has no uint overload, so the values are read as int and cast bit
                // for bit; for example, -1 becomes 4294967295.
                int[] arr = new int[cLength];

                Marshal.Copy(condInfo.RpnTriggerEqn, arr, 0, cLength);

                for (int i = 0; i < cLength; i++)
                {
                    triggerEqnArray[i] = (uint)arr[i];
                }

                // The native stack is released only after a successful conversion, once its values
                // have been copied.
                DaqTcc_FreeDsSTccStack(ref condInfo);
            }

            // The per-variable blocks and the pointer array are freed on both success and failure.
            for (int i = 0; i < varCount; i++)
            {
                Marshal.FreeHGlobal(ptrVarArray[i]);
            }
            Marshal.FreeHGlobal(ptrVariable);

            return retVal;
        }

        #endregion

        #region Error Reporter

        /// <summary>
        /// CharSet.Unicode makes ErrorMsg an inline UTF-16 buffer of TCC_ERROR_MSG_LENGTH
        /// characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DsSTccErrorInfo
        {
            public ushort ErrorType;
            public uint ErrorCode;
            public uint Position;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TCCConsts.TCC_ERROR_MSG_LENGTH)]
            public string ErrorMsg;
        }

        /// <summary>
        /// Struct for error lists
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DsSTccErrorList
        {
            public uint NumErrors;          /// <remarks>Number of errors</remarks>
            public IntPtr ErrorInfoList;	/// <remarks>Error list</remarks>
        }
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool DaqTcc_GetErrorInfos(ref DsSTccErrorList pErrorList);
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool DaqTcc_FreeErrorInfos(ref DsSTccErrorList pSTccInfo);

        /// <summary>
        /// Walks NumErrors records laid out one after another in native memory. The single &amp;
        /// makes the result true only if both the get call and the free call succeed.
        /// </summary>
        public static bool GetErrorInfos(out DsSTccErrorInfo[] errorInfos)
        {
            DsSTccErrorList errorInfo = new DsSTccErrorList();
            bool retVal = DaqTcc_GetErrorInfos(ref errorInfo);

            int errorCount = (int)errorInfo.NumErrors;

            IntPtr ptr = errorInfo.ErrorInfoList;

            errorInfos = new DsSTccErrorInfo[errorCount];

            //Cast the structure pointer into a stucture
            int sizeOfError = Marshal.SizeOf(typeof(DsSTccErrorInfo));

            for (int i = 0; i < errorCount; i++)
            {
                Object obj = Marshal.PtrToStructure(ptr, typeof(DsSTccErrorInfo));
                errorInfos[i] = (DsSTccErrorInfo)obj;
                // Using ToInt64 lets the pointer arithmetic work for both 32-bit and 64-bit
                // pointers.
                ptr = new IntPtr(ptr.ToInt64() + sizeOfError);
            }

            return DaqTcc_FreeErrorInfos(ref errorInfo) & retVal;
        }

        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool DaqTcc_GetErrorMessage(StringBuilder pwcErrorMsg, uint ulBufferSize);

        /// <summary>
        /// The buffer capacity of 512 is passed as its size. The returned string ends at the first
        /// null that the native side writes.
        /// </summary>
        public static bool GetErrorMessage(out String errorMessage)
        {
            bool retVal = false;
            errorMessage = string.Empty;

            StringBuilder message = new StringBuilder(512);

            retVal = DaqTcc_GetErrorMessage(message, (uint)message.Capacity);

            errorMessage = message.ToString();

            return retVal;

        }

        #endregion

        #endregion
    }
}
