/*
 * Enumerates a fixed snapshot of connection points in the COM enumerator style, with one cursor
 * that Next, Skip, Reset and Clone all read or move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// Class that implements IEnumConnectionPoints interface.
  /// </summary>
  class EnumConnectionPoints : IEnumConnectionPoints
  {
    private IConnectionPoint[] connectionPoints;

    private int currentIndex;

    public EnumConnectionPoints(IEnumerable<IConnectionPoint> connectionPoints)
    {
      // Copying into an array fixes the enumerated set even if the source sequence changes later.
      this.connectionPoints = connectionPoints.ToArray();
      Reset();
    }

    public void Clone(out IEnumConnectionPoints ppenum)
    {
      var enumResult = new EnumConnectionPoints(this.connectionPoints);
      // The clone gets its own copy of the array but starts at the same cursor position.
      enumResult.currentIndex = this.currentIndex;
      ppenum = enumResult;
    }

    public int Next(int celt, IConnectionPoint[] rgelt, IntPtr pceltFetched)
    {
      int fetched = 0;
      for (int i = 0; i < celt && this.currentIndex < this.connectionPoints.Length; ++i)
      {
        rgelt[i] = connectionPoints[currentIndex];
        ++currentIndex;
        fetched++;
      }

      if (pceltFetched != IntPtr.Zero)
      {
        Marshal.WriteInt32(pceltFetched, fetched);
      }

      // With 3 points and the cursor at 2, Next(2, ...) fetches 1 item and returns S_FALSE.
      return fetched == celt ? S_OK : S_FALSE;
    }

    public void Reset()
    {
      currentIndex = 0;
    }

    public int Skip(int celt)
    {
      // Skip moves all or nothing: with 3 points and the cursor at 2, Skip(2) returns S_FALSE and
      // leaves the cursor at 2.
      if (currentIndex + celt > connectionPoints.Length)
        return S_FALSE;

      currentIndex += celt;
      return S_OK;
    }

    private const int S_OK = 0;
    private const int S_FALSE = 1;
  }
}
