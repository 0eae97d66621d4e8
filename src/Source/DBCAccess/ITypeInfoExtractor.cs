using System.Collections.Generic;

namespace Vector.CANalyzer.TypeLibGenerator
{
  /// <summary>
  /// Interface defines the following functions of a type info extractor:
  /// OpenDBFile()
  /// SetNamespaceMode()
  /// ExtractSignalInfos
  /// ExtractEVInfos
  /// ExtractValueTableInfos
  /// CloseDBFile()
  /// </summary>
  internal interface ITypeInfoExtractor
  {
    /// <summary>
    /// Open the DB file to extract the type values
    /// </summary>
    /// <param name="openInfoString">The database file name</param>
    void OpenDBFile(string openInfoString, string networkName);

    /// <summary>
    /// Close the DB file
    /// </summary>
    void CloseDBFile();

    /// <summary>
    /// Sets the namespace mode.
    /// </summary>
    /// <param name="mode">The mode.</param>
    void SetNamespaceMode(long mode);

    /// <summary>
    /// Gets or sets a value indicating whether [ignore special frame types].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [ignore special frame types]; otherwise, <c>false</c>.
    /// </value>
    bool IgnoreSpecialFrameTypes { get; set; }

    /// <summary>
    /// Extracts the Ethernet cluster information.
    /// </summary>
    /// <param name="ethernetClusters">Ethernet cluster</param>
    long ExtractEthernetClusterInformation(ref Cluster ethernetClusters);

    /// <summary>
    /// Extracts the DB signal type information.
    /// </summary>
    /// <param name="fTypeInfos">frame type infos</param>
    /// <param name="sTypeInfos">signal type infos</param>
    /// <returns></returns>
    long ExtractSignalInfos(List<DBFrameInfo> fTypeInfos, List<DBEVOrSignalInfo> sTypeInfos);

    /// <summary>
    /// Extracts the DB Environment Variable type information.
    /// </summary>
    /// <param name="typeInfos">signal type infos</param>
    /// <returns></returns>
    long ExtractEVInfos(List<DBEVOrSignalInfo> typeInfos);

    /// <summary>
    /// Gets the character to use if a duplicate symbol is found.
    /// </summary>
    /// <returns></returns>
    string GetDuplicateSymbol();

    /// <summary>
    /// Extracts the DB value table type information.
    /// </summary>
    /// <param name="valueTableInfos">value table infos</param>
    /// <param name="networkName">network name</param>
    /// <returns></returns>
    long ExtractValueTableInfos(List<DBValueTableInfo> valueTableInfos, string networkName);

    /// <summary>
    /// Sets the CustomDBNetworkName.
    /// </summary>
    /// <param name="networkName">network name</param>
    void SetCustomDBNetworkName(string networkName);
  }

}
