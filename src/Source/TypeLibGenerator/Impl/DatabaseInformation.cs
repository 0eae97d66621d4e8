using System;

namespace Vector.CANalyzer.TypeLibGenerator
{
  /// <summary>
  /// The definition of the structure AppChannel
  /// </summary>
  [Serializable]
  public struct AppChannel
  {
    /// <summary>
    /// Specify the databases type for this database.
    /// </summary>
    public BusType BusType { get; set; }

    /// <summary>
    /// A mask that specifies the channels to which this database is assigned.
    /// Channel mask is a value with bits corrresponding to each assigned channel.<br />
    /// LEFTMOST bit corresponds to lowest channel number.<br/>
    /// Example :<br/>
    /// If database assigned to Channel 1 and 3, then mask value will be 5 (0101) .
    /// </summary>
    public long ChannelMask { get; set; }
  }

  /// <summary>
  /// The definition of the class DatabaseInformation
  /// </summary>
  [Serializable]
  public class DatabaseInformation
  {
    /// <summary>
    /// The ANSI path to the database file
    /// </summary>
    public string File { get; set; }

    /// <summary>
    /// Channel assignment of database file
    /// </summary>
    public AppChannel ChannelAssignment { get; set; }

    /// <summary>
    /// The custom db network name to use
    /// </summary>
    public string CustomDBNetworkName { get; set; }

    /// <summary>
    /// Ways to specify how to open the database file
    /// </summary>
    public string OpenInfoString { get; set; }

    /// <summary>
    /// The ANSI name (or path) of a generated file
    /// </summary>
    public string OutputFileName { get; set; }
  }

  /// <summary>
  /// The definition of the enumeration AccessorEnum
  /// </summary>
  public enum AccessorEnum
  {
    /// <summary>
    /// No value is given, so ePublic is 0 and is what default(AccessorEnum) and an unset field of
    /// this type hold.
    /// </summary>
    ePublic,
    eInternal,
    eProtected,
    ePrivate
  }

  /// <summary>
  /// The definition of the enumeration BusType
  /// </summary>
  public enum BusType
  {
    /// <summary>
    /// Values are explicit and skip 2 to 4, so an integer cast must match these numbers, not the
    /// member order. Wildcard is the only negative value.
    /// </summary>
    Invalid = 0,
    CAN = 1,
    LIN = 5,
    MOST = 6,
    FlexRay = 7,
    BEAN = 8,
    J1708 = 9,
    Wildcard = -1
  }

  /// <summary>
  /// CAPL functons set, that will be generated
  /// </summary>
  public enum CaplFunctionsSet
  {
    TestModule,
    TestUnit,
  }

  /// <summary>
  /// Type of CAPL function.
  /// </summary>
  public enum CaplFunctionType
  {
    /// <summary>
    /// Members after kFunction count up from it, so kLastEntry is 4, the number of types above it.
    /// A member inserted before it raises that value.
    /// </summary>
    kFunction = 0,
    kTestcase,
    kTestfunction,
    kTestSequence,
    kLastEntry,
  };

  /// <summary>
  /// The definition of the enumeration ConstStaticEnum
  /// </summary>
  public enum ConstStaticEnum
  {
    /// <summary>
    /// default(ConstStaticEnum) is eNormal, the implicit 0.
    /// </summary>
    eNormal,
    eStatic,
    eConst
  }

  /// <summary>
  /// The definition of the enumeration NamespaceMode.
  /// </summary>
  public enum NamespaceMode
  {
    /// <summary>
    /// Each value is a sum of bits: network 8, database 4, node 2, message 1. For example
    /// NetworkAndNodeName is 8 + 2 = 10, and Full is 8 + 4 + 2 + 1 = 15.
    /// </summary>
    Full = 15,
    NetworkAndDatabaseAndNodeName = 14,
    NetworkAndDatabaseAndMessageName = 13,
    NetworkAndDatabaseName = 12,
    NetworkAndNodeAndMessageName = 11,
    NetworkAndNodeName = 10,
    NetworkAndMessageName = 9,
    OnlyNetworkName = 8,
    DatabaseAndNodeAndMessageName = 7,
    DatabaseAndNodeName = 6,
    DatabaseAndMessageName = 5,
    OnlyDatabaseName = 4,
    NodeAndMessageName = 3,
    OnlyNodeName = 2,
    OnlyMessageName = 1,
    NoNamespace = 0
  }

  /// <summary>
  /// Types of .NET Version
  /// </summary>
  public enum DotNetVersionType
  {
    /// <summary>
    /// Version 2.0 or higher
    /// </summary>
    DotNet2 = 2,

    /// <summary>
    /// Version 4.0 or higher
    /// </summary>
    DotNet4 = 4,
  };

  /// <summary>
  /// Generation result
  /// </summary>
  public enum GenerationResult
  {
    /// <summary>
    /// One or more .NET METs were generated
    /// </summary>
    LibrariesGenerated = 1,

    /// <summary>
    /// No .NET METs were generated because no generation was needed
    /// </summary>
    NoGenerationNeeded = 2,

    /// <summary>
    /// The generation process was canceled
    /// </summary>
    Canceled = 3,
  }

  /// <summary>
  /// Interface for transferring messages.
  /// </summary>
  public interface IMessageHandler
  {
    /// <summary>
    /// Function for handling an info message
    /// </summary>
    /// <param name="message">The message</param>
    void AddInfo(string message);

    /// <summary>
    /// Function for handling a warning message
    /// </summary>
    /// <param name="message">The message</param>
    void AddWarning(string message);

    /// <summary>
    /// Function for handling an error message
    /// </summary>
    /// <param name="message">The message</param>
    void AddError(string message);
  }
}
