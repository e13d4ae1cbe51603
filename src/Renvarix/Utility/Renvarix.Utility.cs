/*
 * Helpers for a Harmony-based module. HarmonyPatchFactory finds the target and patch methods
 * through ReflectionTools, which caches reflection lookups under keys made of the full type name
 * plus the member name. It then applies a prefix or postfix only when no other owner has patched
 * the target. Logger appends to mod.log and error.log, whose paths PathProvider builds lazily
 * under BasePath.Name's Modules folder, in a subfolder named after this assembly. Logger's
 * indentation is shared static state, so Indent and Undent calls should pair. Serializer writes
 * and reads XML, and deletes any file it fails to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
namespace Renvarix.Utility
{
    public static class HarmonyPatchFactory
    {
        /// <summary>
        /// Patches TO's method with TN's method of the same name, unless patchMethodName names a
        /// different one; id becomes the Harmony instance id and is the owner checked against
        /// existing patches.
        /// </summary>
        public static void Prefix<TO, TN>(string id, string originalMethodName, string patchMethodName = null)
            where TO : class
            where TN : class
        {
            Patch<TO, TN>(PatchType.Prefix, id, originalMethodName, patchMethodName);
        }

        public static void Postfix<TO, TN>(string id, string originalMethodName, string patchMethodName = null)
            where TO : class
            where TN : class
        {
            Patch<TO, TN>(PatchType.Postfix, id, originalMethodName, patchMethodName);
        }

        private enum PatchType { Prefix, Postfix };
        /// <summary>
        /// Both methods are found through ReflectionTools.GetMethod, which tries public members
        /// first, then non-public instance members, then non-public static ones.
        /// </summary>
        private static void Patch<TO, TN>(PatchType type, string id, string originalMethodName, string patchMethodName = null)
            where TO : class
            where TN : class
        {
            Logger.Log("Initializing " + id);

            // Defaulting to the original name lets the patch class mirror the target's method
            // names.
            if (patchMethodName == null)
            {
                patchMethodName = originalMethodName;
            }

            Harmony harmony = new Harmony(id);
            MethodInfo original = ReflectionTools.GetMethod<TO>(originalMethodName);
            MethodInfo patch = ReflectionTools.GetMethod<TN>(patchMethodName);
            // Harmony reports null here when no Harmony patch of any kind exists on the method;
            // the patch is applied then, or when the method is patched only under this same id and
            // not yet with this patch method of this type.
            Patches info = Harmony.GetPatchInfo(original);
            string fullOriginalMethodName = typeof(TO).Name + "." + originalMethodName;
            // For example, Owners ["a"] with id "a" gives true, while ["a", "b"] gives false, so
            // the method is left unpatched and the conflict is logged.
            bool ownedOnlyById = info != null && info.Owners.Count == 1 && info.Owners[0] == id;
            // Only the list that matches the requested type is searched, so a postfix can still be
            // added where this id already has a prefix on the method.
            if (info == null || (ownedOnlyById && !(type == PatchType.Prefix ? info.Prefixes : info.Postfixes).Any(p => p.PatchMethod == patch)))
            {
                switch (type)
                {
                    case PatchType.Prefix:
                        Logger.Log("Applying prefix to " + fullOriginalMethodName);
                        harmony.Patch(original: original, prefix: new HarmonyMethod(patch), postfix: null);
                        Logger.Log("Prefix ready");
                        break;
                    case PatchType.Postfix:
                        Logger.Log("Applying postfix to " + fullOriginalMethodName);
                        harmony.Patch(original: original, prefix: null, postfix: new HarmonyMethod(patch));
                        Logger.Log("Postfix ready");
                        break;
                    default:
                        // Reachable only with a value cast into PatchType outside its two members.
                        throw new Exception("Unknown patch type" + type.ToString());
                }

                return;
            }
            // A method that already holds this patch under this same id counts as done, so calling
            // Patch twice with one id is harmless; any other owner, or a mix of owners, aborts
            // without patching.
            if (ownedOnlyById)
            {
                Logger.Log("Already patched");
                return;
            }
            // Warnings go to mod.log. Each LogError writes to error.log and also adds its own
            // warning line to mod.log pointing there.
            Logger.LogWarning("HarmonyPatchFactory can't run because " + fullOriginalMethodName + " is already patched.");
            Logger.LogWarning("Owners: " + String.Join(", ", info.Owners));
            Logger.LogWarning("Report this to the mod author of " + typeof(HarmonyPatchFactory).Assembly.GetName().Name + "!");
            Logger.LogError("HarmonyPatchFactory can't run because " + fullOriginalMethodName + " is already prefixed.");
            Logger.LogError("Owners: " + String.Join(", ", info.Owners));
            Logger.LogError("Report this to the mod author of " + typeof(HarmonyPatchFactory).Assembly.GetName().Name + "!");
        }
    }
    public static class Logger
    {
        /// <summary>
        /// Prefix for every Log line, which also covers LogWarning. It grows by two spaces per
        /// Indent and is never applied to error.log entries.
        /// </summary>
        private static string indentation = "";

        public static void Log(string message)
        {
            // Each call opens, appends and closes the file, and creates it if it does not exist.
            // The mod folder itself must already exist.
            File.AppendAllText(PathProvider.LogFilePath, indentation + message + Environment.NewLine);
        }

        public static void LogError(string message)
        {
            // The extra blank line separates entries in error.log.
            File.AppendAllText(PathProvider.ErrorFilePath, "ERROR: " + message + Environment.NewLine + Environment.NewLine);
            LogWarning("An error has occured, see error.log");
        }

        public static void LogError(Exception e)
        {
            LogError(e.Message + Environment.NewLine + e.StackTrace);
        }

        public static void LogError(string message, Exception e)
        {
            LogError(message + " :" + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);
        }

        public static void LogWarning(string message)
        {
            string warningMessage = "WARNING: " + message;
            Log(warningMessage);
        }

        /// <summary>
        /// Truncates both logs, or creates them empty.
        /// </summary>
        public static void ResetLog()
        {
            File.WriteAllText(PathProvider.LogFilePath, string.Empty);
            File.WriteAllText(PathProvider.ErrorFilePath, string.Empty);
        }

        /// <summary>
        /// The message is logged before the level deepens, so a heading stays at its parent's level
        /// and the lines after it are indented beneath it.
        /// </summary>
        public static void Indent(string message = null)
        {
            if (message != null)
            {
                Log(message);
            }
            indentation += "  ";
        }

        public static void Undent(string message = null)
        {
            if (message != null)
            {
                Log(message);
            }

            // Removes the last two characters, so "    " becomes "  ". At zero length it does
            // nothing, which makes an unmatched Undent harmless.
            if (indentation.Length > 1)
            {
                indentation = indentation.Remove(indentation.Length - 2);
            }
        }
    }
    public class PathProvider
    {
        private static string _modFolderPath;
        private static string _configFilePath;
        private static string _logFilePath;
        private static string _errorFilePath;

        /// <summary>
        /// Each path is computed on first use and then reused. The folder is
        /// BasePath.Name/Modules/&lt;this assembly's name&gt;.
        /// </summary>
        public static string ModFolderPath => _modFolderPath ?? (_modFolderPath = Path.Combine(BasePath.Name, "Modules", typeof(PathProvider).Assembly.GetName().Name));

        public static string ConfigFilePath => _configFilePath ?? (_configFilePath = Path.Combine(ModFolderPath, "options.xml"));

        public static string LogFilePath => _logFilePath ?? (_logFilePath = Path.Combine(ModFolderPath, "mod.log"));

        public static string ErrorFilePath => _errorFilePath ?? (_errorFilePath = Path.Combine(ModFolderPath, "error.log"));

        /// <summary>
        /// Unlike the properties above, this path is not cached and is rebuilt on every call.
        /// </summary>
        public static string ModFilePath(string filename) => Path.Combine(ModFolderPath, filename);
    }
    public static class ReflectionTools
    {
        /// <summary>
        /// Caches Type.FullName per type for MakeKey.
        /// </summary>
        private static readonly Dictionary<Type, string> _typenameDict = new Dictionary<Type, string>();

        /// <summary>
        /// Null results are cached as well, so a name that failed once is not looked up again.
        /// </summary>
        private static readonly Dictionary<string, MethodInfo> _methodDict = new Dictionary<string, MethodInfo>();

        private static readonly Dictionary<string, PropertyInfo> _propDict = new Dictionary<string, PropertyInfo>();

        private static readonly Dictionary<string, FieldInfo> _fieldDict = new Dictionary<string, FieldInfo>();

        public static MethodInfo GetMethod<T>(string name)
        {
            string key = MakeKey<T>(name);
            if (!_methodDict.TryGetValue(key, out MethodInfo baseMethod))
            {
                // Type.GetMethod throws AmbiguousMatchException when several overloads share the
                // name.
                baseMethod =
                    typeof(T).GetMethod(name) ??
                    typeof(T).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic) ??
                    typeof(T).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
                _methodDict.Add(key, baseMethod);
            }
            return baseMethod;
        }

        /// <summary>
        /// Looks for a field first, then a property. A non-null value is written in place of the
        /// source's value, so null can never be written explicitly: passing null copies from 'from'
        /// instead.
        /// </summary>
        public static void Copy<T>(T from, T to, string fieldName, object value = null)
        {
            FieldInfo field = GetField<T>(fieldName);
            if (field != null)
            {
                field.SetValue(to, value ?? field.GetValue(from));
                return;
            }
            PropertyInfo prop = GetProperty<T>(fieldName);
            if (prop != null)
            {
                prop.SetValue(to, value ?? prop.GetValue(from));
                return;
            }
            // When neither member is found, 'to' is left unchanged and only the error is logged.
            Logger.LogError("ReflectionTools unable to copy from " + fieldName + " of " + typeof(T).Name);
        }

        public static void Copy(object from, object to, PropertyInfo prop, object value = null)
        {
            prop.SetValue(to, value ?? prop.GetValue(from));
        }

        public static void Copy(object from, object to, FieldInfo field, object value = null)
        {
            field.SetValue(to, value ?? field.GetValue(from));
        }

        /// <summary>
        /// No null check here: an unknown field name makes GetValue fail on a null FieldInfo, and R
        /// must match the field's runtime value for the cast to succeed.
        /// </summary>
        public static R GetFieldValue<T, R>(object from, string fieldName)
        {
            return (R)GetField<T>(fieldName).GetValue(from);
        }

        public static void SetFieldValue<T>(object to, string fieldName, object value)
        {
            GetField<T>(fieldName).SetValue(to, value);
        }

        public static PropertyInfo GetProperty<T>(string name)
        {
            string key = MakeKey<T>(name);
            if (!_propDict.TryGetValue(key, out PropertyInfo baseProperty))
            {
                // Unlike GetMethod, static non-public properties are not searched.
                baseProperty =
                    typeof(T).GetProperty(name) ??
                    typeof(T).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic);
                _propDict.Add(key, baseProperty);
            }

            return baseProperty;
        }

        public static FieldInfo GetField<T>(string name)
        {
            string key = MakeKey<T>(name);
            if (!_fieldDict.TryGetValue(key, out FieldInfo baseField))
            {
                // Same search as GetProperty: public members, then non-public instance members.
                baseField =
                    typeof(T).GetField(name) ??
                    typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                _fieldDict.Add(key, baseField);
            }

            return baseField;
        }

        /// <summary>
        /// For example, type Foo.Bar and name Baz give "Foo.Bar.Baz". The three caches are separate
        /// dictionaries, so a field and a method with one name do not collide.
        /// </summary>
        private static string MakeKey<T>(string name)
        {
            if (!_typenameDict.TryGetValue(typeof(T), out string typename))
            {
                Type t = typeof(T);
                typename = t.FullName;
                _typenameDict.Add(t, typename);
            }

            return typename + "." + name;
        }
    }
    public class Serializer
    {
        public static void Serialize<T>(string path, T c)
        {
            // The serializer is built from c's runtime type rather than T, so a derived instance
            // is written with its own members.
            XmlSerializer xmlS = new XmlSerializer(c.GetType());
            // File.CreateText replaces any existing file at path.
            using (StreamWriter sw = File.CreateText(path))
            {
                xmlS.Serialize(sw, c);
            }
        }

        public static T Deserialize<T>(string path)
            where T : class
        {
            T result;
            // A missing file yields null rather than an exception, so the caller decides on
            // defaults.
            if (!File.Exists(path))
            {
                result = null;
            }
            else
            {

                XmlSerializer rmBackS = new XmlSerializer(typeof(T));
                try
                {
                    using (StreamReader sr = File.OpenText(path))
                    {
                        result = (T)rmBackS.Deserialize(sr);
                    }
                }
                catch (Exception)
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    result = null;
                }
            }
            return result;
        }
    }
}
