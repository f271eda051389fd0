// Stands in for Microsoft.Phone.Tasks.EmailComposeTask (Windows Phone), which opens a new mail in
// the phone's mail application. Here Show writes the recipient and subject of the mail the phone
// would have opened to standard output; nothing is sent.
using System;

namespace Microsoft.Phone.Tasks
{
    public sealed class EmailComposeTask
    {
        /// <summary>The recipient's address.</summary>
        public string To { get; set; }

        /// <summary>The subject line.</summary>
        public string Subject { get; set; }

        /// <summary>Writes "EmailComposeTask: to <To>, subject <Subject>" to standard output.</summary>
        public void Show()
        {
            Console.Out.WriteLine("EmailComposeTask: to " + To + ", subject " + Subject);
            Console.Out.Flush();
        }
    }
}
