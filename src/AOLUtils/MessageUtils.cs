/*
 * Appends log lines to files and keeps an in-memory ring of the latest messages for the data
 * server UI. All file operations share one lock, so appends, size checks and deletions do not
 * overlap within the process, and each one swallows its own exceptions. The UI ring uses its array
 * as its lock. Messages enter the ring through EnqueueMessage and leave it in one batch through
 * GetAllMessagesForDataServerUI.
 */
using System;
using System.IO;

namespace AOLUtils
{
    public static class MessageUtils
    {
        // The UI message queue keeps the latest m_MaxUIMessages messages; reading it empties it.
        private const int m_MaxUIMessages = 200;
        private static readonly string[] m_arrUIMessage = new string[m_MaxUIMessages];
        private static int m_UIMessageNext = 0;
        private static int m_UIMessageCount = 0;
        private static readonly object m_LogLockObj = new object();

        // bTimeStamp = false appends the text as it is (used for the lines of a list).
        public static void LogMessageToSSDLog(string sLogFile, string sMsg, bool bTimeStamp = true)
        {
            AppendLine(sLogFile, bTimeStamp ? AOLTime.AOLTimeStamp() + " " + sMsg : sMsg);
        }

        public static void LogMessage(string sLogFile, string sMsg)
        {
            LogMessageToSSDLog(sLogFile, sMsg);
        }

        // Logging never throws: it is called from the error paths.
        private static void AppendLine(string sLogFile, string sLine)
        {
            // A null or empty path turns logging off instead of failing.
            if (String.IsNullOrEmpty(sLogFile))
            {
                return;
            }
            lock (m_LogLockObj)
            {
                try
                {
                    File.AppendAllText(sLogFile, sLine + "\r\n");
                }
                catch (Exception)
                {
                }
            }
        }

        public static void EnqueueMessage(string sMsg, bool bTimeStamp)
        {
            lock (m_arrUIMessage)
            {
                m_arrUIMessage[m_UIMessageNext] = bTimeStamp ? AOLTime.AOLTimeStamp() + " " + sMsg : sMsg;
                // Next wraps to 0 after slot 199; once the count reaches 200, each new message
                // overwrites the oldest one.
                m_UIMessageNext = (m_UIMessageNext + 1) % m_MaxUIMessages;
                if (m_UIMessageCount < m_MaxUIMessages)
                {
                    m_UIMessageCount++;
                }
            }
        }

        // Moves the log to <log>.bak when it is larger than iMaxSize bytes (0 = no limit).
        public static void CheckSSDLogSize(string sLogFile, int iMaxSize)
        {
            lock (m_LogLockObj)
            {
                try
                {
                    if (iMaxSize > 0 && File.Exists(sLogFile) && new FileInfo(sLogFile).Length > iMaxSize)
                    {
                        // Copying with overwrite and then deleting replaces any older .bak, and
                        // the next append starts a new log.
                        File.Copy(sLogFile, sLogFile + ".bak", true);
                        File.Delete(sLogFile);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public static void CheckSSDLstIOSize(string sLogFile, int iMaxSize)
        {
            CheckSSDLogSize(sLogFile, iMaxSize);
        }

        public static void DeleteSSDLog(string sLogFile)
        {
            lock (m_LogLockObj)
            {
                try
                {
                    if (File.Exists(sLogFile))
                    {
                        File.Delete(sLogFile);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        // Returns the queued messages, oldest first, and empties the queue; iCount = their count.
        public static string GetAllMessagesForDataServerUI(out string[] arrLine, out int iCount)
        {
            lock (m_arrUIMessage)
            {
                arrLine = new string[m_UIMessageCount];
                for (int i = 0; i < m_UIMessageCount; i++)
                {
                    // The start slot is Next minus Count, wrapped: Next 5 with Count 3 reads slots
                    // 2, 3 and 4; a full ring with Next 7 starts at slot 7, the oldest.
                    arrLine[i] = m_arrUIMessage[(m_UIMessageNext - m_UIMessageCount + i + m_MaxUIMessages) % m_MaxUIMessages];
                }
                iCount = m_UIMessageCount;
                // Only the count is reset; Next keeps its place, so later messages carry on around
                // the ring from where it stopped.
                m_UIMessageCount = 0;
            }
            return "";
        }
    }
}
