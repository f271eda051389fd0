/*
 * Ties one integer action to one or more keys and raises OnKey when any of them is pressed or
 * released, passing true on release. All keys of the bind share one down flag. Repeated presses
 * while a key is held are swallowed, and so is a press of a second key of the same bind.
 */
using System;
using System.Collections.Generic;

using System.Windows.Input;
using System.Windows;

namespace ca.talvetec.input
{
    public class KeyBind
    {
        public delegate void OnKeyDelegate(bool release);
        public event OnKeyDelegate OnKey;

        public int Action;
        public List<Key> Key;

        private bool mKeyDown = false;

        public KeyBind(int action, Key key)
        {
            Action = action;
            Key = new List<Key>();
            Key.Add(key);
            mKeyDown = false;
        }

        public KeyBind(int action, List<Key> key)
        {
            Action = action;
            Key = key;
            mKeyDown = false;
        }

        public void Add(Key key)
        {
            Key.Add(key);
        }

        /// <summary>
        /// Removes only the first matching entry, so a key added twice stays bound once.
        /// </summary>
        public void Remove(Key key)
        {
            for(int i = 0; i<Key.Count; i++)
            {
                if (Key[i] == key)
                {
                    Key.RemoveAt(i);
                    return;
                }
            }
        }

        public bool HasKey(Key key)
        {
            for (int i = 0; i < Key.Count; i++)
            {
                if (Key[i] == key)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever the key belongs to this bind, even when a repeat press is
        /// swallowed, so a caller scanning several binds stops here.
        /// </summary>
        public bool HandleKey(bool release, Key key)
        {
            if (HasKey(key))
            {
                if (mKeyDown && !release)
                {
                    return true;
                }

                mKeyDown = !release;

                if (OnKey != null)
                {
                    OnKey(release);
                }

                    return true;
            }

            return false;
        }

    }
}
