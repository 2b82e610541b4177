// Stand-in for Microsoft XML Diff and Patch (Microsoft.XmlDiffPatch): a small working diff and its HTML view.
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
	/// <summary>
	/// Writes a diffgram of the changes that turn one document into the other. Children are matched
	/// by their longest common subsequence; between matches, nodes of the same kind and name are
	/// compared in place, the rest is removed and added. Whitespace-only nodes are ignored.
	/// The diffgram lists, for each changed parent, every child in order: xd:node (unchanged when
	/// empty, else the changes inside it), xd:change (new text or new attributes), xd:remove,
	/// xd:add (the new node); match attributes are 1-based positions among the source children.
	/// An xd:node holding nothing but an xd:change keeps all its children.
	/// </summary>
	public class XmlDiff
	{
		internal const string Prefix = "xd";
		internal const string Namespace = "http://schemas.microsoft.com/xmltools/2002/xmldiff";

		/// <summary>
		/// Returns true when the documents are identical; the diffgram is written either way.
		/// </summary>
		public bool Compare(XmlNode sourceFile, XmlNode changedFile, XmlWriter diffgramWriter)
		{
			var operations = new List<Operation>();
			bool identical = !DiffChildren(sourceFile, changedFile, operations);

			diffgramWriter.WriteStartElement(Prefix, "xmldiff", Namespace);
			if (!identical)
				WriteOperations(operations, diffgramWriter);
			diffgramWriter.WriteEndElement();
			diffgramWriter.Flush();
			return identical;
		}

		internal static List<XmlNode> Children(XmlNode node)
		{
			var children = new List<XmlNode>();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Whitespace && child.NodeType != XmlNodeType.SignificantWhitespace)
					children.Add(child);
			}
			return children;
		}

		private enum Kind
		{
			Match,
			Descend,
			Change,
			Remove,
			Add
		}

		private sealed class Operation
		{
			public Kind kind;
			public int match;
			public XmlNode changed;
			public bool attributesChanged;
			public List<Operation> children;
		}

		/// <summary>
		/// Fills operations with one entry per child of both parents; returns true if any differs.
		/// </summary>
		private static bool DiffChildren(XmlNode source, XmlNode changed, List<Operation> operations)
		{
			List<XmlNode> a = Children(source);
			List<XmlNode> b = Children(changed);
			var keysA = a.ConvertAll(x => x.OuterXml);
			var keysB = b.ConvertAll(x => x.OuterXml);

			var lengths = new int[a.Count + 1, b.Count + 1];
			for (int i = a.Count - 1; i >= 0; i--)
			{
				for (int j = b.Count - 1; j >= 0; j--)
				{
					lengths[i, j] = keysA[i] == keysB[j]
						? lengths[i + 1, j + 1] + 1
						: System.Math.Max(lengths[i + 1, j], lengths[i, j + 1]);
				}
			}

			bool differs = false;
			var runA = new List<int>();
			var runB = new List<int>();
			int ia = 0, ib = 0;
			while (ia < a.Count || ib < b.Count)
			{
				if (ia < a.Count && ib < b.Count && keysA[ia] == keysB[ib])
				{
					differs |= FlushRuns(a, b, runA, runB, operations);
					operations.Add(new Operation { kind = Kind.Match, match = ia + 1 });
					ia++;
					ib++;
				}
				else if (ib >= b.Count || (ia < a.Count && lengths[ia + 1, ib] >= lengths[ia, ib + 1]))
				{
					runA.Add(ia++);
				}
				else
				{
					runB.Add(ib++);
				}
			}
			differs |= FlushRuns(a, b, runA, runB, operations);
			return differs;
		}

		/// <summary>
		/// Compares the unmatched children pairwise in order; the ones left over are removed or added.
		/// </summary>
		private static bool FlushRuns(List<XmlNode> a, List<XmlNode> b, List<int> runA, List<int> runB, List<Operation> operations)
		{
			if (runA.Count == 0 && runB.Count == 0)
				return false;
			int k = 0;
			for (; k < runA.Count && k < runB.Count; k++)
				operations.Add(DiffPair(a[runA[k]], b[runB[k]], runA[k] + 1));
			for (int r = k; r < runA.Count; r++)
				operations.Add(new Operation { kind = Kind.Remove, match = runA[r] + 1 });
			for (int r = k; r < runB.Count; r++)
				operations.Add(new Operation { kind = Kind.Add, changed = b[runB[r]] });
			runA.Clear();
			runB.Clear();
			return true;
		}

		private static Operation DiffPair(XmlNode source, XmlNode changed, int match)
		{
			if (source.NodeType != changed.NodeType || source.Name != changed.Name)
				return new Operation { kind = Kind.Remove, match = match, changed = changed };

			if (source.NodeType != XmlNodeType.Element)
				return new Operation { kind = Kind.Change, match = match, changed = changed };

			var operation = new Operation { kind = Kind.Descend, match = match, changed = changed, children = new List<Operation>() };
			operation.attributesChanged = AttributesText(source) != AttributesText(changed);
			if (!DiffChildren(source, changed, operation.children))
				operation.children.Clear();
			return operation;
		}

		internal static string AttributesText(XmlNode node)
		{
			var text = new System.Text.StringBuilder();
			foreach (XmlAttribute attribute in node.Attributes)
				text.Append(' ').Append(attribute.Name).Append("=\"").Append(attribute.Value).Append('"');
			return text.ToString();
		}

		private static void WriteOperations(List<Operation> operations, XmlWriter writer)
		{
			foreach (Operation operation in operations)
			{
				string match = operation.match.ToString(CultureInfo.InvariantCulture);
				switch (operation.kind)
				{
					case Kind.Match:
						writer.WriteStartElement(Prefix, "node", Namespace);
						writer.WriteAttributeString("match", match);
						writer.WriteEndElement();
						break;

					case Kind.Descend:
						writer.WriteStartElement(Prefix, "node", Namespace);
						writer.WriteAttributeString("match", match);
						if (operation.attributesChanged)
						{
							writer.WriteStartElement(Prefix, "change", Namespace);
							writer.WriteStartElement(operation.changed.Name);
							foreach (XmlAttribute attribute in operation.changed.Attributes)
								writer.WriteAttributeString(attribute.Name, attribute.Value);
							writer.WriteEndElement();
							writer.WriteEndElement();
						}
						WriteOperations(operation.children, writer);
						writer.WriteEndElement();
						break;

					case Kind.Change:
						writer.WriteStartElement(Prefix, "change", Namespace);
						writer.WriteAttributeString("match", match);
						writer.WriteString(operation.changed.Value);
						writer.WriteEndElement();
						break;

					case Kind.Remove:
						writer.WriteStartElement(Prefix, "remove", Namespace);
						writer.WriteAttributeString("match", match);
						writer.WriteEndElement();
						if (operation.changed != null)
						{
							writer.WriteStartElement(Prefix, "add", Namespace);
							operation.changed.WriteTo(writer);
							writer.WriteEndElement();
						}
						break;

					case Kind.Add:
						writer.WriteStartElement(Prefix, "add", Namespace);
						operation.changed.WriteTo(writer);
						writer.WriteEndElement();
						break;
				}
			}
		}
	}
}
