/*
 * Reads a CAPL library description XML file into a CaplLibraryInfo. The root "tclibrary" element
 * is scanned child by child: test cases, test functions, simple functions and enumerations are
 * parsed and added, test sequences only for the TestUnit function set, and any other element is
 * skipped whole. ExtractFunctionInfo returns null for a function with an unsupported return or
 * parameter type; the element is still consumed, and the function is dropped. IO and XML errors
 * are wrapped in GeneratorException; a GeneratorException thrown while parsing propagates
 * unchanged.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Numerics;

    internal class CaplFunctionInfoExtractor
	{
		/// <summary>
		/// The caplFunctionSet only decides whether "testsequence" elements are parsed; the
		/// nameSpace becomes the library name.
		/// </summary>
		public static CaplLibraryInfo ExtractFunctionInfos(string libraryInfoFile, string nameSpace, CaplFunctionsSet caplFunctionSet)
		{
            if (libraryInfoFile == null)
			{
				throw new ArgumentNullException("libraryInfoFile");
			}
			try
			{
				CaplLibraryInfo libraryInfo = new CaplLibraryInfo(nameSpace);
				using (var sr = new StreamReader(libraryInfoFile))
				using (var reader = new XmlTextReader(sr))
				{
					reader.Normalization = true;
					reader.WhitespaceHandling = WhitespaceHandling.None;
					// A null resolver stops the reader from fetching external resources such as
					// DTDs.
					reader.XmlResolver = null;
					// Moves past the XML declaration to the root, which must be "tclibrary" or
					// ReadStartElement throws XmlException.
					reader.Read();
					reader.MoveToContent();
					reader.ReadStartElement("tclibrary");
					reader.MoveToContent();

					// An empty root such as <tclibrary/> leaves the reader at the end of the
					// document, so the empty library is returned at once.
					if (reader.EOF)
					{
						return libraryInfo;
					}

					// Each branch must consume its whole element, otherwise this loop would see
					// the same start element again.
					while (reader.IsStartElement())
					{
						CaplFunctionInfo functionInfo;
						if (reader.IsStartElement("testcase"))
						{
							functionInfo = ExtractFunctionInfo(reader);
							if (functionInfo != null)
							{
								libraryInfo.AddTestCase(functionInfo);
							}
						}
						else if (reader.IsStartElement("testfunction"))
						{
							functionInfo = ExtractFunctionInfo(reader);
							if (functionInfo != null)
							{
								libraryInfo.AddTestFunction(functionInfo);
							}
						}
						else if (reader.IsStartElement("testsequence") && caplFunctionSet == CaplFunctionsSet.TestUnit)
                        {
                            functionInfo = ExtractFunctionInfo(reader);
                            if (functionInfo != null)
                            {
                                libraryInfo.AddTestSequence(functionInfo);
                            }
                        }
						else if (reader.IsStartElement("function"))
						{
							functionInfo = ExtractFunctionInfo(reader);
							if (functionInfo != null)
							{
								libraryInfo.AddSimpleFunction(functionInfo);
							}
						}
						else if (reader.IsStartElement("enumeration"))
						{
							var enumInfo = ExtractEnumInfo(reader);
							if (enumInfo != null)
							{
								libraryInfo.AddEnumeration(enumInfo);
							}
						}
						else
						{
							// Unknown elements are skipped with all their content.
							reader.ReadOuterXml();
						}
					}

					// Consumes the closing </tclibrary> tag.
					reader.ReadEndElement();
				}
				return libraryInfo;
			}
			catch (IOException exception)
			{
				// An XmlException thrown inside the helpers below, for example for a missing name
				// attribute, ends up in the second handler with its line and position.
				throw new GeneratorException("Reading of CAPL library info failed", exception);
			}
			catch (XmlException exception)
			{
                throw new GeneratorException("Parsing of CAPL library info failed", exception);
			}
		}

        /// <summary>
        /// Called with the reader on the start tag of a function-like element and returns with the
        /// reader past its end tag. A missing "name" attribute throws; an unsupported type makes
        /// the result null.
        /// </summary>
        private static CaplFunctionInfo ExtractFunctionInfo(XmlTextReader reader)
        {
            String functionName = reader.GetAttribute("name");
            if (functionName == null)
            {
                throw new XmlException("Function name is missing", null, reader.LineNumber, reader.LinePosition);
            }

            // A self-closing element describes a function without parameters and with a void
            // return.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                reader.MoveToContent();
                return new CaplFunctionInfo(functionName);
            }

            reader.Read();
            reader.MoveToContent();

            // Maps CAPL scalar type names to CLR types, e.g. CAPL "int" is 16 bits and "long" 32
            // bits; "float" maps to Double.
            var types = new Dictionary<string, Type>
				{
					{"char", typeof (SByte)},
					{"int", typeof (Int16)},
					{"long", typeof (Int32)},
					{"int64", typeof (Int64)},
					{"byte", typeof (Byte)},
					{"word", typeof (UInt16)},
					{"dword", typeof (UInt32)},
					{"qword", typeof (UInt64)},
					{"float", typeof (Double)},
				};

            // Parameters additionally accept "string"; return types do not, so a string return
            // drops the function.
            var paramTypes = new Dictionary<string, Type>
                {
                    {"string", typeof (String)},
                };
            paramTypes.AddRange(types);

            // Allowed environment variable suffixes; the mapped CLR type is only used to check
            // that the suffix is known.
            var varTypes = new Dictionary<string, Type>
                {
                    {"Int", typeof (Int16)},
                    {"Float", typeof (Double) },
                    {"String", typeof (String)},
                    {"Data", typeof (Int32)},
                };
            // System variables accept the environment variable kinds plus LongLong, the array
            // kinds and VTS.
            var sysvarTypes = new Dictionary<string, Type>
                {
                    {"LongLong", typeof (String)},
                    {"IntArray", typeof (String)},
                    {"FloatArray", typeof (String)},
                    {"VTS", typeof (String)},
                };
            sysvarTypes.AddRange(varTypes);

            CaplFunctionInfo functionInfo = new CaplFunctionInfo(functionName);

            // Loops over child elements until the parent's end tag; the reader is not advanced in
            // the return branch, so the return element is consumed by the final ReadOuterXml
            // branch below.
            while (true)
            {
                if (reader.IsStartElement("return"))
                {
                    String returnTypeString = reader.GetAttribute("type");
                    if (returnTypeString == null)
                    {
                        throw new XmlException("Return type is missing", null, reader.LineNumber, reader.LinePosition);
                    }

                    // A "void" return leaves ReturnType null, which GetReturnTypeString reports as
                    // "void".
                    if (returnTypeString != "void")
                    {
                        Type returnType;
                        if (types.TryGetValue(returnTypeString, out returnType))
                        {
                            if (functionInfo != null)
                            {
                                functionInfo.SetReturnType(returnType);
                            }
                        }
                        else if (returnTypeString.StartsWith("enum "))
                        {
                            if (functionInfo != null)
                            {
                                // "enum Mode" becomes the local enum type "Mode" by dropping the
                                // five characters of "enum " and trimming.
                                functionInfo.SetReturnType(returnTypeString.Substring(5).Trim());
                            }
                        }
                        else
                        {
                            // Once null, functionInfo stays null; the null checks make the
                            // remaining children be read but ignored.
                            functionInfo = null;
                        }
                    }
                }

                if (reader.IsStartElement("parameter"))
                {
                    String paramName = reader.GetAttribute("name");
                    if (paramName == null)
                    {
                        throw new XmlException("Parameter name is missing", null, reader.LineNumber, reader.LinePosition);
                    }
                    String paramTypeString = reader.GetAttribute("type");
                    if (paramTypeString == null)
                    {
                        throw new XmlException("Parameter type is missing", null, reader.LineNumber, reader.LinePosition);
                    }

                    Type paramType;
                    if (paramTypes.TryGetValue(paramTypeString, out paramType))
                    {
                        if (functionInfo != null)
                        {
                            functionInfo.AddParameter(paramName, paramType, "");
                        }
                    }
                    else if (paramTypeString == "data")
                    {
                        if (functionInfo != null)
                        {
                            functionInfo.AddArrayParameter(paramName, typeof(Byte));
                        }
                    }
                    else if (paramTypeString.StartsWith("enum "))
                    {
                        if (functionInfo != null)
                        {
                            functionInfo.AddParameter(paramName, paramTypeString.Substring(5).Trim(), "", true, true);
                        }
                    }
                    else if (paramTypeString == "signal")
                    {
                        if (functionInfo != null)
                        {
                            functionInfo.AddParameter(paramName, "global::Vector.CANoe.Runtime.Signal", "SignalInterface", false, false);
                        }
                    }
                    else if (paramTypeString.StartsWith("envvar"))
                    {
                        if (varTypes.TryGetValue(paramTypeString.Substring(6).Trim(), out paramType))
                        {
                            if (functionInfo != null)
                            {
                                functionInfo.AddParameter(paramName, "global::Vector.CANoe.Runtime.EnvironmentVariable", "SignalInterface", false, false);
                            }
                        }
                        else
                        {
                            // An unknown variable kind is reported as a warning and drops the
                            // function rather than failing the whole file.
                            AppMessages.Instance.AddWarning("Unsupported EnvironmentVariable Type: " + paramTypeString);
                            functionInfo = null;
                        }
                    }
                    else if (paramTypeString.StartsWith("sysvar"))
                    {
                        // Same suffix handling as envvar, e.g. "sysvar FloatArray" gives
                        // "FloatArray" and a SystemVariableBase parameter.
                        if (sysvarTypes.TryGetValue(paramTypeString.Substring(6).Trim(), out paramType))
                        {
                            if (functionInfo != null)
                            {
                                functionInfo.AddParameter(paramName, "global::Vector.CANoe.Runtime.SystemVariableBase", "SignalInterface", false, false);
                            }
                        }
                        else
                        {
                            AppMessages.Instance.AddWarning("Unsupported SystemVariable Type: " + paramTypeString);
                            functionInfo = null;
                        }
                    }
                    else
                    {
                        functionInfo = null;
                    }

                    // A self-closing parameter needs an explicit Read; otherwise ReadOuterXml
                    // consumes the parameter with its content.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        reader.MoveToContent();
                    }
                    else
                    {
                        reader.ReadOuterXml();
                    }
                }
                else if (!reader.IsStartElement())
                {
                    break;
                }
                else
                {
                    reader.ReadOuterXml();
                }
            }

            // Consumes the end tag of the function element.
            reader.ReadEndElement();

            return functionInfo;
        }

		/// <summary>
		/// Called on an "enumeration" start tag; requires "name" and "integral_type" attributes and
		/// returns with the reader past the element.
		/// </summary>
		private static CaplEnumInfo ExtractEnumInfo(XmlTextReader reader)
		{
			String enumName = reader.GetAttribute("name");
			if (enumName == null)
			{
				throw new XmlException("Enumeration name is missing", null, reader.LineNumber, reader.LinePosition);
			}

			var enumInfo = new CaplEnumInfo(enumName);

			String enumType = reader.GetAttribute("integral_type");
			if (enumType == null)
			{
				throw new XmlException("Enum type is missing", null, reader.LineNumber, reader.LinePosition);
			}
			else if (enumType == "long")
			{
				enumInfo.EnumType = "int";
			}
			else if (enumType == "int64")
			{
				enumInfo.EnumType = "long";
			}
			else if (enumType == "dword")
			{
				enumInfo.EnumType = "uint";
			}
			else if (enumType == "qword")
			{
				enumInfo.EnumType = "ulong";
			}
			else
			{
				throw new XmlException("Enum type '" + enumType + "' is not supported.", null, reader.LineNumber, reader.LinePosition);
			}

			if (reader.IsEmptyElement)
			{
				reader.Read();
				reader.MoveToContent();
				return enumInfo;
			}

			reader.Read();
			reader.MoveToContent();


			while (true)
			{
				// Each "element" child carries its numeric value in the "raw_value" attribute and
				// its name as text content, e.g. <element raw_value="2">Mode2</element>.
				if (reader.IsStartElement("element"))
				{
					String elemRawValString = reader.GetAttribute("raw_value");
					//skip elem value part
					bool isEmptyElement = reader.IsEmptyElement;
					// ReadElementString moves the reader past the end tag; a self-closing element
					// gets an empty name and is advanced by hand further down.
					String elementString = isEmptyElement ? String.Empty : reader.ReadElementString();

					if (elementString == null)
					{
						throw new XmlException("Enum value name is missing", null, reader.LineNumber, reader.LinePosition);
					}
					BigInteger bigInt;
					// A missing raw_value is null and fails TryParse, so it throws like a
					// non-numeric value; this GeneratorException is not caught by the wrappers in
					// ExtractFunctionInfos.
					if (BigInteger.TryParse(elemRawValString, out bigInt))
					{
						enumInfo.AddElement(elementString, bigInt);
					}
					else
					{
						throw new GeneratorException("Enum type (" + elementString + ") value (" + elemRawValString + ") can not be converted.");
                    }
                    if (isEmptyElement)
					{
						reader.Read();
						reader.MoveToContent();
					}
				}
				else if (!reader.IsStartElement())
				{
					break;
				}
				else
				{
					reader.ReadOuterXml();
				}
			}

			// Consumes the closing </enumeration> tag.
			reader.ReadEndElement();

			return enumInfo;
		}
	}
}
