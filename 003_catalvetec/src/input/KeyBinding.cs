/*
 * Keeps a list of key binds and routes a UI element's keyboard and mouse events to them once
 * Attach hooks that element. Each key event goes to the first bind in list order that claims the
 * key, so when two binds share a key only the earlier one fires. Only the left mouse button, mouse
 * movement and the wheel are forwarded, through the three public events. Release must receive the
 * same element to unhook the handlers.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;

namespace ca.talvetec.input
{
    public class KeyBinding
    {
        public delegate void OnMouseButtonDelegate(bool release);
        public delegate void OnMouseMoveDelegate(MouseEventArgs args);
        public delegate void OnMouseWheelDelegate(int value);

        public event OnMouseButtonDelegate OnMouseButton;
        public event OnMouseMoveDelegate OnMouseMove;
        public event OnMouseWheelDelegate OnMouseWheel;

        private List<KeyBind> mBinding = null;

        public List<KeyBind> Binding
        {
            get { return mBinding; }
        }

        public KeyBinding()
            : base()
        {
            mBinding = new List<KeyBind>();
        }

        /// <summary>
        /// Appends without checking for an existing bind with the same action, so Get afterwards
        /// returns whichever of them was added first.
        /// </summary>
        public void Add(KeyBind key)
        {
            mBinding.Add(key);
        }

        /// <summary>
        /// Merges into an existing bind for the action when there is one, so repeated calls build a
        /// single bind with several keys.
        /// </summary>
        public void Add(int action, Key key)
        {
            KeyBind existingBind = Get(action);
            if (existingBind == null)
            {
                mBinding.Add(new KeyBind(action, key));
            }
            else
            {
                existingBind.Add(key);
            }
        }

        public KeyBind Get(int action)
        {
            for (int i = 0; i<mBinding.Count; i++)
            {
                if (mBinding[i].Action == action)
                {
                    return mBinding[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Drops the whole bind that holds the key, not just the key, and only the first such bind;
        /// KeyBind.Remove unbinds a single key instead.
        /// </summary>
        public void Remove(Key key)
        {
            for (int i = 0; i < mBinding.Count; i++)
            {
                if (mBinding[i].HasKey(key))
                {
                    mBinding.RemoveAt(i);
                    return;
                }
            }
        }

        public void Clear()
        {
            mBinding.Clear();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            for (int i = 0; i < mBinding.Count; i++)
            {
                if (mBinding[i].HandleKey(false ,e.Key))
                {
                    return;
                }
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            for (int i = 0; i < mBinding.Count; i++)
            {
                if (mBinding[i].HandleKey(true, e.Key))
                {
                    return;
                }
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OnMouseButton != null)
            {
                OnMouseButton(false);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (OnMouseButton!= null)
            {
                OnMouseButton(true);
            }
        }
        private void onMouseMove(object sender, MouseEventArgs e)
        {
            if (OnMouseMove != null)
            {
                OnMouseMove(e);
            }
        }
        /// <summary>
        /// Marks the wheel event handled even when nothing subscribes, so WPF stops delivering it
        /// to later handlers along the route.
        /// </summary>
        private void onMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (OnMouseWheel!= null)
            {
                OnMouseWheel(e.Delta);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Attaching the same element twice adds every handler twice, and each event is then
        /// processed twice.
        /// </summary>
        public void Attach(UIElement element)
        {
            element.KeyDown += OnKeyDown;
            element.KeyUp += OnKeyUp;

            element.MouseLeftButtonDown += OnMouseDown;
            element.MouseLeftButtonUp += OnMouseUp;
            element.MouseMove += onMouseMove;
            element.MouseWheel += onMouseWheel;
        }

        public void Release(UIElement element)
        {
            element.KeyDown -= OnKeyDown;
            element.KeyUp -= OnKeyUp;

            element.MouseLeftButtonDown -= OnMouseDown;
            element.MouseLeftButtonUp -= OnMouseUp;
            element.MouseMove -= onMouseMove;
            element.MouseWheel -= onMouseWheel;
        }
    }
}
