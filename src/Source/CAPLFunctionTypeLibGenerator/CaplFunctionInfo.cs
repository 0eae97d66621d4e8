/*
 * Describes one CAPL function signature: its name, an optional return type and an ordered list of
 * CaplParamInfo parameters. The Type-based overloads store the CLR full name and mark the type as
 * neither local nor enum. The string-based overloads default to a local enum type, which is the
 * form used for enumerations declared in the same library. Equality and hashing let the library's
 * hash sets merge functions with the same name and parameter types.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CaplFunctionInfo: IEquatable<CaplFunctionInfo>, IEqualityComparer<CaplFunctionInfo>
	{
	    public string Name { get; set; }

	    public CaplParamInfo ReturnType { get; set; }

		/// <summary>
		/// Order matters: it is the declared parameter order, and equality compares the lists
		/// element by element.
		/// </summary>
		private readonly List<CaplParamInfo> functionParameters = new List<CaplParamInfo>();

        public CaplFunctionInfo(string name)
        {
            ReturnType = null;
            Name = name;
        }

        public void SetReturnType(Type type)
        {
            SetReturnType(type.FullName, false, false);
        }

        /// <summary>
        /// The default flags mark the type as a local enum, so GetReturnTypeString prefixes it with
        /// the caller's namespace.
        /// </summary>
        public void SetReturnType(string typeString, bool isLocalType = true, bool isEnumType = true)
        {
            // A return type has no name and no accessor and is never an array.
            ReturnType = new CaplParamInfo("", typeString, "", isLocalType, isEnumType, false);
        }

        public void AddParameter(string name, Type type, string accessor = "")
		{
			AddParameter(name, type.FullName, accessor, false, false);
		}

        /// <summary>
        /// Stores a parameter whose element type is the given CLR type and whose IsArrayType flag
        /// is set; no accessor is attached.
        /// </summary>
        public void AddArrayParameter(string name, Type type)
        {
            functionParameters.Add(new CaplParamInfo(name, type.FullName, "", false, false, true));
        }

		public void AddParameter(string name, string typeString, string accessor = "", bool isLocalType = true, bool isEnumType = true)
		{
			functionParameters.Add(new CaplParamInfo(name, typeString, accessor, isLocalType, isEnumType, false));
		}

		public string GetParameterName(int index)
		{
			return functionParameters[index].Name;
		}

		public string GetParameterType(int index)
		{
			return functionParameters[index].DataType;
		}

        public CaplParamInfo GetParameter(int index)
        {
            return functionParameters[index];
        }

        public List<CaplParamInfo> GetParameters()
        {
            return functionParameters;
        }

		public int GetParameterCount()
		{
			return functionParameters.Count;
		}

		/// <summary>
		/// Returns "void" while no return type is set. For example, a local enum "Mode" with
		/// localNamespace "CaplEnums.Lib" gives "CaplEnums.Lib.Mode", while a Type-based return
		/// such as Int32 gives "System.Int32" unchanged.
		/// </summary>
		public string GetReturnTypeString(String localNamespace)
		{
			if (ReturnType == null)
			{
				return "void";
			}
			return (ReturnType.IsLocalType ? localNamespace + "." : "")  + ReturnType.DataType;
        }

        #region Additional Implementations
        /// <summary>
        /// Hashes the name only, so overloads share a bucket and Equals then separates them by
        /// their parameter lists.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Two functions are equal when names match and parameter lists match pairwise;
        /// CaplParamInfo compares only DataType, so parameter names and accessors do not affect
        /// equality.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            var otherFunctionInfo = obj as CaplFunctionInfo;
            if (otherFunctionInfo == null)
            {
                return false;
            }
            var result = Name == otherFunctionInfo.Name;
            if (result)
            {
                result = functionParameters.SequenceEqual(otherFunctionInfo.functionParameters);
            }
            return result;
        }

        /// <summary>
        /// Comparer form used through IEqualityComparer; it compares x and y and ignores the
        /// instance it is called on.
        /// </summary>
        public bool Equals(CaplFunctionInfo x, CaplFunctionInfo y)
        {
            bool result = x.Name == y.Name;
            if (result)
            {
                result = x.functionParameters.SequenceEqual(y.functionParameters);
            }
            return result;
        }

        public int GetHashCode(CaplFunctionInfo obj)
        {
            return obj.Name.GetHashCode();
        }

        /// <summary>
        /// Same rule as the override: equal name, then the parameter DataType sequences.
        /// </summary>
        public Boolean Equals(CaplFunctionInfo other)
        {
            bool result = this.Name == other.Name;
            if (result)
            {
                result = this.functionParameters.SequenceEqual(other.functionParameters);
            }
            return result;
        }

        #endregion Additional Implementations
    }
}
