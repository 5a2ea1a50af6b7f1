/*
 * Parses level and pattern data for other components. It registers itself with Factory while
 * enabled, so code such as LevelManager can fetch it with Factory.Get. Each method passes its
 * input straight on to a static creation method of the matching data type.
 */
using System.Xml;

using UnityEngine;

using Common.Extensions;
using Common.Utils;

namespace Garrovio
{
    public class LevelReader : MonoBehaviour
    {
        void OnEnable()
        {
            Factory.Register(this);
        }

        void OnDisable()
        {
            Factory.Clean<LevelReader>();
        }

        /// <summary>
        /// Static overload that needs no registered instance and reads from an already open XML
        /// reader.
        /// </summary>
        public static LevelData ReadLevel(XmlTextReader xmlReader)
        {
            return LevelData.CreateFromXml(xmlReader);
        }

        public LevelData ReadLevel(string xml)
        {
            return LevelData.CreateFromXml(xml);
        }

        public LevelData ReadLevelFromFile(string fileName)
        {
            return LevelData.CreateFromXmlFile(fileName);
        }

        public DribblingLevelData ReadDribblingPattern(string jsonData)
        {
            return DribblingLevelData.Create(jsonData);
        }

        public BlockingLevelData ReadBlockingPattern(string jsonData)
        {
            return (BlockingLevelData.Create(jsonData));
        }
    }
}
