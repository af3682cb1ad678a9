/*
 * Adapts a variable comparison delegate to IComparer and sets the sort direction by the order in
 * which it passes the two arguments.
 */
using System.Collections.Generic;

namespace torneTec.MeasurementConfiguration.Control
{
    internal class ComparerWrapper : IComparer<VariableInfo>
    {
        private readonly CompareVarFunc cmpFunc;
        private readonly bool ascending;

        public ComparerWrapper(CompareVarFunc cmpFunc, bool ascending)
        {
            this.cmpFunc = cmpFunc;
            this.ascending = ascending;
        }

        public int Compare(VariableInfo v1, VariableInfo v2)
        {
            if (!this.ascending)
            {
                // Swapping the operands gives descending order without negating the result, so a
                // delegate returning int.MinValue cannot overflow.
                return this.cmpFunc(v2, v1);
            }

            return this.cmpFunc(v1, v2);
        }
    }
}
