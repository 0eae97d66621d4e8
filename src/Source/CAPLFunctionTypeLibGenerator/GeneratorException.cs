namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    /// <summary>
    /// throw this exception type if there is a problem with the whole generator process.
    /// E.g. if there are errors in the parsing process.
    /// </summary>
    [global::System.Serializable]
    public class GeneratorException : Exception
    {
        public GeneratorException() { }

        public GeneratorException(String message)
            : base(message)
        { }

        public GeneratorException(String message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Serialization constructor required by the Serializable attribute so the exception can be
        /// deserialized.
        /// </summary>
        protected GeneratorException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }

    }

    /// <summary>
    /// Exception, throw this when user cancels the generation process.
    /// </summary>
    [global::System.Serializable]
    public class GenerationCanceledException : GeneratorException
    {
        public GenerationCanceledException() { }
        protected GenerationCanceledException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>
    /// Exception, throw this when a type or namespace name is duplicated.
    /// </summary>
    [global::System.Serializable]
    public class DuplicateSymbolException : GeneratorException
    {
        #region Class methods

        /// <summary>
        /// Symbol may be empty; CompileAssembly passes "" and puts the detail into the message
        /// instead.
        /// </summary>
        public DuplicateSymbolException(String symbol)
        {
            mSymbol = symbol;
        }

        public DuplicateSymbolException(String symbol, String message)
            : base(message)
        {
            mSymbol = symbol;
        }

        // Serialization function.
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // You must call the base class first so that the base
            // class gets its chance to serialize its state into
            // the SerializationInfo object being passed in.
            base.GetObjectData(info, context);

            // Now, serialize the field introduced in this class.
            info.AddValue("DuplicateSymbol", mSymbol);
        }

        #endregion

        #region Class properties

        public String Symbol { get { return mSymbol; } }

        #endregion

        #region Class fields

        private String mSymbol;

        #endregion

        #region Serialization Constructors

        /// <summary>
        /// Reads the value that GetObjectData stores under "DuplicateSymbol", so the two key names
        /// must match.
        /// </summary>
        protected DuplicateSymbolException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
            // Reset the property value using the GetValue method.
            mSymbol = info.GetString("DuplicateSymbol");
        }

        #endregion
    }

	/// <summary>
	/// Exception, throw this when parser has errors.
	/// </summary>
	[global::System.Serializable]
	public class GenerationParserException : GeneratorException
	{
		#region Class methods

		/// <summary>
		/// The message comes from a resource format string, with the error count as its only
		/// argument.
		/// </summary>
		public GenerationParserException(int errors)
            : base(String.Format(StringResources.GenerationParserExceptionText, errors))
		{ }

		/// <summary>
		/// Kept private so that every instance carries an error count.
		/// </summary>
		private GenerationParserException()
		{ }

		#endregion

		#region Serialization Constructors

		protected GenerationParserException(SerializationInfo info, StreamingContext context) : base(info, context){}

		#endregion
	}
}
