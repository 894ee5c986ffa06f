// Stand-in for CefSharp (the Chromium renderer cannot run here): parsing and binding of a call
// that the page's script would make on a bound object, such as
// ipc.login({"accountid":100000,"name":"admin"}) or JSCSharp.Ready(callback).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CefSharp.Internals
{
    /// <summary>One call typed in place of the page: object.method(arg, arg, ...).</summary>
    internal sealed class PageCall
    {
        /// <summary>The bare word that stands for a JavaScript function passed as an argument.</summary>
        internal const string CallbackWord = "callback";

        private PageCall(string objectName, string methodName, List<PageArgument> arguments)
        {
            ObjectName = objectName;
            MethodName = methodName;
            Arguments = arguments;
        }

        internal string ObjectName { get; }
        internal string MethodName { get; }
        internal List<PageArgument> Arguments { get; }

        /// <summary>
        /// Parses <c>name.method(args)</c>; a leading <c>window.</c> and a trailing <c>;</c> are
        /// allowed. Arguments are JSON values (Json.NET's reader, so 'single quotes' and unquoted
        /// property names are accepted too), <c>undefined</c> (null) or the bare word
        /// <c>callback</c>. Throws FormatException when the text is not such a call.
        /// </summary>
        internal static PageCall Parse(string call)
        {
            if (call == null) throw new ArgumentNullException(nameof(call));
            var text = call.Trim();
            while (text.EndsWith(";", StringComparison.Ordinal)) text = text.Substring(0, text.Length - 1).TrimEnd();

            int open = text.IndexOf('(');
            if (open < 0 || !text.EndsWith(")", StringComparison.Ordinal))
            {
                throw new FormatException("Expected object.method(arguments), got: " + call);
            }

            var head = text.Substring(0, open).Trim();
            if (head.StartsWith("window.", StringComparison.Ordinal)) head = head.Substring("window.".Length);
            int dot = head.LastIndexOf('.');
            if (dot <= 0 || dot == head.Length - 1)
            {
                throw new FormatException("Expected object.method before '(', got: " + head);
            }
            var objectName = head.Substring(0, dot).Trim();
            var methodName = head.Substring(dot + 1).Trim();

            var argumentText = text.Substring(open + 1, text.Length - open - 2);
            var arguments = SplitArguments(argumentText).Select(ParseArgument).ToList();
            return new PageCall(objectName, methodName, arguments);
        }

        /// <summary>
        /// Finds the public instance method by name (case-sensitive, not [JavascriptIgnore]) whose
        /// arity fits, converts the arguments and invokes it on the calling thread. A method's own
        /// exception is rethrown as it is (not wrapped in TargetInvocationException); a missing
        /// method or an argument that does not convert gives ArgumentException.
        /// </summary>
        internal object Invoke(object target, Func<IJavascriptCallback> newCallback, out bool returnsVoid)
        {
            var type = target.GetType();
            var named = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == MethodName
                            && !m.IsSpecialName
                            && !m.ContainsGenericParameters
                            && m.DeclaringType != typeof(object)
                            && !m.IsDefined(typeof(JavascriptIgnoreAttribute), true)
                            && !m.IsDefined(typeof(BindingExcludeAttribute), true))
                .ToList();
            if (named.Count == 0)
            {
                throw new ArgumentException($"'{ObjectName}' ({type.FullName}) has no bound method '{MethodName}'.");
            }

            // Exact arity first; then methods whose extra parameters are optional (CefSharp passes
            // Type.Missing for them).
            var candidates = named.Where(m => m.GetParameters().Length == Arguments.Count)
                .Concat(named.Where(m => m.GetParameters().Length > Arguments.Count
                                         && m.GetParameters().Skip(Arguments.Count).All(p => p.IsOptional)))
                .ToList();
            if (candidates.Count == 0)
            {
                var arities = string.Join(", ", named.Select(m => m.GetParameters().Length).Distinct());
                throw new ArgumentException($"'{ObjectName}.{MethodName}' takes {arities} argument(s), not {Arguments.Count}.");
            }

            ArgumentException firstError = null;
            foreach (var method in candidates)
            {
                object[] values;
                try
                {
                    values = ConvertArguments(method.GetParameters(), newCallback);
                }
                catch (ArgumentException e)
                {
                    firstError = firstError ?? e;
                    continue;
                }

                returnsVoid = method.ReturnType == typeof(void);
                try
                {
                    var result = method.Invoke(target, values);
                    return returnsVoid ? null : result;
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            throw firstError;
        }

        private object[] ConvertArguments(ParameterInfo[] parameters, Func<IJavascriptCallback> newCallback)
        {
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < Arguments.Count ? ConvertArgument(Arguments[i], parameters[i], newCallback) : Type.Missing;
            }
            return values;
        }

        private static object ConvertArgument(PageArgument argument, ParameterInfo parameter, Func<IJavascriptCallback> newCallback)
        {
            var type = parameter.ParameterType;
            if (argument.IsCallback)
            {
                if (type.IsAssignableFrom(typeof(IJavascriptCallback))) return newCallback();
                throw new ArgumentException($"Parameter '{parameter.Name}' is {type.Name}, so it cannot take {CallbackWord}.");
            }

            var token = argument.Token;
            if (type == typeof(IJavascriptCallback))
            {
                if (token.Type == JTokenType.Null) return null;
                throw new ArgumentException($"Parameter '{parameter.Name}' takes a function: pass {CallbackWord}, not {argument.RawText}.");
            }
            if (type == typeof(string))
            {
                // The page passes objects to string parameters; they arrive as their JSON text.
                if (token.Type == JTokenType.String) return (string)token;
                if (token.Type == JTokenType.Null) return null;
                return argument.RawText;
            }
            try
            {
                return token.ToObject(type);
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException
                                      || e is OverflowException || e is ArgumentException)
            {
                throw new ArgumentException($"Argument {argument.RawText} cannot be converted to {type.Name} for parameter '{parameter.Name}': {e.Message}", e);
            }
        }

        /// <summary>Splits at the commas that are outside strings, brackets and braces.</summary>
        private static List<string> SplitArguments(string text)
        {
            var pieces = new List<string>();
            if (text.Trim().Length == 0) return pieces;

            var current = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                {
                    current.Append(c);
                    if (c == '\\' && i + 1 < text.Length) current.Append(text[++i]);
                    else if (c == quote) quote = '\0';
                    continue;
                }
                switch (c)
                {
                    case '"':
                    case '\'':
                        quote = c;
                        break;
                    case '[':
                    case '{':
                        depth++;
                        break;
                    case ']':
                    case '}':
                        depth--;
                        break;
                    case ',' when depth == 0:
                        pieces.Add(current.ToString());
                        current.Clear();
                        continue;
                }
                current.Append(c);
            }
            if (quote != '\0') throw new FormatException("Unterminated string in arguments: " + text);
            pieces.Add(current.ToString());
            return pieces;
        }

        private static PageArgument ParseArgument(string piece)
        {
            var raw = piece.Trim();
            if (raw.Length == 0) throw new FormatException("Empty argument in the argument list.");
            if (raw == CallbackWord) return new PageArgument(raw, null, true);
            if (raw == "undefined") return new PageArgument(raw, JValue.CreateNull(), false);

            try
            {
                using (var reader = new JsonTextReader(new StringReader(raw)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    var token = JToken.ReadFrom(reader);
                    if (reader.Read()) throw new FormatException("More than one JSON value in argument: " + raw);
                    return new PageArgument(raw, token, false);
                }
            }
            catch (JsonReaderException e)
            {
                throw new FormatException($"Argument is not a JSON value ({e.Message}): {raw}", e);
            }
        }
    }

    /// <summary>One argument: its text as typed and its JSON value, or the bare word callback.</summary>
    internal sealed class PageArgument
    {
        internal PageArgument(string rawText, JToken token, bool isCallback)
        {
            RawText = rawText;
            Token = token;
            IsCallback = isCallback;
        }

        internal string RawText { get; }
        internal JToken Token { get; }
        internal bool IsCallback { get; }
    }
}
