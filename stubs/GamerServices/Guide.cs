// Stands in for Microsoft.Xna.Framework.GamerServices.Guide (XNA 4 on Windows Phone / Xbox), which
// MonoGame does not have. Only the on-screen keyboard is here: it asks the user on the console,
// reading one line of text from standard input; an empty line gives the default text.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Shows the title and description on standard output and reads the text from standard
        /// input on a worker thread; callback runs when the line is in.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Task<string> task = new Task<string>(s =>
            {
                Console.Out.WriteLine(title);
                if (!string.IsNullOrEmpty(description))
                    Console.Out.WriteLine(description);
                Console.Out.Write("[" + defaultText + "] ");
                Console.Out.Flush();

                string line = Console.In.ReadLine();
                if (string.IsNullOrEmpty(line))
                    return defaultText;
                return line;
            }, state);

            if (callback != null)
                task.ContinueWith(t => callback(t));

            task.Start();
            return task;
        }

        /// <summary>
        /// Waits for the text of a BeginShowKeyboardInput and returns it.
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).GetAwaiter().GetResult();
        }
    }
}
