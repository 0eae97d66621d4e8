/*
 * Holds one enumeration read from a CAPL library description: its name, a C# integral type keyword
 * assigned after construction, and its named values kept as BigInteger.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Collections.Generic;
	using System.Numerics;

	public class CaplEnumInfo
	{
		public CaplEnumInfo(string name)
		{
			elements = new Dictionary<string, BigInteger>();
			this.Name = name;
			this.EnumType = null;
		}

		public string Name { get; set; }

		public string EnumType { get; set; }

		public void AddElement(String name, BigInteger value)
		{
			// Dictionary.Add throws ArgumentException when an element name repeats within one
			// enumeration.
			elements.Add(name, value);
		}

		public Dictionary<string, BigInteger> GetElements()
		{
			return elements;
		}

		private Dictionary<string, BigInteger> elements;
	}
}
