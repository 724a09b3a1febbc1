/*
 * Tests of XorshiftRandom and ProbabilityTable. Draw takes a number of values below 1000 from a
 * generator. Tests check that a seed fixes the sequence, that saved state resumes it, that values
 * stay in range and that table picks follow the given weights.
 */
using System.Linq;
using WelneLio.Randoms;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    public class RandomTests
    {
        private class Weighted : IProbability
        {
            public string Name { get; }

            public int Probability { get; }

            public Weighted(string name, int probability)
            {
                Name = name;
                Probability = probability;
            }
        }

        private static int[] Draw(RandomBase random, int count) => Enumerable.Range(0, count).Select(_ => random.Next(1000)).ToArray();

        [Fact]
        public void TheSameSeedGivesTheSameSequence()
        {
            Assert.Equal(Draw(new XorshiftRandom(42), 100), Draw(new XorshiftRandom(42), 100));
            Assert.NotEqual(Draw(new XorshiftRandom(42), 100), Draw(new XorshiftRandom(43), 100));
        }

        [Fact]
        public void ASavedStateResumesTheSequence()
        {
            var random = new XorshiftRandom(7);
            Draw(random, 10);
            // The buffer is three bytes longer than the state and the state is saved at offset 3,
            // so the test also checks that the offset is honoured.
            var state = new byte[random.StateLength + 3];
            random.SaveState(state, 3);
            var expected = Draw(random, 50);

            // A different seed is used here so that matching output can only come from the loaded
            // state.
            var resumed = new XorshiftRandom(99);
            resumed.LoadState(state, 3);

            Assert.Equal(expected, Draw(resumed, 50));
        }

        [Fact]
        public void NumbersStayInTheirRanges()
        {
            var random = new XorshiftRandom(1);
            for (var i = 0; i < 10000; i++)
            {
                var d = random.NextDouble();
                Assert.InRange(d, 0.0, 0.9999999999);
                Assert.InRange(random.Next(3), 0, 2);
                Assert.InRange(random.Next(-2, 3), -2, 2);
            }
            // Empty ranges give their lower bound: Next(0) returns 0 and Next(5, 5) returns 5.
            Assert.Equal(0, random.Next(0));
            Assert.Equal(5, random.Next(5, 5));
        }

        [Fact]
        public void TheProbabilityTablePicksByWeight()
        {
            var items = new[] { new Weighted("never", 0), new Weighted("rare", 1), new Weighted("common", 3) };
            var random = new XorshiftRandom(2024);

            var picks = Enumerable.Range(0, 8000).Select(_ => ProbabilityTable.Choose(items, random).Name).ToArray();

            Assert.DoesNotContain("never", picks);
            var rare = picks.Count(x => x == "rare");
            // Weights 0, 1 and 3 total 4, so "rare" is expected about 8000 × 1 / 4 = 2000 times;
            // the range allows ±200.
            Assert.InRange(rare, 1800, 2200);
        }

        [Fact]
        public void TheProbabilityTableWeighsPlainItemsEquallyAndGivesDefaultForNone()
        {
            var random = new XorshiftRandom(5);
            // Items that do not implement IProbability weigh equally, about 1000 each of 3000
            // picks, with ±150 allowed.
            var picks = Enumerable.Range(0, 3000).Select(_ => ProbabilityTable.Choose(new[] { 1, 2, 3 }, random)).ToArray();

            Assert.All(new[] { 1, 2, 3 }, x => Assert.InRange(picks.Count(p => p == x), 850, 1150));
            // An empty list gives default, which is null for strings. A list whose only weight is
            // zero also gives null.
            Assert.Null(ProbabilityTable.Choose(new string[0], random));
            Assert.Null(ProbabilityTable.Choose(new[] { new Weighted("never", 0) }, random));
        }
    }
}
