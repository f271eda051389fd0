using System.Collections.Generic;

namespace ca.talvetec.animation
{
    /// <summary>
    /// Holds a scene's storyboards and storyboard groups and plays them by name.
    /// </summary>
    public class StoryboardManager
    {
        private List<Storyboard> mStoryboardList;
        private List<StoryboardGroup> mGroupList;

        public StoryboardManager()
        {
            this.mStoryboardList = new List<Storyboard>();
            this.mGroupList = new List<StoryboardGroup>();
        }

        public void AddStoryboard(Storyboard storyboard)
        {
            this.mStoryboardList.Add(storyboard);
        }

        public void AddGroup(StoryboardGroup group)
        {
            this.mGroupList.Add(group);
        }

        /// <summary>
        /// Finds a storyboard by name, on its own or in a group.
        /// </summary>
        public Storyboard GetStoryboard(string name)
        {
            foreach (Storyboard storyboard in this.mStoryboardList)
            {
                if (storyboard.Name == name)
                {
                    return storyboard;
                }
            }

            foreach (StoryboardGroup group in this.mGroupList)
            {
                Storyboard storyboard = group.GetStoryboard(name);
                if (storyboard != null)
                {
                    return storyboard;
                }
            }

            return null;
        }

        /// <summary>
        /// Plays a storyboard; one in a group stops the others of its group.
        /// </summary>
        /// <returns>False when no storyboard has that name.</returns>
        public bool Play(string name, double time)
        {
            foreach (Storyboard storyboard in this.mStoryboardList)
            {
                if (storyboard.Name == name)
                {
                    storyboard.Play(time);
                    return true;
                }
            }

            foreach (StoryboardGroup group in this.mGroupList)
            {
                if (group.Play(name, time))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stops and removes every storyboard and group.
        /// </summary>
        public void Clear()
        {
            foreach (Storyboard storyboard in this.mStoryboardList)
            {
                storyboard.Stop();
            }

            foreach (StoryboardGroup group in this.mGroupList)
            {
                group.Clear();
            }

            this.mStoryboardList.Clear();
            this.mGroupList.Clear();
        }
    }
}
