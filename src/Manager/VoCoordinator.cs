/*
 * Looks up variable objects and variable sets in the coordinator service, and decides whether a
 * variable can be observed for the Raster service. A lookup first finds the variable set whose
 * device name equals the platform id, then asks that set for the object by name. When that throws,
 * the name is resolved through the variables management service and the lookup is retried with the
 * canonical path. A calculated variable is judged through its input variables, each resolved to a
 * variable object whose calibration object carries the observable flag. The coordinator is fetched
 * once, in the static constructor, and every call shares it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.VariableDescriptionCaching;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.VariableFramework.VariableDescriptionModel.Identifier;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager
{
    static class VoCoordinator
    {
        #region private fields

        private static _VariableObjectCoordinator coordinator;

        #endregion

        #region construcors

        /// <summary>
        /// Runs once before the first use of the class, so every method works on the same
        /// coordinator instance.
        /// </summary>
        static VoCoordinator()
        {
            coordinator = ServiceAccess.GetService<_VariableObjectCoordinator>();
        }

        #endregion

        #region public static properties

        public static _VariableObjectCoordinator Interface
        {
            get { return coordinator; }
        }

        #endregion

        #region public static methods

        /// <summary>
        /// A linear search that returns the first set whose DeviceName equals platformId exactly.
        /// It returns null when no set matches or when VariableSets is not a _VariableSets.
        /// </summary>
        public static _VariableSet GetVariableSet(string platformId)
        {
            var VoSets = coordinator.VariableSets as _VariableSets;
            _VariableSet voSet = null;
            if (VoSets != null)
            {
                foreach (_VariableSet item in VoSets)
                {
                    if (item.DeviceName == platformId)
                    {
                        voSet = item;
                        break;
                    }
                }

            }
            return voSet;
        }

        /// <summary>
        /// Returns true, if the variable is observable for the Raster service.
        /// </summary>
        /// <param name="variable">A variable (generic or calculated).</param>
        public static bool IsObservable(IVariable variable)
        {
            bool result = false;
            if (variable is ICalculatedVariable calculatedVariable)
            {
                // Recurses once per input, so nested calculated variables are checked down to
                // plain variables. All returns true for an empty sequence, so a calculated
                // variable with no usable inputs counts as observable.
                result = GetInputVariables(calculatedVariable).All(IsObservable);
                return result;
            }
            else
            {
                // A plain variable is turned into an identifier and resolved to its variable
                // object; an unresolved one yields null, which the private overload reports as not
                // observable.
                var variableIdentifier = ServiceAccess.GetService<IVariablesManagement>().IdentifierConverter.FromVariable(variable);
                return IsObservable(GetVariableObject(variableIdentifier));
            }
        }

        public static bool IsObservable(ISignalOriginInternal signalOrigin)
        {
            return IsObservable(signalOrigin.VO);
        }

        public static _VariableObject GetVariableObject(string platform, string variableName)
        {
            _VariableObject result = null;
            _VariableSet voSet = GetVariableSet(platform);
            if (voSet != null)
            {
                try
                {
                    // Lookup failures arrive as COMException; the catch below retries with the
                    // canonical path from the variables management service.
                    result = voSet.GetVariableObject(variableName) as _VariableObject;
                }
                catch (COMException)
                {
                    /*Try to use the MAPF for resolving the path */
                    var vdm = ServiceAccess.GetService<IVariablesManagement>();
                    var varIdentifier = vdm.IdentifierConverter.FromIdentifierComponents(platform, null, variableName);

                    if (vdm.IdentifierConverter.TryResolve(ref varIdentifier, out IVariable vdVariable))
                    {
                        /* If the variable path could be successfully resolved, use the canonical path for getting the VO*/
                        IdentifierFactory idFactory = new IdentifierFactory();
                        IdentifierFormatter idFormatter = new IdentifierFormatter();

                        VariableDescriptionContainerVariableIdentifier containerIdentifier = idFactory.FromVariable(vdVariable);
                        var canonVarPath = idFormatter.ToPath(containerIdentifier);
                        try
                        {
                            // A failure on the canonical path is swallowed, which leaves result
                            // null.
                            result = voSet.GetVariableObject(canonVarPath) as _VariableObject;
                        }
                        catch (COMException)
                        {

                        }
                    }

                }
            }
            return result;
        }

        public static _VariableObject GetVariableObject(VariableIdentifier identifer)
        {
            var vdm = ServiceAccess.GetService<IVariablesManagement>();

            if (vdm.IdentifierConverter.TryResolve(ref identifer, out IVariable variable))
            {
                // Calculated variables are looked up under the fixed platform name "__Calculated".
                // Other variables use the platform id of the variable description that contains
                // them.
                var parentPlatform = identifer.IsCalculatedVariable ? "__Calculated" : vdm.ActiveExperiment.GetPlatformIdOfVariableDescription(variable.ParentContainerPart);
                IdentifierFactory idFactory = new IdentifierFactory();
                IdentifierFormatter idFormatter = new IdentifierFormatter();

                VariableDescriptionContainerVariableIdentifier containerIdentifier = idFactory.FromVariable(variable);
                var path = idFormatter.ToPath(containerIdentifier);


                // Goes through the name-based overload, which returns null when no variable set
                // exists for the platform.
                return VoCoordinator.GetVariableObject(parentPlatform, path);

            }

            // Reached only when the identifier cannot be resolved.
            return null;
        }

        public static ISubVariableDescription GetVariableDescription(string platform)
        {
            return ServiceAccess.GetService<IVariablesManagement>().ActiveExperiment.GetActiveVariableDescriptionOfPlatform(platform);
        }

        #endregion

        #region private static methods

        private static bool IsObservable(_VariableObject vo)
        {
            // A null variable object, a calibration object of another type, or an Observable value
            // of 0 each give false.
            if ((vo?.CalibrationObject as _SimpleSignalValue3) is _SimpleSignalValue3 signalValue3 && signalValue3.Observable != 0)
                return true;

            return false;
        }

        /// <summary>
        /// Lazily yields the variables behind the inputs. It skips inputs that have no variable and
        /// any input that maps back to the calculated variable itself, which would otherwise make
        /// IsObservable recurse into the same variable.
        /// </summary>
        public static IEnumerable<IVariable> GetInputVariables(ICalculatedVariable calculatedVariable)
        {
            foreach (var input in calculatedVariable.Inputs)
            {
                var inputSignalVariable = MeasurementSignalList.GetVariableForInputSignal(input);
                if (inputSignalVariable != null && inputSignalVariable != calculatedVariable)
                {
                    yield return inputSignalVariable;
                }
            }
        }
        #endregion
    }
}
