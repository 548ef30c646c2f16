/*
 * Tests the random sources: the bounds of Next for each generator kind, a fixed Mersenne Twister
 * output, the absence of short cycles in the BBS generator, and the range of random dice.
 */
using System.Linq;
using Ralvoro.DiceSet;
using Ralvoro.Random;
using Xunit;

namespace Ralvoro.Tests
{
    public class RandomTests
    {
        [Fact]
        public void EveryKindStaysWithinBothInclusiveBoundsAndReachesThem()
        {
            foreach (RandomType kind in new[] { RandomType.ANSI, RandomType.MersenneTwister, RandomType.BBS, RandomType.MultiRandom })
            {
                var rnd = TSolvatoRandom.GetRandomizer(kind);
                // Next(1, 6) is inclusive at both ends here, unlike System.Random. With 600 draws,
                // a fair source almost surely reaches both bounds.
                var drawn = Enumerable.Range(0, 600).Select(i => rnd.Next(1, 6)).ToList();
                Assert.All(drawn, v => Assert.InRange(v, 1, 6));
                Assert.Contains(1, drawn);
                Assert.Contains(6, drawn);
            }
        }

        [Fact]
        public void MersenneTwisterGivesTheReferenceFirstOutput()
        {
            // 3499211612 is the first 32-bit output of MT19937 seeded with 5489.
            Assert.Equal(3499211612u, new TSolvatoMersenneTwister(5489).NextRaw());
        }

        [Fact]
        public void BbsValuesDoNotCycleWithinAHundredThousand()
        {
            // 0, and starts one off +-1 modulo either prime
            foreach (uint seed in new uint[] { 0, 64006, 60645, 123456789 })
            {
                var rnd = new TSolvatoBbsRandom(seed);
                // If the first two values appear again side by side, the sequence has cycled.
                uint first = rnd.NextRaw(), second = rnd.NextRaw(), previous = second;
                for (int i = 2; i < 100000; i++)
                {
                    uint value = rnd.NextRaw();
                    // If previous, output i-1, equals output 0 and value, output i, equals output
                    // 1, the cycle is i-1 values long, as the message reports.
                    Assert.False(previous == first && value == second, $"seed {seed} repeats after {i - 1} values");
                    previous = value;
                }
            }
        }

        [Fact]
        public void RandomDiceShowOnlyOneToSix()
        {
            // Each of the 300 rolls must show faces 1 to 6 on both dice.
            for (int i = 0; i < 300; i++)
            {
                var d = TSolvatoDice.RandomDice(RandomType.MultiRandom);
                Assert.InRange(d.Die1, 1, 6);
                Assert.InRange(d.Die2, 1, 6);
            }
        }
    }
}
