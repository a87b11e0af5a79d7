/*
 * Defines a value type describing one action: a type, an optional group and rank within that
 * group, and a map of parameters to float values. The group and rank are nullable internally but
 * read as -1 when unset. The parameter map is created lazily on first read. Equality compares the
 * type, group, rank and the parameter entries key by key, and both the copy constructor and Clone
 * build a separate map, so the copy does not share entries with the source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Action
{
    /// <summary>
    /// Data holds information about a single action.
    /// </summary>
    public struct Data
    {
        public Type type;
        private int? _group;
        private int? _groupRank;
        private Dictionary<Parameter, float> _parameters;

        /// <summary>
        /// Reading data.parameters creates a map on this by-value copy if the source had none, so
        /// copying a Data whose map was never touched still works and yields an empty map.
        /// </summary>
        public Data(Data data)
        {
            type = data.type;
            _group = data._group;
            _groupRank = data._groupRank;
            _parameters = new Dictionary<Parameter, float>();
            foreach(KeyValuePair<Parameter, float> pair in data.parameters)
            {
                _parameters[pair.Key] = pair.Value;
            }
        }
        /// <summary>
        /// Unset reads as -1, so an unset group and a group explicitly set to -1 look the same here
        /// and in ==, though ToString prints only the latter.
        /// </summary>
        public int group
        {
            get
            {
                return _group.HasValue ? _group.Value : -1;
            }
            set
            {
                _group = value;
            }
        }
        public int groupRank
        {
            get
            {
                return _groupRank.HasValue ? _groupRank.Value : -1;
            }
            set
            {
                _groupRank = value;
            }
        }
        /// <summary>
        /// A struct copy that reads this before its map exists creates a map of its own, which the
        /// original never sees.
        /// </summary>
        public Dictionary<Parameter, float> parameters
        {
            get
            {
                if(_parameters == null)
                {
                    _parameters = new Dictionary<Parameter, float>(new ParameterEqualityComparer());
                }
                return _parameters;
            }
            set
            {
                _parameters = value;
            }
        }
        public static bool operator ==(Data data1, Data data2)
        {
            if(data1.type != data2.type)
            {
                return false;
            }
            if(data1.group != data2.group)
            {
                return false;
            }
            if(data1.groupRank != data2.groupRank)
            {
                return false;
            }
            // Matching references skip the entry walk; otherwise the maps must have the same count
            // and each key of data1 must map to an equal value in data2. Two Data with no map both
            // read as empty and compare equal.
            if(data1.parameters != data2.parameters)
            {
                if(data1.parameters.Count != data2.parameters.Count)
                {
                    return false;
                }
                foreach (KeyValuePair<Parameter, float> pair in data1.parameters)
                {
                    if(!data2.parameters.ContainsKey(pair.Key))
                    {
                        return false;
                    }
                    if(pair.Value != data2.parameters[pair.Key])
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public static bool operator !=(Data data1, Data data2)
        {
            return !(data1 == data2);
        }
        public override bool Equals(object obj)
        {
            bool same = false;
            // Only another Data goes through the field-by-field comparison of ==.
            if(obj.GetType() == typeof(Data))
            {
                same = this == (Data)obj;
            }
            else
            {
                same = base.Equals(obj);
            }
            return same;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override string ToString()
        {
            string output = string.Empty;
            output += type.ToString();
            // Group and rank appear only when actually set, unlike the -1 the properties report.
            output += _group.HasValue ? " Group: " + _group.ToString() : string.Empty;
            output += _groupRank.HasValue ? " Rank: " + _groupRank.ToString() : string.Empty;
            foreach(KeyValuePair<Parameter, float> pair in parameters)
            {
                output += " " + pair.Key + ": " + pair.Value;
            }
            return output;
        }
        public Data Clone()
        {
            Data data;
            data = new Data();
            data.type = type;
            data._group = _group;
            data._groupRank = _groupRank;
            // The new Data has no map yet, so the first write through parameters creates one that
            // uses ParameterEqualityComparer.
            foreach(KeyValuePair<Parameter, float> pair in parameters)
            {
                data.parameters[pair.Key] = pair.Value;
            }
            return data;
        }
        public struct ParameterEqualityComparer : IEqualityComparer<Parameter>
        {
            public bool Equals(Parameter x, Parameter y)
            {
                return x == y;
            }
            /// <summary>
            /// The hash is the parameter's int conversion, matching Equals, which compares
            /// parameters with ==.
            /// </summary>
            public int GetHashCode(Parameter obj)
            {
                return (int)obj;
            }
        }
    }
}
