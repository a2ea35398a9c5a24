/*
 * Builds indented XML text by appending to xmlStr as callers walk a structure. Nodes that hold
 * children are opened with beginNode, beginNodeWithAttr or beginNodeOpen and closed with endNode.
 * The indent count goes up by one on each opening and down by one on each closing, so those calls
 * must be paired and nested. Each add method writes one complete element on a single line at the
 * current depth, tagged with a type attribute. Text content passes through xmlExcapeNodeContent
 * and names pass through xmlExcapeNodeAttr.
 */
using UnityEngine;

public class UniSWFXmlDump
{
    /// <summary>
    /// Current nesting depth; addIndent writes INDENT this many times, so at depth 2 a line starts
    /// with six spaces.
    /// </summary>
    public int indent;

    public string xmlStr = string.Empty;

    public static string INDENT = "   ";

    public void beginNode(string name)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + ">" + "\n";
        indent++;
    }

    /// <summary>
    /// Writes the opening tag without its closing bracket so attr can append attributes.
    /// beginNodeClose must follow before any child, and endNode still closes the node because the
    /// depth was already raised here.
    /// </summary>
    public void beginNodeOpen(string name)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name;
        indent++;
    }
    public void beginNodeClose()
    {
        xmlStr += ">" + "\n";
    }

    /// <summary>
    /// Appends name="value" to a tag left open by beginNodeOpen; the value is written as given, so
    /// this is only valid before beginNodeClose.
    /// </summary>
    public void attr(string attr, string attrVal)
    {
        attr = xmlExcapeNodeAttr(attr);
        xmlStr += " " + attr + "=\"" + attrVal + "\"";
    }

    /// <summary>
    /// Same as beginNode but with one attribute; the attribute name and value go into the tag as
    /// given, and only the node name passes through xmlExcapeNodeAttr.
    /// </summary>
    public void beginNodeWithAttr(string name, string attr, string attrVal)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " " + attr + "=\"" + attrVal + "\"" + ">" + "\n";
        indent++;
    }

    /// <summary>
    /// Writes all values inside one element separated by ", ", so {1, 2.5} gives 1, 2.5; a null or
    /// empty array gives an empty element. Numbers use the default ToString format.
    /// </summary>
    public void addArray(string name, float[] values)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"float\">";
        if (values != null)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    xmlStr += ", ";
                xmlStr += values[i].ToString();
            }
        }
        xmlStr += "</" + name + ">" + "\n";
    }

    public void addArray(string name, int[] values)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"int\">";
        if (values != null)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    xmlStr += ", ";
                xmlStr += values[i].ToString();
            }
        }
        xmlStr += "</" + name + ">" + "\n";
    }

    public void addArray(string name, Vector3[] values)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"Vector3\">";
        if (values != null)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    xmlStr += ", ";
                // Each vector becomes a parenthesised x,y,z triple, so the outer ", " still
                // separates one entry from the next.
                xmlStr += "(" + values[i].x + "," + values[i].y + "," + values[i].z + ")";
            }
        }
        xmlStr += "</" + name + ">" + "\n";
    }

    public void addArray(string name, Color[] values)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"Color\">";
        if (values != null)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    xmlStr += ", ";
                xmlStr += "(" + values[i].r + "," + values[i].g + "," + values[i].b + "," + values[i].a + ")";
            }
        }
        xmlStr += "</" + name + ">" + "\n";
    }

    public void addArray(string name, string[] values)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"string\">";
        if (values != null)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    xmlStr += ", ";
                // Entries go straight to the escape helper, so a null entry prints "null".
                xmlStr += xmlExcapeNodeContent(values[i]);
            }
        }
        xmlStr += "</" + name + ">" + "\n";
    }


    public void addString(string name, string v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"string\">" + xmlExcapeNodeContent(v) + "</" + name + ">" + "\n";
    }
    public void addBool(string name, bool v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"bool\">" + v + "</" + name + ">" + "\n";
    }
    public void addFloat(string name, float v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"float\">" + v + "</" + name + ">" + "\n";
    }
    /// <summary>
    /// This int overload tags the element type="int".
    /// </summary>
    public void addFloat(string name, int v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"int\">" + v + "</" + name + ">" + "\n";
    }
    public void addColor(string name, Color v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += "<" + name + " type=\"Color\">" + v.r + ", " + v.g + ", " + v.b + ", " + v.a + "</" + name + ">" + "\n";
    }
    public void addMatrix(string name, pumpkin.geom.Matrix mat)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        // Six matrix components in the order a, b, c, d, tx, ty.
        xmlStr += "<" + name + " type=\"Matrix\">"
            + mat.a + ", "
            + mat.b + ", "
            + mat.c + ", "
            + mat.d + ", "
            + mat.tx + ", "
            + mat.ty + "</" + name + ">" + "\n";
    }
    public void addVector2(string name, Vector2 v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += @"<" + name + @" type=""Vector2"">" + v.x + ", " + v.y + @"</" + name + @">" + "\n";
    }



    public void addVector3(string name, Vector3 v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += @"<" + name + @" type=""Vector3"">" + v.x + ", " + v.y + ", " + v.z + @"</" + name + @">" + "\n";
    }


    public void addRect(string name, Rect r)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        xmlStr += @"<" + name + @" type=""Rect"">" + r.x + ", " + r.y + ", " + r.width + ", " + r.height + @"</" + name + @">" + "\n";
    }
    public void addShaderName(string name, Shader v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        string shaderName = "Null";
        // The Unity Object bool test is false both for null and for destroyed objects, and both
        // print Null.
        if (v)
            shaderName = v.name;
        xmlStr += @"<" + name + @" type=""ShaderName"">" + xmlExcapeNodeContent(shaderName) + @"</" + name + @">" + "\n";
    }

    public void addObjectName(string name, Object v)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        string objName = "Null";
        if (v)
            objName = v.name;
        xmlStr += @"<" + name + @" type=""ObjectName"">" + xmlExcapeNodeContent(objName) + @"</" + name + @">" + "\n";
    }

    /// <summary>
    /// Writes v.ToString(), or Null for a null reference, under a caller-chosen type attribute t,
    /// which is written as given.
    /// </summary>
    public void addObjectRef(string name, object v, string t)
    {
        name = xmlExcapeNodeAttr(name);
        addIndent();
        string objName = "Null";
        if (v != null)
            objName = v.ToString();
        xmlStr += @"<" + name + @" type=""" + t + @""">" + xmlExcapeNodeContent(objName) + @"</" + name + @">" + "\n";
    }


    /// <summary>
    /// Lowers the depth before indenting so the closing tag lines up with its opening tag.
    /// </summary>
    public void endNode(string name)
    {
        name = xmlExcapeNodeAttr(name);
        indent--;
        addIndent();
        xmlStr += "</" + name + ">" + "\n";
    }

    public void addIndent()
    {
        for (int i = 0; i < indent; i++)
            xmlStr += INDENT;
    }

    /// <summary>
    /// Replaces only &lt; and &gt;, so "a&lt;b" becomes "a&amp;lt;b"; other characters such as
    /// &amp; and quotes pass through unchanged. A null string gives the text null.
    /// </summary>
    public string xmlExcapeNodeContent(string v)
    {
        if (v == null)
            return "null";
        v = v.Replace("<", "&lt;");
        v = v.Replace(">", "&gt;");
        return v;
    }

    /// <summary>
    /// Returns the string unchanged; every node name goes through here.
    /// </summary>
    public string xmlExcapeNodeAttr(string v)
    {
        return v;
    }
}
