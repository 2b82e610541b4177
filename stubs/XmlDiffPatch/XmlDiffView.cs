// Stand-in for Microsoft XML Diff and Patch (Microsoft.XmlDiffPatch): a small working diff and its HTML view.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
	/// <summary>
	/// Lays a source document and the diffgram XmlDiff wrote for it side by side, one table row per
	/// line: the source in the first pane, the changed document in the second.
	/// </summary>
	public class XmlDiffView
	{
		/// <summary>
		/// Indexed by XmlDiffViewOperation and pane (0 source, 1 changed): whether such lines are
		/// written to that pane.
		/// </summary>
		public static bool[,] HtmlWriteToPane = NewPaneSwitches();

		private struct Line
		{
			public XmlDiffViewOperation operation;
			public int depth;
			public string before;
			public string after;
		}

		private readonly List<Line> lines = new List<Line>();

		private static bool[,] NewPaneSwitches()
		{
			var switches = new bool[7, 2];
			for (int i = 0; i < 7; i++)
			{
				switches[i, 0] = true;
				switches[i, 1] = true;
			}
			return switches;
		}

		public void Load(XmlReader sourceXml, XmlReader diffgram)
		{
			var source = new XmlDocument();
			source.Load(sourceXml);
			var diff = new XmlDocument();
			diff.Load(diffgram);

			lines.Clear();
			XmlElement root = diff.DocumentElement;
			if (root == null || XmlDiff.Children(root).Count == 0)
			{
				foreach (XmlNode child in XmlDiff.Children(source))
					AddSubtree(child, XmlDiffViewOperation.Match, 0);
				return;
			}
			AddChildren(source, root, 0);
		}

		public void GetHtml(TextWriter htmlOutput)
		{
			foreach (Line line in lines)
			{
				int operation = (int)line.operation;
				bool left = HtmlWriteToPane[operation, 0] && line.before != null;
				bool right = HtmlWriteToPane[operation, 1] && line.after != null;
				if (!left && !right)
					continue;

				htmlOutput.Write("<tr><td>");
				if (left)
					WriteCell(htmlOutput, line.operation, line.depth, line.before, true);
				htmlOutput.Write("</td><td>");
				if (right)
					WriteCell(htmlOutput, line.operation, line.depth, line.after, false);
				htmlOutput.Write("</td></tr>");
			}
		}

		private static void WriteCell(TextWriter output, XmlDiffViewOperation operation, int depth, string text, bool sourcePane)
		{
			for (int i = 0; i < depth; i++)
				output.Write("&nbsp;&nbsp;&nbsp;&nbsp;");

			string style;
			switch (operation)
			{
				case XmlDiffViewOperation.Add: style = "style='background-color: yellow' color='black'"; break;
				case XmlDiffViewOperation.Remove: style = "style='background-color: red' color='black'"; break;
				case XmlDiffViewOperation.Change: style = "style='background-color: lightgreen' color='black'"; break;
				case XmlDiffViewOperation.Ignore: style = "style='background-color: white' color='#AAAAAA'"; break;
				default: style = "color='black'"; break;
			}
			output.Write("<font " + style + ">");
			output.Write(WebUtility.HtmlEncode(text));
			output.Write("</font>");
		}

		/// <summary>
		/// Lays out the children of sourceParent following the operations listed under diffParent.
		/// </summary>
		private void AddChildren(XmlNode sourceParent, XmlNode diffParent, int depth)
		{
			List<XmlNode> sourceChildren = XmlDiff.Children(sourceParent);
			foreach (XmlNode operation in XmlDiff.Children(diffParent))
			{
				if (operation.NamespaceURI != XmlDiff.Namespace || operation.LocalName == "change" && operation.Attributes["match"] == null)
					continue;

				XmlNode source = null;
				XmlAttribute match = operation.Attributes["match"];
				if (match != null)
					source = sourceChildren[int.Parse(match.Value) - 1];

				switch (operation.LocalName)
				{
					case "node":
						AddNode(source, operation, depth);
						break;
					case "change":
						AddLine(XmlDiffViewOperation.Change, depth, Text(source), operation.InnerText);
						break;
					case "remove":
						AddSubtree(source, XmlDiffViewOperation.Remove, depth);
						break;
					case "add":
						foreach (XmlNode added in XmlDiff.Children(operation))
							AddSubtree(added, XmlDiffViewOperation.Add, depth);
						break;
				}
			}
		}

		private void AddNode(XmlNode source, XmlNode operation, int depth)
		{
			List<XmlNode> inner = XmlDiff.Children(operation);
			XmlNode attributeChange = null;
			if (inner.Count > 0 && inner[0].LocalName == "change" && inner[0].Attributes["match"] == null)
			{
				attributeChange = inner[0].FirstChild;
				inner.RemoveAt(0);
			}

			if (attributeChange == null && inner.Count == 0)
			{
				AddSubtree(source, XmlDiffViewOperation.Match, depth);
				return;
			}

			string open = OpenTag(source);
			if (attributeChange != null)
				AddLine(XmlDiffViewOperation.Change, depth, open, OpenTag(attributeChange));
			else
				AddLine(XmlDiffViewOperation.Match, depth, open, open);

			if (inner.Count == 0)
			{
				foreach (XmlNode child in XmlDiff.Children(source))
					AddSubtree(child, XmlDiffViewOperation.Match, depth + 1);
			}
			else
			{
				AddChildren(source, operation, depth + 1);
			}

			string close = "</" + source.Name + ">";
			AddLine(XmlDiffViewOperation.Match, depth, close, close);
		}

		private void AddSubtree(XmlNode node, XmlDiffViewOperation operation, int depth)
		{
			bool before = operation != XmlDiffViewOperation.Add;
			bool after = operation != XmlDiffViewOperation.Remove;

			if (node.NodeType != XmlNodeType.Element || XmlDiff.Children(node).Count == 0)
			{
				string text = node.NodeType == XmlNodeType.Element ? node.OuterXml : Text(node);
				AddLine(operation, depth, before ? text : null, after ? text : null);
				return;
			}

			string open = OpenTag(node);
			AddLine(operation, depth, before ? open : null, after ? open : null);
			foreach (XmlNode child in XmlDiff.Children(node))
				AddSubtree(child, operation, depth + 1);
			string close = "</" + node.Name + ">";
			AddLine(operation, depth, before ? close : null, after ? close : null);
		}

		private void AddLine(XmlDiffViewOperation operation, int depth, string before, string after)
		{
			lines.Add(new Line { operation = operation, depth = depth, before = before, after = after });
		}

		private static string OpenTag(XmlNode element)
		{
			return "<" + element.Name + XmlDiff.AttributesText(element) + ">";
		}

		private static string Text(XmlNode node)
		{
			switch (node.NodeType)
			{
				case XmlNodeType.Element:
					return OpenTag(node);
				case XmlNodeType.Comment:
					return "<!--" + node.Value + "-->";
				case XmlNodeType.CDATA:
					return "<![CDATA[" + node.Value + "]]>";
				case XmlNodeType.XmlDeclaration:
				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.DocumentType:
					return node.OuterXml;
				default:
					return node.Value;
			}
		}
	}
}
