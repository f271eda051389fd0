using System;
using System.Linq;
using System.Text;
using System.IO;
using ca.talvetec.xml;

namespace ca.talvetec.utility
{
    /// <summary>
    /// Deserializes and serializes binary xml
    /// </summary>
    public class BinaryXml
    {
        #region Private methods
        // Parse the xmlNode into an XmlNode with data from stream
        private int ParseNode(ref XmlNode xmlNode, MemoryStream stream)
        {
            byte[] bytes = new byte[8];
            string type;
            int i, j, result, numChildren, numLoops;
            int size = 0;

            // Loop through all children
            for (i = 0; i < xmlNode.NumChildren; i++)
            {
                XmlNode currentNode = xmlNode.GetChild(i);

                numChildren = currentNode.NumChildren;
                if (numChildren > 0)
                {
                    // Get the number of loops
                    stream.Read(bytes, 0, 4);
                    numLoops = Binary.BinaryToInt(bytes);
                    size += 4;

                    // Every loop reads at least one byte, so there cannot be
                    // more loops than bytes left in the stream
                    long loopsAvailable = stream.Length - stream.Position;
                    if (numLoops > loopsAvailable)
                    {
                        numLoops = (int)loopsAvailable;
                    }

                    if (numLoops > 0)
                    {
                        // Copy the structure for every loop
                        for (j = 1; j < numLoops; j++)
                        {
                            int k = 0;

                            for (; k < numChildren; k++)
                            {
                                currentNode.AddChild(Xml.Load(currentNode.GetChild(k).ToString(false)));
                            }
                        }

                        // Add loop information to the node
                        XmlItem loop = new XmlItem();
                        loop.Name = "loop";
                        loop.ValueInt = numLoops;
                        currentNode.AddAttribute(loop);

                        // Load the child data
                        size += ParseNode(ref currentNode, stream);
                    }
                    else
                    {
                        xmlNode.RemoveChild(i);
                        i--;
                    }
                }
                else
                {
                    // Get node type
                    type = currentNode.GetAttribute(0).Value;

                    // Read values...
                    if (type == "c")
                    {
                        // 8 bit
                        currentNode.ValueInt = stream.ReadByte();

                        size++;
                    }
                    else if (type == "s")
                    {
                        // String, read length first
                        stream.Read(bytes, 0, 4);
                        result = Binary.BinaryToInt(bytes);

                        size += 4;

                        // The string cannot be longer than the bytes left in the stream
                        long bytesAvailable = stream.Length - stream.Position;
                        if (result < 0)
                        {
                            result = 0;
                        }
                        else if (result > bytesAvailable)
                        {
                            result = (int)bytesAvailable;
                        }

                        byte[] stringBytes = new byte[result];
                        stream.Read(stringBytes, 0, result);

                        currentNode.Value = Encoding.UTF8.GetString(stringBytes, 0, stringBytes.Length);

                        size += result;
                    }
                    else if (type == "h")
                    {
                        // 16 bit short
                        stream.Read(bytes, 0, 2);
                        currentNode.ValueInt = Binary.BinaryToShort(bytes);

                        size += 2;
                    }
                    else if (type == "i")
                    {
                        // 32 bit int
                        stream.Read(bytes, 0, 4);
                        currentNode.ValueInt = Binary.BinaryToInt(bytes);

                        size += 4;
                    }
                    else if (type == "f")
                    {
                        // float
                        stream.Read(bytes, 0, 4);
                        currentNode.ValueDouble = Binary.BinaryToFloat(bytes);

                        size += 4;
                    }
                    else if (type == "F")
                    {
                        // double
                        stream.Read(bytes, 0, 8);
                        currentNode.ValueDouble = Binary.BinaryToDouble(bytes);

                        size += 8;
                    }
                }
            }

            return size;
        }
        #endregion

        #region Members
        XmlNode mFormatDescriptor;
        #endregion

        #region Accessors
        /// <summary>
        /// Gets and sets the format descriptor
        /// </summary>
        /// <value>The format descriptor.</value>
        public XmlNode FormatDescriptor
        {
            get { return this.mFormatDescriptor; }
            set { this.mFormatDescriptor = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryXml"/> class.
        /// </summary>
        public BinaryXml()
        {
            this.mFormatDescriptor = new XmlNode();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryXml"/> class.
        /// </summary>
        /// <param name="formatDescriptor">The format descriptor.</param>
        public BinaryXml(XmlNode formatDescriptor)
        {
            this.mFormatDescriptor = formatDescriptor;
        }
        #endregion

        /// <summary>
        /// Gets the descriptor at the specified index.
        /// </summary>
        /// <param name="index">Index of the descriptor.</param>
        public XmlNode GetDescriptor(int index)
        {
            if (index < this.mFormatDescriptor.NumChildren)
            {
                return this.mFormatDescriptor.GetChild(index);
            }

            return new XmlNode();
        }

        /// <summary>
        /// Gets the descriptor with the specified name.
        /// </summary>
        /// <param name="name">The name of the descriptor.</param>
        public XmlNode GetDescriptor(String name)
        {
            int i = 0;
            // Loop through all nodes
            for (; i < this.mFormatDescriptor.NumChildren; i++)
            {
                // Check if name matches
                XmlItem at = this.mFormatDescriptor.GetChild(i).GetAttribute("name", 0);
                if (at != null)
                {
                    if (at.Value == name)
                    {
                        return this.mFormatDescriptor.GetChild(i);
                    }
                }
            }

            return new XmlNode();
        }

        /// <summary>
        /// Appends a format descriptor.
        /// </summary>
        public void AddDescriptor(XmlNode formatDescriptor)
        {
            this.mFormatDescriptor.AddChild(formatDescriptor);
        }

        /// <summary>
        /// Deserializes the specified buffer.
        /// Results are placed in a copy of the XmlNode that is assosiated with the
        /// message ID; the descriptor is left as it was.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="size">The size.</param>
        /// <returns>XmlNode</returns>
        public XmlNode Deserialize(byte[] buffer, int size)
        {
            // Gets the ID and pushes data into the specific model
            XmlNode xml = new XmlNode();
            
            byte[] bytes = new byte[4];
            int id, i, numChildren;
            MemoryStream stream = new MemoryStream(buffer, false);

            // Make sure we have an ID
            if (size < 4) return xml;

            // Get the ID
            stream.Read(bytes, 0, 4);
            id = Binary.BinaryToInt(bytes);

            numChildren = this.mFormatDescriptor.NumChildren;
            // Find message with ID
            for (i = 0; i < numChildren; i++)
            {
                int messageId = this.mFormatDescriptor.GetChild(i).GetAttribute("ID", 0).ValueInt;
                if (messageId == id)
                {
                    // Found matching message
                    xml = Xml.Load(this.mFormatDescriptor.GetChild(i).ToString(false));
                    ParseNode(ref xml, stream);
                    break;
                }
            }

            return xml;
        }

        /// <summary>
        /// Serializes the specified XML node.
        /// </summary>
        /// <param name="xmlNode">The XML node.</param>
        public byte[] Serialize(XmlNode xmlNode)
        {
            MemoryStream stream = new MemoryStream();
            byte[] serialValue;

            // Get ID
            string type;
            XmlItem loop;
            int i, numChildren;
            XmlItem ID = xmlNode.GetAttribute("ID", 0);
            if (ID != null)
            {
                serialValue = Binary.IntToBinary(ID.ValueInt);
                stream.Write(serialValue, 0, 4);
            }

            // Serialize data
            numChildren = xmlNode.NumChildren;
            for (i = 0; i < numChildren; i++)
            {
                XmlNode currentNode = xmlNode.GetChild(i);

                if (currentNode.NumChildren > 0)
                {
                    // Has children
                    loop = currentNode.GetAttribute("loop", 0);
                    if (loop != null)
                    {
                        // Loop node
                        serialValue = Binary.IntToBinary(loop.ValueInt);
                        stream.Write(serialValue, 0, 4);

                        if (loop.ValueInt > 0)
                        {
                            byte[] childData = this.Serialize(currentNode);
                            stream.Write(childData, 0, childData.Length);
                        }
                    }
                    else
                    {
                        // Add struct start
                        serialValue = Binary.IntToBinary(0);
                        stream.Write(serialValue, 0, 4);
                    }
                }
                else
                {
                    type = currentNode.GetAttribute(0).Value;
                    if (type == "c")
                    {
                        // 8 bit signed
                        stream.WriteByte((byte)currentNode.ValueInt);
                    }
                    else if (type == "s")
                    {
                        // String, write the length first
                        serialValue = Encoding.UTF8.GetBytes(currentNode.Value);
                        stream.Write(Binary.IntToBinary(serialValue.Length), 0, 4);
                        stream.Write(serialValue, 0, serialValue.Length);
                    }
                    else if (type == "h")
                    {
                        // 16 bit short
                        serialValue = Binary.ShortToBinary((short)currentNode.ValueInt);
                        stream.Write(serialValue, 0, 2);
                    }
                    else if (type == "i")
                    {
                        // 32 bit signed
                        serialValue = Binary.IntToBinary(currentNode.ValueInt);
                        stream.Write(serialValue, 0, 4);
                    }
                    else if (type == "f")
                    {
                        // float
                        serialValue = Binary.FloatToBinary((float)currentNode.ValueDouble);
                        stream.Write(serialValue, 0, 4);
                    }
                    else if (type == "F")
                    {
                        // double
                        serialValue = Binary.DoubleToBinary(currentNode.ValueDouble);
                        stream.Write(serialValue, 0, 8);
                    }
                }
            }

            return stream.ToArray();
        }
    }
}
