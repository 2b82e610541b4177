/*
 * Enums for an XML diff engine: algorithm choice, option flags, node and edit-script operations,
 * descriptor and view kinds, a three-valued bool and node types.
 */
using System;
namespace Microsoft.XmlDiffPatch
{
    internal enum XmlDiffDescriptorType
    {
        Move,
        PrefixChange,
        NamespaceChange
    }
    public enum XmlDiffAlgorithm
    {
        Auto,
        Fast,
        Precise
    }
    internal enum TriStateBool
    {
        Yes,
        No,
        DontKnown,
    }
    internal enum XmlDiffOperation
    {
        Match,
        Add,
        Remove,
        ChangeElementName,
        ChangeElementAttr1,
        ChangeElementAttr2,
        ChangeElementAttr3,
        ChangeElementNameAndAttr1,
        ChangeElementNameAndAttr2,
        ChangeElementNameAndAttr3,
        ChangePI,
        ChangeER,
        ChangeCharacterData,
        ChangeXmlDeclaration,
        ChangeDTD,
        /// <summary>
        /// The names above take 0 to 14 implicitly, ChangeDTD being 14; Undefined is then fixed at
        /// 15 and ChangeAttr at 16.
        /// </summary>
        Undefined = 15,
        ChangeAttr = 16
    }
    internal enum EditScriptOperation
    {
        None,
        Match,
        Add,
        Remove,
        ChangeNode,
        EditScriptReference,
        EditScriptPostponed,
        OpenedAdd,
        OpenedRemove,
        OpenedMatch
    }
    /// <summary>
    /// Each option is its own bit, so options can be OR-ed: IgnoreComments | IgnoreWhitespace is
    /// 10. Without a Flags attribute, ToString prints such a combination as the number.
    /// </summary>
    public enum XmlDiffOptions
    {
        None = 0,
        IgnoreChildOrder = 1,
        IgnoreComments = 2,
        IgnorePI = 4,
        IgnoreWhitespace = 8,
        IgnoreNamespaces = 16,
        IgnorePrefixes = 32,
        IgnoreXmlDecl = 64,
        IgnoreDtd = 128
    }
    internal enum XmlDiffViewOperation
    {
        Match,
        Ignore,
        Add,
        MoveTo,
        Remove,
        MoveFrom,
        Change
    }
    /// <summary>
    /// The non-negative values equal those of System.Xml.XmlNodeType with the same names; None is 0
    /// and Document 9 implicitly. DocumentType and XmlDeclaration get negative values here, and
    /// Namespace and ShrankNode use 100 and 101.
    /// </summary>
    internal enum XmlDiffNodeType
    {
        XmlDeclaration = -2,
        DocumentType = -1,
        None,
        Element,
        Attribute,
        Text,
        CDATA,
        Comment = 8,
        Document,
        EntityReference = 5,
        ProcessingInstruction = 7,
        SignificantWhitespace = 14,
        Namespace = 100,
        ShrankNode = 101
    }
}
