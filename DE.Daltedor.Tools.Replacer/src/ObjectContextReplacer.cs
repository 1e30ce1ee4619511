/*
 * Replaces object-context tokens found by the inherited regex search with values read from a
 * context dictionary through reflection. Replace takes each Match and passes its text to
 * ResolveObjectContext. That method looks up the token's first segment in the dictionary and hands
 * any further segments to ResolveObjectMembers, which walks them recursively, reading a property
 * (optionally indexed) or invoking a method at each step. The inherited _offsetCounter holds the
 * net length change of earlier replacements, so matches must be replaced in the order they occur
 * in the unchanged content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Linq;

namespace DE.Daltedor.Tools.Replacer
{
    public class ObjectContextReplacer : RegExReplacer
    {
        #region Overrides of RegExReplacer
        public override string Replace(object replacementItem, string replacementValue, string content, string filePath, bool ignoreExceptions, Dictionary<string, object> contextDictionary)
        {
            // The cast sits outside the try block, so an item that is not a Match throws past the
            // ignoreExceptions handling.
            var regexItem = (Match) replacementItem;
            try
            {
                // The replacementValue passed in is discarded; the resolved context value always
                // takes its place.
                replacementValue = ResolveObjectContext(regexItem.Value, ignoreExceptions, contextDictionary);

                // Example: a first match at index 10, length 8, replaced by 3 characters sets the
                // offset to -5, so a later match at original index 30 is edited at position 25.
                int replacementPosition = regexItem.Index + _offsetCounter;
                content = content.Remove(replacementPosition, regexItem.Length);
                content = content.Insert(replacementPosition, replacementValue);
                _offsetCounter += replacementValue.Length - regexItem.Value.Length;

                Trace.WriteLine(string.Concat("Eintrag ", regexItem.Value, " (Länge: ", regexItem.Length, ") an der Stelle ", regexItem.Index, " ersetzt mit ", replacementValue));
            }
            catch (Exception e)
            {
                // When exceptions are ignored, any failure, including an unknown context name or a
                // failed reflection call, is swallowed and the content is returned without this
                // token's replacement.
                if (!ignoreExceptions)
                {
                    const string message = "RegEx: Fehler beim Ersetzen der RegEx ";
                    throw new ReplacerException(string.Concat(message, regexItem.Value, " in der Datei \"", filePath, "\" \n",
                                                              e));
                }
            }
            return content;
        }

        private string ResolveObjectContext(string match, bool ignoreExceptions, Dictionary<string, object> contextDictionary)
        {
            // Example: "{order.Customer/Name}" becomes ["order", "Customer", "Name"]; only braces
            // at the outer ends are trimmed.
            string[] memberNames = match.Trim('{', '}').Split(new[] {'.', '/'});
            if (memberNames.Length > 0)
            {
                string objectContextName = memberNames[0];
                if (contextDictionary.ContainsKey(objectContextName))
                {
                    object objectContextValue = contextDictionary[objectContextName];
                    if (memberNames.Length > 1)
                        return ResolveObjectMembers(memberNames, 1, objectContextValue);
                    // A token with no member path yields the context object's ToString(), or an
                    // empty string for a null entry.
                    return objectContextValue != null ? objectContextValue.ToString() : string.Empty;
                }
                // An unknown context name throws regardless of ignoreExceptions; only the catch in
                // Replace can suppress it.
                throw new ReplacerException(string.Format("Es wurde im Kontextwörterbuch kein Objektkontext mit dem Namen '{0}' gefunden.", objectContextName));
            }
            if (!ignoreExceptions)
                throw new ReplacerException("Es wurde kein Objektkontext im Token angegeben.");
            return string.Empty;
        }

        /// <summary>
        /// Resolves memberNames[index] on objectContext and recurses with the result until the path
        /// ends; a null intermediate value fails at GetType.
        /// </summary>
        private string ResolveObjectMembers(string[] memberNames, int index, object objectContext)
        {
            Type objectContextType = objectContext.GetType();
            string memberName = memberNames[index];
            MemberTypes memberType = MemberTypes.Property;
            string memberIndexer = null;
            object[] memberParameterValues = null;

            // An indexer form takes precedence over a method form. Example: 'Items["abc"]' gives
            // the name Items and the key abc, with optional quotes dropped.
            var propertyIndexerMatch = Regex.Match(memberName, "(?<=\\[\"?)[a-zA-Z0-9_\\- ]*?(?=\"?\\])");
            if (propertyIndexerMatch.Success)
            {
                memberIndexer = propertyIndexerMatch.Value;
                var propNameMatch = Regex.Match(memberName, "^[a-zA-Z0-9_\\- ]*");
                memberName = propNameMatch.Value;
            }
            else
            {
                // Example: 'Get("x", 3)' gives the method Get with the arguments "x" and the int
                // 3; "Count()" leaves memberParameterValues null, which means no arguments.
                var methodParametersMatch = Regex.Match(memberName, "(?<=\\()[a-zA-ZÄÖÜäüöß0-9_\\- ,\"]*?(?=\\))");
                if (methodParametersMatch.Success)
                {
                    memberType = MemberTypes.Method;

                    var methodNameMatch = Regex.Match(memberName, "^[a-zA-Z0-9_\\- ]*");
                    memberName = methodNameMatch.Value;

                    if (!string.IsNullOrEmpty(methodParametersMatch.Value))
                    {
                        var methodParameters = methodParametersMatch.Value.Split(',');
                        memberParameterValues = new object[methodParameters.Length];
                        for (int i = 0; i < methodParameters.Length; i++)
                        {
                            var methodParameter = methodParameters[i].Trim();
                            if (methodParameter.StartsWith("\"") && methodParameter.EndsWith("\""))
                            {
                                memberParameterValues[i] = methodParameter.Trim('"');
                            }
                            else
                                memberParameterValues[i] = int.Parse(methodParameter);

                        }
                    }
                }
            }

            object memberContextValue = null;
            if (memberType == MemberTypes.Property)
                memberContextValue = GetPropertyValue(objectContextType, objectContext, memberName, memberIndexer);
            if (memberType == MemberTypes.Method)
                memberContextValue = GetMethodValue(objectContextType, objectContext, memberName, memberParameterValues);

            // Each further segment is resolved against the value just obtained, so "a.b.c" reads c
            // from b from a.
            if (index + 1 < memberNames.Length)
                return ResolveObjectMembers(memberNames, index + 1, memberContextValue);
            return memberContextValue != null ? memberContextValue.ToString() : string.Empty;
        }

        /// <summary>
        /// Reads the named property and, if a key is given, applies it through a one-parameter
        /// default-member indexer of the property's declared type.
        /// </summary>
        private object GetPropertyValue(Type objectContextType, object objectContext, string propertyName, string propertyIndexer)
        {
            // Objektkontext findne
            var objectContextProperty = objectContextType.GetProperty(propertyName);
            // Objektkontext auslesen
            object memberContextValue = objectContextProperty.GetValue(objectContext, null);
            if (propertyIndexer != null)
            {
                // Einen eventuellen Indexer auflösen
                var members = objectContextProperty.PropertyType.GetDefaultMembers();
                // Example: "5" becomes the int 5, "2.5" a double, and "abc" stays a string.
                var propertyIndexerValue = ResolveValueType(propertyIndexer);
                // A key that looks numeric or like a Guid stays the written string when no indexer
                // takes the type chosen by ResolveValueType, so a string-keyed collection finds it.
                if (!members.OfType<PropertyInfo>().Any(member => member.GetIndexParameters().Length == 1 && member.GetIndexParameters()[0].ParameterType.IsInstanceOfType(propertyIndexerValue)))
                    propertyIndexerValue = propertyIndexer;
                // Each default-member property with one parameter that accepts the key is invoked
                // on the current value, which then replaces it.
                for (int i = 0; i < members.Length; i++)
                {
                    if (members[i].MemberType == MemberTypes.Property)
                    {
                        objectContextProperty = (PropertyInfo)members[i];
                        var parameters = objectContextProperty.GetIndexParameters();
                        if (parameters.Length == 1)
                        {
                            // The indexer is used when its single parameter takes the key. Example:
                            // "[5]" picks an int indexer, or an object-keyed one with the int 5.
                            if (parameters[0].ParameterType.IsInstanceOfType(propertyIndexerValue))
                                memberContextValue = objectContextProperty.GetValue(memberContextValue, new[] { propertyIndexerValue });
                        }

                    }
                }
            }
            return memberContextValue;
        }

        /// <summary>
        /// "ToInt" on an enum unboxes the value directly; this works for enums whose underlying
        /// type is int.
        /// </summary>
        private object GetMethodValue(Type objectContextType, object objectContext, string methodName, object[] methodParameterValues)
        {
            if (methodName == "ToInt" && objectContextType.IsEnum)
                return (int) objectContext;
            MethodInfo objectContextMethod = null;
            // The method is looked up by the exact runtime types of the parsed arguments, which
            // are only string or int, so overloads taking other types are not found.
            if ( methodParameterValues == null || methodParameterValues.Length == 0 )
                objectContextMethod = objectContextType.GetMethod(methodName, new Type[] { });
            else
                objectContextMethod = objectContextType.GetMethod(methodName, methodParameterValues.Select<object, Type>(methodParameter => methodParameter.GetType()).ToArray());
            return objectContextMethod.Invoke(objectContext, methodParameterValues);
        }

        /// <summary>
        /// Tries int, then double, then Guid, returning the first conversion that succeeds;
        /// Convert.ChangeType parses with the current culture.
        /// </summary>
        private object ResolveValueType(string value)
        {
            Type[] valueTypes = { typeof(int), typeof(double), typeof(Guid) };
            for (int i = 0; i < valueTypes.Length; i++)
            {
                try
                {
                    if (valueTypes[i] == typeof(Guid))
                        return new Guid(value);
                    return Convert.ChangeType(value, valueTypes[i]);
                }
                catch (Exception)
                {
                }
            }

            // A string that no type accepts is returned unchanged as the key.
            return value;
        }
        #endregion
    }
}
