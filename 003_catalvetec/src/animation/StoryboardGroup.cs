/*
 * Keeps an ordered list of Storyboard objects and drives them by name: lookups walk the list from
 * the front and use the first storyboard whose Name matches, Play stops every storyboard in the
 * group before starting the one it found, and removing or clearing stops storyboards before they
 * leave the list.
 */
using System.Collections.Generic;

namespace ca.talvetec.animation
{
    public class StoryboardGroup
    {
        private LinkedList<Storyboard> mStoryboardList;

		public string Name;

        public StoryboardGroup()
        {
            this.mStoryboardList = new LinkedList<Storyboard>();
        }

        public void AddStoryboard(Storyboard storyboard)
        {
            this.mStoryboardList.AddLast(storyboard);
        }

        /// <summary>
        /// Only the first storyboard with this name is stopped and removed; later duplicates stay
        /// in the list, and an unknown name does nothing.
        /// </summary>
        public void RemoveStoryboard(string name)
        {
            LinkedListNode<Storyboard> node = this.mStoryboardList.First;

            while (node != null)
            {
                if (node.Value.Name == name)
                {
                    node.Value.Stop();
                    this.mStoryboardList.Remove(node);
                    return;
                }

                node = node.Next;
            }
        }

        /// <summary>
        /// Returns null when no name matches, which Play and Stop use to do nothing for an unknown
        /// name.
        /// </summary>
        public Storyboard GetStoryboard(string name)
        {
            LinkedListNode<Storyboard> node = this.mStoryboardList.First;

            while (node != null)
            {
                if (node.Value.Name == name)
                {
                    return node.Value;
                }

                node = node.Next;
            }

            return null;
        }

        public void Clear()
        {
            this.StopAll();
            this.mStoryboardList.Clear();
        }

        public bool Play(string name)
        {
            return this.Play(name, 0.0);
        }

        /// <summary>
        /// An unknown name returns false and leaves every running storyboard untouched.
        /// </summary>
        public bool Play(string name, double time)
        {
            Storyboard storyboard = this.GetStoryboard(name);

            if (storyboard != null)
            {
                // StopAll also stops the found storyboard before Play(time) starts it.
                this.StopAll();
                storyboard.Play(time);
                return true;
            }

            return false;
        }

        public void Stop(string name)
        {
            Storyboard storyboard = this.GetStoryboard(name);

            if (storyboard != null)
            {
                storyboard.Stop();
            }
        }

        public void StopAll()
        {
            LinkedListNode<Storyboard> node = this.mStoryboardList.First;

            while (node != null)
            {
                node.Value.Stop();
                node = node.Next;
            }
        }
    }
}
