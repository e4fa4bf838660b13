/*
 * A Serializable node with a type, name and topic, flags for root and server, a depth counter, and
 * links to its root and parent.
 */
using System;
using System.Xml.Serialization;

namespace LilypadChat
{
    [Serializable]
    public class Service
    {
        public int type { get; set; }
        public string rname { get; set; }
        public string topic { get; set; }
        public int depth = 0;
        public bool isRoot = false;
        public bool isServer = false;

        /// <summary>
        /// These links back up the tree are excluded from XML, so serialization does not follow
        /// them.
        /// </summary>
        [XmlIgnore]
        public Service root = null;

        [XmlIgnore]
        public Service parent = null;


        public Service()
        {
        }

        public Service(string name, string topic, bool isServer, bool isRoot)
        {
            this.topic = topic;
            this.rname = name;
            this.isServer = isServer;
            this.isRoot = isRoot;
        }
    }
}
