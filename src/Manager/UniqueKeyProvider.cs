/*
 * Hands out unique 64-bit keys from one static counter that every instance shares, starting at 1.
 * Each instance takes a key lazily on its first Key read, because 0 marks a key as not yet
 * assigned.
 */
using System;
using torneTec.Common.Core;

namespace torneTec.MeasurementConfiguration.Manager
{
    class UniqueKeyProvider : IUniqueKey
    {
        public static UInt64 NextKey { get; set; } = 1;

        private UInt64 key = 0;

        public static UInt64 GetFreeKey()
        {
            UInt64 key;
            key = NextKey;
            NextKey++;
            return key;
        }

        public UInt64 Key 
        {
            get
            {
                if (this.key == 0)
                {
                    this.key = GetFreeKey();
                }

                return key; 
            }

            internal set
            {
                this.key = value;
            }
        }
    }
}
