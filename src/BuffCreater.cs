/*
 * Builds a buff from a text like "Name(a,b)". The name is looked up as a type in the running
 * assembly, and each comma-separated argument is turned into a bool, int, float or string. The
 * values are then passed to the matching constructor. It returns default(T) for a null or empty
 * name or an unknown type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public class BuffCreater
{
    public static T GetBuff<T>(string buffName)
    {
        T t = default(T);

        if (string.IsNullOrEmpty(buffName))
        {
            return t;
        }

        Assembly assembly = Assembly.GetExecutingAssembly();
        // The name is the word just before "(" or, when there is no parenthesis, the first word;
        // the arguments are the text between the first "(" and the next ")", and "Name()" gives no
        // arguments.
        string name = Regex.Match(buffName, @"\w+(?=\()|\w+").Value;
        string paramter = Regex.Match(buffName, @"(?<=\()(.+?)(?=\))").Value;
        // Assembly.GetType needs the full type name, so only types whose full name is the given
        // word are found.
        Type buffType = assembly.GetType(name);
        if (buffType == null)
        {
            Debug.Log($"不存在{name}这个Buff");
            return t;
        }

        if (paramter != "")
        {
            string[] param = paramter.Split(new char[] { ',' });
            List<object> paramList = new List<object>();
            for (int i = 0; i < param.Length; i++)
            {
                object p;
                try
                {
                    // Each argument is tried as bool, then int, then float in the invariant
                    // culture, and kept as a string if all three fail; for example,
                    // "BuffDOTPoison(1.5,3)" gives a float 1.5 and an int 3.
                    p = bool.Parse(param[i]);
                }
                catch
                {
                    try
                    {
                        p = int.Parse(param[i], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        try
                        {
                            p = float.Parse(param[i], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            p = param[i];
                        }
                    }
                }

                paramList.Add(p);
            }

            // If no constructor accepts the parsed types, Activator.CreateInstance throws.
            t = (T)Activator.CreateInstance(buffType, paramList.ToArray());
        }
        else
        {
            t = (T)Activator.CreateInstance(buffType);
        }
        
        return t;
    }
}
