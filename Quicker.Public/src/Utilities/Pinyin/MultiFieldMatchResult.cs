/*
 * Pairs an integer score with two IMatchResult values. Empty is a shared instance with score 0 and
 * both results null.
 */
using Quicker.Utilities.Pinyin;

namespace Quicker.Public.Utilities.Pinyin
{
    public class MultiFieldMatchResult
    {
        public MultiFieldMatchResult()
        {
        }

        public MultiFieldMatchResult(int score, IMatchResult result1, IMatchResult result2)
        {
            Score = score;
            Result1 = result1;
            Result2 = result2;
        }

        public int Score { get; set; }

        public IMatchResult Result1 { get; set; }

        public IMatchResult Result2 { get; set; }

        /// <summary>
        /// Created once when the type initializes, so every read returns the same object with
        /// public setters.
        /// </summary>
        public static MultiFieldMatchResult Empty { get; } = new MultiFieldMatchResult(0, null, null);
    }
}
