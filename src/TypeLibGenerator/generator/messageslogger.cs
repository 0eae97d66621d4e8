/*
 * A process-wide message sink that counts errors, warnings and infos, forwarding each to an
 * optional inner handler. A message text already seen in any category is dropped uncounted, until
 * ResetCounter clears the counters and the seen set. HasErrors drives the
 * GenerationParserException checks in the generator.
 */
using System.Collections.Generic;


namespace Vector.CANalyzer.TypeLibGenerator
{
    public class AppMessages: IMessageHandler
    {
        private static AppMessages sInstance;

        public IMessageHandler MessageHandler { get; set; }

        public int ErrorCounter { get; private set; }
        public int WarningCounter { get; private set; }
        public int InfoCounter { get; private set; }

        public bool HasErrors { get { return ErrorCounter > 0; } }

        /// <summary>
        /// When no inner handler is set, messages are still counted and remembered but not
        /// forwarded.
        /// </summary>
        public bool Valid { get { return MessageHandler != null; } }
        
        #region duplicate message suppression
        /// <summary>
        /// A single set serves all three categories, so a text first reported as an error is
        /// ignored if later sent as a warning or info.
        /// </summary>
        protected HashSet<string> mReportedMessages = new HashSet<string>();

        private AppMessages()
        {
        }

        public static AppMessages Instance
        {
            get
            {
                // Created on first access and then shared by every caller.
                return sInstance ?? (sInstance = new AppMessages());
            }
        }
        #endregion

        public void ResetCounter()
        {
            ErrorCounter = 0;
            WarningCounter = 0;
            InfoCounter = 0;

            mReportedMessages.Clear();
        }
        
        #region IMessageHandler Members
        public void AddError(string message)
        {
            if (mReportedMessages.Contains(message))
                return;

            mReportedMessages.Add(message);
            ++ErrorCounter;

            if (Valid)
                MessageHandler.AddError(message);
        }

        public void AddInfo(string message)
        {
            if (mReportedMessages.Contains(message))
                return;

            mReportedMessages.Add(message);
            ++InfoCounter;

            if (Valid)
                MessageHandler.AddInfo(message);
        }

        public void AddWarning(string message)
        {
            if (mReportedMessages.Contains(message))
                return;

            mReportedMessages.Add(message);
            ++WarningCounter;

            if (Valid)
                MessageHandler.AddWarning(message);
        }
        #endregion
    }
}
