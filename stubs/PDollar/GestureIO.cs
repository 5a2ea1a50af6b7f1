// Stand-in for the PDollar gesture recognizer asset's XML reading and writing: only the members the
// game calls. File shape:
//   <Gesture Name="...">
//     <Stroke index="1"><Point X=".." Y=".." T="0" Pressure="0" />...</Stroke>
//     ...
//   </Gesture>
// Numbers are written and read in the invariant culture.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace PDollarGestureRecognizer
{
    public static class GestureIO
    {
        /// <summary>
        /// Builds a gesture from XML text (the game passes the text of a TextAsset, not a path).
        /// Each Stroke element becomes one stroke: its points get StrokeID 0, 1, 2... in document order.
        /// A missing Name attribute gives an empty name.
        /// </summary>
        public static Gesture ReadGestureFromXML(string xml)
        {
            XDocument document = XDocument.Parse(xml);
            XElement root = document.Root;
            string name = (string)root.Attribute("Name") ?? string.Empty;
            var points = new List<Point>();
            int strokeId = 0;
            foreach (XElement stroke in root.Elements("Stroke"))
            {
                foreach (XElement point in stroke.Elements("Point"))
                {
                    points.Add(new Point(ReadFloat(point, "X"), ReadFloat(point, "Y"), strokeId));
                }
                strokeId++;
            }
            return new Gesture(points.ToArray(), name);
        }

        /// <summary>
        /// Writes the raw points to fileName (replacing it) in the shape ReadGestureFromXML reads.
        /// Consecutive points with the same StrokeID form one Stroke, numbered from 1.
        /// </summary>
        public static void WriteGesture(Point[] points, string gestureName, string fileName)
        {
            var settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = new UTF8Encoding(false),
            };
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Gesture");
                writer.WriteAttributeString("Name", gestureName ?? string.Empty);
                int strokeIndex = 0;
                for (int i = 0; i < (points?.Length ?? 0); i++)
                {
                    if (i == 0 || points[i].StrokeID != points[i - 1].StrokeID)
                    {
                        if (i > 0) writer.WriteEndElement();
                        strokeIndex++;
                        writer.WriteStartElement("Stroke");
                        writer.WriteAttributeString("index", strokeIndex.ToString(CultureInfo.InvariantCulture));
                    }
                    writer.WriteStartElement("Point");
                    writer.WriteAttributeString("X", points[i].X.ToString("R", CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Y", points[i].Y.ToString("R", CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("T", "0");
                    writer.WriteAttributeString("Pressure", "0");
                    writer.WriteEndElement();
                }
                if (strokeIndex > 0) writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        private static float ReadFloat(XElement element, string attribute)
        {
            string text = (string)element.Attribute(attribute);
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
