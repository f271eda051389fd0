/*
 * Turns XNA keyboard polling into key-down and key-up events. Update must be called each frame: it
 * compares the current state with the keys held since the last call, raises OnKeyUp for released
 * keys and OnKeyDown for newly pressed ones. ShowKeyboard opens the Guide text-entry dialog for
 * player one, and on completion OnKeyboardInput receives the text and the caller's state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace ca.talvetec.xna.io
{
	public class XnaKeyboard
	{
		// Event types
		public delegate void OnKeyDownDelegate(object sender, int key);
		public delegate void OnKeyUpDelegate(object sender, int key);
		public delegate void OnKeyboardInputDelegate(object sender, string input, object state);
		
		// Events
		public event OnKeyDownDelegate OnKeyDown;
		public event OnKeyUpDelegate OnKeyUp;
		public event OnKeyboardInputDelegate OnKeyboardInput;
		
		// List of keys currently pressed
		List<Keys> mKeysPressed;
		
		// Callback that triggers an event on the callee
		private void KeyboardInputCallback(IAsyncResult result)
		{
			string input = Guide.EndShowKeyboardInput(result);
			
			if (OnKeyboardInput != null)
			{
				OnKeyboardInput(this, input, result.AsyncState);
			}
		}
		
		public XnaKeyboard()
		{
			mKeysPressed = new List<Keys>();
		}
		
		public void Update()
		{
			KeyboardState keyboardState = Keyboard.GetState();
			int k = 0;

			// Check which keys were release during this update interval
			for (int i = 0; i < mKeysPressed.Count; i++)
			{
				if (keyboardState.IsKeyUp(mKeysPressed[i]) == true)
				{
					if (OnKeyUp != null)
					{
						OnKeyUp(this, (int)mKeysPressed[i]);
					}
					mKeysPressed.RemoveAt(i);
					// Stepping back after the removal keeps the element that shifted into slot i
					// from being skipped.
					i--;
				}
			}
			
			// Check which keys were pressed during this update interval
			Keys[] key = keyboardState.GetPressedKeys();
			for (int i = 0; i < key.Length; i++)
			{
				for (k = 0; k < mKeysPressed.Count; k++)
				{
					if (mKeysPressed[k] == key[i])
					{
						break;
					}
				}

				// k reaches the count only when no match was found, so a held key is reported down
				// once until it is released.
				if (k == mKeysPressed.Count)
				{
					mKeysPressed.Add(key[i]);
					if (OnKeyDown != null)
					{
						OnKeyDown(this, (int)key[i]);
					}
				}
			}
		}
		
		public void ShowKeyboard(string title, string description, string defaultText, object state)
		{
			Guide.BeginShowKeyboardInput(PlayerIndex.One, title, description, defaultText, KeyboardInputCallback, state);
		}
	}
}
