/*
 * Validates C# identifiers and dotted namespace names through the C# CodeDom provider of one
 * lazily created shared instance, and records each rejection as an error in AppMessages.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    #region using directives

    using System;
    using System.CodeDom.Compiler;

    #endregion

    public class CSharpLanguageHelper
    {
		#region singleton
		private static CSharpLanguageHelper sInstance;

		private CSharpLanguageHelper()
		{
		}
		
		public static CSharpLanguageHelper Instance
		{
			get { return sInstance ?? (sInstance = new CSharpLanguageHelper()); }
		}
		#endregion singleton

        /// <summary>
        /// An invalid name is both reported as an error and returned as false.
        /// </summary>
        public Boolean IsValidName(String name)
        {
			bool valid = codeDomProvider.IsValidIdentifier(name);
			if (!valid)
			{
				AppMessages.Instance.AddError(String.Format(StringResources.NoValidIdentifier, name));
			}
			return valid;
        }

        /// <summary>
        /// Null or empty input returns false without any message. Each dot-separated part must be
        /// an identifier: "A.1b" reports "1b" inside "A.1b", a lone "1b" uses the plain identifier
        /// message, and "A..B" fails on the empty part.
        /// </summary>
        public Boolean IsValidNamespace(String ns)
        {
            if (String.IsNullOrEmpty(ns))
            {
                return false;
            }

            String[] tokens = ns.Split('.');
            foreach (String currentToken in tokens)
            {
                if (!codeDomProvider.IsValidIdentifier(currentToken))
                {
                    if (currentToken == ns)
                    {
						AppMessages.Instance.AddError(String.Format(StringResources.NoValidIdentifier, currentToken));
					}
                    else
                    {
						AppMessages.Instance.AddError(String.Format(StringResources.NoValidNamespaceIdentifier, currentToken, ns));
					}
                    // Stops at the first invalid part, so at most one error is reported per call.
                    return false;
                }
            }
            return true;
        }

        protected CodeDomProvider codeDomProvider = CodeDomProvider.CreateProvider("C#");

    }
}
