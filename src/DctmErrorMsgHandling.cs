/*
 * Gathers error messages in one process-wide set and returns them joined into a single string.
 * Callers clear the set with InitErrorMessages, add messages, then read the combined text.
 */
using System;

public class DctmErrorMsgHandling : java.lang.Object
{
    private static java.util.HashSet m_stringList;

    public static void AddMessageToList(string message)
    {
        // The backing set is a HashSet, so a repeated message is stored only once.
        m_stringList.add(message);
    }

    public static void InitErrorMessages()
    {
        m_stringList.clear();
    }

    public static string GetStringListAsString()
    {
        java.lang.StringBuffer buffer = new java.lang.StringBuffer();
        java.util.Iterator iterator = m_stringList.iterator();
        // HashSet gives no fixed order, and messages are appended with no separator between them.
        while (iterator.hasNext())
        {
            string stringValue = (string)iterator.next();
            buffer.append(stringValue);
        }

        return buffer.toString();
    }

    static DctmErrorMsgHandling()
    {
        m_stringList = new java.util.HashSet();
    }

    public DctmErrorMsgHandling()
        : base()
    {
    }
}
