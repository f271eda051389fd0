/*
 * Turns a level request into a new three-shot LevelModel and switches to the game scene, but any
 * id above 5 ends the round instead. For example, id 6 loads "endRound", while id 3 stores a level
 * and loads "game".
 */
using ca.talvetec.GoldenArrow.events.navigation;
using ca.talvetec.GoldenArrow.mvc.model;
using ca.talvetec.mvc.events.navigation;
using ca.talvetec.mvc.model;
using ca.talvetec.view.mvc;

namespace ca.talvetec.GoldenArrow.mvc.commands.app
{
    public class LoadLevelCommand : ICommand
    {
        public void Execute(EventDispatcher e)
        {
            LoadLevelEvent evt = (LoadLevelEvent)e;

            if (evt.Id > 5)
            {
                new LoadSceneEvent("endRound").Dispatch();
                return;
            }

            mvc.model.LevelModel level = new mvc.model.LevelModel();
            level.Difficulty = evt.Difficulty;
            level.Id = evt.Id;
            level.TotalShots = 3;

            GoldenArrowModel.Instance.Level = level;
            new LoadSceneEvent("game").Dispatch();
        }
    }
}
