/*
 * Converts between LINQ to XML and XmlDocument and builds an HTML page that shows the differences
 * between two XML documents. GetDiff first turns both inputs into XmlDocument, and XmlDiff writes
 * the changes as a diffgram. The diffgram is loaded into a document, and XmlDiffView renders it
 * against the old document as table rows. Those rows are wrapped in a page with a legend and
 * Before/After headings.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;

public static class XMLUtils
{
    public static XmlDocument ToXmlDocument(this XContainer xml)
    {
        var doc = new XmlDocument();
        // A null resolver means no external resources such as DTDs or external entities are
        // fetched while loading.
        doc.XmlResolver = null;
        // The XML is rebuilt from its string form, so the result is a separate document from the
        // XContainer.
        doc.LoadXml(xml.ToString());
        return doc;
    }

    public static string ToXmlString(this XmlDocument document)
    {
        var stringWriter = new System.IO.StringWriter();
        document.WriteTo(new XmlTextWriter(stringWriter));
        return stringWriter.ToString();
    }

    public static string GetDiff(XContainer oldX, XContainer newX, bool showAll = false)
    {
        var a = oldX.ToXmlDocument();
        var b = newX.ToXmlDocument();
        return GetDiff(a, b, showAll);
    }
    public static string GetDiff(XmlDocument oldXml, XmlDocument newXml, bool showAll = false)
    {
        var diff = new Microsoft.XmlDiffPatch.XmlDiff();
        System.IO.StringWriter writer = new System.IO.StringWriter();
        XmlWriter xmlWriter = new XmlTextWriter(writer);
        diff.Compare(oldXml, newXml, xmlWriter);

        // HtmlWriteToPane is static, so these values are shared by every XmlDiffView and are
        // overwritten on each call.
        Microsoft.XmlDiffPatch.XmlDiffView.HtmlWriteToPane[0, 0] = showAll;
        Microsoft.XmlDiffPatch.XmlDiffView.HtmlWriteToPane[0, 1] = showAll;
        var v = new Microsoft.XmlDiffPatch.XmlDiffView();
        var diffgramDocument = new XmlDocument();
        diffgramDocument.LoadXml(writer.ToString());
        // The view needs only the old document and the diffgram, because the diffgram holds all
        // changes toward newXml.
        v.Load(new XmlNodeReader(oldXml), new XmlNodeReader(diffgramDocument));

        var sw = new System.IO.StringWriter();
        // GetHtml writes only rows, so the surrounding html, table, legend and header row are
        // written here.
        sw.Write("<html><body><table>");
        sw.Write("<tr><td><b>Legend:</b> <font style='background-color: yellow' color='black'>added</font>&nbsp;&nbsp;<font style='background-color: red'color='black'>removed</font>&nbsp;&nbsp;<font style='background-color: lightgreen' color='black'>changed</font>&nbsp;&nbsp;<font style='background-color: red' color='blue'>moved from</font>&nbsp;&nbsp;<font style='background-color: yellow' color='blue'>moved to</font>&nbsp;&nbsp;<font style='background-color: white' color='#AAAAAA'>ignored</font></td></tr>");
        sw.Write("<tr><td><b>");
        sw.Write("Before");
        sw.Write("</b></td><td><b>");
        sw.Write("After");
        sw.Write("</b></td></tr>");
        v.GetHtml(sw);
        sw.Write("</table></body></html>");
        return sw.ToString();
    }
}
