/*
 * Gives the game one shared access point to its data. Options, player data and challenge
 * statistics are read from and written to the global application model's user data under fixed
 * string keys. The current level lives in this object's own data store instead. Each getter casts
 * what is stored under its key to the property's model type.
 */
using ca.talvetec.mvc.model;
using ca.talvetec.xna.animation;
using ca.talvetec.data;
using ca.talvetec.mvc;
using Microsoft.Xna.Framework;
using ca.talvetec.utility;


namespace ca.talvetec.GoldenArrow.mvc.model
{
    public class GoldenArrowModel : DataObject
    {
        /******************
         *
         *  SINGLETON MODEL
         *
         ******************/

        public AppModel GlobalModel
        {
            get
            {
                return AppModel.Instance;
            }
        }

        public OptionsModel Options
        {
            get
            {
                // The cast fails if something other than an OptionsModel was stored under
                // "Options". The same holds for the other casting getters.
                return (OptionsModel)GlobalModel.UserData.GetValue("Options");
            }

            set
            {
                GlobalModel.UserData.SetValue("Options", value);
            }
        }


        public PlayerModel Player
        {
            get
            {
                return (PlayerModel)GlobalModel.UserData.GetValue("Player");
            }

            set
            {
                GlobalModel.UserData.SetValue("Player", value);
            }
        }

        public PlayerModel ChallengeStats
        {
            get
            {
                return (PlayerModel)GlobalModel.UserData.GetValue("ChallengeStats");
            }

            set
            {
                GlobalModel.UserData.SetValue("ChallengeStats", value);
            }
        }


        /******************
         *
         *  RUN-TIME MODEL
         *
         ******************/

        public LevelModel Level
        {
            get
            {
                // Level is held in this object's own data, not in the global user data.
                return (LevelModel)GetValue("Level");
            }

            set
            {
                SetValue("Level", value);
            }
        }

        /// <summary>
        /// Every construction replaces the global "ChallengeStats" entry with a fresh PlayerModel,
        /// discarding any statistics already stored there.
        /// </summary>
        public GoldenArrowModel()
        {
            ChallengeStats = new PlayerModel();
        }

        

        public static GoldenArrowModel Instance
        {
            get
            {
                // The instance comes from the generic Singleton helper, so callers share it
                // instead of constructing their own.
                return Singleton<GoldenArrowModel>.Instance;
            }
        }
    }
}
