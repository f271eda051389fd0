/*
 * Represents one XML element as a tree node with an ordered attribute list, an ordered child list
 * and a parent link that AddChild and InsertChild set. Lookups by name pick the index-th match in
 * list order, and the setters update the first match or append a new item when there is none. The
 * typed getters and setters pass through to XmlItem's ValueBool, ValueInt and ValueDouble,
 * returning false or 0 when nothing matches. ToString walks the tree recursively, writing escaped
 * text, optional tab indentation and self-closing tags for empty leaves.
 */
namespace ca.talvetec.xml
{
  using System;
  using System.Collections.Generic;

  public class XmlNode : XmlItem
  {
    /// <summary>
    /// attribute items
    /// </summary>
    protected List<XmlItem> mAttribute;

    /// <summary>
    /// children nodes
    /// </summary>
    protected List<XmlNode> mChild;

    /// <summary>
    /// parent node
    /// </summary>
    protected XmlNode mParent;

    public int NumAttributes { get { return mAttribute.Count; } }

    public int NumChildren { get { return mChild.Count; } }

    public XmlNode Parent { get { return mParent; } }

    /// <summary>
    /// Name and Value are not set here and come from XmlItem; ToString reads Value.Length, so Value
    /// must be non-null before serializing.
    /// </summary>
    public XmlNode()
    {
      mAttribute = new List<XmlItem>();
      mChild = new List<XmlNode>();
    }

    /// <summary>
    /// Builds one element and its subtree as a string, recursing into children at depth + 1. With
    /// format, lines are indented by depth tabs and end in a newline; without it, neither is added.
    /// A root a holding child b with value x gives &lt;a&gt;\n\t&lt;b&gt;x&lt;/b&gt;\n&lt;/a&gt;.
    /// </summary>
    private static string ToString(XmlNode xmlNode, bool format, int depth)
    {
      int i;
      XmlNode node;
      XmlItem item;
      string str = "";
      string val = "";

      string right = "";

      if (format) {
        right = "\n";
      }

      if (format) {
        for (i = 0; i < depth; i++) {
          str += "\t";
        }
      }

      str += "<";
      str += xmlNode.Name;

      for (i = 0; i < xmlNode.NumAttributes; i++) {
        item = xmlNode.GetAttribute(i);

        val = "";
        if (item.Value != null) {
          val = item.Value;

          // & is replaced first so the & of each later reference is not escaped again; a<b&c
          // becomes a&#60;b&#38;c.
          val = val.Replace("&", "&#38;");
          val = val.Replace("\"", "&#34;");
          val = val.Replace("<", "&#60;");
          val = val.Replace(">", "&#62;");
          val = val.Replace("\n", "&#10;");
        }

        str += " ";
        str += item.Name;
        str += "=\"";
        str += val;
        str += "\"";
      }

      // Text is written only for a leaf, so a node with children has its Value left out of the
      // output; a leaf with empty text closes itself.
      if (xmlNode.Value.Length > 0 && xmlNode.NumChildren == 0) {
        val = xmlNode.Value;

        val = val.Replace("&", "&#38;");
        val = val.Replace("\"", "&#34;");
        val = val.Replace("<", "&#60;");
        val = val.Replace(">", "&#62;");
        val = val.Replace("\n", "&#10;");

        str += ">" + val + "</" + xmlNode.Name + ">" + right;
      }
      else if (xmlNode.NumChildren == 0) {
        str += " />" + right;
      }
      else {
        str += ">" + right;
      }

      for (i = 0; i < xmlNode.NumChildren; i++) {
        node = xmlNode.GetChild(i);
        // Null entries in the child list are skipped rather than written.
        if (node != null) {
          str += ToString(node, format, depth + 1);
        }
      }

      if (xmlNode.NumChildren > 0) {
        if (format) {
          for (i = 0; i < depth; i++) {
            str += "\t";
          }
        }

        str += "</";
        str += xmlNode.Name;
        str += ">";

        // Only the root omits the newline after its closing tag, so the whole string does not end
        // in one.
        if (format && depth != 0) {
          str += "\n";
        }
      }

      return str;
    }

    public void AddAttribute(XmlItem item)
    {
      mAttribute.Add(item);
    }

    public void RemoveAttribute(string name)
    {
      RemoveAttribute(name, 0);
    }

    /// <summary>
    /// Removes the index-th attribute named name, counting from 0 in list order. With fewer matches
    /// nothing happens, and a negative index removes the first match. Names compare with ordinal,
    /// case-sensitive string equality.
    /// </summary>
    public void RemoveAttribute(string name, int index)
    {
      int count = 0;

      for (int i = 0; i < mAttribute.Count; i++) {
        if (mAttribute[i].Name == name) {
          count++;

          if (count > index) {
            RemoveAttribute(i);
            return;
          }
        }
      }
    }

    public void RemoveAttribute(int index)
    {
      mAttribute.RemoveAt(index);
    }

    public void RemoveAttributes()
    {
      mAttribute.Clear();
    }

    public XmlItem GetAttribute(string name)
    {
      return GetAttribute(name, 0);
    }

    public XmlItem GetAttribute(string name, int index)
    {
      int count = 0;

      for (int i = 0; i < mAttribute.Count; i++) {
        if (mAttribute[i].Name == name) {
          count++;

          if (count > index) {
            return mAttribute[i];
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Only the upper bound is checked: a past-the-end index returns null, but a negative one
    /// throws ArgumentOutOfRangeException from the list.
    /// </summary>
    public XmlItem GetAttribute(int index)
    {
      if (index < mAttribute.Count) {
        return mAttribute[index];
      }

      return null;
    }

    public string GetAttributeValue(string name)
    {
      return GetAttributeValue(name, 0);
    }

    /// <summary>
    /// A missing attribute gives an empty string, while a present one returns its Value as stored,
    /// which ToString shows can be null.
    /// </summary>
    public string GetAttributeValue(string name, int index)
    {
      XmlItem item = GetAttribute(name, index);
      if (item != null) {
        return item.Value;
      }

      return "";
    }

    public string GetAttributeValueXmlEncode(string name)
    {
      // The value encoded the way ToString writes attribute values.
      string val = GetAttributeValue(name);
      val = val.Replace("&", "&#38;");
      val = val.Replace("\"", "&#34;");
      val = val.Replace("<", "&#60;");
      val = val.Replace(">", "&#62;");
      val = val.Replace("\n", "&#10;");
      return val;
    }

    public bool GetAttributeValueBool(string name)
    {
      return GetAttributeValueBool(name, 0);
    }

    /// <summary>
    /// Falls back to false when no attribute matches; reading an existing value is left to
    /// XmlItem.ValueBool.
    /// </summary>
    public bool GetAttributeValueBool(string name, int index)
    {
      XmlItem item = GetAttribute(name, index);
      if (item != null) {
        return item.ValueBool;
      }

      return false;
    }

    public int GetAttributeValueInt(string name)
    {
      return GetAttributeValueInt(name, 0);
    }

    public int GetAttributeValueInt(string name, int index)
    {
      XmlItem item = GetAttribute(name, index);
      if (item != null) {
        return item.ValueInt;
      }

      return 0;
    }

    public double GetAttributeValueDouble(string name)
    {
      return GetAttributeValueDouble(name, 0);
    }

    public double GetAttributeValueDouble(string name, int index)
    {
      XmlItem item = GetAttribute(name, index);
      if (item != null) {
        return item.ValueDouble;
      }

      return 0;
    }

    /// <summary>
    /// Updates the first attribute named name or appends a new one; later attributes with the same
    /// name are left as they are.
    /// </summary>
    public void SetAttributeValue(string name, string value)
    {
      XmlItem item = GetAttribute(name, 0);
      if (item != null) {
        item.Value = value;
        return;
      }

      AddAttribute(new XmlItem(name, value));
    }

    public void SetAttributeValueBool(string name, bool value)
    {
      XmlItem item = GetAttribute(name, 0);
      if (item != null) {
        item.ValueBool = value;
        return;
      }

      // A new attribute stores bool.ToString(), which writes True or False.
      AddAttribute(new XmlItem(name, value.ToString()));
    }

    public void SetAttributeValueInt(string name, int value)
    {
      XmlItem item = GetAttribute(name, 0);
      if (item != null) {
        item.ValueInt = value;
        return;
      }

      AddAttribute(new XmlItem(name, value.ToString()));
    }

    public void SetAttributeValueDouble(string name, double value)
    {
      XmlItem item = GetAttribute(name, 0);
      if (item != null) {
        item.ValueDouble = value;
        return;
      }

      // New doubles are written with the invariant culture, so 1.5 is stored as 1.5 whatever the
      // current locale's decimal separator.
      AddAttribute(new XmlItem(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Sets the parent link and appends. The node is not taken out of any previous parent's list,
    /// so a node added again elsewhere stays listed there while Parent names the newer owner.
    /// </summary>
    public void AddChild(XmlNode xmlNode)
    {
      xmlNode.mParent = this;
      mChild.Add(xmlNode);
    }

    public void InsertChild(int index, XmlNode xmlNode)
    {
      xmlNode.mParent = this;
      mChild.Insert(index, xmlNode);
    }

    public void RemoveChild(string name)
    {
      RemoveChild(name, 0);
    }

    public void RemoveChild(string name, int index)
    {
      int count = 0;

      for (int i = 0; i < mChild.Count; i++) {
        if (mChild[i].Name == name) {
          count++;

          if (count > index) {
            RemoveChild(i);
            return;
          }
        }
      }
    }

    /// <summary>
    /// The removed child's Parent still points here; RemoveChild(string, int) and RemoveChildren
    /// leave it the same way.
    /// </summary>
    public void RemoveChild(int index)
    {
      mChild.RemoveAt(index);
    }

    public void RemoveChildren()
    {
      mChild.Clear();
    }

    public XmlNode GetChild(string name)
    {
      return GetChild(name, 0);
    }

    /// <summary>
    /// Same counting as the attribute lookup: index 1 returns the second child named name, and null
    /// comes back when there are fewer matches.
    /// </summary>
    public XmlNode GetChild(string name, int index)
    {
      int count = 0;

      for (int i = 0; i < mChild.Count; i++) {
        if (mChild[i].Name == name) {
          count++;

          if (count > index) {
            return mChild[i];
          }
        }
      }

      return null;
    }

    public XmlNode GetChild(int index)
    {
      if (index < mChild.Count) {
        return mChild[index];
      }

      return null;
    }

    public string GetChildValue(string name)
    {
      return GetChildValue(name, 0);
    }

    public string GetChildValue(string name, int index)
    {
      XmlNode node = GetChild(name, index);
      if (node != null) {
        return node.Value;
      }

      return "";
    }

    public bool GetChildValueBool(string name)
    {
      return GetChildValueBool(name, 0);
    }

    public bool GetChildValueBool(string name, int index)
    {
      XmlNode node = GetChild(name, index);
      if (node != null) {
        return node.ValueBool;
      }

      return false;
    }

    public int GetChildValueInt(string name)
    {
      return GetChildValueInt(name, 0);
    }

    public int GetChildValueInt(string name, int index)
    {
      XmlNode node = GetChild(name, index);
      if (node != null) {
        return node.ValueInt;
      }

      return 0;
    }

    public double GetChildValueDouble(string name)
    {
      return GetChildValueDouble(name, 0);
    }

    public double GetChildValueDouble(string name, int index)
    {
      XmlNode node = GetChild(name, index);
      if (node != null) {
        return node.ValueDouble;
      }

      return 0;
    }

    public void SetChildValue(string name, string value)
    {
      SetChildValue(name, value, 0);
    }

    /// <summary>
    /// When the index-th match is missing, one new child is appended. Index 2 with one existing
    /// match therefore creates what becomes the second match, not the third.
    /// </summary>
    public void SetChildValue(string name, string value, int index)
    {
      XmlNode node = GetChild(name, index);
      if (node != null) {
        node.Value = value;
        return;
      }

      node = new XmlNode();
      node.Name = name;
      node.Value = value;
      AddChild(node);
    }

    public void SetChildValueBool(string name, bool value)
    {
      SetChildValueBool(name, value, 0);
    }

    public void SetChildValueBool(string name, bool value, int index)
    {
      XmlNode node = GetChild(name, index);
      if (node != null) {
        node.ValueBool = value;
        return;
      }

      node = new XmlNode();
      node.Name = name;
      node.ValueBool = value;
      AddChild(node);
    }

    public void SetChildValueInt(string name, int value)
    {
      SetChildValueInt(name, value, 0);
    }

    public void SetChildValueInt(string name, int value, int index)
    {
      XmlNode node = GetChild(name, index);
      if (node != null) {
        node.ValueInt = value;
        return;
      }

      node = new XmlNode();
      node.Name = name;
      node.ValueInt = value;
      AddChild(node);
    }

    public void SetChildValueDouble(string name, double value)
    {
      SetChildValueDouble(name, value, 0);
    }

    public void SetChildValueDouble(string name, double value, int index)
    {
      XmlNode node = GetChild(name, index);
      if (node != null) {
        node.ValueDouble = value;
        return;
      }

      node = new XmlNode();
      node.Name = name;
      node.ValueDouble = value;
      AddChild(node);
    }

    public void AddChildren(XmlNode node)
    {
      InsertChildren(node, -1);
    }

    /// <summary>
    /// Index -1 means append; each child of node is inserted at index + i in order, so [A, B] with
    /// node's [X, Y] at index 1 becomes [A, X, Y, B]. The children are reparented here but stay in
    /// node's list too.
    /// </summary>
    public void InsertChildren(XmlNode node, int index)
    {
      if (index == -1) {
        index = mChild.Count;
      }

      for (int i = 0; i < node.NumChildren; i++) {
        InsertChild(index + i, node.GetChild(i));
      }
    }

    /// <summary>
    /// Returns a new container named after this node that holds the matching children. They go into
    /// its list directly, not through AddChild, so their Parent stays this node.
    /// </summary>
    public XmlNode GetChildren(string name)
    {
      XmlNode node = new XmlNode();
      node.Name = Name;

      for (int i = 0; i < mChild.Count; i++) {
        if (mChild[i].Name == name) {
          node.mChild.Add(mChild[i]);
        }
      }

      return node;
    }

    /// <summary>
    /// Attributes and children leave the lists but keep their own Parent links; this node's Parent
    /// is unchanged.
    /// </summary>
    public void Clear()
    {
      Name = "";
      Value = "";
      mAttribute.Clear();
      mChild.Clear();
    }

    /// <summary>
    /// Uses formatted output with tab indentation and newlines.
    /// </summary>
    public override string ToString()
    {
      return ToString(this, true, 0);
    }

    public string ToString(bool format)
    {
      return ToString(this, format, 0);
    }
  }
}
