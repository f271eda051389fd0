/*
 * Event named "LoadLevelEvent" that carries a difficulty string and level id to LoadLevelCommand.
 */
using ca.talvetec.view.mvc;

namespace ca.talvetec.GoldenArrow.events.navigation
{
    public class LoadLevelEvent : EventDispatcher
    {
        public string Difficulty;
        public int Id;

        public LoadLevelEvent(string difficulty, int id) : base("LoadLevelEvent")
        {
            this.Difficulty = difficulty;
            this.Id = id;
        }
    }
}
