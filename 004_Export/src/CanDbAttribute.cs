/*
 * Holds serializable records: a name with either a number or a text, a number–text pair, and a
 * min–max pair. XmlSerializer needs the empty constructors to create them, and each marked
 * property becomes an XML attribute.
 */
using System.Xml.Serialization;

namespace CALVETIX.Export.CanDB
{
    public class CanDbAttribute
    {
        public CanDbAttribute()
        {
        }

        public CanDbAttribute(string name, uint value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Value stays 0, and XmlSerializer still writes it. A null StringValue from the other
        /// constructor is left out.
        /// </summary>
        public CanDbAttribute(string name, string value)
        {
            Name = name;
            StringValue = value;
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Value")]
        public uint Value { get; set; }

        [XmlAttribute("StringValue")]
        public string StringValue { get; set; }
    }

    public class ValueEntry
    {
        public ValueEntry()
        {
        }

        public ValueEntry(string number, string text)
        {
            Number = number;
            Text = text;
        }

        [XmlAttribute("Number")]
        public string Number { get; set; }

        [XmlAttribute("Text")]
        public string Text { get; set; }
    }

    public class Range
    {
        public double Min { get; set; }

        public double Max { get; set; }
    }
}
