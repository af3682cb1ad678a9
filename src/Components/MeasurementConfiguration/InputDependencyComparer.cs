using System.Collections.Generic;
using System.Linq;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// This class provides comparison of signal origins for sorting in terms of input dependency.
  /// </summary>
  internal class InputDependencyComparer : IComparer<ISignalOrigin>
  {
    /// <summary>
    /// Evaluates the rank of a signal origin based on its input dependency. 
    /// The rank starts from zero. Each input increases the rank of the origin by 1. 
    /// </summary>
    /// <param name="orig">The signal origin whose rank is to be calculated.</param>
    /// <returns>The rank of the signal origin.</returns>
    private int Rank(ISignalOrigin orig)
    {
      // Inputs are looked up through the global MeasurementSignalList instance, not through
      // anything held by the comparer.
      var inputOrigins = MeasurementSignalList.Instance.SignalManager.GetInputOrigins(orig).ToList();

      if (!inputOrigins.Any())
      {
        // An origin without inputs has rank 0.
        return 0;
      }

      // Rank is one more than the deepest input chain, and shared inputs are re-ranked on every
      // path. For example, A has no inputs (0), B reads A (1), and C reads A and B: 1 + max(0, 1)
      // = 2.
      return 1 + inputOrigins.Max(o => Rank(o));
    }

    /// <summary>
    /// Compares two signal origins based on their input dependency.
    /// </summary>
    /// <param name="x">The signal origin to compare with y.</param>
    /// <param name="y">The signal origin to compare with x.</param>
    /// <returns>A negative value, if x is considered 'lower' than y; zero, if x and y are equal; otherwise a positive value.</returns>
    public int Compare(ISignalOrigin x, ISignalOrigin y)
    {
      // Sorting ascending puts origins with fewer dependency levels first. Ranks are non-negative,
      // so the subtraction cannot overflow, and equal ranks compare as 0.
      return Rank(x) - Rank(y);
    }
  }
}
