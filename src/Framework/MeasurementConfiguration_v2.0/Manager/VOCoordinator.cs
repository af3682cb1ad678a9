using torneTec.Common.BasicVarDesc;
using torneTec.Common.Types.Utilities;

namespace torneTec.MeasurementConfiguration.Manager
{
    using COORDINAOTRINTERFACESLib2;

    /// <summary>
    /// Class with access to the local variable object coordinator, 
    /// so not dependent on GSM coordination.
    /// </summary>
    internal static  class VOCoordinator
    {        
        /// <summary>
        /// Static constructor retrieves the variable coordinator reference
        /// from the current service provider.
        /// </summary>
        static VOCoordinator()
        {
            // Runs once, on first use of any member. Every method below dereferences this field,
            // so if GetService yields null, each call throws.
            coordinator = torneTec.Common.Types.Utilities.ServiceAccess.GetService<_VariableObjectCoordinator>();
        }

        static _VariableObjectCoordinator coordinator;

        public static _VariableObjectCoordinator Interface
        {
            get { return coordinator; }
        }

        /// <summary>
        /// Returns the first set whose DeviceName equals the platform by exact, case-sensitive
        /// comparison, or null if none matches.
        /// </summary>
        public static _VariableSet4 GetVariableSet(string platform)
        {
            _VariableSets variableSets = coordinator.VariableSets as _VariableSets;
            _VariableSet4 variableSet = null;
            // VariableSets collection keeps the whole structure of variable space
            foreach (_VariableSet4 varSet4 in variableSets)
            {
                // String == compares ordinally, so "ECU1" and "ecu1" are different platforms.
                if (varSet4.DeviceName == platform)
                {
                    variableSet = varSet4;
                    break;
                }
            }

            return variableSet;
        }

        public static _VariableObject GetVariableObject(string platform, string variable) 
        {
            _VariableObject varObj = null;
            // Assigning the _VariableSet4 result to _VariableSet compiles, so _VariableSet4
            // converts to _VariableSet without a cast.
            _VariableSet variableSet = GetVariableSet(platform);
            if (null != variableSet)
            { 
                // VariableObject is just some calibration variable itself without any attributes to browse
                varObj = variableSet.GetVariableObject(variable) as _VariableObject;
            }

            return varObj;
        }

        /// <summary>
        /// Returns null when no set matches the platform or when the tree is not an
        /// IVDVariableDescription.
        /// </summary>
        public static  IVDVariableDescription GetVariableDescription(string platform)
        {
            IVDVariableDescription varDesc = null;
            _VariableSet variableSet = GetVariableSet(platform);

            if (null != variableSet)
            {
                object variableTree;
                variableSet.GetVariableTree(out variableTree);
                // The variable tree is the "generic" counterpart of the variable set, i.e. each node 
                // in the variable tree knows its counterpart in the variable set where you can
                // retrieve more value-centric calibration-specific information 
                // (e.g. values, margins etc.) with a particular calibration object but no generic information.
                varDesc = variableTree as IVDVariableDescription;
            }
            
            return varDesc;
        }

        /// <summary>
        /// The variable must implement IVDUserData, otherwise DataObjects is read through null and
        /// throws. Returns false when it has no data objects.
        /// </summary>
        public static bool IsObservable(IVDVariable variable)
        {
            bool isObservable = false;
            IVDUserData userData = variable as IVDUserData;
            // user data are typically some _VariableObjects...

            //For scalar values, there is typically one _SimpleSignalValue3 CalibrationObject per variable, but for arrays 
            //and measurement values, there are multiple CalibrationObjects per variable, e.g one per channel
            //or per array element. So leaf nodes in variable tree often may be associated
            //with multiple _VariableObjects (they have to).
            foreach (var item in userData.DataObjects)
            {
                // Items that are not _VariableObject, or whose calibration object is not
                // _SimpleSignalValue3, are skipped and do not affect the result.
                if (item is _VariableObject)
                {
                    _VariableObject varObj = item as _VariableObject;
                    var simpleSignal = varObj.CalibrationObject as _SimpleSignalValue3;

                    if (null != simpleSignal)
                    {
                        // Observable is an integer flag, and any nonzero value counts as
                        // observable. The loop does not break, so one observable object is enough.
                        if (0 != simpleSignal.Observable)
                        { 
                            // There may be non-observable calibration objects for the same variable as well, e.g. 
                            // for measurement values the "RT" (realtime) channel is not observable, so for such a
                            // mixed variable we only care about whether some calibration object is in an observable state.
                            isObservable = true;
                        }
                    }
                }
            }

            return isObservable;
        }
    }
}
