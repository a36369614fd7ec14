/*
 * Reads the cysania/Jobs configuration section, which sets the thread mode, a run interval in
 * minutes and the list of job nodes. GetJobsConfiguration asks ConfigurationManager for that
 * section and casts the result to this type. Create, the section handler entry point, builds a
 * fresh instance instead of returning this one and fills it through
 * LoadValuesFromConfigurationXml. The interval is read only in single-thread mode: it falls back
 * to 15 when the attribute is missing, empty or not a valid Int32. With singleThread="false" the
 * parse is skipped and Minutes keeps its default of 0. JobsList exposes the section's child nodes
 * as they stand.
 */
using System;
using System.Xml;

namespace Cysania.Framework.Jobs
{
    /// <summary>
    /// Configuration Section Hanlder class that reads .config file
    /// to figure out how to configure and run this library.
    /// </summary>
    public class JobsConfiguration : System.Configuration.IConfigurationSectionHandler
    {
        private int _minutes;
        private bool _singleThread;
        private XmlNodeList _jobsList;
        public static JobsConfiguration GetJobsConfiguration()
        {
            // Returns null when the config has no cysania/Jobs section.
            return ((JobsConfiguration)(System.Configuration.ConfigurationManager.GetSection(@"cysania/Jobs")));
        }

        /// <summary>
        /// parent and configContext are ignored, so settings from a parent configuration file are
        /// not merged in.
        /// </summary>
        public Object Create(Object parent, Object configContext, XmlNode section)
        {
            JobsConfiguration config = new JobsConfiguration();
            config.LoadValuesFromConfigurationXml(section);

            return config;
        }

        public int Minutes
        {
            get { return _minutes; }
            set { _minutes = value; }
        }

        public bool SingleThread
        {
            get { return _singleThread; }
            set { _singleThread = value; }
        }

        public XmlNodeList JobsList
        {
            get { return _jobsList; }
        }

        internal void LoadValuesFromConfigurationXml(System.Xml.XmlNode node)
        {

            XmlAttribute singleThreadAttrib = node.Attributes["singleThread"];

            // The comparison ignores case, so "False" also turns single-thread mode off; a missing
            // attribute or any other value, such as "no", leaves it on.
            if (singleThreadAttrib != null && (!string.IsNullOrEmpty(singleThreadAttrib.Value)) &&
                String.Compare(singleThreadAttrib.Value, "false", true) == 0)
            {
                _singleThread = false;
            }
            else
            {
                _singleThread = true;

                XmlAttribute minutesNode = node.Attributes["minutes"];
                if (minutesNode != null && (!string.IsNullOrEmpty(minutesNode.Value)))
                {
                    try
                    {
                        // Zero and negative numbers are accepted as written; only text that fails
                        // to parse, such as "abc" or a value past Int32.MaxValue, falls back to
                        // 15.
                        _minutes = Int32.Parse(minutesNode.Value);
                    }
                    catch
                    {
                        _minutes = 15; // Catch just in case the 
                        // config file author did not do their job right.
                    }
                }
                else
                {
                    _minutes = 15;
                }
            }

            // ChildNodes includes every child node of the section, not only elements, so comment
            // nodes in the section also appear in JobsList.
            _jobsList = node.ChildNodes;
        }
    }
}
