using System;

/// <summary>
/// Mersenne twister (MT19937) random numbers. The same seed always gives the same sequence, which
/// is what makes a stage regenerate identically.
/// </summary>
public class MersennePrimeRandom
{
    const int N = 624;
    const int M = 397;
    const uint MatrixA = 0x9908b0dfU;
    const uint UpperMask = 0x80000000U;
    const uint LowerMask = 0x7fffffffU;

    uint[] m_State = new uint[N];
    int m_Index = N + 1;

    public MersennePrimeRandom(UInt32 seed)
    {
        m_State[0] = seed;
        for (m_Index = 1; m_Index < N; m_Index++)
        {
            m_State[m_Index] = 1812433253U * (m_State[m_Index - 1] ^ (m_State[m_Index - 1] >> 30)) + (uint)m_Index;
        }
    }

    /// <summary>
    /// Next 32-bit value of the sequence.
    /// </summary>
    UInt32 NextUInt()
    {
        uint y;

        if (m_Index >= N)
        {
            // Regenerate the whole state block at once.
            int k;
            for (k = 0; k < N - M; k++)
            {
                y = (m_State[k] & UpperMask) | (m_State[k + 1] & LowerMask);
                m_State[k] = m_State[k + M] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
            }
            for (; k < N - 1; k++)
            {
                y = (m_State[k] & UpperMask) | (m_State[k + 1] & LowerMask);
                m_State[k] = m_State[k + (M - N)] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
            }
            y = (m_State[N - 1] & UpperMask) | (m_State[0] & LowerMask);
            m_State[N - 1] = m_State[M - 1] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);

            m_Index = 0;
        }

        y = m_State[m_Index++];

        // Tempering
        y ^= (y >> 11);
        y ^= (y << 7) & 0x9d2c5680U;
        y ^= (y << 15) & 0xefc60000U;
        y ^= (y >> 18);

        return y;
    }

    /// <summary>
    /// A value from minValue up to maxValue - 1, so Next(0, 100) is 0..99. An empty range
    /// (maxValue at or below minValue) returns minValue and still uses up one draw, so the
    /// sequence stays the same for the same seed.
    /// </summary>
    public int Next(int minValue, int maxValue)
    {
        uint value = NextUInt();
        if (maxValue <= minValue)
        {
            return minValue;
        }

        long range = (long)maxValue - minValue;
        return (int)(minValue + (long)(value % (ulong)range));
    }
}
