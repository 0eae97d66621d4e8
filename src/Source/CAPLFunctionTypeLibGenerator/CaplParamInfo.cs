/*
 * Describes one function parameter or return type: its name, the type string, an accessor name and
 * flags for local, enum and array types, all fixed at construction. Equality and hashing look only
 * at the type string, which is what CaplFunctionInfo relies on when comparing signatures.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;

    public class CaplParamInfo
    {
        public CaplParamInfo(string name, string type, string accessor, bool isLocalType, bool isEnumType, bool isArrayType)
        {
            IsLocalType = isLocalType;
            IsEnumType = isEnumType;
            IsArrayType = isArrayType;
            Name = name;
            Accessor = accessor;
            DataType = type;
        }

        public string Name { get; private set; }

        public string Accessor { get; private set; }

        public string DataType { get; private set; }

        public bool IsLocalType { get; private set; }

        public bool IsEnumType { get; private set; }

        public bool IsArrayType { get; private set; }

        #region Additional Implementations

        /// <summary>
        /// Consistent with Equals: only DataType counts, so "a" and "b" of the same type are equal.
        /// </summary>
        public override int GetHashCode()
        {
            return DataType.GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            var otherParamInfo = obj as CaplParamInfo;
            if (otherParamInfo == null)
            {
                return false;
            }
            return DataType == otherParamInfo.DataType;
        }
        #endregion Additional Implementations
    }
}
