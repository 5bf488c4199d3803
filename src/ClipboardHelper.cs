/*
 * Reads and writes the system clipboard through Unity's non-public static
 * GUIUtility.systemCopyBuffer property. The property is found by reflection once and cached in a
 * static field, and both accessors of ClipBoard share that lookup.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Saga
{
    public class ClipboardHelper
    {
        private static PropertyInfo systemCopyBufferProperty = null;
        static private PropertyInfo GetSystemCopyBufferProperty()
        {
            if (systemCopyBufferProperty == null)
            {
                Type type = typeof(GUIUtility);
                systemCopyBufferProperty = type.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);
                // When the lookup fails, the cache stays null, so every later access repeats the
                // search and throws again.
                if (systemCopyBufferProperty == null)
                    throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
            }
            return systemCopyBufferProperty;
        }

        public static string ClipBoard
        {
            get
            {

                var property = GetSystemCopyBufferProperty();
                return (string) property.GetValue(null, null);
            }
            set
            {
                var property = GetSystemCopyBufferProperty();
                property.SetValue(null, value, null);
            }
        }
    }
}
