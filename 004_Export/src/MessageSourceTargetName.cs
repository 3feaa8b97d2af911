/*
 * Wraps a node reference so that only the node's name is serialized to XML. Setting Name with no
 * node present first creates a node from 0 and "CALVETIX", then renames it; reading Name goes
 * straight to the node.
 */
using System.Xml.Serialization;

namespace CALVETIX.Export.CanDB
{
	/// <summary>
	/// Summary description for MessageSource.
	/// </summary>
	public class MessageSourceTargetName
	{
        CanDBCanNode node;
        public MessageSourceTargetName()
		{
        }

        public MessageSourceTargetName(CanDBCanNode node)
        {
            this.node = node;
        }

        [XmlIgnore]
        public CanDBCanNode Node
        {
            get
            {
                return node;
            }
            set
            {
                node = value;
            }
        }

        [XmlElement("Name")]
		public string Name
        {
            get
            {
                return node.Name;
            }
            set
            {
                if (node == null)
                {
                    node = new CanDBCanNode(0, "CALVETIX");
                }
                node.Name = value;
            }

        }


	}
}
