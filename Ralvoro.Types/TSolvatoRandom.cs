using System;

namespace Ralvoro.Random {
  /// <summary>
  /// The values are written to match and dice-set streams as one byte.
  /// </summary>
  public enum RandomType {
    ANSI,
    MersenneTwister,
    BBS,
    MultiRandom
  }

  public interface ISolvatoRandom {
    /// <summary>
    /// A value from min to max, both bounds included.
    /// </summary>
    int Next(int min, int max);
  }

  /// <summary>
  /// A generator of raw 32-bit values; Next reduces them to the range.
  /// </summary>
  public abstract class TSolvatoRandomBase : ISolvatoRandom {
    public abstract uint NextRaw();

    public int Next(int min, int max) {
      return min + (int)(NextRaw() % (uint)(max - min + 1));
    }
  }

  /// <summary>
  /// The C standard's rand(): next = next * 1103515245 + 12345, 15 bits out.
  /// </summary>
  public class TSolvatoAnsiRandom : TSolvatoRandomBase {
    private uint FNext;
    public TSolvatoAnsiRandom(uint seed) { FNext = seed; }

    public override uint NextRaw() {
      FNext = FNext * 1103515245 + 12345;
      return (FNext / 65536) % 32768;
    }
  }

  /// <summary>
  /// MT19937.
  /// </summary>
  public class TSolvatoMersenneTwister : TSolvatoRandomBase {
    private readonly uint[] FState = new uint[624];
    private int FIndex;

    public TSolvatoMersenneTwister(uint seed) {
      FState[0] = seed;
      for (int i = 1; i < 624; i++)
        FState[i] = 1812433253 * (FState[i - 1] ^ (FState[i - 1] >> 30)) + (uint)i;
      FIndex = 624;
    }

    public override uint NextRaw() {
      if (FIndex >= 624) {
        for (int i = 0; i < 624; i++) {
          uint y = (FState[i] & 0x80000000) | (FState[(i + 1) % 624] & 0x7fffffff);
          FState[i] = FState[(i + 397) % 624] ^ (y >> 1) ^ ((y & 1) != 0 ? 0x9908b0df : 0);
        }
        FIndex = 0;
      }
      uint x = FState[FIndex++];
      x ^= x >> 11;
      x ^= (x << 7) & 0x9d2c5680;
      x ^= (x << 15) & 0xefc60000;
      x ^= x >> 18;
      return x;
    }
  }

  /// <summary>
  /// Blum-Blum-Shub: x = x^2 mod M, M = P * Q with P and Q primes = 3 mod 4; one bit a step.
  /// P = 2 * 32003 + 1, 32003 = 2 * 16001 + 1 and Q = 2 * 30323 + 1, 30323 = 2 * 15161 + 1, all primes:
  /// from a start that is not 0 or +-1 modulo P or Q the cycle is lcm(32002, 30322) steps long.
  /// M is under 2^32, so x * x fits in a ulong.
  /// </summary>
  public class TSolvatoBbsRandom : TSolvatoRandomBase {
    private const ulong P = 64007, Q = 60647, M = P * Q;
    private ulong FX;

    public TSolvatoBbsRandom(uint seed) {
      FX = (seed % (M - 2)) + 2;
      while (ShortCycle(FX % P, P) || ShortCycle(FX % Q, Q)) FX++;
      FX = FX * FX % M;
    }

    private static bool ShortCycle(ulong aRest, ulong aPrime) {
      return aRest <= 1 || aRest == aPrime - 1;
    }

    public override uint NextRaw() {
      uint result = 0;
      for (int i = 0; i < 32; i++) {
        FX = FX * FX % M;
        result = (result << 1) | (uint)(FX & 1);
      }
      return result;
    }
  }

  /// <summary>
  /// Draws from the ANSI, Mersenne Twister and BBS generators in turn.
  /// </summary>
  public class TSolvatoMultiRandom : TSolvatoRandomBase {
    private readonly TSolvatoRandomBase[] FRandoms;
    private int FTurn;

    public TSolvatoMultiRandom(uint seed) {
      FRandoms = new TSolvatoRandomBase[] {
        new TSolvatoAnsiRandom(seed), new TSolvatoMersenneTwister(seed), new TSolvatoBbsRandom(seed) };
    }

    public override uint NextRaw() {
      FTurn = (FTurn + 1) % FRandoms.Length;
      return FRandoms[FTurn].NextRaw();
    }
  }

  public static class TSolvatoRandom {
    private static uint FSeedCounter;

    /// <summary>
    /// A new generator of the given kind, seeded from the clock.
    /// </summary>
    public static ISolvatoRandom GetRandomizer(RandomType aType) {
      uint seed = ClockSeed();
      switch (aType) {
        case RandomType.MersenneTwister: return new TSolvatoMersenneTwister(seed);
        case RandomType.BBS: return new TSolvatoBbsRandom(seed);
        case RandomType.MultiRandom: return new TSolvatoMultiRandom(seed);
        default: return new TSolvatoAnsiRandom(seed);
      }
    }

    private static uint ClockSeed() {
      return (uint)DateTime.Now.Ticks ^ (uint)(DateTime.Now.Ticks >> 32) ^ (++FSeedCounter * 2654435761U);
    }
  }
}
