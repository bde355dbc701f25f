/*
 * String-level helpers behind CommonJsonModel: splitting the body of an object or array into
 * top-level items, and splitting a "key": value member at its colons.
 */
using System;
using System.Collections.Generic;
using System.Text;



namespace Zenbenex.Json {
    public class CommonJsonModelAnalyzer {
        /// <summary>
        /// Name
        /// </summary>
        /// <param name="rawjson">"Keyname":"Value"</param>
        protected string _GetKey(string rawjson) {
            if (string.IsNullOrEmpty(rawjson)) { return rawjson; }
            rawjson = rawjson.Trim();
            // The key is everything before the first colon with all double quotes removed; text
            // without a colon comes back trimmed but keeps its quotes.
            var arr = rawjson.Split(':');
            if (arr.Length < 2) { return rawjson; }
            return arr[0].Replace("\"", string.Empty).Trim();
        }

        protected string _GetValue(string rawjson) {
            if (string.IsNullOrEmpty(rawjson)) { return rawjson; }
            rawjson = rawjson.Trim();
            var arr = rawjson.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (arr.Length < 2) { return rawjson; }
            var sb = new StringBuilder();
            for (var i = 1; i < arr.Length; ++i) {
                sb.Append(arr[i]);
                sb.Append(":");
            }
            if (sb.Length > 0) { sb.Remove(sb.Length - 1, 1); }
            var result = sb.ToString();
            if (result.StartsWith(" \"")) {
                result = result.Substring(1);
            }
            if (result.StartsWith("\"")) {
                result = result.Substring(1);
            }
            if (result.EndsWith("\"")) {
                result = result.Substring(0, result.Length - 1);
            }

            return result;
        }

        protected List<string> _GetCollection(string rawjson) {
            var result = new List<string>();
            if (string.IsNullOrEmpty(rawjson)) { return result; }
            rawjson = rawjson.Trim();
            var sb = new StringBuilder();
            // The depth counters start at -1, meaning directly inside the outer brackets. A comma
            // splits items only at that depth and only outside strings.
            var bigCount = -1;
            var colCount = -1;
            var inString = false;
            var escaped = false;
            for (var i = 0; i < rawjson.Length; ++i) {
                // The first and last characters are skipped as the enclosing brackets, so {} or []
                // gives an empty list.
                if (i == 0) { continue; }
                if (i == rawjson.Length - 1) { continue; }

                var c = rawjson[i];
                if (c == '"' && !escaped) { inString = !inString; }
                // A backslash inside a string marks only the next character as escaped, so \" does
                // not end the string, while after \\ the next quote toggles as usual.
                escaped = inString && c == '\\' && !escaped;
                if (c == '{' && !inString) { ++bigCount; }
                if (c == '}' && !inString) { --bigCount; }
                if (c == '[' && !inString) { ++colCount; }
                if (c == ']' && !inString) { --colCount; }
                if (c == ',' && !inString && bigCount == -1 && colCount == -1) {
                    result.Add(sb.ToString());
                    sb = new StringBuilder();
                }
                else {
                    sb.Append(c);
                }
            }
            // For [1,[2,3],"a,b"] the items are 1, [2,3] and "a,b"; any spaces around items are
            // kept.
            if (sb.Length > 0) {
                result.Add(sb.ToString());
            }
            return result;
        }
    }
}
