namespace Vector.CANalyzer.TypeLibGenerator
{
  /// <summary>
  /// Factory for getting various TypeInfoExtractors
  /// </summary>
  class VTypeInfoExtractorFactory
  {
    /// <summary>
    /// Factory for getting various VTypeInfoExtractors
    /// </summary>
    /// <returns></returns>
    static public ITypeInfoExtractor CreateTypeInfoExtractor()
    {
      // Each call builds a new extractor; no instance is cached or shared between callers.
      return new VTypeInfoExtractor();
    }
  }
}
