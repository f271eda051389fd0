/*
 * Maps conditions of type T to Type objects and creates instances of those types. Because the
 * class is static and generic, each T has its own map, shared by the whole program.
 */
using System;
using System.Collections.Generic;

namespace ca.talvetec.view.mvc
{
    /**
     * @brief Controller inspired by the Model-View-Controller design pattern. This controller
     * is generics.
     */
    public static class Controller<T>
    {
        private static Dictionary<T, Type> mControl = new Dictionary<T, Type>();

        public static void Set(T condition, Type action)
        {
            // Replaces any earlier mapping for the same condition.
            mControl[condition] = action;
        }

        /// <summary>
        /// A missing or null condition returns null; the lookup exception is swallowed.
        /// </summary>
        public static Type GetAction(T condition)
        {
            try
            {
                return mControl[condition];
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Linear scan: if several conditions map to one type, the first in dictionary enumeration
        /// order wins, and default(T) means none matched.
        /// </summary>
        public static T GetCondition(Type action)
        {
            foreach (KeyValuePair<T, Type> control in mControl)
            {
                if (control.Value == action)
                {
                    return control.Key;
                }
            }
            return default (T);
        }

        /// <summary>
        /// Uses the type's parameterless constructor; any failure, including a missing mapping,
        /// gives null.
        /// </summary>
        public static Object CreateInstance(T condition)
        {
            try
            {
                Type type = mControl[condition];
                if (type != null)
                {
                    return Activator.CreateInstance(type);
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
