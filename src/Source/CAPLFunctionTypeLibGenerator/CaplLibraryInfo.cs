/*
 * Collects everything read from one CAPL library: test cases, test functions, test sequences and
 * simple functions in separate hash sets, plus the enumerations in a list. The extractor fills it
 * through the Add methods and later code reads it through the Get methods, which hand out the live
 * collections.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Collections.Generic;

	public class CaplLibraryInfo
	{
        public CaplLibraryInfo(string name)
        {
            this.Name = name;
            // Hash sets use CaplFunctionInfo equality, so a second function with the same name and
            // parameter types is silently not added.
            testcases = new HashSet<CaplFunctionInfo>();
            testfunctions = new HashSet<CaplFunctionInfo>();
            testsequences = new HashSet<CaplFunctionInfo>();
			simpleFunctions = new HashSet<CaplFunctionInfo>();
			// Enumerations are kept in insertion order without duplicate checks.
			enumerations = new List<CaplEnumInfo>();
        }

        public string Name { get; set; }

		/// <summary>
		/// Return an namespace name for capl enumerations library. 
		/// For example, Given an 'TestLibrary', return 'CaplEnums.TestLibrary'
		/// </summary>
		/// <returns>Enumeration namespace</returns>
        public string GetEnumNamespace()
        {
            return namespace_enums + this.Name;
        }

        public void AddTestCase(CaplFunctionInfo functionInfo)
        {
            testcases.Add(functionInfo);
        }

        public void AddTestFunction(CaplFunctionInfo functionInfo)
        {
            testfunctions.Add(functionInfo);
        }

        public void AddTestSequence(CaplFunctionInfo functionInfo)
        {
            testsequences.Add(functionInfo);
        }

		public void AddSimpleFunction(CaplFunctionInfo functionInfo)
		{
			simpleFunctions.Add(functionInfo);
		}

		public void AddEnumeration(CaplEnumInfo enumInfo)
		{
			enumerations.Add(enumInfo);
		}

        public IEnumerable<CaplFunctionInfo> GetTestCases()
        {
            return testcases;
        }

        public IEnumerable<CaplFunctionInfo> GetTestFunctions()
        {
            return testfunctions;
        }

        public IEnumerable<CaplFunctionInfo> GetTestSequences()
        {
            return testsequences;
        }

		public IEnumerable<CaplFunctionInfo> GetSimpleFunctions()
		{
			return simpleFunctions;
		}

		public IList<CaplEnumInfo> GetEnumerations()
		{
			return enumerations;
		}

		/// <summary>
		/// Counts functions only; enumerations are not included.
		/// </summary>
		public int CountTotal()
		{
			return testcases.Count + testfunctions.Count + testsequences.Count + simpleFunctions.Count;
        }

        /// <summary>
        /// Returns the first enumeration with the exact name, or null when none matches.
        /// </summary>
        public CaplEnumInfo GetEnumerationByName(String name)
        {
			return enumerations.Find(f => f.Name == name);
		}

        #region private members

        /// <summary>
        /// Static prefix shared by all instances.
        /// </summary>
        private static string namespace_enums = "CaplEnums.";

        private HashSet<CaplFunctionInfo> testcases;
        private HashSet<CaplFunctionInfo> testfunctions;
        private HashSet<CaplFunctionInfo> testsequences;
		private HashSet<CaplFunctionInfo> simpleFunctions;
		private List<CaplEnumInfo> enumerations;

        #endregion private members
	}
}
