using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace torneTec.Common.DaqTCC
{
    /// <summary>
    /// Class Wrapper to call functions of the shared library 'CmnDsTriggerConditionCompiler2.dll'
    /// </summary>
    internal class Wrapper
    {
        /// <summary>
        /// Represents the error interface structure
        /// </summary>
        /// <remarks>
        /// Message Length 256, will be internally used in 'CmnDsTriggerConditionCompiler2.dll'
        /// to display information messages
        /// </remarks>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DsSTccErrorInfo
        {
            /// <summary>
            /// Specifies the error stage
            /// </summary>
            public UInt16 ErrorType;

            /// <summary>
            /// Specifies the error id code
            /// </summary>
            public UInt32 ErrorCode;

            /// <summary>
            /// Specifies the error position of the trigger condition
            /// </summary>
            public UInt32 Position;

            /// <summary>
            /// Specifies the error description
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TCCConsts.TCC_ERROR_MSG_LENGTH)]
            public string ErrorMsg;
        }

        /// <summary>
        /// Filled by DaqTcc_Validate. VariableNames points to VariableCount consecutive pointers,
        /// each to an ANSI string, and must be released with DaqTcc_FreeDsDTccInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DsSTccInfo
        {
            public IntPtr VariableNames;
            public UInt32 VariableCount;
        }

        /// <summary>
        /// Represents the structure of a TC-variable;
        /// used as parameter variable in function 'DaqTcc_Convert'
        /// </summary>
        public struct DsSTriggerVariableInfo
        {
            /// <summary>
            /// The variable alias string
            /// </summary>
            public string Identifier;

            /// <summary>
            /// The stack type of the variable
            /// </summary>
            public UInt32 RpnEqnVarType;

            /// <summary>
            /// The variable target address
            /// </summary>
            public UInt32 TargetAddress;

            /// <summary>
            /// Specifies the dereferencing depth, cannot be larger than 3
            /// </summary>
            public UInt16 DereferenceDepth;

            /// <summary>
            /// An array of address offsets
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public UInt32[] AddressOffset;
        }

        /// <summary>
        /// This structure is the return value when succesfully converted
        /// a TC-string into a RPN-referentially equaton.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DsSTccStack
        {
            /// <summary>
            /// The total number of elements in the RPN-equaton
            /// </summary>
            public UInt32 TriggerEqnLength;

            /// <summary>
            /// Elements of the RPN-equaton
            /// </summary>
            public IntPtr RpnTriggerEqn;
        }

        /// <summary>
        /// The list of DaqTCC errors as returned from 'DaqTcc_GetErrorInfos'.
        /// This structure must be passed to 'DaqTcc_FreeErrorInfos' if no longer needed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DsSTccErrorList
        {
            /// <summary>
            /// NumErrors is the count of DsSTccErrorInfo elements stored contiguously at
            /// ErrorInfoList.
            /// </summary>
            public UInt32 NumErrors;
            public IntPtr ErrorInfoList;
        }

        /// <summary>
        /// These constant are required for dealing with native Cond-Tc/Tc-Cond --
        /// conversion and error handling.
        /// </summary>
        public static class TCCConsts
        {
            /// <summary>
            /// The native ErrorType field is a UInt16, so compare it against these values with a
            /// cast.
            /// </summary>
            public enum ErrorTypes : int
            {
                TCC_ET_NO_ERROR = 0x00,
                TCC_ET_SYNTAX_ERROR = 0x01,
                TCC_ET_COMPILER_ERROR = 0x02,
            }
            /// <summary>The length of the error message char array. </summary>
            internal const int TCC_ERROR_MSG_LENGTH = 256;

            /// <summary> The name of the native DLL that should be invoked. </summary>
            internal const string NativeDllName = "CmnDsTriggerConditionCompiler2.dll";
        }

        #region DLL function prototypes

        /// <summary>
        /// Validates a TC-string for correctness and extracts all its variable aliases.
        /// </summary>
        /// <remarks>
        /// Wrapper method for native function 'DaqTcc_Validate' in 'CmnDsTriggerConditionCompiler2.dll'
        /// </remarks>
        /// <param name="condition">The TC-string.</param>
        /// <param name="tccInfo">Structure of type 'DsSTccInfo'.</param>
        /// <returns>True if TC-string is valid and variables are found; otherwise false.</returns>
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool DaqTcc_Validate(string condition, ref DsSTccInfo tccInfo);

        /// <summary>
        /// Releases memory after the 'DsSTccInfo' has been no longer in use.
        /// </summary>
        /// <remarks>
        /// Wrapper method for native function 'DaqTcc_FreeDsDTccInfo' in 'CmnDsTriggerConditionCompiler2.dll'
        /// </remarks>
        /// <param name="pSTccInfo">Structure of type 'DsSTccInfo'.</param>
        /// <returns>True if succeeded; otherwise false.</returns>
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool DaqTcc_FreeDsDTccInfo(
           ref DsSTccInfo pSTccInfo);

        /// <summary>
        /// Retrieves the error information of the last performed wrappers functions,
        /// including 'DaqTcc_Validate' and 'DaqTcc_Convert'.
        /// The error information structure includes detailed error messages for
        /// incorrect TC strings along with the erroneous character positions.
        /// <para>
        /// This function checks whether any error information list is available before
        /// obtaining the error data and then returns them as through the output parameter
        /// 'pErrorList'.
        /// </para>
        /// </summary>
        /// <remarks>
        /// Wrapper method for native function 'DaqTcc_GetErrorInfos' in 'CmnDsTriggerConditionCompiler2.dll'
        /// </remarks>
        /// <param name="pErrorList">
        /// Returns the error information structure as a list of type 'DsSTccErrorList'.
        /// </param>
        /// <returns>True if succeeded otherwise false.</returns>
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool DaqTcc_GetErrorInfos(
           ref DsSTccErrorList pErrorList);

        /// <summary>
        /// Release memory after the 'DsSTccErrorList' has been no longer in use.
        /// </summary>
        /// <remarks>
        /// Wrapper method for native function 'DaqTcc_FreeErrorInfos' in 'CmnDsTriggerConditionCompiler2.dll'
        /// </remarks>
        /// <param name="pSTccInfo">Input variable of type 'DsSTccErrorList'.</param>
        /// <returns>True if succeeded; otherwise false.</returns>
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool DaqTcc_FreeErrorInfos(
           ref DsSTccErrorList pSTccInfo);

        /// <summary>
        /// Retrieves the error messages of the last performed wrappers functions, 
        /// including 'DaqTcc_Validate' and 'DaqTcc_Convert'.
        /// The error messages are always shown 'DaqTcc_GetErrorInfos' when succeeded.
        /// </summary>
        /// <remarks>
        /// Wrapper method for native function 'DaqTcc_GetErrorMessage' in 'CmnDsTriggerConditionCompiler2.dll'
        /// </remarks>
        /// <param name="pwcErrorMsg">
        /// A memory for storing the error messages with maximum size 512 and 
        /// init to the value '""'.
        /// </param>
        /// <param name="ulBufferSize">
        /// The size of the buffer specified in 'pwcErrorMsg'
        /// </param>
        /// <returns>True if succeeded otherwise false.</returns>
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool DaqTcc_GetErrorMessage(
           StringBuilder pwcErrorMsg, UInt32 ulBufferSize);

        /// <summary>
        /// Converts a TC-string into a RPN-referential equation with its variable resolution stored in a 'DsSTccStack' data structure.
        /// </summary>
        /// <remarks>
        /// Wrapper method for native function 'DaqTcc_Convert' in 'CmnDsTriggerConditionCompiler2.dll'
        /// </remarks>
        /// <param name="pcszTriggerCondition">TC-string.</param>
        /// <param name="ulNumVariables">The variable count.</param>
        /// <param name="pVariableInfos">The trigger variable information.</param>
        /// <param name="pDsSTccStack">The RPN stack information.</param>
        /// <returns>True if succeeded; otherwise false.</returns>
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool DaqTcc_Convert(string pcszTriggerCondition,
                                                      UInt32 ulNumVariables,
                                                      IntPtr pVariableInfos,
                                                      ref DsSTccStack pDsSTccStack);

        /// <summary>
        /// Releases memory after the 'DsSTccStack' has been no longer in use.
        /// </summary>
        /// <remarks>
        /// Wrapper method for native function 'DaqTcc_FreeDsSTccStack' in 'CmnDsTriggerConditionCompiler2.dll'
        /// </remarks>
        /// <param name="pDsSTccStack">Input variable of type 'DsSTccStack'.</param>
        /// <returns>True if succeeded otherwise false.</returns>
        [DllImport(TCCConsts.NativeDllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool DaqTcc_FreeDsSTccStack(
          ref DsSTccStack pDsSTccStack);
        #endregion


        #region

        /// <summary>
        /// Validates a trigger condition.
        /// </summary>
        /// <remarks>
        /// The method checks for valid syntax in the English and C-notation and tries to extract the variable names included in the trigger condition.
        /// </remarks>
        /// <param name="condition">
        /// The trigger condition.
        /// </param>
        /// <param name="variableAliases">
        /// The variable aliases from one of the signals in the trigger condition e.g. (a &lt; 0 &amp;&amp; b &gt; 5), 
        /// the aliases 'a' and 'b' will be returned. In the case of an invalid trigger condition, the returned array is empty.
        /// </param>
        /// <returns>
        /// True if validation succeeded; otherwise false.
        /// </returns>
        public static bool ValidateCondition(string condition, out string[] variableAliases)
        {
            // Callers always get an array, empty when validation fails or the condition has no
            // variables.
            variableAliases = new string[0];
            bool result = false;
            DsSTccInfo tccInfo = new DsSTccInfo();

            result = DaqTcc_Validate(condition, ref tccInfo);

            if (result)
            {
                int varCnt = (int)tccInfo.VariableCount;
                if (varCnt > 0)
                {
                    IntPtr[] nativeVarList = new IntPtr[varCnt];
                    // Copies only the pointer values. The strings still live in native memory
                    // until they are converted below.
                    Marshal.Copy(tccInfo.VariableNames, nativeVarList, 0, varCnt);
                    variableAliases = new string[varCnt];
                    for (int i = 0; i < varCnt; i++)
                    {
                        // PtrToStringAnsi makes managed copies, so the aliases stay valid after
                        // the native info is freed below.
                        variableAliases[i] = Marshal.PtrToStringAnsi(nativeVarList[i]);
                    }
                }
            }

            // Runs whether validation succeeded or not. It must come after the strings are copied,
            // because it releases the memory they were read from.
            DaqTcc_FreeDsDTccInfo(ref tccInfo);
            return result;
        }

        /// <summary>
        /// Converts the trigger condition into a equation.
        /// </summary>
        /// <remarks>
        /// For converting a trigger condition to an equation, the variable 
        /// information must be passed as parameter too.
        /// </remarks>
        /// <param name="condition">
        /// The trigger condition, e.g. "a &lt; 0 &amp;&amp; b &gt; 5".
        /// </param>
        /// <param name="triggerVariableInfos">
        /// The variable information for the variables e.g. "a" and "b" in the parameter "condition"; the parameter could be set with "Wrapper.DsSTriggerVariableInfo".
        /// </param>
        /// <param name="triggerEqnArray">
        /// The equation array after conversion.
        /// </param>
        /// <returns>
        /// True if conversion succeeded; otherwise false.
        /// </returns>
        public static bool Convert(string condition, DsSTriggerVariableInfo[] triggerVariableInfos, out uint[] triggerEqnArray)
        {
            bool result = false;
            // triggerVariableInfos must not be null; its length becomes the variable count passed
            // to the native side.
            int numVars = triggerVariableInfos.Length;
            triggerEqnArray = null;

            IntPtr[] pVarInfoArray = new IntPtr[numVars];
            for (int index = 0; index < numVars; index++)
            {
                // Each struct gets its own unmanaged block. The native function receives an array
                // of pointers to these blocks, not an array of structs.
                IntPtr pVarInfo = Marshal.AllocHGlobal(Marshal.SizeOf(triggerVariableInfos[index]));
                // false because the block is freshly allocated and holds no earlier structure to
                // release.
                Marshal.StructureToPtr(triggerVariableInfos[index], pVarInfo, false);
                pVarInfoArray[index] = pVarInfo;
            }

            // Example: with 2 variables on a 64-bit process this allocates 2 * 8 = 16 bytes for
            // the pointer array.
            IntPtr pVarInfoPtrs = Marshal.AllocHGlobal(Marshal.SizeOf(new IntPtr()) * numVars);
            Marshal.Copy(pVarInfoArray, 0, pVarInfoPtrs, numVars);

            DsSTccStack dsTccStack = new DsSTccStack();
            // Convert triger condition
            result = DaqTcc_Convert(condition, (uint)numVars, pVarInfoPtrs, ref dsTccStack);
            if (result)
            {
                int dimension = (int)dsTccStack.TriggerEqnLength;
                triggerEqnArray = new uint[dimension];
                // Marshal.Copy has no uint[] overload, so the elements are read as int and
                // reinterpreted. For example, -1 becomes 4294967295 under the default unchecked
                // cast.
                int[] tmpArray = new int[dimension];
                Marshal.Copy(dsTccStack.RpnTriggerEqn, tmpArray, 0, dimension);

                for (int index = 0; index < dimension; index++)
                {
                    triggerEqnArray[index] = (uint)tmpArray[index];
                }
                // Array memory free
                DaqTcc_FreeDsSTccStack(ref dsTccStack);

            }

            // The per-variable blocks and the pointer array are freed on both the success and the
            // failure path.
            for (int index = 0; index < numVars; index++)
            {
                Marshal.FreeHGlobal(pVarInfoArray[index]);
            }
            Marshal.FreeHGlobal(pVarInfoPtrs);

            return result;
        }

        /// <summary>
        /// Retrieves the current error information.
        /// </summary>
        /// <param name="errorInfos">
        /// Returns the error information structure as a list.<para>
        /// The error information structure includes the detailed error messages, their types, codes and positions in the controller.</para>
        /// </param>
        /// <returns>
        /// True if execution succeeded; otherwise false.
        /// </returns>
        public static bool GetErrorInfos(out DsSTccErrorInfo[] errorInfos)
        {
            bool result = false;
            DsSTccErrorList errorList = new DsSTccErrorList();
            bool resultInfos = DaqTcc_GetErrorInfos(ref errorList);

            // Return an empty list if no errors are found
            int numErrors = (int)errorList.NumErrors;
            IntPtr currentInfo = errorList.ErrorInfoList;
            errorInfos = new DsSTccErrorInfo[numErrors];
            // Stride between elements. With sequential layout this is 2 + 2 padding + 4 + 4 + 256
            // UTF-16 chars (512 bytes) = 524 bytes, so element i starts at i * 524.
            int arraySize = Marshal.SizeOf(typeof(DsSTccErrorInfo));

            object tmpXtruct;

            for (int i = 0; i < numErrors; ++i)
            {
                tmpXtruct = Marshal.PtrToStructure(
                    currentInfo, typeof(DsSTccErrorInfo));
                errorInfos[i] = (DsSTccErrorInfo)tmpXtruct;
                // ToInt64 keeps the address arithmetic correct for pointers above the 32-bit
                // range.
                currentInfo = new IntPtr(currentInfo.ToInt64() + arraySize);
            }

            // This must be called after reading out all error information data to prevent memory leak
            bool resultFreeErr = DaqTcc_FreeErrorInfos(ref errorList);
            // Reports success only when both reading and releasing the list succeeded. The array
            // is filled either way.
            result = (resultFreeErr && resultInfos ? true : false);
            return result;
        }

        /// <summary>
        /// Retrieves the error messages of the last performed wrappers functions, 
        /// including 'DaqTcc_Validate' and 'DaqTcc_Convert'.
        /// <para>
        /// The error messages are always shown 'DaqTcc_GetErrorInfos' when succeeded.
        /// </para>
        /// </summary>
        /// <param name="errorMessage">
        /// The array for storing the error messages with maximum size 512 and 
        /// init as ''.
        /// </param>
        /// <returns>
        /// True if succeeded otherwise false.
        /// </returns>
        public static bool GetErrorMessage(out string errorMessage)
        {
            bool result = false;
            errorMessage = "";
            // This is in characters, because the import uses CharSet.Unicode and marshals the
            // StringBuilder as a wide-character buffer.
            int ERROR_MSG_LENGTH = 512;
            StringBuilder sbMessage = new StringBuilder(ERROR_MSG_LENGTH);
            // Passes the actual buffer capacity, so the native side knows how many characters it
            // may write.
            UInt32 len = (uint)sbMessage.Capacity;
            result = DaqTcc_GetErrorMessage(sbMessage, len);

            // Read even when the call fails, so the caller may receive an empty string together
            // with false.
            errorMessage = sbMessage.ToString();
            return result;
        }
        #endregion
    }
}
