// Stand-in for NPack's MersenneTwister: the MT19937 generator, whose state can be copied out and restored.
using System;

namespace NPack
{
	public class MersenneTwister
	{
		private const int N = 624;
		private const int M = 397;
		private const uint MatrixA = 0x9908b0dfU;
		private const uint UpperMask = 0x80000000U;
		private const uint LowerMask = 0x7fffffffU;

		private readonly uint[] mt = new uint[N];
		private short mti;

		/// <summary>Seeded from the clock.</summary>
		public MersenneTwister () : this (Environment.TickCount)
		{
		}

		public MersenneTwister (int seed)
		{
			mt [0] = (uint)seed;
			for (int i = 1; i < N; i++) {
				mt [i] = 1812433253U * (mt [i - 1] ^ (mt [i - 1] >> 30)) + (uint)i;
			}
			mti = N;
		}

		/// <summary>Carries on from a state that GetState and GetIndex gave; values past the first 624 are ignored.</summary>
		public MersenneTwister (uint[] state, short index)
		{
			Array.Copy (state, mt, N);
			mti = index;
		}

		public uint[] GetState ()
		{
			return (uint[])mt.Clone ();
		}

		public short GetIndex ()
		{
			return mti;
		}

		public uint NextUInt32 ()
		{
			if (mti >= N) {
				for (int k = 0; k < N; k++) {
					uint y = (mt [k] & UpperMask) | (mt [(k + 1) % N] & LowerMask);
					mt [k] = mt [(k + M) % N] ^ (y >> 1) ^ ((y & 1U) * MatrixA);
				}
				mti = 0;
			}
			uint x = mt [mti++];
			x ^= x >> 11;
			x ^= (x << 7) & 0x9d2c5680U;
			x ^= (x << 15) & 0xefc60000U;
			x ^= x >> 18;
			return x;
		}

		/// <summary>A value in [minValue, maxValue).</summary>
		public uint NextUInt32 (uint minValue, uint maxValue)
		{
			return minValue + (uint)(NextDouble (false) * (maxValue - minValue));
		}

		/// <summary>A value in [minValue, maxValue).</summary>
		public int Next (int minValue, int maxValue)
		{
			return (int)(minValue + (long)(NextDouble (false) * ((long)maxValue - minValue)));
		}

		/// <summary>A value in [0, 1], or [0, 1) without includeOne.</summary>
		public double NextDouble (bool includeOne)
		{
			return NextUInt32 () / (includeOne ? 4294967295.0 : 4294967296.0);
		}
	}
}
