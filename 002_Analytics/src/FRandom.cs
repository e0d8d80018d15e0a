using System;

using UnityEngine;

using NPack;

public class FRandom
{
    public static FRandom Generic = new FRandom();

    protected MersenneTwister mMT;
    /// <summary>
    /// -1 means time-seeded. Seed keeps returning -1 for the default constructor.
    /// </summary>
    protected int mSeed = -1;
    public int Seed { get { return mSeed; } }

    public FRandom()
    {
        // Seed with time
        mMT = new MersenneTwister();
    }

    public FRandom(int seed)
    {
        SetSeed(seed);
    }

    public FRandom(Guid guidSeed)
    {
        SetSeed(GuidToSeed(guidSeed));
    }

    public void SetSeed(int seed)
    {
        mSeed = seed;
        // A negative seed is kept as given but gives a time-seeded, unrepeatable sequence.
        if (seed < 0)
        {
            // Seed with time
            mMT = new MersenneTwister();
        }
        else
        {
            mMT = new MersenneTwister(seed);
        }
    }

    public uint RangeUInt(uint minInclusive, uint maxInclusive)
    {
        return mMT.NextUInt32(minInclusive, maxInclusive + 1);
    }

    // maxInclusive must be an actual value that can be produced (MersenneTwister.Next behaves poorly when that's not the case)
    public int RangeInt(int minInclusive, int maxInclusive)
    {
        return mMT.Next(minInclusive, maxInclusive + 1);
    }

    public int RangeIntExclusive(int minInclusive, int maxExclusive)
    {
        return mMT.Next(minInclusive, maxExclusive);
    }

    // [min, max]
    public float RangeFloat(float min, float max)
    {
        // Use the full precision to convert to a value within [0,1]
        float pct = ((float)mMT.NextUInt32()) / ((float)uint.MaxValue);

        // Scale to the requested range
        return min + (max - min) * pct;
    }

    // [min, max]
    public double RangeDouble(double min, double max)
    {
        double pct = mMT.NextDouble(true);

        return min + (max - min) * pct;
    }

    public Vector3 RangeVector3(float min, float max)
    {
        return new Vector3(RangeFloat(min, max), RangeFloat(min, max), RangeFloat(min, max));
    }

    // Copies the current random number generator (MT) state so it can be restored later.
    public uint[] CopyState()
    {
        int mtStateLength = mMT.GetState().Length;
        uint[] ret = new uint[mtStateLength + 1];

        Array.Copy(mMT.GetState(), ret, mtStateLength);
        // Add the index
        ret[mtStateLength] = (uint)mMT.GetIndex();

        return ret;
    }

    public void SetState(uint[] state)
    {
        // Assume the last value is the 'index'
        mMT = new MersenneTwister(state, (short)state[state.Length - 1]);
    }

    public static int GuidToSeed(Guid guidSeed)
    {
        // Convert the guid to bytes.
        byte[] guidBytes = guidSeed.ToByteArray();

        // Xor the bytes to squeeze it down into a 32 bit value.
        for (int i = 0; i < 3; i++)
        {
            guidBytes[i] ^= guidBytes[i + 4];
            guidBytes[i] ^= guidBytes[i + 8];
            guidBytes[i] ^= guidBytes[i + 12];
        }

        // Convert those bytes into an int
        var seedValue = BitConverter.ToInt32(guidBytes, 0);
        return Math.Abs(seedValue);
    }

    public static int GuidToSeed(string guid)
    {
        return GuidToSeed(new Guid(guid));
    }
}
