/*
 * Formats lists and received Message objects as text and writes them to the Unity log.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GaldeTro.Console
{
    public class ConsolePrint
    {
        /// <summary>
        /// Joins each element's ToString() with commas inside brackets, so 1, 2, 3 gives [1,2,3]
        /// and an empty list gives [].
        /// </summary>
        public static string ConvertString<T>(IList<T> list)
        {
            string result = "[";
            for (int i = 0; i < list.Count; i++)
            {
                result += list[i].ToString();
                if (i < list.Count - 1)
                {
                    result += ",";
                }
            }
            result += "]";
            return result;
        }

        public static void WriteLine(Message m)
        {
            // The int, float and string parts are each appended only when that list is non-empty.
            Debug.Log(string.Format("收到消息，主类型为{0}，副类型为{1}\n", m.Type, m.SubType) + (m.IntMsg.Count > 0 ? "int消息：" + ConvertString(m.IntMsg) + "\n" : "") +
                (m.FloMsg.Count > 0 ? "float消息：" + ConvertString(m.FloMsg) + "\n" : "") + (m.StrMsg.Count > 0 ? "string消息：" + ConvertString(m.StrMsg) : ""));
        }
    }
}
