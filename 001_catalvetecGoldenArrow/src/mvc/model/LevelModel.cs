/*
 * Holds one level's id, difficulty, shot allowance and shot scores in DataObject key/value
 * storage. The constructor seeds id 1, three shots and an empty score list, so every getter has a
 * stored value to cast.
 */
using System.Collections.Generic;
using ca.talvetec.data;
using ca.talvetec.GoldenArrow.mvc.model;

namespace ca.talvetec.GoldenArrow.mvc.model
{
    public class LevelModel : DataObject
    {
        public int Id
        {
            get { return (int)GetValue("Id"); }
            set { SetValue("Id", value); }
        }
        public string Difficulty
        {
            get { return (string)GetValue("Difficulty"); }
            set { SetValue("Difficulty", value); }
        }
        public int TotalShots
        {
            get { return (int)GetValue("TotalShots"); }
            set { SetValue("TotalShots", value); }
        }
        public int ShotsRemaining
        {
            // Each recorded score uses one shot: with 3 total and 1 score, 2 remain.
            get { return TotalShots - Score.Count; }
        }
        public List<int> Score
        {
            get { return (List<int>)GetValue("Score"); }
            // Only subclasses can replace the list; other code adds scores to the existing one.
            protected set { SetValue("Score", value); }
        }

        public LevelModel()
        {
            Id = 1;
            TotalShots = 3;
            Score = new List<int>();
        }
    }
}
