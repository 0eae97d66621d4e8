namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Von der Klasse "StronglyTypedResourceBuilder" im Klassendesign übersetzt.
    // Um einen anderen Namen hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen Sie dann ResGen
    // mit der Option "/str" erneut aus oder erstellen Sie Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringResources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResources()
        {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use and then cached for every later lookup.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the embedded resource name of the ResX file. If it
                    // doesn't, every lookup throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Vector.CANalyzer.TypeLibGenerator.StringResources", typeof(StringResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuweisungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            // Null means lookups use the current thread's UI culture.
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Byte-Arrays nicht unterstützt ähnelt.
        /// </summary>
        internal static string ByteArraySignalNotSupported {
            get {
                // Each key must match its ResX entry exactly. A key that is missing makes
                // GetString return null.
                return ResourceManager.GetString("ByteArraySignalNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Doppelter Variablenname ähnelt.
        /// </summary>
        internal static string DuplicateTypeName {
            get {
                return ResourceManager.GetString("DuplicateTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler: %1 ähnelt.
        /// </summary>
        internal static string GenerationParserExceptionText {
            get {
                // The value contains a "%1" placeholder, which string.Format does not replace.
                return ResourceManager.GetString("GenerationParserExceptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Diese Zeichenfolge ist für Name oder Qualifizierter Name nicht gültig ähnelt.
        /// </summary>
        internal static string NoValidIdentifier {
            get {
                return ResourceManager.GetString("NoValidIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Diese Zeichenfolge ist für Name ähnelt.
        /// </summary>
        internal static string NoValidNamespaceIdentifier {
            get {
                return ResourceManager.GetString("NoValidNamespaceIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Library generation was not complete because the source database file path is too long ähnelt.
        /// </summary>
        internal static string PathTooLong {
            get {
                // Message used when library generation stops because the source database path is
                // too long.
                return ResourceManager.GetString("PathTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zeichenfolgensignale von CAPL-Code nicht unterstützt. ähnelt.
        /// </summary>
        internal static string StringSignalNotSupported {
            get {
                // Message for string signals that CAPL code cannot use.
                return ResourceManager.GetString("StringSignalNotSupported", resourceCulture);
            }
        }
    }
}
