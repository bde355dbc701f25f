/*
 * Navigates JSON text without building a tree: each model keeps its raw text and is classified by
 * its first character as an object, an array or a value. Keyed lookups split an object into its
 * top-level members with _GetCollection and treat each member as a "key": value node. They compare
 * the member's key and wrap its value text in a new model to check or return its kind. Nothing is
 * cached, so every lookup rescans the text, and nested access rescans each level.
 */
using System;
using System.Collections.Generic;


namespace Zenbenex.Json {
    public class CommonJsonModel : CommonJsonModelAnalyzer {
        private String rawjson;
        private bool isValue;
        private bool isModel;
        private bool isCollection;
        /// <summary>
        /// The field keeps the text untrimmed, while classification uses a trimmed copy. Anything
        /// not starting with { or [, including a "key": value member or a bare number, counts as a
        /// value.
        /// </summary>
        internal CommonJsonModel(string rawjson) {
            this.rawjson = rawjson;
            if (rawjson == null) {
                throw new Exception("missing rawjson");
            }
            rawjson = rawjson.Trim();
            if (rawjson.StartsWith("{")) {
                isModel = true;
            }
            else if (rawjson.StartsWith("[")) {
                isCollection = true;
            }
            else {
                isValue = true;
            }

        }

        public string Rawjson { get { return rawjson; } }

        public bool IsValue() { return isValue; }

        /// <summary>
        /// True only if this is an object with a member of that key whose value is neither an
        /// object nor an array; the first member with the key decides.
        /// </summary>
        public bool IsValue(string key) {
            if (!isModel) { return false; }
            if (string.IsNullOrEmpty(key)) { return false; }

            var collection = _GetCollection(rawjson);
            foreach (var col in collection) {
                var model = new CommonJsonModel(col);
                if (!model.IsValue()) { continue; }
                if (model.Key == key) {
                    var m = (new CommonJsonModel(model.Value));
                    return m.IsValue();
                }
            }

            return false;
        }

        public bool IsModel() { return isModel; }

        public bool IsModel(string key) {
            if (!isModel) { return false; }
            if (string.IsNullOrEmpty(key)) { return false; }

            var collection = _GetCollection(rawjson);
            foreach (var col in collection) {
                var model = new CommonJsonModel(col);
                if (!model.IsValue()) { continue; }
                if (model.Key == key) {
                    var m = (new CommonJsonModel(model.Value));
                    return m.IsModel();
                }
            }

            return false;
        }

        public bool IsCollection() { return isCollection; }

        public bool IsCollection(string key) {
            if (!isModel) { return false; }
            if (string.IsNullOrEmpty(key)) { return false; }

            var collection = _GetCollection(rawjson);
            foreach (var col in collection) {
                var model = new CommonJsonModel(col);
                if (!model.IsValue()) { continue; }
                if (model.Key == key) {
                    var m = (new CommonJsonModel(model.Value));
                    return m.IsCollection();
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null for a non-object; otherwise returns each member's key with its quotes
        /// removed, and a key repeated in the text appears twice.
        /// </summary>
        public List<string> GetKeys() {
            if (!isModel) { return null; }
            var result = new List<string>();
            var collection = _GetCollection(rawjson);
            foreach (var col in collection) {
                var key = new CommonJsonModel(col).Key;
                if (!string.IsNullOrEmpty(key)) {
                    result.Add(key);
                }
            }
            return result;
        }

        /// <summary>
        /// Both return null unless this node is a value; for a member, the key is the text before
        /// the first colon and the value is the text after it.
        /// </summary>
        string Key { get { if (IsValue()) { return _GetKey(rawjson); } return null; } }
        string Value { get { if (!IsValue()) { return null; } return _GetValue(rawjson); } }

        /// <summary>
        /// Returns the member's value text with one pair of surrounding quotes removed. For {"a":
        /// "x", "b": {"c":1}}, key a gives x and key b gives the nested object's text.
        /// </summary>
        public string GetValue(string key) {
            if (!isModel) { return null; }
            if (string.IsNullOrEmpty(key)) { return null; }

            var collection = _GetCollection(rawjson);
            foreach (var col in collection) {
                var model = new CommonJsonModel(col);
                if (!model.IsValue()) { continue; }
                if (model.Key == key) {
                    return model.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null both when the key is absent and when its value is not an object, so a null
        /// result does not say which.
        /// </summary>
        public CommonJsonModel GetModel(string key) {
            if (!isModel) { return null; }
            if (string.IsNullOrEmpty(key)) { return null; }

            var collection = _GetCollection(rawjson);
            foreach (var col in collection) {
                var model = new CommonJsonModel(col);
                if (!model.IsValue()) { continue; }
                if (model.Key == key) {
                    var m = (new CommonJsonModel(model.Value));
                    if (!m.IsModel()) { return null; }
                    return m;
                }
            }

            return null;
        }

        public CommonJsonModel GetCollection(string key) {
            if (!isModel) { return null; }
            if (string.IsNullOrEmpty(key)) { return null; }

            var collection = _GetCollection(rawjson);
            foreach (var col in collection) {
                var model = new CommonJsonModel(col);
                if (!model.IsValue()) { continue; }
                if (model.Key == key) {
                    var m = (new CommonJsonModel(model.Value));
                    if (!m.IsCollection()) { return null; }
                    return m;
                }
            }

            return null;
        }

        /// <summary>
        /// Empty for a value node. For an object, each element is one "key": value member; for an
        /// array, each element is one item.
        /// </summary>
        public List<CommonJsonModel> GetCollection() {
            var result = new List<CommonJsonModel>();
            if (IsValue()) { return result; }
            var c = _GetCollection(rawjson);
            foreach (var item in c) {
                result.Add(new CommonJsonModel(item));
            }
            return result;
        }

    }
}
