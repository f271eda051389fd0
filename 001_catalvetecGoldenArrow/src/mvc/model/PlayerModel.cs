/*
 * Keeps a player's running totals in DataObject storage. Hits, misses and total score are stored,
 * while shot count, accuracy and average score are computed from them. Four five-slot arrays hold
 * scores for the Easy, Medium, Hard and RobinHood difficulties, and the constructor zeroes every
 * stored value.
 */
using System.Runtime.Serialization;
using ca.talvetec.data;

namespace ca.talvetec.GoldenArrow.mvc.model
{
    [DataContract()]
    public class PlayerModel : DataObject
    {
        [DataMember()]
        public int TotalHits
        {
            get { return (int)GetValue("TotalHits"); }
            set { SetValue("TotalHits", value); }
        }
        public int TotalMisses
        {
            get { return (int)GetValue("TotalMisses"); }
            set { SetValue("TotalMisses", value); }
        }
        /// <summary>
        /// Not stored; it is always the sum of hits and misses, so it cannot drift from them.
        /// </summary>
        public int TotalShots
        {
            get { return TotalHits + TotalMisses; }
        }
        public double Accuracy
        {
            get
            {
                // Zero shots would divide by zero, so 0 is returned instead. With 3 hits and 1
                // miss the result is 0.75.
                if (TotalShots == 0)
                {
                    return 0;
                }
                return (double)TotalHits / TotalShots;
            }
        }
        public int TotalScore
        {
            get { return (int)GetValue("TotalScore"); }
            set { SetValue("TotalScore", value); }
        }
        public double AverageScore
        {
            get
            {
                // A total score of 30 over 4 shots gives 7.5; no shots gives 0.
                if (TotalShots <= 0)
                {
                    return 0;
                }
                return (double)TotalScore / TotalShots;
            }
        }
        public int[] LevelEasyScore
        {
            get { return (int[])GetValue("LevelEasyScore"); }
            set { SetValue("LevelEasyScore", value); }
        }
        public int[] LevelMediumScore
        {
            get { return (int[])GetValue("LevelMediumScore"); }
            set { SetValue("LevelMediumScore", value); }
        }
        public int[] LevelHardScore
        {
            get { return (int[])GetValue("LevelHardScore"); }
            set { SetValue("LevelHardScore", value); }
        }
        public int[] LevelRobinHoodScore
        {
            get { return (int[])GetValue("LevelRobinHoodScore"); }
            set { SetValue("LevelRobinHoodScore", value); }
        }

        public PlayerModel()
        {
            TotalHits = 0;
            TotalMisses = 0;
            TotalScore = 0;
            // Five slots per difficulty, matching the highest level id LoadLevelCommand accepts
            // before ending the round.
            LevelEasyScore = new int[5];
            LevelMediumScore = new int[5];
            LevelHardScore = new int[5];
            LevelRobinHoodScore = new int[5];
        }
    }
}
